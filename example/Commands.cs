/*
 * Reads command lines and turns each into simulated player input through Engine: key and pointer
 * states, typed text, pause and quit. Click and slide work differently: they find a named, active
 * component and call it directly. The screen command prints a text view of scenes, panels, texts,
 * buttons and immediate-mode controls. Run feeds lines into Execute until the input ends or quit
 * is given. Every handled line is echoed before it acts, so a transcript interleaves each command
 * with what it produced. Key, tap and type press, step a frame, then release or step again, so
 * each press lasts one whole frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using IXTADOR.Lanrirex.Menus;

/// <summary>
/// Turns typed commands into the player's input (keys, touches, UI taps, app life) and prints
/// what the player sees. Tests drive the same code through Execute.
/// </summary>
public static class Commands {
	/// <summary>Where echoes and screens go (standard output when null).</summary>
	public static TextWriter Out;
	/// <summary>
	/// Resolved on every write, so Out can be set or cleared between commands.
	/// </summary>
	static TextWriter Writer => Out ?? System.Console.Out;

	/// <summary>
	/// Printed for an unknown word, and also for a known word whose argument count or values fail
	/// its case guard.
	/// </summary>
	const string Help = "commands: frames N | key NAME | tap X Y | swipe up|down|left|right | click NAME | slide NAME VALUE | screen | type TEXT | pause | resume | quit";

	public static void Run(TextReader input) {
		string line;
		while ((line = input.ReadLine()) != null) {
			try {
				// Only quit returns false. An exception is logged and the next line still runs, so
				// one bad command does not end a script.
				if (!Execute(line)) return;
			} catch (Exception e) {
				Engine.Log("Exception", e.ToString());
			}
		}
	}

	/// <summary>Runs one command line; false once the app has quit.</summary>
	public static bool Execute(string line) {
		line = line.Trim();
		// Blank lines and '#' lines return before the echo, so comment lines in a script leave no
		// trace in the output.
		if (line.Length == 0 || line.StartsWith("#")) return true;
		Writer.WriteLine("> " + line);
		// A null separator splits on any whitespace and drops empty entries, so "tap   10  20"
		// gives three words. w[0] always exists because the trimmed line is not empty here.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float x = 0f, y = 0f;
		int n;
		KeyCode key;
		switch (w[0]) {
		// A count of 0 passes the guard and reaches Step; a negative count falls through to the
		// help text.
		case "frames" when w.Length == 2 && int.TryParse(w[1], out n) && n >= 0:
			Engine.Step(n);
			break;
		// Parsing ignores case, so "key space" matches KeyCode.Space. The key is down for exactly
		// one stepped frame, then up for one.
		case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out key):
			Engine.SetKey(key, true);
			Engine.Step();
			Engine.SetKey(key, false);
			Engine.Step();
			break;
		// Both coordinates go through Number, so "12.5" parses the same in any locale.
		case "tap" when w.Length == 3 && Number(w[1], out x) && Number(w[2], out y):
			Engine.SetPointer(new Vector2(x, y), true);
			Engine.Step();
			Engine.SetPointer(new Vector2(x, y), false);
			Engine.Step();
			break;
		// Unknown words map to Vector2.zero, which fails the guard and prints the help text.
		case "swipe" when w.Length == 2 && Direction(w[1]) != Vector2.zero:
			Swipe(Direction(w[1]));
			break;
		case "click" when w.Length == 2:
			// Invoking onClick directly skips pointer events and hit testing. The button only has
			// to be active, enabled and interactable, not visible or on top.
			Button button = Find<Button>(w[1], b => b.enabled && b.interactable);
			if (button != null) button.onClick.Invoke();
			else Writer.WriteLine("no active, interactable button named " + w[1]);
			break;
		// The value is parsed in the guard before the lookup, so a bad number prints the help text
		// rather than the not-found message.
		case "slide" when w.Length == 3 && Number(w[2], out x):
			Slider slider = Find<Slider>(w[1], s => s.enabled && s.interactable);
			if (slider != null) slider.value = x;
			else Writer.WriteLine("no active slider named " + w[1]);
			break;
		case "screen" when w.Length == 1:
			foreach (string l in Screen()) Writer.WriteLine(l);
			break;
		case "type" when w.Length > 1:
			// The trimmed line starts with "type", so Substring(4) drops that word and keeps inner
			// spacing. For example, "type  hi  there" sends "hi  there", which the split words
			// would have lost.
			Engine.Type(line.Substring(4).Trim());
			Engine.Step();
			break;
		case "pause" when w.Length == 1:
			Engine.Pause(true);
			break;
		case "resume" when w.Length == 1:
			Engine.Pause(false);
			break;
		case "quit" when w.Length == 1:
			Engine.Quit();
			// Returning false is what stops Run from reading further lines.
			return false;
		default:
			Writer.WriteLine(Help);
			break;
		}
		return true;
	}

	static bool Number(string s, out float v) {
		// Invariant culture fixes '.' as the decimal point, so scripts parse the same on every
		// machine.
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
	}

	static Vector2 Direction(string d) {
		switch (d) {
		case "up": return Vector2.up;
		case "down": return Vector2.down;
		case "left": return Vector2.left;
		case "right": return Vector2.right;
		default: return Vector2.zero;
		}
	}

	/// <summary>A finger drags 300 px from the screen's middle over six frames, then lifts.</summary>
	static void Swipe(Vector2 direction) {
		// This point is the corner where ControlsConfig's UP and DOWN rectangles meet.
		var start = new Vector2(640f, 360f);
		// i runs from 0 to 6, so the pointer is held at offsets 0, 50, …, 300 px, one step each.
		// For "up" the last pressed point is (640, 660).
		for (int i = 0; i <= 6; i++) {
			Engine.SetPointer(start + direction * (50f * i), true);
			Engine.Step();
		}
		// The release happens at the last pressed point, so lifting adds no further movement.
		Engine.SetPointer(start + direction * 300f, false);
		Engine.Step();
	}

	/// <summary>
	/// Returns the first live object with exactly this name that is active in the hierarchy and
	/// whose T passes usable. If an earlier object with the same name fails the check, later ones
	/// are still tried. Returns null when none qualifies.
	/// </summary>
	static T Find<T>(string name, Func<T, bool> usable) where T : Component {
		foreach (GameObject go in Engine.LiveObjects()) {
			if (go.name != name || !go.activeInHierarchy) continue;
			T c = go.GetComponent<T>();
			if (c != null && usable(c)) return c;
		}
		return null;
	}

	/// <summary>What the player sees: scenes, active panels, texts, buttons and the immediate-mode controls.</summary>
	public static List<string> Screen() {
		var lines = new List<string>();
		var scenes = new List<string>();
		for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Add(SceneManager.GetSceneAt(i).name);
		lines.Add("scenes: " + string.Join(", ", scenes));

		var panels = new List<string>();
		MenuManager menus = MenuManager.Instance;
		// Panels are the MenuManager's direct children. activeSelf counts a panel as shown even
		// when a parent is inactive. With no instance, the list stays empty.
		if (menus != null)
			foreach (Transform panel in menus.transform)
				if (panel.gameObject.activeSelf) panels.Add(panel.name);
		lines.Add("panels: " + string.Join(", ", panels));
		lines.Add("texts:");

		var buttons = new List<string>();
		foreach (GameObject go in Engine.LiveObjects()) {
			if (!go.activeInHierarchy) continue;
			Text text = go.GetComponent<Text>();
			// An object carrying both a Text and a TextMeshProUGUI gives two lines.
			if (text != null && text.enabled) lines.Add("  " + go.name + ": " + Flat(text.text));
			TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
			if (tmp != null && tmp.enabled) lines.Add("  " + go.name + ": " + Flat(tmp.text));
			Button button = go.GetComponent<Button>();
			// Disabled buttons are left out; buttons that are enabled but not interactable are
			// listed with "(off)".
			if (button != null && button.enabled) buttons.Add(button.interactable ? go.name : go.name + " (off)");
		}
		lines.Add("buttons: " + string.Join(", ", buttons));
		lines.Add("gui:");
		foreach (string control in Engine.GuiControls) lines.Add("  " + Flat(control));
		return lines;
	}

	static string Flat(string s) {
		// Keeps each text on one output line: "A\nB" becomes "A / B", and null becomes empty.
		return s == null ? "" : s.Replace("\n", " / ");
	}
}
