// Stand-ins for Unity's Social API (Google Play sign-in, achievements, leaderboard), Unity Analytics and the
// Google Play Games plugin: no Google account on this machine, so sign-in and reports answer false; all is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms {
	public class LocalUser {
		public void Authenticate (Action<bool> callback) { callback (false); }
	}
}

namespace UnityEngine {
	public static class Social {
		public static SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser ();
		public static void ReportProgress (string id, double progress, Action<bool> callback) {
			Console.WriteLine ("Social.ReportProgress " + id + " " + progress);
			callback (false);
		}
		public static void ReportScore (long score, string board, Action<bool> callback) {
			Console.WriteLine ("Social.ReportScore " + score + " to " + board);
			callback (false);
		}
	}
}

namespace UnityEngine.Analytics {
	public static class Analytics {
		public static void CustomEvent (string name, IDictionary<string, object> data) {
			Console.WriteLine ("Analytics.CustomEvent " + name + " " + string.Join (", ", data.Select (p => p.Key + "=" + p.Value)));
		}
	}
}

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		public static PlayGamesPlatform Instance = new PlayGamesPlatform ();
		public static void Activate () { Console.WriteLine ("PlayGamesPlatform.Activate"); }
		public void ShowLeaderboardUI (string id) { Console.WriteLine ("PlayGamesPlatform.ShowLeaderboardUI " + id); }
	}
}
