/*
 * Plays sound effects and music from a list of AudioEvent definitions, looked up by id, on a fixed
 * pool of AudioSource components that the persistent singleton creates once. One-shot effects take
 * the first idle source out of MaxAudioSources, looped effects take one of two loop sources, and
 * music plays on the first of two music sources. Volume and mute settings come from the
 * GameSettings DataTable through DataManager. Their change handlers rescale each source by the
 * initialVolume stored when it was triggered. Update drives a timed music fade or duck set up by
 * StartMusicFade. TriggerMusic cancels any fade and can chain a linked event after its clip ends.
 */
using UnityEngine;
using System.Collections;
using IXTADOR.Core.Data;
using IXTADOR.Core;
using System.Collections.Generic;

namespace IXTADOR.Core.Audio
{
	public class AudioManager : MonoBehaviour
	{
		/// <summary>
		/// Keeps the event's own volume next to the pooled source, so the settings handlers can set
		/// source.volume to initialVolume times the current setting without compounding earlier
		/// scaling.
		/// </summary>
		public class EBAudioSource
		{
			public AudioSource source;
			public float initialVolume;
		};

		/// <summary>
		/// Runtime state for one AudioEvent. bucketIndex is the next clip for sequential playback,
		/// or the last pick for no-repeat playback, and it starts at 0 when the lookup is built.
		/// </summary>
		public class AudioInst
		{
			public AudioEvent dataRef;
			public int bucketIndex;

			/// <summary>
			/// Draws random indices until one differs from the last pick, up to twice the clip
			/// count; with 3 clips and a last index of 1, it makes at most 6 draws. If every draw
			/// matches, as with a single clip, it steps to the next index modulo the count, which
			/// for one clip gives 0 again.
			/// </summary>
			public int RandomNoRepeat()
			{
				int playIndex = 0;
				bool bGood = false;
				int tgtLen = dataRef.audioClips.Length;
				int maxTries = tgtLen*2;
				do 
				{
					playIndex = Random.Range(0, tgtLen);
					if( playIndex != bucketIndex )
					{
						bGood = true;
						bucketIndex = playIndex;
					}
					maxTries--;
				} while( !bGood && maxTries > 0 );
				
				if( !bGood )
				{
					bucketIndex++;
					bucketIndex %= tgtLen;
				}

				return bucketIndex;
			}
		};

		/// <summary>
		/// Read only in Prepare, so it must be set before Awake; changing it later does not resize
		/// the one-shot pool.
		/// </summary>
		public int MaxAudioSources = 16;
		
		private static AudioManager _instance;
		/// <summary>
		/// Finds an existing manager in the scene on first use, or else instantiates the
		/// _AudioManager prefab from Resources, which must carry an AudioManager component.
		/// </summary>
		public static AudioManager Instance
		{
			get {
				if(_instance == null)
				{
					_instance = (AudioManager)FindObjectOfType(typeof(AudioManager));
					if(_instance == null)
					{
						GameObject obj = Resources.Load("_AudioManager", typeof(GameObject)) as GameObject;
						GameObject inst = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
						_instance = inst.GetComponent<AudioManager>();
					}
				}

				return _instance;
			}
		}

		public AudioEvent[] audioEventsRef;

		private EBAudioSource[] audioOneShot;
		private EBAudioSource[] audioLoops;
		private EBAudioSource[] musicLoops;

		private Dictionary<string, AudioInst> audioEvents;
		
		/// <summary>
		/// Fade state shared by StartMusicFade, Update and AdjustMusicVolume: FadeDuration counts
		/// down the seconds left, FadeTo is the target volume, FadeDirection is the signed span to
		/// cover, and FadeTime is the seconds over which that span is spread.
		/// </summary>
		private float FadeDuration = 0;
		private float FadeTime = 0;
		private float FadeTo = 0;
		private float FadeDirection = 0;
		/// <summary>
		/// When true, the end of FadeDuration starts a 0.1-second fade back to the settings music
		/// volume instead of snapping to FadeTo.
		/// </summary>
		private bool MusicIsDuckingForTime = false;
		/// <summary>
		/// The pending chained event for the current track; it is stopped whenever new music is
		/// triggered, so an older chain cannot replace the new track.
		/// </summary>
		private Coroutine MusicLoopCoroutine;
		
