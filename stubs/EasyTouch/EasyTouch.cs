// Stand-in for the EasyTouch input plug-in (HedgehogTeam.EasyTouch): touch events raised from the engine's pointer
// (mouse button 0 / one touch) by a hidden EasyTouch object made on first subscription.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch {
	public class Gesture {
		/// <summary>The pointer's movement since the previous frame, in pixels.</summary>
		public Vector2 deltaPosition;
		/// <summary>The direction of the whole drag (on touch up).</summary>
		public EasyTouch.SwipeDirection swipe;
	}

	public class EasyTouch : MonoBehaviour {
		public enum SwipeDirection { None, Left, Right, Up, Down }

		/// <summary>A drag shorter than this many pixels is no swipe.</summary>
		const float SwipeThreshold = 20f;

		static Action<Gesture> touchStart, touchDown, touchUp;
		static EasyTouch instance;

		static EasyTouch() { Engine.Resetting += () => { touchStart = touchDown = touchUp = null; instance = null; }; }

		public static event Action<Gesture> On_TouchStart { add { Ensure(); touchStart += value; } remove { touchStart -= value; } }
		public static event Action<Gesture> On_TouchDown { add { Ensure(); touchDown += value; } remove { touchDown -= value; } }
		public static event Action<Gesture> On_TouchUp { add { Ensure(); touchUp += value; } remove { touchUp -= value; } }

		static void Ensure() {
			if (instance != null) return;
			GameObject go = new GameObject("EasyTouch");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<EasyTouch>();
		}

		[NonSerialized] bool touching;
		[NonSerialized] Vector2 startPosition, lastPosition;

		void Update() {
			Vector2 position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) {
				touching = true;
				startPosition = lastPosition = position;
				Raise(touchStart, new Gesture());
			} else if (touching && Input.GetMouseButton(0)) {
				Raise(touchDown, new Gesture { deltaPosition = position - lastPosition });
				lastPosition = position;
			}
			if (touching && Input.GetMouseButtonUp(0)) {
				touching = false;
				Raise(touchUp, new Gesture { deltaPosition = position - lastPosition, swipe = Direction(position - startPosition) });
			}
		}

		static SwipeDirection Direction(Vector2 drag) {
			if (drag.magnitude < SwipeThreshold) return SwipeDirection.None;
			if (Mathf.Abs(drag.x) >= Mathf.Abs(drag.y)) return drag.x < 0 ? SwipeDirection.Left : SwipeDirection.Right;
			return drag.y < 0 ? SwipeDirection.Down : SwipeDirection.Up;
		}

		static void Raise(Action<Gesture> handlers, Gesture gesture) { if (handlers != null) handlers(gesture); }
	}
}
