// Stand-in for the Unity engine (UnityEngine): Application, SystemInfo and Screen.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
	public static class Application {
		static string s_DataPath;
		/// <summary>The folder the host chose (Engine.SetDataPath); by default one under the temp folder.</summary>
		public static string persistentDataPath {
			get {
				if (s_DataPath == null) {
					s_DataPath = Path.Combine(Path.GetTempPath(), "engine-standin-data");
					Directory.CreateDirectory(s_DataPath);
				}
				return s_DataPath;
			}
			internal set => s_DataPath = value;
		}
		/// <summary>True: the program runs as in the editor.</summary>
		public static bool isEditor => true;
		public static string identifier => "com.standin.runner";
		public static string version => "1.0";
		/// <summary>The editor of the OS the program runs on.</summary>
		public static RuntimePlatform platform =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsEditor : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXEditor : RuntimePlatform.LinuxEditor;
		public static void OpenURL(string url) => Engine.Log("URL", url);
		/// <summary>OnApplicationQuit to every live component, PlayerPrefs saved; Engine.HasQuit turns true.</summary>
		public static void Quit() => Engine.Quit();
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16 }

	public static class SystemInfo {
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static string deviceModel => "PC";
	}

	public static class Screen {
		public static int width => 1280;
		public static int height => 720;
	}
}