		private DataTable m_GameSettings;
		/// <summary>
		/// Fetched from DataManager on first use and cached after that.
		/// </summary>
		private DataTable gameSettings {
			get{ 
				if( m_GameSettings == null )
				{
					m_GameSettings = DataManager.Instance.GetTableByName("GameSettings");
				}
				return m_GameSettings;
			}
		}

		private DataVar<bool> musicMuted;
		private DataVar<bool> sfxMuted;
		private DataVar<float> musicVolume;
		private DataVar<float> sfxVolume;

		/// <summary>
		/// Only the instance returned by Instance survives scene loads and builds the pools; any
		/// other copy destroys itself, so Prepare runs once for the session object.
		/// </summary>
		void Awake()
		{
			if( Instance == this )
			{
				DontDestroyOnLoad( gameObject );
				Prepare();
			}
			else
			{
				Destroy( gameObject );
				return;
			}
		}

		void Prepare()
		{
            PrepareAudioEventDict();

            audioOneShot = new EBAudioSource[ MaxAudioSources ];
			for( int i = 0; i < audioOneShot.Length; i++ )
			{
				audioOneShot[i] = new EBAudioSource();
				audioOneShot[i].source = gameObject.AddComponent<AudioSource>();
			}

			// Two loop channels, so TriggerLoopedSFX returns null while both are playing.
			audioLoops = new EBAudioSource[ 2 ];
			for( int i = 0; i < audioLoops.Length; i++ )
			{
				audioLoops[i] = new EBAudioSource();
				audioLoops[i].source = gameObject.AddComponent<AudioSource>();
			}

			// Only musicLoops[0] is ever given a clip here, but the mute and volume handlers and
			// MusicStop walk both entries.
			musicLoops = new EBAudioSource[ 2 ];
			for( int i = 0; i < musicLoops.Length; i++ )
			{
				musicLoops[i] = new EBAudioSource();
				musicLoops[i].source = gameObject.AddComponent<AudioSource>();
			}
		}

		private void PrepareAudioEventDict()
		{
			audioEvents = new Dictionary<string, AudioInst>();
			foreach( AudioEvent ae in audioEventsRef )
			{
				AudioInst inst = new AudioInst();
				inst.dataRef = ae;
				inst.bucketIndex = 0;

				// Dictionary.Add throws on a repeated key, so each AudioEvent in audioEventsRef
				// needs a distinct id.
				audioEvents.Add(ae.id, inst);
			}

			// GetBool and GetFloat log and return null for a missing key, and the subscriptions
			// below would then throw, so GameSettings must define all four of these vars.
			musicMuted = gameSettings.GetBool("MUSICMuted");
			sfxMuted = gameSettings.GetBool("SFXMuted");
			musicVolume = gameSettings.GetFloat("MUSICVolume");
			sfxVolume = gameSettings.GetFloat("SFXVolume");
			
			// These handlers run on every Value assignment but not on Set without bNotify, so
			// values restored by DataTable.Load do not reach the sources through them.
			musicVolume.OnChanged += Handler_OnMusicVolumeChanged;
			musicMuted.OnChanged += Handler_OnMusicMuteStatusChanged;
			sfxVolume.OnChanged += Handler_OnSfxVolumeChanged;
			sfxMuted.OnChanged += Handler_OnSfxMuteStatusChanged;

		}
		
		/// <summary>
		/// Rescales each music source from its stored event volume, then reapplies the mute state
		/// so that a muted source stays paused.
		/// </summary>
		void Handler_OnMusicVolumeChanged( DataVar<float> vol )
		{
			for( int i = 0; i < musicLoops.Length; i++ )
			{
				if( musicLoops[i] == null )
					continue;

				musicLoops[i].source.volume = musicLoops[i].initialVolume * vol.Value;

				Handler_OnMusicMuteStatusChanged(musicMuted);
			}

		}
		
		/// <summary>
		/// Pauses rather than stops, so unmuting resumes the clip where it was; restoring the
		/// scaled volume also undoes the zero volume that TriggerMusic sets when music starts while
		/// muted.
		/// </summary>
		void Handler_OnMusicMuteStatusChanged( DataVar<bool> mute )
		{
			for( int i = 0; i < musicLoops.Length; i++ )
			{
				if( musicLoops[i] == null )
					continue;

				if( mute.Value )
				{
					musicLoops[i].source.Pause();
				}
				else
				{
					musicLoops[i].source.UnPause();
					musicLoops[i].source.volume = musicLoops[i].initialVolume * musicVolume.Value;
				}
			}

		}
		
