// Stand-in for the Unity engine (UnityEngine): Animator and Animation record the state they play; an Animator
// fires the animation events the host added to a state (Engine.AddAnimationEvent) as its play time passes them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Animator : Behaviour {
		[Serializable]
		internal class StateEvent { public string state; public float time; public string function; }

		[SerializeField] internal List<StateEvent> m_Events = new List<StateEvent>();
		[SerializeField] float m_Speed = 1f;
		[NonSerialized] string m_State;
		[NonSerialized] float m_StateTime;

		public float speed { get => m_Speed; set => m_Speed = value; }
		public void Play(string stateName) { m_State = stateName; m_StateTime = 0f; }

		/// <summary>Advances the state's clock; each event whose time falls in [before, after) is sent once.</summary>
		internal void Tick(float dt) {
			if (m_State == null) return;
			string state = m_State;
			float from = m_StateTime;
			m_StateTime += dt * m_Speed;
			foreach (StateEvent e in m_Events.ToArray()) {
				if (e.state != state || e.time < from || e.time >= m_StateTime) continue;
				gameObject.SendMessage(e.function);
				if (this == null || m_State != state || m_StateTime < from) break;
			}
		}
	}

	/// <summary>The legacy animation component: remembers the clip it plays.</summary>
	public class Animation : Behaviour {
		[NonSerialized] string m_Playing;
		public bool Play(string animation) { m_Playing = animation; return true; }
		public bool isPlaying => m_Playing != null && isActiveAndEnabled;
	}
}
