/*
 * Sets up Google Play Games with saved games, makes it Unity's active Social platform and starts a
 * silent sign-in, then shows the leaderboard on demand and submits GameLogic's score when a game
 * stops or is cancelled. OnStop and OnCancelGame arrive by SendMessage from GameLogic, so this
 * component must share its GameObject.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameCenter : MonoBehaviour {
	private string leaderBoardId = "LEADERBOARD_ID_PLACEHOLDER";

	void Start() {		
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate (null);
	}

	public void ShowLeaderboard(){
		// If the player is not yet signed in, sign-in runs first and the leaderboard opens only
		// when it succeeds.
		if(Social.localUser.authenticated){
			((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(leaderBoardId);
			UnityEngine.Analytics.Analytics.CustomEvent("ShowLeaderBoard", null);
		}else{
			Social.localUser.Authenticate((bool value) => {
				if (value) {
					((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(leaderBoardId);
				}
			});
		}
	}

	void OnStop(){
		if(Social.localUser.authenticated){
			Social.Active.ReportScore(GameLogic.Ins.score, leaderBoardId, null);
		}
	}

	void OnCancelGame(){
		if(Social.localUser.authenticated){
			Social.Active.ReportScore(GameLogic.Ins.score, leaderBoardId, null);
		}
	}
}
