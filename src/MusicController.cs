/*
 * Picks a music track from the game state and level, restarting playback only when the chosen
 * track changes. Mute is done by pausing, so the track choice keeps updating while silent.
 * GameLogic's state messages and the effect messages trigger the calls.
 */
using UnityEngine;

public class MusicController : MonoBehaviour {
	private string[] musics = {"theme1", "theme2", "theme3", "theme4", "theme5", "theme6"};
	private int index = -1;

	private bool music = true;
	private bool sound = true;

	// Use this for initialization
	void Start () {
		PlayMusic();
	}

	public void PlayMusic(){
		// When muted, playback is unpaused for the switch and paused again below.
		if(!music){
			AudioController.UnpauseMusic(0f);
		}

		// Track 0 is reserved for when no game is running.
		if(!GameLogic.Ins.IsRunning()){
			if(index != 0){
				index = 0;
				AudioController.PlayMusic(musics[this.index]);
			}
		}else{
			// Level 1 gives 1 % 5 + 1 = 2 and level 5 gives 0 + 1 = 1, so in-game tracks cycle
			// through indices 1 to 5.
			int newIndex = (GameLogic.Ins.level % (musics.Length - 1)) + 1;
			if(index != newIndex){
				index = newIndex;
				AudioController.PlayMusic(musics[this.index]);
			}
		}

		if(!music){
			AudioController.PauseMusic(0f);
		}
	}

	public void ToggleMusic(bool value){
		music = value;
		Debug.Log("Music" + value);
		if(!music){
			AudioController.PauseMusic(0.5f);
		}else{
			AudioController.UnpauseMusic(0.5f);
		}
	}

	public void ToggleSound(bool value){
		sound = value;
		if(sound){
			// Effects are silenced by volume, not by stopping them.
			AudioController.SetCategoryVolume("Sound", 100);
		}else{
			AudioController.SetCategoryVolume("Sound", 0);
		}
	}

	//MARK: Sound Effect
	void OnMove(){
		AudioController.Play("move");
	}


	void OnFreeFall(){
		AudioController.Play("drop");
	}

	void OnValidCombo(){
		AudioController.Play("bomb");
	}

	// MARK: Music
	void OnLevelUp(){
		PlayMusic ();
	}

	void OnPause(){
		PlayMusic();
	}

	void OnNewGame(){
		PlayMusic();
	}

	void OnResume(){
		PlayMusic();
	}

	void OnStop(){
		PlayMusic();
	}
}
