// Stand-in for Google Play Games sign-in and leaderboards: a local player, and each leaderboard's best score in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
		public class Builder {
			public Builder EnableSavedGames() => this;

			public PlayGamesClientConfiguration Build() => new();
		}
	}
}

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform {
		public Dictionary<string, long> best = new();
		public ILocalUser localUser { get; } = new LocalUser();

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }

		public static void Activate() => Social.Active = new PlayGamesPlatform();

		public void ReportScore(long score, string board, Action<bool> callback) {
			best[board] = Math.Max(score, best.GetValueOrDefault(board));
			callback?.Invoke(true);
		}

		public void ShowLeaderboardUI(string board) => Console.WriteLine("Leaderboard " + board + ": best " + best.GetValueOrDefault(board));

		class LocalUser : ILocalUser {
			public bool authenticated { get; set; }

			/// <summary>
			/// Sign-in succeeds at once here with no prompt; Google Play Games sign-in can fail and
			/// report false.
			/// </summary>
			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				callback?.Invoke(true);
			}
		}
	}
}
