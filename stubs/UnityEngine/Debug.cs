// Stand-in for the Unity engine (UnityEngine): Debug, printed through Engine.Log.
namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) => Engine.Log("Log", Text(message));
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Engine.Log("Warning", Text(message));
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Engine.Log("Error", Text(message));
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(System.Exception exception) => Engine.LogException(exception);
		/// <summary>Draws nothing: there is no scene view.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		static string Text(object message) => message == null ? "Null" : message.ToString();
	}
}
