// Stand-in for the Prime31 local-notifications plug-in: the device's scheduled notifications, kept and reported.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {
	public static class LocalNotifications {
		static readonly List<KeyValuePair<DateTime, string>> pending = new List<KeyValuePair<DateTime, string>>();

		static LocalNotifications() { Engine.Resetting += () => { pending.Clear(); LaunchNotificationId = -1; }; }

		/// <summary>Scheduled notifications not yet cleared, one line each: "id at time: title - text".</summary>
		public static List<string> Scheduled { get { return pending.Select(p => p.Value).ToList(); } }

		/// <summary>The id of the notification that launched the app; -1 when none (tests may set it).</summary>
		public static int LaunchNotificationId { get; set; } = -1;

		public static void Schedule(int id, DateTime fireTime, string title, string text) {
			string line = id + " at " + fireTime.ToString("yyyy-MM-dd HH:mm:ss") + ": " + title + " - " + text;
			pending.Add(new KeyValuePair<DateTime, string>(fireTime, line));
			Engine.Log("Notifications", "scheduled " + line);
		}

		public static void CancelAll() {
			Engine.Log("Notifications", "cancelled all (" + pending.Count + ")");
			pending.Clear();
		}

		/// <summary>Removes the notifications already delivered (their time has passed).</summary>
		public static void ClearDelivered() {
			int removed = pending.RemoveAll(p => p.Key <= DateTime.Now);
			Engine.Log("Notifications", "cleared delivered (" + removed + ")");
		}

		public static void RequestPermission(Action<bool> onDone) {
			Engine.Log("Notifications", "permission requested: granted");
			if (onDone != null) onDone(true);
		}
	}
}
