// Stand-in for the Unity engine (UnityEngine): Time, advanced by the Engine's frames.
namespace UnityEngine {
	public static class Time {
		static double s_Time, s_FixedTime;
		static float s_Delta, s_UnscaledDelta;
		static bool s_InFixed;
		static float s_TimeScale = 1f, s_FixedDelta = 0.02f;

		/// <summary>Scaled seconds of the last frame (the fixed step inside FixedUpdate).</summary>
		public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
		public static float unscaledDeltaTime => s_UnscaledDelta;
		public static float time => (float)timeAsDouble;
		internal static double timeAsDouble => s_InFixed ? s_FixedTime : s_Time;
		public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = value; }
		public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt) {
			frameCount++;
			s_UnscaledDelta = dt;
			// deltaTime is not capped here, unlike Unity, which limits it to
			// Time.maximumDeltaTime.
			s_Delta = dt * s_TimeScale;
			s_Time += s_Delta;
		}
		internal static void BeginFixedStep() { s_InFixed = true; s_FixedTime += s_FixedDelta; }
		internal static void EndFixedStep() => s_InFixed = false;
		internal static void Reset() {
			s_Time = s_FixedTime = 0; s_Delta = s_UnscaledDelta = 0f; s_InFixed = false;
			s_TimeScale = 1f; s_FixedDelta = 0.02f; frameCount = 0;
		}
	}
}
