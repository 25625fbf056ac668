/*
 * Every builder goes through Node, which makes a named GameObject. When a parent is given, Node
 * attaches it with SetParent(parent, false), so its local position, rotation and scale are kept
 * rather than adjusted to hold its world pose.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Small builders for the repeated shapes of the scenes' UI. Each makes an active GameObject of
/// that name under the parent and returns its component.
/// </summary>
public static class Ui {
	public static GameObject Node(string name, Transform parent = null) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static GameObject Panel(Transform parent, string name, bool active = true) {
		var go = Node(name, parent);
		go.AddComponent<Image>();
		// Panel is the only builder that can leave its object inactive.
		go.SetActive(active);
		return go;
	}

	public static Image Image(Transform parent, string name) {
		return Node(name, parent).AddComponent<Image>();
	}

	public static Text Text(Transform parent, string name, string text = "") {
		var t = Node(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static TextMeshProUGUI Tmp(Transform parent, string name, string text = "") {
		var t = Node(name, parent).AddComponent<TextMeshProUGUI>();
		t.text = text;
		return t;
	}

	public static Button Button(Transform parent, string name, UnityAction onClick, string label = null) {
		var go = Node(name, parent);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		// A null onClick adds no listener and a null label adds no text child, so callers can wire
		// both later.
		if (onClick != null) b.onClick.AddListener(onClick);
		if (label != null) Text(go.transform, name + "Label", label);
		return b;
	}

	public static Slider Slider(Transform parent, string name, float value = 0f) {
		var s = Node(name, parent).AddComponent<Slider>();
		// The range is always 0 to 1, whatever value is passed.
		s.minValue = 0f;
		s.maxValue = 1f;
		s.value = value;
		return s;
	}
}
