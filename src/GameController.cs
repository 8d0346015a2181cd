/*
 * Turns EasyTouch gestures and UI callbacks into GameLogic and current-shape actions and keeps the
 * score and level labels current each frame. It also picks the first view at startup and, through
 * GameLogic's OnPause/OnResume/OnNewGame messages, hides or shows the Shape layer. Gestures over a
 * UI element are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameController : MonoBehaviour {
	public Text scoreLabel;
	public Text levelLabel;

	[SerializeField]
	private UIView[] views;

	private void EnableView(View index){
		// The enum value is used as an array position, so the View order must match the serialized
		// views array.
		views[(int) index].activated = true;
	}

	void Start () {
		Application.targetFrameRate = 60;
		// The key defaults to 1, so only the very first launch opens the INFO view.
		if(PlayerPrefs.GetInt("FirstTime", 1) == 1){
			PlayerPrefs.SetInt("FirstTime", 0);
			EnableView(View.INFO);
		}else{
			EnableView(View.FMENU);
		}
	}

	//MARK: Easy Touch Delegator
	void OnEnable(){
		// These are static events, so the matching removals in OnDestroy stop them calling into a
		// destroyed object.
		EasyTouch.On_SimpleTap += OnTap;
		EasyTouch.On_DoubleTap += OnTap;
		EasyTouch.On_LongTap += OnHold;
		EasyTouch.On_SwipeEnd += OnSwipe;
	}

	void OnDestroy(){
		EasyTouch.On_SimpleTap -= OnTap;
		EasyTouch.On_DoubleTap -= OnTap;
		EasyTouch.On_LongTap -= OnHold;
		EasyTouch.On_SwipeEnd -= OnSwipe;
	}


	// Update is called once per frame
	void Update () {
		scoreLabel.text = GameLogic.Ins.score.ToString();
		levelLabel.text = GameLogic.Ins.level.ToString();

		if(Input.GetKeyUp(KeyCode.Escape)){
			Application.Quit();
		}
	}

	private bool OnUI(Gesture gesture){
		Debug.Log(gesture.pickedUIElement);
		return gesture.pickedUIElement != null;
	}

	/// <summary>
	/// A tap rotates the shape while running. Otherwise it closes the view and resumes, which
	/// GameLogic only does from PAUSE.
	/// </summary>
	void OnTap(Gesture gesture){
		if(OnUI(gesture)) return;

		if(GameLogic.Ins.IsRunning()){
			Spawner.Ins.currentShape.GetComponent<Shape>().Rotate();
		}else{
			UIView.Hide();
			GameLogic.Ins.Resume();
		}
	}

	void OnHold(Gesture gesture){
		if(OnUI(gesture)) return;
		
		if(!GameLogic.Ins.IsRunning())
			return;

		Vector3 pickCoord = Camera.main.ScreenToWorldPoint(gesture.position);
		// Needs a 0.5-unit margin. A hold at x 3.2 with the shape at 4 gives -0.8, so it moves
		// left; within ±0.5 nothing moves.
		if(pickCoord.x - Spawner.Ins.currentShape.transform.position.x < -0.5){
			Spawner.Ins.currentShape.GetComponent<Shape>().MoveLeft();
		}else if(pickCoord.x - Spawner.Ins.currentShape.transform.position.x > 0.5){
			Spawner.Ins.currentShape.GetComponent<Shape>().MoveRight();
		}
	}

	void OnSwipe(Gesture gesture){
		if(OnUI(gesture)) return;

		if(GameLogic.Ins.gameState != GameState.RUN)
			return;

		if(gesture.swipe == EasyTouch.SwipeDirection.Down){
			// The fall coroutine runs on this controller, not on the shape.
			StartCoroutine(Spawner.Ins.currentShape.GetComponent<Shape>().FreeFall());
		}
	}

	//MARK: Delegate call back
	public void HoldShapeClick(){
		if(GameLogic.Ins.IsRunning()){
			Spawner.Ins.Swap();
		}
	}

	public void OnShadowToggle(bool value){
		Debug.Log(value);
		GameLogic.Ins.enableShadow = value;
		if(Spawner.Ins.currentShape != null){
			Spawner.Ins.currentShape.GetComponent<Shape>().shadow.gameObject.SetActive(value);
		}
	}

	public void OnMusicToggle(bool value){
		GetComponent<MusicController>().ToggleMusic(value);
	}

	public void OnSoundToggle(bool value){
		GetComponent<MusicController>().ToggleSound(value);
	}

	void OnStop(){
		EnableView(View.FMENU);
	}

	public void NewGameClick(){
		GameLogic.Ins.NewGame();
	}

	// MARK: Control the Blur
	void ViewOn(){
		GameLogic.Ins.Pause();
	}

	void ViewOff(){
		GameLogic.Ins.Resume();
	}

	void OnNewGame(){
		// OR sets the Shape layer bit so shapes are drawn again; OnPause clears it with AND NOT,
		// hiding the board behind paused views.
		Camera.main.cullingMask |= LayerMask.GetMask("Shape");
	}

	void OnResume(){
		Camera.main.cullingMask |= LayerMask.GetMask("Shape");;
	}

	void OnPause(){
		Camera.main.cullingMask &= ~LayerMask.GetMask("Shape");
	}

	public void OnLeaderboardClick(){
		Debug.Log("Leader Board");
		GetComponent<GameCenter>().ShowLeaderboard();
	}

	public void OnRateClick(){
		UniRate.Instance.RateIfNetworkAvailable();
		UnityEngine.Analytics.Analytics.CustomEvent("ShowRatePage", null);
	}
}
