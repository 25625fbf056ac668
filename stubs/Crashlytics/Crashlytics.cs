// Stand-in for the Crashlytics crash-reporting service (Fabric.Crashlytics): keeps the custom keys a crash
// report would carry (nothing is sent when a key is set, so keys are kept, not reported), and reports the debug mode.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics {
	public static class Crashlytics {
		static readonly Dictionary<string, string> keys = new Dictionary<string, string>();

		static Crashlytics() { Engine.Resetting += () => { keys.Clear(); DebugMode = false; }; }

		/// <summary>The custom keys a crash report would carry now.</summary>
		public static Dictionary<string, string> Keys { get { return keys; } }
		public static bool DebugMode { get; private set; }

		public static void SetKeyValue(string key, string value) {
			keys[key] = value;
		}

		public static void SetDebugMode(bool debugMode) {
			DebugMode = debugMode;
			Engine.Log("Crashlytics", "debug mode " + (debugMode ? "on" : "off"));
		}
	}
}
