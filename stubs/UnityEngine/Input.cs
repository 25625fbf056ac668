// Stand-in for the Unity engine (UnityEngine): Input (keys, mouse button 0 and one touch), fed by the host a frame at a time.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>(),
			s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static Vector2 s_Pointer;

		public static bool GetKey(KeyCode key) => s_Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		/// <summary>The pointer in pixels, origin bottom left.</summary>
		public static Vector3 mousePosition => s_Pointer;

		internal static void SetKey(KeyCode key, bool down) { if (down) s_Held.Add(key); else s_Held.Remove(key); }
		internal static void SetPointer(Vector2 position, bool down) { s_Pointer = position; SetKey(KeyCode.Mouse0, down); }
		/// <summary>Presses and releases since the last frame become this frame's Down/Up.</summary>
		internal static void BeginFrame() {
			s_Down.Clear(); s_Up.Clear();
			foreach (KeyCode k in s_Held) if (!s_Prev.Contains(k)) s_Down.Add(k);
			foreach (KeyCode k in s_Prev) if (!s_Held.Contains(k)) s_Up.Add(k);
		}
		internal static void EndFrame() { s_Prev.Clear(); s_Prev.UnionWith(s_Held); }
		internal static void Reset() { s_Held.Clear(); s_Prev.Clear(); s_Down.Clear(); s_Up.Clear(); s_Pointer = Vector2.zero; }
	}

	/// <summary>Unity's key codes (the ones the project uses and the common ones).</summary>
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
