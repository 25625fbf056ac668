// Stand-in for the Flurry analytics service (FlurryAnalytics): sessions and events are reported and kept.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FlurryAnalytics {
	public static class Flurry {
		static readonly List<string> events = new List<string>();
		static string sessionKey;

		static Flurry() { Engine.Resetting += () => { events.Clear(); sessionKey = null; }; }

		/// <summary>Every event as logged: its name, then its parameters if any.</summary>
		public static List<string> Events { get { return events; } }

		public static void StartSession(string apiKey) {
			sessionKey = apiKey;
			Engine.Log("Flurry", "session started with key " + apiKey);
		}

		public static void LogEvent(string eventName) { LogEvent(eventName, null); }

		public static void LogEvent(string eventName, Dictionary<string, string> parameters) {
			string line = eventName;
			if (parameters != null && parameters.Count > 0)
				line += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
			events.Add(line);
			Engine.Log("Flurry", (sessionKey == null ? "event (no session) " : "event ") + line);
		}
	}
}
