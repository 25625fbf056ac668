// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI): controls are hit-tested against this
// frame's click (IMGUI's y axis runs down from the top of the screen) and noted for the host, which draws them;
// a click on a text field gives it the keyboard (a click elsewhere takes it away), and the host types into it.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUISkin : ScriptableObject { }

	public static class GUI {
		static GUISkin s_Skin;
		/// <summary>The skin the controls use (a default one until set).</summary>
		public static GUISkin skin {
			get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
			set => s_Skin = value;
		}

		/// <summary>The controls of the last OnGUI pass, in drawing order: "kind at X Y: text", X Y the screen pixel of the middle (origin bottom left).</summary>
		internal static readonly List<string> s_Drawn = new List<string>();
		static Rect? s_Keyboard;
		/// <summary>What the host typed into the field that has the keyboard, for the next OnGUI pass.</summary>
		internal static string s_Typed;

		internal static void Clear() { s_Skin = null; s_Drawn.Clear(); s_Keyboard = null; s_Typed = null; }

		/// <summary>A new OnGUI pass: nothing drawn yet; a click takes the keyboard from its field.</summary>
		internal static void BeginPass() {
			s_Drawn.Clear();
			if (Input.GetMouseButtonDown(0)) s_Keyboard = null;
		}

		/// <summary>Notes the control; whether mouse button 0 went down this frame inside the rect.</summary>
		static bool Drawn(string kind, Rect position, string text) {
			s_Drawn.Add($"{kind} at {(int)(position.x + position.width / 2)} {(int)(Screen.height - position.y - position.height / 2)}: {text}");
			if (!Input.GetMouseButtonDown(0)) return false;
			Vector3 m = Input.mousePosition;
			return position.Contains(new Vector2(m.x, Screen.height - m.y));
		}

		public static bool Button(Rect position, string text) => Drawn("button", position, text);
		public static bool Toggle(Rect position, bool value, string text) => Drawn("toggle", position, text + (value ? " (on)" : " (off)")) ? !value : value;
		public static void Label(Rect position, string text) => Drawn("label", position, text);
		/// <summary>The text typed into the field while it has the keyboard replaces its text for one pass.</summary>
		public static string TextField(Rect position, string text) {
			if (s_Typed != null && s_Keyboard.Equals(position)) text = s_Typed;
			if (Drawn("field", position, text)) s_Keyboard = position;
			return text;
		}
	}
}