		/// <summary>
		/// Only the two loop sources are rescaled; one-shots keep the volume they started with.
		/// </summary>
		void Handler_OnSfxVolumeChanged( DataVar<float> vol )
		{
			for( int i = 0; i < audioLoops.Length; i++ )
			{
				if( audioLoops[i] == null && audioLoops[i].source != null )
					continue;
				
				audioLoops[i].source.volume = audioLoops[i].initialVolume * vol.Value;

				Handler_OnSfxMuteStatusChanged(sfxMuted);
			}

		}
		
		/// <summary>
		/// Acts on looped effects only; while sfxMuted is true, new one-shots and loops are refused
		/// at trigger time instead.
		/// </summary>
		void Handler_OnSfxMuteStatusChanged( DataVar<bool> mute )
		{
			for( int i = 0; i < audioLoops.Length; i++ )
			{
				if( audioLoops[i] == null && audioLoops[i].source != null )
					continue;
				
				if( mute.Value )
				{
					audioLoops[i].source.Pause();
				}
				else
				{
					audioLoops[i].source.UnPause();
				}
			}
		}
		
		/// <summary>
		/// Plays an event on an idle loop channel and returns its AudioSource so the caller can
		/// stop it. It returns null when effects are muted, when both channels are busy, or when
		/// neither id plus suffix nor id names an event. Whether it really loops comes from the
		/// event's loops flag.
		/// </summary>
		public AudioSource TriggerLoopedSFX( string id, string suffix )
		{
			if( audioLoops[0] == null )
			{
				return null;
			}
			
			if ( sfxMuted.Value )
				return null;
			
			EBAudioSource loopSrc = GetFreeAudioLoopChannel();
			if( loopSrc == null )
				return null;

			AudioInst aInst = null;
			// A non-empty suffix first tries the variant id plus suffix: id "Step" with suffix
			// "_Wood" looks up "Step_Wood" and falls back to "Step" if that is absent.
			if( string.IsNullOrEmpty(suffix) == false )
			{
				string altId = id+suffix;
				if( audioEvents.TryGetValue(altId, out aInst) )
				{
					id = altId;
				}
			}
			
			if( aInst == null )
			{
				audioEvents.TryGetValue(id, out aInst);
			}
			
			if( aInst != null )
			{
				AudioEvent ae = aInst.dataRef;
				// The single audioClip is used when audioClips is null or empty; otherwise the
				// playback rule picks a clip from the array.
				AudioClip ac = ae.audioClip;
				int clipCount = 0;
				if( ae.audioClips != null )
				{
					clipCount = ae.audioClips.Length;
				}
				
				if( clipCount > 0 )
				{
					switch( ae.playbackRule )
					{
					// None and any unlisted rule pick uniformly at random, the same as Random.
					case eRandomType.None:
					default:
					{
						int playIndex = Random.Range( 0, clipCount );
						ac = ae.audioClips[playIndex];
					}
						break;
						
					case eRandomType.Random:
					{
						int playIndex = Random.Range( 0, clipCount );
						ac = ae.audioClips[playIndex];
					}
						break;

					// Plays bucketIndex, then advances it with wraparound, so 3 clips play in the
					// order 0, 1, 2, 0.
					case eRandomType.Sequentially:
					{
						ac = ae.audioClips[aInst.bucketIndex];
						aInst.bucketIndex++;
						aInst.bucketIndex %= clipCount;
					}
                        break;

					case eRandomType.RandomNoRepeat:
					{
						int playIndex = aInst.RandomNoRepeat();
						ac = ae.audioClips[playIndex];
					}
						break;
					}
				}
				
				loopSrc.source.clip = ac;
				// The unscaled event volume is stored so that later settings changes can rescale
				// from it.
				loopSrc.initialVolume = ae.volume;
				loopSrc.source.volume = loopSrc.initialVolume * sfxVolume.Value;
				loopSrc.source.pitch = ae.pitch;
				loopSrc.source.loop = ae.loops;
				loopSrc.source.Play();
				
				return loopSrc.source;
			}
			
			return null;
		}

