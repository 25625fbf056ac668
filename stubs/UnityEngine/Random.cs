// Stand-in for the Unity engine (UnityEngine): Random, on System.Random (repeatable after InitState).
namespace UnityEngine {
	public static class Random {
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) => s_Rng = new System.Random(seed);
		/// <summary>In [0, 1], both ends included.</summary>
		public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));
		/// <summary>In [min, max], both ends included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;
		/// <summary>In [min, max): max excluded (min when they are equal).</summary>
		public static int Range(int min, int max) => min + (int)(s_Rng.NextDouble() * (max - min));
		public static Vector3 onUnitSphere {
			get {
				while (true) {
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float m = v.sqrMagnitude;
					if (m > 1e-4f && m <= 1f) return v / Mathf.Sqrt(m);
				}
			}
		}
	}
}
