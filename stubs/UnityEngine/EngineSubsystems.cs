// Stand-in for the Unity engine (UnityEngine): the host-only part of Engine for physics, animation and audio —
// animation events, and the hooks that step physics, animators and audio clocks.
using System.Collections.Generic;

namespace UnityEngine {
	public static partial class Engine {
		/// <summary>Makes the animator send `function` to its GameObject when `state` has played for `time` seconds.</summary>
		public static void AddAnimationEvent(Animator animator, string state, float time, string function) =>
			animator.m_Events.Add(new Animator.StateEvent { state = state, time = time, function = function });

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void HookSubsystems() {
			FixedStepped += Physics.Step;
			FrameTicked += TickAnimationAndAudio;
			Resetting += () => { Physics.Clear(); Shader.Clear(); UnityEngine.GUI.Clear(); };
		}

		static void TickAnimationAndAudio() {
			var animators = new List<Animator>();
			var sources = new List<AudioSource>();
			foreach (Object o in FindAll(typeof(Behaviour))) {
				if (o is Animator a) animators.Add(a);
				else if (o is AudioSource s) sources.Add(s);
			}
			foreach (Animator a in animators) if (a != null && a.isActiveAndEnabled) a.Tick(Time.deltaTime);
			foreach (AudioSource s in sources) if (s != null && s.isActiveAndEnabled) s.Tick(Time.unscaledDeltaTime);
		}
	}
}
