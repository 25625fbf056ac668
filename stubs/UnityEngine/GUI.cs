// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI): controls are hit-tested against this
// frame's click (IMGUI's y axis runs down from the top of the screen); drawing is the host's.
namespace UnityEngine {
	public class GUISkin : ScriptableObject { }

	public static class GUI {
		static GUISkin s_Skin;
		/// <summary>The skin the controls use (a default one until set).</summary>
		public static GUISkin skin {
			get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
			set => s_Skin = value;
		}

		internal static void Clear() => s_Skin = null;

		/// <summary>Whether mouse button 0 went down this frame inside the rect.</summary>
		static bool Clicked(Rect position) {
			if (!Input.GetMouseButtonDown(0)) return false;
			Vector3 m = Input.mousePosition;
			return position.Contains(new Vector2(m.x, Screen.height - m.y));
		}

		public static bool Button(Rect position, string text) => Clicked(position);
		public static bool Toggle(Rect position, bool value, string text) => Clicked(position) ? !value : value;
		public static void Label(Rect position, string text) { }
		/// <summary>No keyboard reaches a text field here, so the text comes back unchanged.</summary>
		public static string TextField(Rect position, string text) => text;
	}
}