		/// <summary>
		/// Each frame of an active fade steps the volume and counts FadeDuration down. When it runs
		/// out, a duck restarts as a short fade back to the settings volume; otherwise the volume
		/// snaps to FadeTo.
		/// </summary>
		void Update()
		{
			if( FadeDuration > 0 )
			{
				AdjustMusicVolume( Time.deltaTime );
				
				FadeDuration -= Time.deltaTime;
				if( FadeDuration <= 0 )
				{
					if( MusicIsDuckingForTime )
					{
						// Passes duck as false, so the return fade ends with a snap instead of
						// ducking again. Its 0.2-second duration exceeds its 0.1-second fade time,
						// so the target is reached before the fade ends.
						StartMusicFade(0.2f, GetMusicVolume(), 0.1f, false);						
					}
					else
					{
						musicLoops[0].source.volume = FadeTo;
					}
				}
			}
		}
		
		/// <summary>
		/// The volume that settings give the current track, based on its stored event volume; mute
		/// is not taken into account.
		/// </summary>
		public float GetMusicVolume()
		{
			if( musicLoops[0] != null )
			{
				return musicLoops[0].initialVolume * musicVolume.Value;
			}
			
			return 0;
		}

		/// <summary>
		/// FadeDirection is the span from the music's current volume to fadeTo, so each step moves
		/// towards the target, up or down.
		/// </summary>
		public void StartMusicFade( float duration, float fadeTo, float fadeTime, bool duck )
		{
			if( musicLoops[0] != null )
			{
				float currVol = musicLoops[0].source.volume;
				if( fadeTo > currVol  )
				{
					FadeDirection = (fadeTo - currVol);
				}
				else
				{
					FadeDirection = (fadeTo - currVol);
				}
			}

			FadeDuration = duration;
			FadeTo = fadeTo;
			FadeTime = fadeTime;
			MusicIsDuckingForTime = duck;
		}

		public void AdjustMusicVolume( float frameTime )
		{
			if( musicLoops[0] != null && musicLoops[0].source.isPlaying )
			{
				// Moves FadeDirection/FadeTime per second and clamps at FadeTo. Going from 1.0 to
				// 0.2 with FadeTime 0.5 gives a direction of -0.8, so at 60 fps each frame
				// subtracts about 0.0267 and the volume reaches 0.2 after 0.5 seconds. A source
				// that is not playing is left unchanged while Update still counts down.
				float fromInc = (frameTime * FadeDirection)/FadeTime;
				
				musicLoops[0].source.volume += fromInc;

				if( FadeDirection > 0 )
				{
					if( musicLoops[0].source.volume > FadeTo )
					{
						musicLoops[0].source.volume = FadeTo;
					}
				}
				else if( FadeDirection < 0 )
				{
					if( musicLoops[0].source.volume < FadeTo )
					{
						musicLoops[0].source.volume = FadeTo;
					}
				}
			}
		}

		public void MusicStop()
		{
			for( int i = 0; i < musicLoops.Length; i++ )
			{
				if( musicLoops[i] != null && musicLoops[i].source.isPlaying )
				{
					musicLoops[i].source.Stop();
				}
			}
		}

		/// <summary>
		/// Replaces the track on musicLoops[0] with the event's single audioClip (the audioClips
		/// array is not used here), and cancels any pending chain and any fade. An unknown id does
		/// nothing.
		/// </summary>
		public void TriggerMusic( string id )
		{
			if (musicLoops == null)
			{
				return;
			}

			if( musicLoops[0] == null )
			{
				return;
			}

			AudioInst aInst = null;

			if( audioEvents.TryGetValue(id, out aInst) )
			{
				AudioEvent ae = aInst.dataRef;
				AudioClip ac = ae.audioClip;

				if( MusicLoopCoroutine != null )
				{
					StopCoroutine( MusicLoopCoroutine );
				}

				// The chain waits for the clip length at normal speed; pitch does not change how
				// long the wait is.
				if( ae.linkedEvent != null )
				{
					MusicLoopCoroutine = StartCoroutine( ChainedAudioEvent( ac, ae.linkedEvent ) );
				}

				musicLoops[0].source.clip = ac;
				musicLoops[0].source.pitch = ae.pitch;
				musicLoops[0].initialVolume = ae.volume;
				musicLoops[0].source.volume = musicLoops[0].initialVolume * musicVolume.Value;
				musicLoops[0].source.loop = ae.loops;
				musicLoops[0].source.Play();

				// Muted music still plays, at zero volume, so the unmute handler resumes it in
				// place.
				if( musicMuted.Value )
				{
					musicLoops[0].source.volume = 0f;
				}

				FadeDuration = 0;
			}
		}

