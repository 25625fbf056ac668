// Stand-in for the Play Games services platform: local sign-in, cloud saves (files in the persistent
// data folder), achievements, leaderboards and their screens, every call reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PlayGames {
	public static class PlayGamesPlatform {
		const string Player = "Local Player";
		/// <summary>
		/// Achievement progress and best scores live only in memory here and are cleared on
		/// Engine.Resetting, whereas the real service keeps them on its servers.
		/// </summary>
		static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		static PlayGamesPlatform() {
			Engine.Resetting += () => { achievements.Clear(); bestScores.Clear(); IsSignedIn = false; };
		}

		public static bool IsSignedIn { get; private set; }

		/// <summary>
		/// Sign-in here always succeeds at once and calls onDone(true) before returning, whereas
		/// the real Play Games sign-in goes through the service and can fail or be cancelled.
		/// </summary>
		public static void SignIn(Action<bool> onDone) {
			IsSignedIn = true;
			Report("signed in as " + Player);
			if (onDone != null) onDone(true);
		}

		static string SaveFolder { get { return Path.Combine(Application.persistentDataPath, "cloud-saves"); } }
		static string SavePath(string name) { return Path.Combine(SaveFolder, name + ".sav"); }

		static bool Ready(string what) {
			if (!IsSignedIn) Report(what + " failed: not signed in");
			return IsSignedIn;
		}

		public static void SaveGame(string name, byte[] data, Action<bool> onDone) {
			bool ok = Ready("save " + name);
			if (ok) {
				Directory.CreateDirectory(SaveFolder);
				File.WriteAllBytes(SavePath(name), data ?? new byte[0]);
				Report("saved " + name + " (" + (data == null ? 0 : data.Length) + " bytes)");
			}
			if (onDone != null) onDone(ok);
		}

		public static void LoadGame(string name, Action<bool, byte[]> onDone) {
			byte[] data = null;
			if (Ready("load " + name)) {
				if (File.Exists(SavePath(name))) data = File.ReadAllBytes(SavePath(name));
				Report(data == null ? "load " + name + ": no save" : "loaded " + name + " (" + data.Length + " bytes)");
			}
			if (onDone != null) onDone(data != null, data);
		}

		public static void ReportProgress(string achievementId, double percent, Action<bool> onDone) {
			bool ok = Ready("achievement " + achievementId);
			if (ok) {
				double before;
				achievements.TryGetValue(achievementId, out before);
				achievements[achievementId] = Math.Max(before, Math.Min(100.0, percent));
				double now = achievements[achievementId];
				Report("achievement " + achievementId + (now >= 100.0 ? " unlocked" : " progress " + now.ToString("0.#") + "%"));
			}
			if (onDone != null) onDone(ok);
		}

		public static void UnlockAchievement(string achievementId, Action<bool> onDone) {
			bool ok = Ready("achievement " + achievementId);
			if (ok) {
				achievements[achievementId] = 100.0;
				Report("achievement " + achievementId + " unlocked");
			}
			if (onDone != null) onDone(ok);
		}

		public static void ReportScore(string leaderboardId, long score, Action<bool> onDone) {
			bool ok = Ready("score " + leaderboardId);
			if (ok) {
				long best;
				if (!bestScores.TryGetValue(leaderboardId, out best) || score > best) bestScores[leaderboardId] = score;
				Report("leaderboard " + leaderboardId + " score " + score + " (best " + bestScores[leaderboardId] + ")");
			}
			if (onDone != null) onDone(ok);
		}

		public static void ShowAchievementsUI() {
			if (Ready("achievements screen"))
				Report("achievements screen: " + List(achievements.Select(a => a.Key + " " + a.Value.ToString("0.#") + "%")));
		}

		public static void ShowLeaderboardUI() {
			if (Ready("leaderboards screen"))
				Report("leaderboards screen: " + List(bestScores.Select(s => s.Key + " " + Player + " " + s.Value)));
		}

		public static void ShowSavedGamesUI() {
			if (!Ready("saved games screen")) return;
			var saves = Directory.Exists(SaveFolder)
				? Directory.GetFiles(SaveFolder, "*.sav").OrderBy(f => f).Select(f => Path.GetFileNameWithoutExtension(f) + " (" + new FileInfo(f).Length + " bytes)")
				: Enumerable.Empty<string>();
			Report("saved games screen: " + List(saves));
		}

		/// <summary>The sign-in screen: the local player signs in.</summary>
		public static void ShowSignInUI() {
			Report("sign-in screen");
			SignIn(null);
		}

		static string List(IEnumerable<string> items) {
			string s = string.Join(", ", items);
			return s.Length == 0 ? "(none)" : s;
		}

		static void Report(string line) {
			Engine.Log("PlayGames", line);
		}
	}
}
