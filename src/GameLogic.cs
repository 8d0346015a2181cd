using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GameLogic : MonoBehaviour {
	public const int COMBO_PER_LEVEL = 10;

	/// <summary>
	/// speed starts at SPEED and is multiplied by SPEED_UP on each level up, so level 3 gives 2 *
	/// 0.9 * 0.9 = 1.62.
	/// </summary>
	public const float SPEED = 2;
	public const float SPEED_UP = 0.9f;
	// The initial speed of first level
	public float[] speeds = {1.5f, 1.4f, 1.3f, 1.2f, 1.1f, 1.0f, 
		0.95f, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f, 
		0.65f, 0.6f, 0.55f, 0.5f, 0.45f, 0.4f, 
		0.35f, 0.3f};

	private static GameLogic ins;

	/// <summary>
	/// Awake sizes the grid from these, so they must be set before Awake and stay fixed afterwards.
	/// </summary>
	public int w = 8;
	public int h = 16;
	public Transform[,] grid;
	public float speed;
	public GameState gameState;

	public int score;
	public int level;
	public int combo;
	//store the validity of the block
	private HashSet<Vector2> validBlocks = new HashSet<Vector2>();
	public float lastFall;

	public bool enableShadow = true;

	public static GameLogic Ins{
		get{
			return ins;
		}
	}

	//Helper method -- BEGIN
	public Vector2 roundVec2(Vector2 v){
		return new Vector2(Mathf.Round(v.x), 
			Mathf.Round(v.y));
	}

	public bool insideBorder(float x, float y){
		return (x >= 0 && x < w && y < h && y >= 0);
	}

	public bool insideBorder(Vector2 pos){
		return insideBorder(pos.x, pos.y);
	}

	//Get Value of the grid
	private int getValue(int x, int y){
		if(insideBorder(x, y) && grid[x, y] != null){
			return grid[x, y].GetComponent<Block>().value;
		}
		return 0;
	}

	//Map the whole column down 1 unit
	public void deletePos(int x, int y){
		for(int yy = y + 1; yy < h; yy++){
			grid[x, yy-1] = grid[x, yy];
			grid[x, yy] = null;

			if(grid[x, yy-1] != null){
				grid[x, yy-1].position += new Vector3(0, -1, 0);
			}
		}
	}
	//Helper method -- END

	private int scanGrid(){
		int n1, op, n2, combo = 0;
		validBlocks.Clear();

		for(int x = 0; x < w; x++){
			for(int y = 0; y < h; y++){
				if(Block.isNumber(n1 = getValue(x, y))){
					// Horizontal
					if(Block.isOperator(op = getValue(x+1, y)) && Block.isNumber(n2 = getValue(x+2, y))){
						// The key packs n1, op and n2 into 3-bit fields (bits 6-8, 3-5, 0-2), so
						// each value is assumed to fit in 0..7.
						if(Block.isValidCombo(n1 << 6 | op << 3 | n2)){
							// A block shared by two equations is stored once but counts toward
							// both.
							validBlocks.Add(new Vector2(x, y));
							validBlocks.Add(new Vector2(x+1, y));
							validBlocks.Add(new Vector2(x+2, y));
							combo++;
						}
					}
					// vertical
					if(Block.isOperator(op = getValue(x, y+1)) && Block.isNumber(n2 = getValue(x, y+2))){
						// Higher y is further up, so the upper number (y+2) leads the key and the
						// equation reads top to bottom.
						if(Block.isValidCombo(n2 << 6 | op << 3 | n1)){
							validBlocks.Add(new Vector2(x, y));
							validBlocks.Add(new Vector2(x, y+1));
							validBlocks.Add(new Vector2(x, y+2));
							combo++;
						}
					}
				}
			}
		}

		return combo;
	}

	void OnLanding(){
		StartCoroutine(RemoveValidCombos());
	}

	public IEnumerator RemoveValidCombos(){
		int combo = 0, connect;
		// Shifting blocks down can form new equations, so scanning repeats until a pass finds
		// none.
		while((connect = scanGrid()) > 0){
			// Wait until the whole animation finished
			Sequence scaling = DOTween.Sequence();
			// The interval gives the sequence its 0.5 s length, which each scale tween then takes
			// as its duration.
			scaling.PrependInterval(0.5f);
			combo = combo + connect;

			// Addition to Combo counter
			this.combo += connect;
			CheckLevelUp();

			SendMessage("OnValidCombo");

			foreach(Vector2 v in validBlocks){
				scaling.Insert(0, grid[(int) v.x, (int) v.y].DOScale(
					new Vector3(1, 0, 1),
					scaling.Duration(true)));
			}
			yield return scaling.WaitForCompletion();
			
			// Hide
			foreach(Vector2 v in validBlocks){
				Destroy(grid[(int) v.x, (int) v.y].gameObject);
				grid[(int) v.x, (int) v.y] = null;
			}

			// Shift down, for each combo, all grid cells moved down 1 block
			for(int x = 0; x < w; x++)
				for(int y = h - 1; y >= 0; y--)
					if(grid[x, y] == null)
						deletePos(x, y);	
		}
		// Accumulate the score S1 + S2 + S3 + ... = n^2
		score += combo * combo;

		// Spawn New shape in ready mode
		FindObjectOfType<Spawner>().SpawnNext();
	}

	//Initialize the grid
	void Awake () {
		// Set in Awake so that other scripts' Start methods can already use Ins.
		ins = this;

		grid = new Transform[w, h];
		ResetGame();
	}

	private void ResetGame(){
		level = 1;
		score = 0;
		combo = 0;
		speed = SPEED;

		//Destory all block in the grid
		for(int x = 0; x < w; x++){
			for(int y = h - 1; y >= 0; y--){
				if(grid[x, y] != null){
					Destroy(grid[x, y].gameObject);
					grid[x, y] = null;
				}
			}
		}

		gameState = GameState.STOP;
	}

	//MARK: Game Scenes

	//Check if player pass a level
	private void CheckLevelUp(){
		// combo is cumulative across levels, so level 1 needs 11 equations and level 2 needs 21 in
		// total.
		if(combo > level * COMBO_PER_LEVEL){
			level++;
			speed *= SPEED_UP;
			SendMessage("OnLevelUp");
		}
	} 

	public void Pause(){
		// Will not affect when game is in (START, END or PAUSE state)
		if(IsRunning()){
			gameState = GameState.PAUSE;
			Debug.Log("GameState: " + System.Enum.GetName(typeof(GameState), gameState));					
			// Listeners such as MusicController must sit on this GameObject to receive these
			// messages.
			SendMessage("OnPause");
			Debug.Log("On Pause Msg");			
		}
	}

	public void Stop(){
		if(!IsStop()){
			gameState = GameState.STOP;
			Debug.Log("GameState: " + System.Enum.GetName(typeof(GameState), gameState));						
			SendMessage("OnStop");
		}
	}

	public void Resume(){
		// Will not affect when game is in (START, END or PAUSE state)
		if(IsPause()){
			//Reset Last Fall since player might leave the game for a while
			gameState = GameState.RUN;
			Debug.Log("GameState: " + System.Enum.GetName(typeof(GameState), gameState));									
			// Restarts the fall timer so time spent paused is not counted toward the next drop.
			lastFall = Time.time;
			SendMessage("OnResume");
		}
	}

	public void NewGame(){
		//Call Cancel game
		if(!IsStop()){SendMessage("OnCancelGame");}
		
		ResetGame();
		gameState = GameState.RUN;
		SendMessage("OnNewGame");
	}

	public bool IsRunning(){
		return gameState == GameState.RUN;
	}

	public bool IsPause(){
		return gameState == GameState.PAUSE;
	}

	public bool IsStop(){
		return gameState == GameState.STOP;
	}
}