		/// <summary>
		/// After the clip's length, it triggers the linked event as music if its style is MusicLoop
		/// and as a one-shot otherwise; a music target can chain further through its own
		/// linkedEvent.
		/// </summary>
		IEnumerator ChainedAudioEvent( AudioClip audioClip, AudioEvent ae )
		{
			yield return new WaitForSeconds(audioClip.length);
			
			if( ae.style == eAudioEventId.MusicLoop )
			{
				TriggerMusic( ae.id );
			}
			else
			{
				TriggerOneShot( ae.id );
			}
		}

		public void TriggerOneShot( string id )
		{
			TriggerOneShot( id, null );
		}
		
		/// <summary>
		/// Returns the first loop channel that is not playing; a paused channel counts as free,
		/// because isPlaying is false while it is paused.
		/// </summary>
		private EBAudioSource GetFreeAudioLoopChannel()
		{
			for( int i = 0; i < audioLoops.Length; i++ )
			{
				if( audioLoops[i].source.isPlaying )
					continue;
				
				return audioLoops[i];
			}
			
			return null;
		}

		/// <summary>
		/// Returns the first idle one-shot source, or null when all MaxAudioSources are busy, in
		/// which case the caller drops the sound.
		/// </summary>
		private EBAudioSource GetFreeAudioChannel()
		{
			for( int i = 0; i < audioOneShot.Length; i++ )
			{
				if( audioOneShot[i].source.isPlaying )
					continue;

				return audioOneShot[i];
			}

			return null;
		}

		/// <summary>
		/// Uses the same lookup and clip choice as TriggerLoopedSFX, but on the one-shot pool, with
		/// looping forced off and nothing returned.
		/// </summary>
		public void TriggerOneShot( string id, string suffix )
		{
			if( sfxMuted.Value )
				return;

			EBAudioSource oneShotSrc = GetFreeAudioChannel();
			if( oneShotSrc == null )
				return;

			AudioInst aInst = null;

			if( string.IsNullOrEmpty(suffix) == false )
			{
				string altId = id+suffix;
				if( audioEvents.TryGetValue(altId, out aInst) )
				{
					id = altId;
				}
			}

			if( aInst == null )
			{
				audioEvents.TryGetValue(id, out aInst);
			}

			if( aInst != null )
			{
				AudioEvent ae = aInst.dataRef;
				AudioClip ac = ae.audioClip;
				int clipCount = 0;
				if( ae.audioClips != null )
				{
					clipCount = ae.audioClips.Length;
				}

				if( clipCount > 0 )
				{
					switch( ae.playbackRule )
					{
						case eRandomType.None:
						default:
						{
							int playIndex = Random.Range( 0, clipCount );
							ac = ae.audioClips[playIndex];
						}
						break;

						case eRandomType.Random:
						{
							int playIndex = Random.Range( 0, clipCount );
							ac = ae.audioClips[playIndex];
						}
							break;

						case eRandomType.Sequentially:
						{
							ac = ae.audioClips[aInst.bucketIndex];
							aInst.bucketIndex++;
							aInst.bucketIndex %= clipCount;
						}
						break;

						case eRandomType.RandomNoRepeat:
						{
							int playIndex = aInst.RandomNoRepeat();
							ac = ae.audioClips[playIndex];
						}
							break;
					}
				}

				oneShotSrc.source.clip = ac;
				oneShotSrc.initialVolume = ae.volume;
				oneShotSrc.source.volume = oneShotSrc.initialVolume * sfxVolume.Value;
				oneShotSrc.source.pitch = ae.pitch;
				// One-shots ignore the event's loops flag, so every one-shot source becomes free
				// again once its clip ends.
				oneShotSrc.source.loop = false;
				oneShotSrc.source.Play();
			}
		}
	}
}
