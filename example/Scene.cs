// The host's part: builds what the game's scene holds, runs the frames and reads a player's commands from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene {
	/// <summary>
	/// One UIView per name of View, in declaration order, so (int) View indexes it; Build also sets
	/// this same array into GameController's non-public views field.
	/// </summary>
	public static UIView[] views;

	static void Main() {
		Build();
		Engine.Frame();
		string line;
		while(!Engine.quit && (line = Console.ReadLine()) != null){
			Do(line);
		}
	}

	public static GameObject Build() {
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		// The 8 x 16 board fills the 320 x 640 screen: 40 pixels a block
		camera.orthographicSize = 8;
		// Centred on the board: pixel (160, 320) maps to world (3.5, 7.5) and pixel (20, 300) to
		// (0, 7), at 0.025 world units a pixel.
		camera.transform.position = new Vector3(3.5f, 7.5f, -10);
		// AudioController.Play looks up volumes[categories[name]], so a sound missing from either
		// table throws KeyNotFoundException.
		AudioController.categories = new() { ["move"] = "Sound", ["drop"] = "Sound", ["bomb"] = "Sound" };
		AudioController.volumes = new() { ["Sound"] = 100 };
		views = Enum.GetNames<View>().Select(name => {
			GameObject view = new GameObject(name);
			view.SetActive(false);
			return view.AddComponent<UIView>();
		}).ToArray();

		GameObject game = new GameObject("Game");
		game.AddComponent<GameLogic>();
		// Spawner's Awake sets Spawner.Ins inside AddComponent, while Start of every component
		// waits for the first Engine.Frame, by when the labels and views below are in place.
		game.AddComponent<Spawner>();
		GameController controller = game.AddComponent<GameController>();
		controller.scoreLabel = new GameObject("Score").AddComponent<Text>();
		controller.levelLabel = new GameObject("Level").AddComponent<Text>();
		typeof(GameController).GetField("views", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, views);
		game.AddComponent<MusicController>();
		game.AddComponent<GameCenter>();
		game.AddComponent<HeyZap>();
		game.AddComponent<RateManager>();
		game.AddComponent<ScreenShot>();
		game.AddComponent<ScreenAdapter>();
		new GameObject("EasyTouch").AddComponent<EasyTouch>();
		return game;
	}

	/// <summary>
	/// Words are split on spaces with blanks dropped; an empty line or an unknown first word
	/// matches no case and does nothing, while missing or unparsable arguments throw.
	/// </summary>
	public static void Do(string line) {
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch(a.FirstOrDefault()){
			case "wait":
				Wait(float.Parse(a[1]));
				break;
			case "tap":
				// 0.1 s is 6 frames with no move, well under EasyTouch's 0.5 s long tap, so it
				// ends as a simple tap.
				Press(float.Parse(a[1]), float.Parse(a[2]), 0.1f, 0, 0);
				break;
			case "hold":
				Press(float.Parse(a[1]), float.Parse(a[2]), float.Parse(a[3]), 0, 0);
				break;
			case "swipe":
				int d = Array.IndexOf(new[] { "up", "down", "right", "left" }, a[1]);
				// d picks a 100-pixel drag from the screen centre: "left" is d 3, giving dx -100
				// and dy 0; an unknown word gives d -1 and the indexing throws.
				Press(160, 320, 0.1f, new[] { 0, 0, 100, -100 }[d], new[] { 100, -100, 0, 0 }[d]);
				break;
			case "key":
				// Held for one frame and released in the next, so GetKeyDown sees the key in the
				// first frame and GetKeyUp in the second.
				Input.pressed.Add(a[1]);
				Engine.Frame();
				Input.pressed.Remove(a[1]);
				Engine.Frame();
				break;
			case "click":
				typeof(GameController).GetMethod(a[1]).Invoke(GameLogic.Ins.GetComponent<GameController>(), a.Skip(2).Select(v => (object) bool.Parse(v)).ToArray());
				break;
			case "open":
				views[(int) Enum.Parse<View>(a[1])].activated = true;
				break;
			case "show":
				Show();
				break;
		}
	}

	static void Wait(float seconds) {
		// Frames of 1/60 s, rounded: "wait 1.5" runs 90, "wait 0.3" 18 and "wait 0" none; it stops
		// early once Engine.quit is set.
		for(int i = 0; i < Math.Round(seconds * 60) && !Engine.quit; i++){
			Engine.Frame();
		}
	}

	// Presses the pointer at (x, y) for some seconds and lets it go after a move of (dx, dy)
	static void Press(float x, float y, float seconds, float dx, float dy) {
		Input.mousePosition = new Vector3(x, y, 0);
		Input.pressed.Add("mouse");
		Wait(seconds);
		// The pointer moves only in the release frame, so EasyTouch sees it still while held and
		// measures the whole drag from where the press began.
		Input.mousePosition = new Vector3(x + dx, y + dy, 0);
		Input.pressed.Remove("mouse");
		Engine.Frame();
	}

	// The open views and the labels, then the board from the top row down: block faces, the falling shape's too, and dots
	static void Show() {
		GameController controller = GameLogic.Ins.GetComponent<GameController>();
		Console.WriteLine("Views: " + string.Join(" ", views.Where(v => v.gameObject.activeSelf).Select(v => v.gameObject.name)));
		Console.WriteLine("Score: " + controller.scoreLabel.text + "  Level: " + controller.levelLabel.text);
		GameLogic logic = GameLogic.Ins;
		char[][] rows = Enumerable.Range(0, logic.h).Select(y => new string('.', logic.w).ToCharArray()).ToArray();
		List<Transform> blocks = logic.grid.Cast<Transform>().Where(b => b != null).ToList();
		if(Spawner.Ins.currentShape != null){
			blocks.AddRange(Spawner.Ins.currentShape.transform.Cast<Transform>());
		}
		foreach(Transform block in blocks){
			Vector2 v = logic.roundVec2(block.position);
			if(logic.insideBorder(v)){
				rows[(int) v.y][(int) v.x] = (char) ('0' + block.GetComponent<Block>().value);
			}
		}
		// Reversed so the top row, y = h - 1, prints first.
		foreach(char[] row in rows.Reverse()){
			Console.WriteLine(new string(row));
		}
	}
}
