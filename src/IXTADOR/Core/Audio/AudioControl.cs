/*
 * Defines a design-time audio event asset and a component that asks the AudioManager singleton to
 * play music by the referenced event's id each time the component is enabled. With no event
 * assigned, nothing is triggered.
 */
using UnityEngine;

namespace IXTADOR.Core.Audio
{
    // This allows inspector generation and design time config.
    public class AudioEvent : ScriptableObject
    {
        public string id;

        public eAudioEventId style;
        public AudioClip audioClip;
        public eRandomType playbackRule;

        [Range(0.0f, 1.0f)]
        public float volume = 0.25f;

        [Range(0.0f, 2.0f)]
        public float pitch = 1.0f;

        public AudioClip[] audioClips;

        public bool loops;
        public bool enabled = true;
        public AudioEvent linkedEvent;
    }

    public class AudioControl : MonoBehaviour
    {
        public AudioEvent audioEventRef;

        /// <summary>
        /// This runs on every enable, so re-enabling the object triggers the music again.
        /// </summary>
        void OnEnable()
        {
            MusicEvent();
        }

        public void MusicEvent()
        {
            if(audioEventRef != null)
            {
                AudioManager.Instance.TriggerMusic(audioEventRef.id);
            }
        }
    }

}
