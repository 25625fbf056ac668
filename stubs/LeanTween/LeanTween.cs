// Stand-in for the LeanTween tweening library: tweens of scale, alpha and z rotation run over the frames by a
// hidden LeanTween object, with eases, delay, from value and completion.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This stub has only three eases, while LeanTween's own LeanTweenType has many more, such as
/// easeInQuad and easeOutBounce.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeInOutQuad }

public class LTDescr {
	internal GameObject target;
	internal Func<Vector3> read;
	internal Action<Vector3> write;
	internal Vector3 from, to;
	internal float time, delay, elapsed;
	internal bool hasFrom, started, done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float seconds) { delay = seconds; return this; }
	public LTDescr setFrom(float value) { from = new Vector3(value, value, value); hasFrom = true; return this; }
	public LTDescr setOnComplete(Action action) { onComplete = action; return this; }

	internal float Eased(float t) {
		switch (ease) {
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
			default: return t;
		}
	}
}

public class LeanTween : MonoBehaviour {
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween instance;

	static LeanTween() { Engine.Resetting += () => { tweens.Clear(); instance = null; }; }

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
		Transform t = gameObject.transform;
		return Add(gameObject, () => t.localScale, v => t.localScale = v, to, time);
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) {
		return Add(canvasGroup.gameObject, () => Vector3.one * canvasGroup.alpha, v => canvasGroup.alpha = v.x, Vector3.one * to, time);
	}

	/// <summary>Fades the alpha of the object's UI graphic.</summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time) {
		Graphic g = gameObject.GetComponent<Graphic>();
		return Add(gameObject, () => Vector3.one * (g != null ? g.color.a : 0f),
			v => { if (g != null) { Color c = g.color; c.a = v.x; g.color = c; } }, Vector3.one * to, time);
	}

	/// <summary>Turns the object's local z rotation (degrees).</summary>
	public static LTDescr rotateZ(GameObject gameObject, float to, float time) {
		Transform t = gameObject.transform;
		return Add(gameObject, () => Vector3.one * t.localEulerAngles.z,
			v => { Vector3 e = t.localEulerAngles; t.localEulerAngles = new Vector3(e.x, e.y, v.x); }, Vector3.one * to, time);
	}

	/// <summary>Stops every tween of the object, without completing them.</summary>
	public static void cancel(GameObject gameObject) {
		foreach (LTDescr d in tweens) if (d.target == gameObject) d.done = true;
		tweens.RemoveAll(d => d.done);
	}

	static LTDescr Add(GameObject target, Func<Vector3> read, Action<Vector3> write, Vector3 to, float time) {
		if (instance == null) {
			GameObject go = new GameObject("LeanTween");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<LeanTween>();
		}
		LTDescr d = new LTDescr { target = target, read = read, write = write, to = to, time = time };
		tweens.Add(d);
		return d;
	}

	void Update() {
		float dt = Time.deltaTime;
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.done) continue;
			if (d.target == null) { d.done = true; continue; }
			d.elapsed += dt;
			if (d.elapsed < d.delay) continue;
			if (!d.started) {
				d.started = true;
				if (!d.hasFrom) d.from = d.read();
			}
			float t = d.time <= 0f ? 1f : Mathf.Clamp01((d.elapsed - d.delay) / d.time);
			d.write(d.from + (d.to - d.from) * d.Eased(t));
			if (t >= 1f) {
				d.done = true;
				if (d.onComplete != null) d.onComplete();
			}
		}
		tweens.RemoveAll(d => d.done);
	}
}
