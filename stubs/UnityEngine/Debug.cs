// Stand-in for the Unity engine (UnityEngine): Debug, printed through Engine.Log.
namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) => Engine.Log("Log", Text(message));
		public static void LogWarning(object message) => Engine.Log("Warning", Text(message));
		public static void LogError(object message) => Engine.Log("Error", Text(message));
		/// <summary>Draws nothing: there is no scene view.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		static string Text(object message) => message == null ? "Null" : message.ToString();
	}
}
