// Stand-in for the Unity engine (UnityEngine): audio without a sound device — AudioClip (length from its samples),
// AudioSource with a playback clock advanced each frame, AudioListener.
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		AudioClip() { }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		/// <summary>Seconds: samples / frequency.</summary>
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
	}

	public class AudioSource : Behaviour {
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] float m_Time;

		public AudioClip clip { get => m_Clip; set { m_Clip = value; m_Playing = m_Paused = false; m_Time = 0f; } }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public float pitch { get => m_Pitch; set => m_Pitch = value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool isPlaying => m_Playing && !m_Paused;

		public void Play() {
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			m_Playing = m_Clip != null; m_Paused = false; m_Time = 0f;
		}
		public void Stop() { m_Playing = m_Paused = false; m_Time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void UnPause() => m_Paused = false;

		/// <summary>Advances the clock at the pitch's rate: a clip that does not loop stops at its end.</summary>
		internal void Tick(float dt) {
			if (!isPlaying) return;
			m_Time += dt * Math.Abs(m_Pitch);
			float len = m_Clip != null ? m_Clip.length : 0f;
			if (m_Time < len) return;
			if (m_Loop && len > 0f) m_Time %= len; else Stop();
		}
	}

	/// <summary>Only its type is used (to leave it out of a component copy); nothing is heard here.</summary>
	public class AudioListener : Behaviour { }
}
