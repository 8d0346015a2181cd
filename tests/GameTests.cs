/*
 * Plays the whole scene the way a player does: each test rebuilds it through Engine.Reset and
 * Scene.Build, then runs frames and sends Scene.Do commands or calls GameController and GameLogic
 * directly. Helpers relay the falling shape's three blocks with chosen faces, drop it and count
 * the blocks standing in GameLogic.grid. Console output is captured to check the sound, music, ad,
 * rating and analytics lines printed along the way, and screenshots are checked by the size in
 * their PNG header. The scene, Engine, Input and PlayerPrefs.txt are static and shared, so tests
 * run one at a time.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh scene and fresh PlayerPrefs, and plays as a player does
public class GameTests {
	/// <summary>
	/// Deleting PlayerPrefs.txt makes each test a first launch, which opens INFO.
	/// </summary>
	public GameTests() {
		File.Delete("PlayerPrefs.txt");
		Launch();
	}

	/// <summary>
	/// Reset destroys every object and clears coroutines and pressed keys but keeps
	/// PlayerPrefs.txt, so a second Launch within one test is a later launch.
	/// </summary>
	static void Launch() {
		Engine.Reset();
		Scene.Build();
		Engine.Frame();
	}

	static GameObject Falling => Spawner.Ins.currentShape;
	static Transform[] Blocks => Falling.transform.Cast<Transform>().ToArray();
	/// <summary>
	/// Cleared blocks are destroyed and compare equal to null, so only standing blocks count.
	/// </summary>
	static int Cells => GameLogic.Ins.grid.Cast<Transform>().Count(b => b != null);
	/// <summary>
	/// Throws KeyNotFoundException until some score has been reported to this board.
	/// </summary>
	static long Best => ((PlayGamesPlatform) Social.Active).best["LEADERBOARD_ID_PLACEHOLDER"];
	static bool Open(View view) => Scene.views[(int) view].gameObject.activeSelf;
	static bool ShapeShown => (Camera.main.cullingMask & LayerMask.GetMask("Shape")) != 0;

	// The first shape's blocks have had their first frame, so their faces can be set
	static void NewGame() {
		Scene.Do("click NewGameClick");
		Engine.Frame();
	}

	// Lays the falling shape out at the top from column x: a row of these faces from the left, or a column from the top down
	static void Lay(int x, bool column, params int[] faces) {
		for (int i = 0; i < 3; i++) {
			// All three blocks are relaid, so either spawned shape works: a row at local (0,0),
			// (1,0), (2,0), a column at (0,0), (0,-1), (0,-2).
			Blocks[i].localPosition = column ? new Vector3(0, -i, 0) : new Vector3(i, 0, 0);
			Blocks[i].GetComponent<Block>().value = faces[i];
		}
		Falling.transform.position = new Vector3(x, 15, 0);
	}

	static void Drop(int x, bool column, params int[] faces) {
		Lay(x, column, faces);
		Scene.Do("swipe down");
		// 1.5 s is 90 frames, left for the landing, any clearing and the next shape's entry.
		Scene.Do("wait 1.5");
	}

	static string Output(Action action) {
		StringWriter output = new();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	static void AssertScreenPng(string path) {
		byte[] png = File.ReadAllBytes(path);
		// A PNG's IHDR width and height are big-endian ints at bytes 16 and 20, after the 8-byte
		// signature and the chunk's length and type.
		Assert.Equal((320, 640), (BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))));
	}

	[Fact]
	public void FirstLaunchShowsInfoAndLaterOnesTheMenu() {
		Assert.True(Open(View.INFO));
		Launch();
		Assert.False(Open(View.INFO));
		Assert.True(Open(View.FMENU));
	}

	[Fact]
	public void NewGameStartsAFreshRunAfterCancellingTheRunningOne() {
		NewGame();
		Drop(0, false, 2, 2, 2);
		GameLogic.Ins.score = 5;
		Camera.main.cullingMask = 0;
		string output = Output(() => Scene.Do("click NewGameClick"));
		Assert.Equal(0, Cells);
		Assert.Equal((0, 1, GameState.RUN), (GameLogic.Ins.score, GameLogic.Ins.level, GameLogic.Ins.gameState));
		// The new shape enters at (w / 2, h - 1), here (4, 15).
		Assert.Equal(new Vector3(4, 15, 0), Falling.transform.position);
		Assert.True(ShapeShown);
		Assert.Equal("theme3", AudioController.music);
		Assert.Equal(5, Best);
		Assert.Contains("Ad: interstitial", output);
	}

	[Fact]
	public void FallingShapeDropsEachSpeedSecondsThenLandsInTheGrid() {
		NewGame();
		Lay(3, false, 2, 2, 2);
		GameObject first = Falling;
		// 2.1 s is 126 frames, and the shape has dropped exactly one row.
		Scene.Do("wait 2.1");
		Assert.Equal(14, first.transform.position.y);
		for (int i = 0; i < 3000 && Falling == first; i++) Engine.Frame();
		Assert.All(first.transform.Cast<Transform>(), b => Assert.Same(b, GameLogic.Ins.grid[(int) b.position.x, 0]));
		Assert.Equal(3, Cells);
		Assert.Equal(new Vector3(4, 15, 0), Falling.transform.position);
	}

	[Fact]
	public void TapRotatesTheFallingShape() {
		NewGame();
		Falling.transform.position = new Vector3(4, 10, 0);
		Vector3[] before = Blocks.Select(b => b.localPosition).ToArray();
		Scene.Do("tap 100 100");
		// A quarter turn maps local (x, y) to (-y, x); at (4, 10) the turned shape fits.
		Assert.Equal(before.Select(p => new Vector3(-p.y, p.x, 0)), Blocks.Select(b => b.localPosition));
	}

	[Fact]
	public void LongTapMovesTheShapeTowardTheFingerUntilTheWall() {
		NewGame();
		// Pixel x 160 is world x 3.5 and the shape stays at column 4; pixel x 20 is world x 0, and
		// the shape goes to the left wall.
		Scene.Do("hold 160 300 1");
		Assert.Equal(4, Falling.transform.position.x);
		string output = Output(() => Scene.Do("hold 20 300 1"));
		Assert.Equal(0, Blocks.Min(b => b.position.x));
		Assert.Contains("Sound: move", output);
	}

	[Fact]
	public void SwipeDownDropsTheShapeOnlyWhileRunning() {
		NewGame();
		Lay(3, false, 2, 2, 2);
		GameObject first = Falling;
		Scene.Do("open FMENU");
		Scene.Do("swipe down");
		Assert.Equal(15, first.transform.position.y);
		UIView.Hide();
		string output = Output(() => {
			Scene.Do("swipe down");
			// 0.3 s, 18 frames, is enough for the dropped shape to land and the next one to enter.
			Scene.Do("wait 0.3");
		});
		Assert.NotSame(first, Falling);
		Assert.Contains("Sound: drop", output);
	}

	[Fact]
	public void HoldButtonSwapsTheFallingShapeWithTheHeldOne() {
		NewGame();
		GameObject first = Falling;
		Scene.Do("click HoldShapeClick");
		GameObject second = Falling;
		Assert.NotSame(first, second);
		Scene.Do("click HoldShapeClick");
		Assert.Same(first, Falling);
		Assert.Equal(new Vector3(4, 15, 0), first.transform.position);
		Scene.Do("click HoldShapeClick");
		Assert.Same(second, Falling);
	}

	[Fact]
	public void ValidEquationScalesDownClearsAndScores() {
		NewGame();
		Transform[] blocks = Blocks;
		string output = Output(() => Drop(0, false, 1, 4, 2));
		Assert.Equal(0, Cells);
		Assert.Equal(1, GameLogic.Ins.score);
		Assert.Contains("Sound: bomb", output);
		// Each block was scaled to height 0 before being destroyed; a destroyed block compares
		// equal to null yet its fields stay readable.
		Assert.All(blocks, b => Assert.True(b == null && b.localScale.y == 0));
	}

	[Fact]
	public void StackToTheTopEndsTheGame() {
		NewGame();
		GameLogic.Ins.score = 3;
		string output = Output(() => {
			// Five columns of three stack column 4 up to row 14, so shapes entering at (4, 15)
			// soon stop fitting and the game stops.
			for (int i = 0; i < 5; i++) Drop(4, true, 2, 2, 2);
			Drop(3, false, 2, 2, 2);
		});
		Assert.Equal(GameState.STOP, GameLogic.Ins.gameState);
		Assert.True(Open(View.FMENU));
		Assert.Equal(3, Best);
		Assert.Contains("Ad: interstitial", output);
		Assert.Equal("theme1", AudioController.music);
	}

	[Fact]
	public void OpeningAViewPausesAndATapResumes() {
		NewGame();
		Scene.Do("open FMENU");
		Assert.Equal(GameState.PAUSE, GameLogic.Ins.gameState);
		Assert.False(ShapeShown);
		Assert.Equal("theme1", AudioController.music);
		Scene.Do("wait 3");
		Assert.Equal(15, Falling.transform.position.y);
		Scene.Do("tap 100 100");
		Assert.Equal(GameState.RUN, GameLogic.Ins.gameState);
		Assert.False(Open(View.FMENU));
		Assert.True(ShapeShown);
		Assert.Equal(15, Falling.transform.position.y);
	}

	[Fact]
	public void ShadowShowsWhereTheShapeLandsAndToggles() {
		NewGame();
		Transform shadow = Falling.GetComponent<Shape>().shadow;
		Assert.True(shadow.gameObject.activeSelf);
		Assert.Equal(0, shadow.Cast<Transform>().Min(g => g.position.y));
		Scene.Do("click OnShadowToggle false");
		Assert.False(shadow.gameObject.activeSelf);
		Scene.Do("click HoldShapeClick");
		Assert.False(Falling.GetComponent<Shape>().shadow.gameObject.activeSelf);
	}

	[Fact]
	public void MusicAndSoundToggles() {
		NewGame();
		Scene.Do("click OnMusicToggle false");
		Assert.True(AudioController.musicPaused);
		Scene.Do("click OnMusicToggle true");
		Assert.False(AudioController.musicPaused);
		Scene.Do("click OnSoundToggle false");
		Assert.Equal(0, AudioController.volumes["Sound"]);
		// The Sound category's volume is 0, so moves print no sound.
		Assert.DoesNotContain("Sound: move", Output(() => Scene.Do("hold 20 300 1")));
	}

	[Fact]
	public void LeaderboardButtonShowsTheLeaderboard() {
		string output = Output(() => Scene.Do("click OnLeaderboardClick"));
		Assert.Contains("Leaderboard LEADERBOARD_ID_PLACEHOLDER", output);
		Assert.Contains("Analytics: ShowLeaderBoard", output);
	}

	[Fact]
	public void RateButtonOpensTheRatingPageAndNoPromptComesDuringAGame() {
		// (?is) ignores case and lets . span lines; both network outcomes print text containing
		// "rating page", so the check holds with or without a network.
		Assert.Matches("(?is)rating page.*Analytics: ShowRatePage", Output(() => Scene.Do("click OnRateClick")));
		NewGame();
		Assert.Empty(Output(UniRate.Instance.Prompt));
		GameLogic.Ins.Stop();
		Assert.Contains("Rating prompt shown", Output(UniRate.Instance.Prompt));
	}

	[Fact]
	public void InterstitialPausesPlayWhileItShows() {
		NewGame();
		// The ad prints show and then hide at once; the game pauses on show and resumes on hide.
		Assert.Matches("(?s)Ad: interstitial.*GameState: PAUSE.*GameState: RUN", Output(() => Scene.Do("click NewGameClick")));
	}

	[Fact]
	public void LabelsShowScoreAndLevel() {
		GameLogic.Ins.score = 7;
		GameLogic.Ins.level = 3;
		Engine.Frame();
		GameController controller = GameLogic.Ins.GetComponent<GameController>();
		Assert.Equal(("7", "3"), (controller.scoreLabel.text, controller.levelLabel.text));
	}

	[Fact]
	public void KeyKSavesAScreenshot() {
		Directory.CreateDirectory("ScreenShot");
		File.Delete("ScreenShot/screen-1.png");
		// The screenshot coroutine waits for the end of the frame and writes the file in the same
		// frame as the key press.
		Scene.Do("key k");
		AssertScreenPng("ScreenShot/screen-1.png");
	}

	[Fact]
	public void EscapeQuits() {
		Scene.Do("key escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void InvalidEquationStaysAndColumnsReadTopDown() {
		NewGame();
		Drop(0, false, 2, 4, 1);
		Assert.Equal(3, Cells);
		// 2 4 1 as a row stays, while 1 4 2 down a column clears just as 1 4 2 across a row does,
		// so columns read top down.
		Drop(5, true, 1, 4, 2);
		Assert.Equal(3, Cells);
		Assert.Equal(1, GameLogic.Ins.score);
	}

	[Fact]
	public void ChainOfEquationsFromOneLandingScoresTheSquare() {
		NewGame();
		Drop(0, true, 3, 6, 1);
		Drop(0, true, 2, 2, 1);
		Drop(2, true, 1, 2, 2);
		Drop(1, true, 4, 2, 2);
		Assert.Equal(4, GameLogic.Ins.score);
		// Of twelve blocks dropped six remain, so two triples cleared, for 4 points.
		Assert.Equal(6, Cells);
	}

	[Fact]
	public void LevelRisesPastComboPerLevelEquationsAndSpeedsUp() {
		NewGame();
		// One short of COMBO_PER_LEVEL: the first equation reaches it with the level still 1, and
		// the second passes it and raises the level.
		GameLogic.Ins.combo = GameLogic.COMBO_PER_LEVEL - 1;
		Drop(0, false, 1, 4, 2);
		Assert.Equal(1, GameLogic.Ins.level);
		Drop(0, false, 1, 4, 2);
		Assert.Equal(2, GameLogic.Ins.level);
		Assert.Equal(GameLogic.SPEED * GameLogic.SPEED_UP, GameLogic.Ins.speed);
		Assert.Equal("theme4", AudioController.music);
	}

	[Fact]
	public void PauseResumeAndStopActOnlyFromTheirStates() {
		GameLogic logic = GameLogic.Ins;
		logic.Pause();
		logic.Resume();
		Assert.Equal(GameState.STOP, logic.gameState);
		NewGame();
		logic.Resume();
		Assert.Equal(GameState.RUN, logic.gameState);
		logic.Pause();
		// A second Pause or Stop prints nothing, as each acts only from its own state.
		Assert.Empty(Output(logic.Pause));
		logic.Stop();
		Assert.Empty(Output(logic.Stop));
		Assert.Equal(GameState.STOP, logic.gameState);
	}

	[Fact]
	public void MusicTrackFollowsTheMenuAndTheLevel() {
		Assert.Equal("theme1", AudioController.music);
		NewGame();
		foreach ((int level, string track) in new[] { (1, "theme3"), (2, "theme4"), (3, "theme5"), (4, "theme6"), (5, "theme2") }) {
			GameLogic.Ins.level = level;
			GameLogic.Ins.GetComponent<MusicController>().PlayMusic();
			Assert.Equal(track, AudioController.music);
		}
	}

	[Fact]
	public void ShapeDoesNotMoveOrTurnOffTheBoardOrIntoBlocks() {
		NewGame();
		Drop(6, true, 2, 2, 2);
		Lay(7, true, 2, 2, 2);
		Falling.transform.position = new Vector3(7, 2, 0);
		Shape shape = Falling.GetComponent<Shape>();
		// Turning would lay the blocks along row 2 out to x 9, off the board; right is off the
		// board and left is column 6, so none of the three calls moves the shape.
		shape.Rotate();
		shape.MoveRight();
		shape.MoveLeft();
		Assert.Equal(new[] { 2f, 1, 0 }, Blocks.Select(b => b.position.y));
		Assert.All(Blocks, b => Assert.Equal(7, b.position.x));
	}

	[Fact]
	public void EveryCaptureMethodWritesAPngOfTheScreen() {
		Directory.CreateDirectory("ScreenShot");
		foreach (CaptureMethod method in Enum.GetValues<CaptureMethod>()) {
			string path = Path.GetFullPath("ScreenShot/" + method + ".png");
			File.Delete(path);
			GameLogic.Ins.GetComponent<ScreenShot>().SaveScreenshot(method, path);
			Scene.Do("wait 0.1");
			AssertScreenPng(path);
		}
	}
}
