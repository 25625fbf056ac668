/*
 * Drives the player's motorcycle and rider along a scrolling GameTrack, following the shared
 * GameGlobals.Instance.state. Each FixedUpdate calls Process, which resets the rider on Init and
 * then runs the menu, normal or wipeout logic. It then moves the Rigidbody through
 * UpdateRideState, whose vertical sub-state machine handles ramp take-off, airtime and landing.
 * Normal driving combines a string-keyed speed sub-state for boosts and slowdowns with input, the
 * first-time tutorial and raycast-checked lane changes. Trigger and collision callbacks turn
 * pickups into boosts, ramp jumps or collectables, and obstacles into helmet saves or a wipeout
 * whose timeline ends in SetGameOver.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IXTADOR;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.Menus;
using IXTADOR.Core.Audio;
using Oblebex;
using Colorful;
using IXTADOR.SceneColliders;

namespace IXTADOR.Lanrirex
{
	public class PlayerControl : MonoBehaviour
	{
		/// <summary>
		/// Used both as the length of the downward ground probe and as the start height of the
		/// downward curb ray in SetLane, so that ray sweeps from y = 10 down to y = 0.
		/// </summary>
		const float			MAX_RAYCAST_LENGTH = 10.0f;

		/// <summary>
		/// Found under m_PlayerObj in Start. UpdateRideState copies its pose onto this transform
		/// every physics step, so its position is the one that counts.
		/// </summary>
		private Rigidbody	playerRB;

		/// <summary>
		/// Runtime objects and gameplay prefabs
		/// </summary>
		public Transform 	artContainer;
		/// <summary>
		/// Parent of the rider instance while it rides, and of obstacle impact effects, which then
		/// move with the bike.
		/// </summary>
		public Transform 	ridingParent;
		/// <summary>
		/// Rebuilt by CreateRider from the selected avatar's gameplayPrefab. Any previous instance
		/// is destroyed first, and OnDestroy destroys the current one.
		/// </summary>
		public GameObject 	riderInst;
		/// <summary>
		/// Helmet worn by the rider, parented under a head bone and hidden until protection reaches
		/// 1 or more. HelmetSkin copies its mesh and material onto the thrown helmet.
		/// </summary>
		public GameObject 	riderAttachmentInst;
		public Animator 	riderAnimator;

		public Material 	roadMaterial;

		[Header("Configured by GameGlobals:")]
		public float 		speed;

		public float 		speedTarget;
		/// <summary>
		/// Total seconds of the wipeout timeline. WipedOut splits it at 1/12, 1/6 and 1/3 into its
		/// camera and time-scale phases.
		/// </summary>
		public float 		wipeoutMaxDuration;
		/// <summary>
		/// Kept in -1..1 by SetLane. lane * laneSpacing gives the world z of that lane.
		/// </summary>
		public int 			lane;
		/// <summary>
		/// Both are z sources for UpdatePlayerArtPosition. It eases the art from start toward
		/// target and then overwrites start with the eased point, so each step covers a fixed share
		/// of the remaining gap.
		/// </summary>
		private Vector3 	startLanePos;
		private Vector3 	tgtLanePos;

		/// <summary>
		/// Base speed times the boost factor, eased in over time. It is handed to the track and
		/// published to GameGlobals.Instance.speed at the end of every Process call.
		/// </summary>
		public float 		actualSpeed;
		/// <summary>
		/// Zeroed in WipeoutBegin and advanced in WipedOut; once it passes wipeoutMaxDuration the
		/// run ends.
		/// </summary>
		public float 		wipeoutTimer;

		/// <summary>
		/// Counts only while bHitIndicator is set; it is zeroed when a helmet save opens the
		/// window.
		/// </summary>
		private float 		hitIndicationTimer;
		[Range(0.25f, 2.0f)]
		public float 		hitIndicatorDuration = 1f;
		/// <summary>
		/// True for hitIndicatorDuration seconds after a helmet save. While it is set, further
		/// damaging obstacles are knocked away at no cost.
		/// </summary>
		bool  				bHitIndicator;

		/// <summary>
		/// Tutorial flag as it stood when the run began. UpdateBestedPreviousResults uses it so a
		/// run that started in the tutorial never plays the new-record cue, even after the flag
		/// clears mid-run.
		/// </summary>
		private bool 		bWasFtueAtGameStart=false;
		/// <summary>
		/// 0 none, 1 pulling a wheelie, 2 holding it, 3 leaving it. BikeAnimState maps these to
		/// bike clips, SetBikeAnim uses them to filter clips, and LaunchRider uses them to scale
		/// the crash launch.
		/// </summary>
		private int			wheelyActiveState;

		/// <summary>
		/// Game Runtime status variables
		/// </summary>
		public GameTrack 	m_gameTrack;
		/// <summary>
		/// Root that holds the player Rigidbody. CheesyJumpStart does nothing if it is unset.
		/// </summary>
		public GameObject 	m_PlayerObj;

		/// <summary>
		/// SetRiderLocation keeps these two opposite: the bike rig is active while riding, and the
		/// dynamic rig (capsule or ragdoll) is active after a crash.
		/// </summary>
		public GameObject playerOnBike;
		public GameObject playerDynamic;
		public Animation bikeAnimation;

		public AudioEvent   engineLoop;
		/// <summary>
		/// Non-null exactly while the engine loop plays. PlayEngine uses null as the "not playing"
		/// marker, so repeated start calls do not stack loops.
		/// </summary>
		public AudioSource  engineLoopAudioSource;

		public bool 		bTaxiHack;

		/// <summary>
		/// The "protection" int in GameGlobalTable, counting helmets. Above 0, the next damaging
		/// obstacle is absorbed instead of causing a wipeout.
		/// </summary>
		private DataVar<int>	protectionVar;

		DataTable 				m_UIDataTable;
		DataTable 				m_GameSettings;
		DataTable 				m_GameStats;

		public Camera 		cameraRTT;
		public GameObject 	helmetVfxPrefab;
		public GameObject 	boostVfxPrefab;
		public GameObject 	impactVfxPrefab;
		public GameObject	wipeoutVfxPrefab;
		public GameObject 	skidVfxPrefab;

		public GameObject[] explodingPartsPrefabs;
		public bool 		bSaveSnapshotOnCrash;
		/// <summary>
		/// Only the first element is used, by Snapshot.
		/// </summary>
		public KodakMoment[] polaroids;

		/// <summary>
		/// Snapshot waits one of these delays, picked at random, before capturing.
		/// </summary>
		public float[] 		snapshotTimes = new float[] { 0f, .1f, 1f, 3f };
		/// <summary>
		/// ResetRider copies its local pose onto the player, and UpdateRideState eases the
		/// Rigidbody's x back toward its world x every step.
		/// </summary>
		public Transform 	playerStartPos;

		bool 				bApplicationQuit;

		/// <summary>
		/// Zero, so every run and every reset starts without a helmet.
		/// </summary>
		const int 			INITIAL_HELMET_COUNT = 0;

		/// <summary>
		/// All three table properties look the table up by name on first read and cache it. A null
		/// result is not cached, so the lookup repeats on every read until it succeeds.
		/// </summary>
		public DataTable 	UIDataTable
		{
			get 
			{
				if (m_UIDataTable == null)
				{
					m_UIDataTable = DataManager.Instance.GetTableByName("UIDisplayTable");
				}
				return m_UIDataTable;
			}
		}

		public DataTable GameSettings
		{
			get 
			{
				if (m_GameSettings == null)
				{
					m_GameSettings = DataManager.Instance.GetTableByName("GameSettings");
				}
				return m_GameSettings;
			}
		}

		public DataTable GameStats
		{
			get 
			{
				if (m_GameStats == null)
				{
					m_GameStats = DataManager.Instance.GetTableByName("GameStats");
				}
				return m_GameStats;
			}
		}

		/// Start Method
		/// <summary>
		/// One Time Initialization method called on game launch
		/// </summary>
		void Start ()
		{
			lane = 0;

			// Falls back to a scene search when no track was assigned in the inspector.
			if (m_gameTrack == null)
			{
				m_gameTrack = FindObjectOfType<GameTrack>();
			}

			// ResetRider, UpdateRideState and the jump code use playerRB without a null check, so
			// m_PlayerObj needs a Rigidbody in its hierarchy.
			playerRB 			= m_PlayerObj.GetComponentInChildren<Rigidbody>();

			// The next Process call sees Init, runs ResetRider, and moves on to Menus.
			GameGlobals.Instance.state = eGameState.Init;

			playerCamera.Reset();
		}

		/// <summary>
		/// Runs only from Process while the state is Init. It restores speeds from
		/// activeGameConfig, clears the gas and booster values, stops all rigid-body motion,
		/// rebuilds the selected avatar and restarts the engine loop.
		/// </summary>
		private void ResetRider()
		{
			// Reset Data
			GameGlobals.Instance.GameGlobalTable.GetInt("gas_cans",			true).Set(0, false);
			GameGlobals.Instance.GameGlobalTable.GetBool("BUTTON_Booster",	true).Set(false, false);

			protectionVar = GameGlobals.Instance.GameGlobalTable.GetInt("protection", true);
			protectionVar.Value = INITIAL_HELMET_COUNT;

			speed = GameGlobals.Instance.activeGameConfig.initialSpeed;
			speedTarget = GameGlobals.Instance.activeGameConfig.initialTargetSpeed;
			wipeoutMaxDuration = GameGlobals.Instance.activeGameConfig.wipeoutMaxDuration;

			playerRB.velocity = new Vector3(0, 0, 0);
			playerRB.angularVelocity = new Vector3(0, 0, 0);
			// Leaves only rotation about z free, for AlignSurfaceContact to pitch the bike to
			// slopes, and stops physics from pushing the body along z, the lane axis set by
			// SetLane.
			playerRB.constraints = RigidbodyConstraints.FreezePositionZ |
									RigidbodyConstraints.FreezeRotationX |
									RigidbodyConstraints.FreezeRotationY;

			if (playerStartPos != null)
			{
				gameObject.transform.localPosition = playerStartPos.localPosition;
				gameObject.transform.localRotation = playerStartPos.localRotation;
			}

			// CreateRider wraps this index with a modulo over the avatar list.
			CreateRider(GameSettings.GetInt("AvatarSelection", true).Value);

			ShowRider();

			// Clears the jump bookkeeping so the first RecordJumpDistance of the next run does not
			// mix in a previous run's values.
			takeOffLocation = 0f;
			landedLocation = 0f;

			if(cameraRTT != null)
			{
				cameraRTT.enabled = true;
			}
			
			UIDataTable.GetBool("UI_DisplayBoostButton", true).Value = false;
			bHitIndicator = false;

			// Has no effect if the engine loop is already playing.
			PlayEngine(true);
		}

		/// <summary>
		/// Starts the looped engine sound only when an AudioEvent is assigned and no loop is
		/// running. Stopping stops and forgets the current source, so a later start creates a fresh
		/// one.
		/// </summary>
		public void PlayEngine(bool play)
		{
			if (play)
			{
				if (engineLoop != null && engineLoopAudioSource == null)
				{
					engineLoopAudioSource = AudioManager.Instance.TriggerLoopedSFX(engineLoop.id, null);
				}
			}
			else
			{
				if (engineLoopAudioSource != null)
				{
					engineLoopAudioSource.Stop();
					engineLoopAudioSource = null;
				}
			}
		}

		/// <summary>
		/// Used as a handler for the Application Manager's start new game event
		/// </summary>
		void OnStartNewGameHandler ()
		{
			// Resets the per-run tutorial progress, the distance and the one-per-run high-score
			// flag.
			pastBarrel = 0;

			GameGlobals.Instance.distance = 0f;
			bBestedDistanceNotifier = false;

			//-- Disable RTT camera
			if (cameraRTT != null)
				cameraRTT.enabled = false;

			// These four handlers are attached here for every new game and detached in
			// OnGameExitHandler (coins also in SetGameOver). -= removes a delegate built from the
			// same method on the same instance.
			GameGlobals.Instance.GameGlobalTable.GetInt("gas_cans", true).OnChanged += 
				new DataVar<int>.OnValueChangedDelegate(Handler_GasCansChanged);

			GameGlobals.Instance.GameGlobalTable.GetInt("coins", true).OnChanged += 
				new DataVar<int>.OnValueChangedDelegate(Handler_CoinsChanged);
			
			GameGlobals.Instance.GameGlobalTable.GetBool("BUTTON_Booster", true).OnChanged += 
				new DataVar<bool>.OnValueChangedDelegate(Handler_BoosterButton);

			GameGlobals.Instance.GameGlobalTable.GetInt("session_coins", true).Value = 0;
			GameGlobals.Instance.GameGlobalTable.GetInt("session_helmets", true).Value = 0;
			
			// The shared segment list starts empty for every run.
			GameGlobals.TrackSegmentList.Clear();

			protectionVar = GameGlobals.Instance.GameGlobalTable.GetInt("protection", true);
			protectionVar.OnChanged += new DataVar<int>.OnValueChangedDelegate(Handler_ProtectionChanged);
			protectionVar.Value = INITIAL_HELMET_COUNT;

			playerCamera.StartNewGame();

			playerInput.Initialize();   // forces input control reset

			// From the next Process call on, NormalDriving runs.
			GameGlobals.Instance.state = eGameState.Normal;

			hitIndicationTimer = 0f;
			bHitIndicator = false;

			DataVar<bool> ftueData = GameGlobals.Instance.GameGlobalTable.GetBool("first_time_user_experience", true);
			// On runs outside the tutorial, the track gets a marker at the previous best distance
			// so the player can see the record coming.
			bWasFtueAtGameStart = ftueData.Value;
			if (ftueData.Value == false)
			{
				m_gameTrack.DropPlayerMarker(GameGlobals.Instance.bestDistance);
			}

			// analytics event
			DataTable ui = DataManager.Instance.GetTableByName("UIDisplayTable");
			// Logs an analytics event with the current coin total and the avatar name, which
			// CreateRider wrote into the UI table.
			MULFlurry.LogEvent("StartPlay", new Dictionary<string, string> {
				{ "Coins",      GameGlobals.Instance.GameGlobalTable.GetInt("coins", true).Value.ToString() },
				{ "Character",  ui.GetString("UI_SelectionAvatarName", true).Value },
			});
		}

		/// <summary>
		/// Used as a handler for the Application Manager's exit game event
		/// </summary>
		void OnGameExitHandler()
		{
			// Undoes the subscriptions made for the run, then the GameGlobals, SHADERS and
			// avatar-selection ones. Because OnStartNewGameHandler is detached here, a later new
			// game reaches this component only after OnEnable subscribes again.
			GameGlobals.Instance.GameGlobalTable.GetInt("gas_cans", true).OnChanged -= 
				new DataVar<int>.OnValueChangedDelegate(Handler_GasCansChanged);

			GameGlobals.Instance.GameGlobalTable.GetInt("coins", true).OnChanged -= 
				new DataVar<int>.OnValueChangedDelegate(Handler_CoinsChanged);
			
			GameGlobals.Instance.GameGlobalTable.GetBool("BUTTON_Booster", true).OnChanged -= 
				new DataVar<bool>.OnValueChangedDelegate(Handler_BoosterButton);

			GameGlobals.Instance.GameGlobalTable.GetInt("protection", true).OnChanged -= 
				new DataVar<int>.OnValueChangedDelegate(Handler_ProtectionChanged);

			UnsubscribeGameEvents();
			UnsubscribeCharacterSelection();
			PlayEngine(false);

			GameGlobals.Instance.state = eGameState.GameOver;
		}

		/// <summary>
		/// The booster button and the ACTION01 input share one path: a boost built from the
		/// config's buttonBoostData.
		/// </summary>
		void Handler_BoosterButton (DataVar<bool> dataVar)
		{
			ApplyBoostAction();
		}

		void ApplyBoostAction()
		{
			ApplyBoostData(GameGlobals.Instance.activeGameConfig.buttonBoostData);
		}

		/// <summary>
		/// Plays the coin pickup sound with the avatar's audio suffix on every change to the coin
		/// count.
		/// </summary>
		void Handler_CoinsChanged(DataVar<int> dataVar)
		{
			AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Pickup_Coin", avatarSel.audioEventSuffix);
		}

		/// <summary>
		/// Caps gas cans at 3 by writing the value back, then hides the boost button at 0 and shows
		/// it for any other count. Example: a change to 5 is set back to 3 and the button shows.
		/// </summary>
		void Handler_GasCansChanged(DataVar<int> dataVar)
		{
			if (dataVar.Value > 3) dataVar.Set(3, false);

			DataTable uiData = DataManager.Instance.GetTableByName("UIDisplayTable");
			DataVar<bool> boost = uiData.GetBool("UI_DisplayBoostButton", true);

			if (boost != null)
			{
				switch (dataVar.Value)
				{
					case 0:
						boost.Value = false;
						break;
							
					default:
						boost.Value = true;
						break;
				}
			}
		}
		
		/// <summary>
		/// Any value of 1 or more counts as a helmet pickup: stats and session counters go up, the
		/// helmet effect and sound play, helmet_on is set and the worn helmet shows. Going from 1
		/// to 2 counts again. At 0 only helmet_on is cleared; HelmetFlyoff hides the worn helmet.
		/// </summary>
		void Handler_ProtectionChanged(DataVar<int> dataVar)
		{
			if (dataVar.Value >= 1)
			{
				GameStats.GetInt("counter_helmets_collected", true).Value++;
				GameGlobals.Instance.GameGlobalTable.GetInt("session_helmets", true).Value++;
				StartProtectionVfx();
				AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Pickup_Helmet", avatarSel.audioEventSuffix);

				// helmet ui
				GameGlobals.Instance.GameGlobalTable.GetBool("helmet_on", true).Value = true;

				ShowRiderAttachment(true);
			}
			else
			{
				GameGlobals.Instance.GameGlobalTable.GetBool("helmet_on", true).Value = false;
			}
		}
		
		/// <summary>
		/// Toggling the SHADERS setting reapplies the camera effects for the current avatar.
		/// </summary>
		void Handler_ShadersChanged(DataVar<bool> dataVar)
		{
			AddCameraVFX(avatarSel.id);
		}

		void OnEnable()
		{
			/// Subscribe to new game to reset some values.
			SubscribeCharacterSelection();
			SubscribeGameEvents();
		}

		void OnApplicationQuit()
		{
			bApplicationQuit = true;
			UnsubscribeGameEvents();
		}
		
		/// <summary>
		/// Pairs with UnsubscribeGameEvents, which OnGameExitHandler, OnApplicationQuit and
		/// OnDestroy all call.
		/// </summary>
		void SubscribeGameEvents()
		{
			GameGlobals.Instance.OnStartNewGame += 	new GameGlobals.StartNewGameDelegate(OnStartNewGameHandler);
			GameGlobals.Instance.OnGameExit 	+= 	new GameGlobals.ExitGameDelegate(OnGameExitHandler);

			GameSettings.GetBool("SHADERS", true).OnChanged += Handler_ShadersChanged;
		}
		
		void UnsubscribeGameEvents()
		{
			GameGlobals.Instance.OnStartNewGame 	-= 	new GameGlobals.StartNewGameDelegate(OnStartNewGameHandler);
			GameGlobals.Instance.OnGameExit 		-= 	new GameGlobals.ExitGameDelegate(OnGameExitHandler);

			GameSettings.GetBool("SHADERS", true).OnChanged -= Handler_ShadersChanged;
		}

		void OnDisable()
		{
		}

		/// <summary>
		/// Drops every subscription, then destroys the effects and rider objects this component
		/// created, so none outlive it.
		/// </summary>
		void OnDestroy()
		{
			UnsubscribeCharacterSelection();
			UnsubscribeGameEvents();

			StopProtectionVfx();
			StopBoostVfx();

			if (riderInst != null)
			{
				GameObject.Destroy(riderInst);
				riderInst = null;
			}

			if (riderAttachmentInst != null)
			{
				GameObject.Destroy(riderAttachmentInst);
				riderAttachmentInst = null;	
			}
		}

		/// <summary>
		/// Caches the DataVar so UnsubscribeCharacterSelection detaches from the same object it
		/// attached to.
		/// </summary>
		public void SubscribeCharacterSelection()
		{
			dataVarAvatarSelection = GameSettings.GetInt("AvatarSelection", true);
			if (dataVarAvatarSelection == null)
			{
				MWLog.LogError("ERROR - FIX THIS");
			}
			else
			{
				dataVarAvatarSelection.OnChanged +=	Handle_OnCharacterChanged;
			}
		}

		public void UnsubscribeCharacterSelection()
		{
			if (dataVarAvatarSelection == null)
			{
				MWLog.LogError("ERROR - FIX THIS");

			}
			else
			{
				dataVarAvatarSelection.OnChanged -=	Handle_OnCharacterChanged;
			}
		}

		/// <summary>
		/// Wraps an out-of-range index to the other end of the avatar list: -1 becomes the last
		/// index, and Length becomes 0.
		/// </summary>
		public void Handle_OnCharacterChanged (DataVar<int> dataVar)
		{
			int characterIndex = dataVar.Value;

			// wrap to last avatar
			if (characterIndex < 0)
			{
				characterIndex = GameGlobals.Instance.avatars.Length - 1;
			}
			// wrap to first avatar
			else if (characterIndex >= GameGlobals.Instance.avatars.Length)
			{
				characterIndex = 0;
			}
		}

		void ShowRiderAttachment(bool bShow)
		{
			if (riderAttachmentInst != null)
			{
				riderAttachmentInst.SetActive(bShow);
			}
		}

		/// <summary>
		/// Spawns the prefab at the origin. If the result has a TrackTransform, it follows
		/// artContainer; without artContainer the TrackTransform is disabled and the effect stays
		/// where it spawned. Returns null for a null prefab, and the caller must Destroy the
		/// instance.
		/// </summary>
		GameObject StartTrackingVfx(GameObject vfxPrefab)
		{
			GameObject vfxGO = null;
			if (vfxPrefab != null)
			{
				vfxGO = GameObject.Instantiate(vfxPrefab, Vector3.zero, Quaternion.identity) as GameObject;

				TrackTransform tt = vfxGO.GetComponent<TrackTransform>();
				if (tt != null && artContainer != null)
				{
					tt.refTransform = artContainer;
				}
				else if (tt != null)
				{
					tt.enabled = false;
				}
			}

			return vfxGO;
		}

		void StartBoostVFX()
		{
			// Stopping first means a repeated boost never leaves an older pair of effects alive.
			// Two effects run: a shared one and one from the avatar.
			StopBoostVfx();
			boostVfxInst = StartTrackingVfx(boostVfxPrefab);
			boostVfxInst_Avatar = StartTrackingVfx(avatarSel.vfxBoostPrefab);
		}

		void StopBoostVfx()
		{
			if (boostVfxInst != null)
			{
				GameObject.Destroy(boostVfxInst);
				boostVfxInst = null;
			}
			if (boostVfxInst_Avatar != null)
			{
				GameObject.Destroy(boostVfxInst_Avatar);
				boostVfxInst_Avatar = null;
			}
		}

		/// <summary>
		/// Stops any running helmet effect first, so a second helmet pickup keeps a single
		/// instance.
		/// </summary>
		void StartProtectionVfx()
		{
			StopProtectionVfx();
			protectionVfxInst = StartTrackingVfx(helmetVfxPrefab);
		}

		void StopProtectionVfx()
		{
			if (protectionVfxInst != null)
			{
				GameObject.Destroy(protectionVfxInst);
				protectionVfxInst = null;
			}
		}

		/// <summary>
		/// Prefers the avatar's own impact effect, takes it from the CFX_SpawnSystem pool, and pins
		/// it at zero offset under ridingParent.
		/// </summary>
		void StartImpactObstacleVfx()
		{
			GameObject impactVfx;
			if (avatarSel.vfxImpactObstaclePrefab != null)
			{
				impactVfx = CFX_SpawnSystem.GetNextObject(avatarSel.vfxImpactObstaclePrefab, true);
			}
			else
			{
				impactVfx = CFX_SpawnSystem.GetNextObject(impactVfxPrefab, true);
			}
			impactVfx.transform.parent = ridingParent.transform;
			impactVfx.transform.localPosition = Vector3.zero;
			impactVfx.transform.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// Replaces the rider and helmet instances with those of the chosen avatar and applies the
		/// avatar's camera effects and road texture. Example of the index wrap: with 5 avatars, an
		/// id of 7 selects avatar 2.
		/// </summary>
		void CreateRider(int riderId)
		{
			if (riderInst != null)
			{
				GameObject.Destroy(riderInst);

			}
			if (riderAttachmentInst != null)
			{
				GameObject.Destroy(riderAttachmentInst);

			}
			riderId = riderId % GameGlobals.Instance.avatars.Length;
			avatarSel = GameGlobals.Instance.avatars[riderId];
			GameObject riderPrefab = avatarSel.gameplayPrefab;

			DataVar<string> avatarName = UIDataTable.GetString("UI_SelectionAvatarName", true);
			if (avatarName != null)
			{
				avatarName.Value = avatarSel.descriptionShort;
			}

			// Create the rider from a prefab in the settings
			riderInst = GameObject.Instantiate(riderPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			// Attach Rider Helmet if one exists
			if (avatarSel.helmetPrefab != null)
			{
				riderAttachmentInst = GameObject.Instantiate(avatarSel.helmetPrefab, Vector3.zero, Quaternion.identity) as GameObject;

				Transform t = null;
				// The first transform whose name contains "Head" gets the helmet. A transform
				// named exactly "helmetAttach" wins if present, because the second loop reparents
				// afterwards. Offset and rotation come from the helmet prefab's own transform.
				Transform[] trans = riderInst.GetComponentsInChildren<Transform>();

				for (int i = 0; i<trans.Length; i++)
				{
					t = trans[i];
					if (t.gameObject.name.Contains("Head"))
					{
						riderAttachmentInst.transform.SetParent(t);
						riderAttachmentInst.transform.localPosition = avatarSel.helmetPrefab.transform.localPosition;
						riderAttachmentInst.transform.localRotation = avatarSel.helmetPrefab.transform.localRotation;
						riderAttachmentInst.SetActive(false);
						break;
					}
				}

				for (int i = 0; i<trans.Length; i++)
				{
					t = trans[i];
					if (t.gameObject.name == "helmetAttach")
					{
						riderAttachmentInst.transform.SetParent(t);
						riderAttachmentInst.transform.localPosition = avatarSel.helmetPrefab.transform.localPosition;
						riderAttachmentInst.transform.localRotation = avatarSel.helmetPrefab.transform.localRotation;
						riderAttachmentInst.SetActive(false);
						break;
					}
				}
			}

			// Parents the rider under ridingParent before the prefab's local pose is applied
			// below, so that pose is relative to ridingParent.
			SetRiderLocation(true);

			riderInst.transform.localPosition = riderPrefab.transform.localPosition;
			riderInst.transform.localRotation = riderPrefab.transform.localRotation;

			// Also runs whenever the avatar changes, so the screen effects follow the rider.
			AddCameraVFX(avatarSel.id);
			
			if (avatarSel.roadTexture != null)
			{
				roadMaterial.SetTexture("_MainTex", avatarSel.roadTexture);
			}

		}

		/// <summary>
		/// Switches the rider between riding on the bike and being thrown. Off the bike, the
		/// animator stops, the rider's ragdoll child is enabled, and the rider moves under
		/// RiderRagdoll if it has one or RiderCapsule if not. RagdollTransform and RagdollTopRB are
		/// left pointing at what WipedOut and the crash camera follow.
		/// </summary>
		void SetRiderLocation(bool onBike)
		{
			if (playerOnBike != null)
			{
				playerOnBike.SetActive(onBike);
			}
			if (playerDynamic != null)
			{
				playerDynamic.SetActive(!onBike);
			}
			if (riderInst != null)
			{
				riderInst.GetComponent<Animator>().enabled = onBike;

				hasRagdoll = false;
				// Only direct children are checked, and only the first one tagged "ragdoll" is
				// used.
				foreach (Transform rt in riderInst.transform) {
					if (rt.CompareTag("ragdoll")) {
						rt.gameObject.SetActive(!onBike);
						RagdollTransform = rt.gameObject.transform;
						RagdollTopRB = rt.gameObject.GetComponent<Rigidbody>();
						hasRagdoll = true;
						break;
					}
				}

				if (onBike)
				{
					riderInst.transform.SetParent(ridingParent);
				} else {
					// Both containers are switched off first, so exactly one of them ends up
					// active for the thrown rider.
					if (playerDynamic != null)
					{
						Transform rigidbodyTransform = playerDynamic.transform.FindChild("RiderCapsule");
						if (rigidbodyTransform != null)
						{
							rigidbodyTransform.gameObject.SetActive(false);
						}
						Transform ragdollTransform = playerDynamic.transform.FindChild("RiderRagdoll");
						if (ragdollTransform != null)
						{
							ragdollTransform.gameObject.SetActive(false);
						}
						if (hasRagdoll && ragdollTransform != null)
						{
							riderInst.transform.SetParent(ragdollTransform);
							ragdollTransform.gameObject.SetActive(true);
						}
						else if (rigidbodyTransform != null)
						{
							riderInst.transform.SetParent(rigidbodyTransform);
							rigidbodyTransform.gameObject.SetActive(true);
							// A rider without a ragdoll flies as the capsule, which the wipeout follows.
							if (!hasRagdoll)
							{
								RagdollTransform = rigidbodyTransform;
								RagdollTopRB = rigidbodyTransform.GetComponent<Rigidbody>();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds, once, maps from avatar id to image effects found on Camera.main. Every call
		/// disables all of them and enables only the ones keyed to avatarID, and only while SHADERS
		/// is on. Effects added to the camera after the first call are never picked up.
		/// </summary>
		public void AddCameraVFX(string avatarID)
		{
			if (CameraVFX == null)
			{
				CameraVFX = new Dictionary<string, BaseEffect>();

				BaseEffect vfx = Camera.main.GetComponent<AnalogTV>();
				if( vfx != null )
				{
				    CameraVFX.Add("ID_AVATAR_08", vfx); // AnalogTV
				}				
				vfx = Camera.main.GetComponent<Pixelate>();
				if( vfx != null )
				{
				    CameraVFX.Add("ID_AVATAR_06", vfx); // Pixelate
				}				
				vfx = Camera.main.GetComponent<Blend>();
				if( vfx != null )
				{
				    CameraVFX.Add("ID_AVATAR_04", vfx); // Blend
				}				
				vfx = Camera.main.GetComponent<Convolution3x3>();
				if( vfx != null )
				{
				    CameraVFX.Add("ID_AVATAR_17", vfx); // Convolution3x3
				}				
				vfx = Camera.main.GetComponent<ComicBook>();
				if( vfx != null )
				{
				    CameraVFX.Add("ID_AVATAR_02", vfx); // ComicBook
				}				
				vfx = Camera.main.GetComponent<Wiggle>();
				if( vfx != null )
				{
				    CameraVFX.Add("ID_AVATAR_10", vfx); // Wiggle
				}				
			}

			if (CameraVFX2 == null)
			{
				CameraVFX2 = new Dictionary<string, LookupFilter3D>();

				LookupFilter3D vfx2 = Camera.main.GetComponent<LoFiPalette>();
				if( vfx2 != null )
				{
				    CameraVFX2.Add("ID_AVATAR_12", vfx2); // LoFiPalette
				}				
			}

			// Make sure everything is off before turning it back on
			foreach ( KeyValuePair<string, BaseEffect> entry in CameraVFX )
			{
				entry.Value.enabled = false;
			}
			foreach ( KeyValuePair<string, LookupFilter3D> entry in CameraVFX2 )
			{
				entry.Value.enabled = false;
			}

			// Turn on stuff if its enabled and should be on
			if (GameSettings.GetBool("SHADERS", true).Value == true)
			{
				if (CameraVFX.ContainsKey(avatarID))
				{
					BaseEffect vfx = CameraVFX[avatarID];
					if (vfx != null)	vfx.enabled = true;
				}
				if (CameraVFX2.ContainsKey(avatarID))
				{
					LookupFilter3D vfx = CameraVFX2[avatarID];
					if (vfx != null)	vfx.enabled = true;
				}
			}

			// Particles
			GameObject vfxGO = null;
			// Needs a scene object named CharacterParticles. Inactive children are included so a
			// disabled FallingSnow can be found and turned on; if several match, the last one
			// wins.
			Transform[] children = GameObject.Find("CharacterParticles").GetComponentsInChildren<Transform>(true);
			foreach(Transform child in children) {
				if (child.gameObject.name == "FallingSnow") {
					vfxGO = child.gameObject;
				}
			}

			// The snow shows only for one avatar id, and only with shaders on.
			if (vfxGO != null)
			{
				if ((avatarID == "ID_AVATAR_14") && (GameSettings.GetBool("SHADERS", true).Value == true))
				{
					vfxGO.SetActive(true);
				}
				else
				{
					vfxGO.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Moves multiplier back and forth between 0 and 1 by inc_amount per call: 100 calls up,
		/// then 100 down.
		/// </summary>
		void UpdateVFX()
		{
			if (direction)
			{
				multiplier += inc_amount;
					
				if (multiplier >= 1.0f )
				{
					multiplier = 1.0f;
					direction = false;
				}
			}
			else
			{
				multiplier -= inc_amount;
					
				if (multiplier <= 0.0f )
				{
					multiplier = 0.0f;
					direction = true;
				}
			}
		}

		void ShowRider()
		{
			SetRiderLocation(true);
		}

		/// <summary>
		/// Starts the crash visuals: a wipeout effect at the bike, the rider thrown as a physics
		/// body, bike parts scattered, the helmet thrown if still worn, and optionally a delayed
		/// snapshot.
		/// </summary>
		void LaunchRider()
		{
			GameObject pVFX = CFX_SpawnSystem.GetNextObject(wipeoutVfxPrefab, false);
			Vector3 impactPoint = transform.position; 

			// The effect sits 2 units toward -x and 1 unit up from the bike.
			impactPoint.x   += -2f;
			impactPoint.y += 1f;

			pVFX.transform.position = impactPoint;
			pVFX.transform.rotation = Quaternion.identity;
			pVFX.SetActive(true);
			SetRiderLocation(false);

			float forwardForce = 380f;
			float sideForce = 190f;
			// A crash during a wheelie throws harder: forward 380 becomes 475, and side 190
			// becomes 380.
			if(wheelyActiveState > 0)
			{
				forwardForce = forwardForce * 1.25f;
				sideForce = sideForce * 2f;
			}

			if (playerDynamic != null && riderInst != null)
			{
				// The body starts 1 unit above the top of the collider that was hit, recorded in
				// CollidedObjectHeight.
				Vector3 riderPos = riderInst.gameObject.transform.localPosition;
				riderPos.y = CollidedObjectHeight + 1f;
				
				// Picks the first Rigidbody on an active object under playerDynamic, which after
				// SetRiderLocation(false) is the enabled capsule or ragdoll.
				Rigidbody riderRB = playerDynamic.GetComponentInChildren<Rigidbody>();
				if (riderRB != null)
				{
					riderRB.gameObject.transform.localPosition = riderPos;
					riderRB.gameObject.transform.localRotation = riderInst.transform.localRotation;
					riderRB.gameObject.transform.Rotate(UnityEngine.Random.onUnitSphere * 360f);
					// Random impulses between 60% and 100% of the up force and 80% and 100% of the
					// side force; normally 228–380 up and 152–190 along +x.
					riderRB.AddForce(Vector3.up * UnityEngine.Random.Range(forwardForce * 0.6f, forwardForce), ForceMode.Impulse);
					riderRB.AddForce(Vector3.right * UnityEngine.Random.Range(sideForce * 0.8f, sideForce), ForceMode.Impulse);
				}

				// move it out of the way
				riderPos = Vector3.zero;
				// Resets the rider's pose inside its new parent. A rider without a ragdoll is also
				// dropped 1 unit down.
				if (!hasRagdoll)
				{
					riderPos.y = -1f;
				}
				riderInst.gameObject.transform.localPosition = riderPos;
				riderInst.gameObject.transform.localRotation = Quaternion.identity;
			}

			int numExplodingParts = explodingPartsPrefabs.Length;
			// Stops before the last element, because HelmetFlyoff uses the last prefab as the
			// thrown helmet. Null entries are skipped.
			for (int i = 0; i < numExplodingParts - 1; i++)
			{
				if (explodingPartsPrefabs[i] == null) continue;

				// Initial Position
				Vector3 position = explodingPartsPrefabs[i].transform.localPosition;

				// Create the instance
				GameObject obj = GameObject.Instantiate(explodingPartsPrefabs[i], impactPoint + position, Quaternion.identity) as GameObject;

				float _rx = UnityEngine.Random.Range(-3f, 3f);
				float _ry = UnityEngine.Random.Range(10f, 80f);

				obj.transform.Rotate(0, _rx, _ry);

				// Get Rigidbody
				Rigidbody rb = obj.GetComponent<Rigidbody>();
				rb.AddForce(Vector3.up * UnityEngine.Random.Range(4f, 8f), ForceMode.Impulse);
				rb.AddForce(Vector3.right * UnityEngine.Random.Range(1f, 16f), ForceMode.Impulse);
				rb.AddRelativeTorque(UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(200f, 500f), ForceMode.Impulse);
			}

			// A collision wipeout happens only at zero protection, but a chaser wipeout can happen
			// while protected, and then the helmet flies off too.
			if (protectionVar.Value > 0)
			{
				HelmetFlyoff(gameObject.transform.position);
			}

			if (bSaveSnapshotOnCrash)
			{
				// Stopping by name first leaves at most one pending snapshot per crash.
				StopCoroutine("Snapshot");
				StartCoroutine("Snapshot");
			}
		}

		IEnumerator Snapshot()
		{
			// Waits one delay picked at random from snapshotTimes, then one physics step before
			// capturing.
			yield return new WaitForSeconds(RandomUtil.RandomItem<float>(snapshotTimes));

			if (polaroids.Length > 0)
			{
				yield return new WaitForFixedUpdate();
				polaroids[0].TakeSnapshot();
			}
		}

		/// <summary>
		/// Throws a helmet with physics from pos, replacing any helmet still in flight along with
		/// its timer. It uses the last explodingPartsPrefabs entry, dressed by HelmetSkin, removes
		/// it after 2.5 s, and hides the worn helmet and its effect.
		/// </summary>
		void HelmetFlyoff(Vector3 pos)
		{
			if (killHelmetCoroutine != null)
			{
				StopCoroutine(killHelmetCoroutine);
				killHelmetCoroutine = null;
			}
			if (helmetInstance != null)
			{
				GameObject.Destroy(helmetInstance);
				helmetInstance = null;
			}

			// For now just fly a "helmet" out from the last part of the set. Not pretty, but works.
			int numExplodingParts = explodingPartsPrefabs.Length - 1;
			// The last array slot is the helmet, so the array needs at least one element.
			GameObject helmetPrefab = explodingPartsPrefabs[numExplodingParts];  

			// Initial Position
			Vector3 position = helmetPrefab.transform.localPosition;

			// Create the instance
			helmetInstance = GameObject.Instantiate(helmetPrefab, pos + position, Quaternion.identity) as GameObject;
			HelmetSkin(helmetInstance);

			// Get Rigidbody
			Rigidbody rb = helmetInstance.GetComponent<Rigidbody>();
			rb.AddForce(Vector3.up * UnityEngine.Random.Range(10f, 14f), ForceMode.Impulse);
			rb.AddForce(Vector3.left * UnityEngine.Random.Range(1f, 4f), ForceMode.Impulse);
			rb.AddRelativeTorque(UnityEngine.Random.onUnitSphere * 32f, ForceMode.Impulse);

			// The handle is kept so a newer flyoff can cancel this timer before it destroys the
			// wrong helmet.
			killHelmetCoroutine = StartCoroutine(KillHelmet());

			ShowRiderAttachment(false);
			StopProtectionVfx();
		}

		IEnumerator KillHelmet()
		{
			yield return new WaitForSeconds(2.5f);

			if (helmetInstance != null)
			{
				GameObject.Destroy(helmetInstance);
				helmetInstance = null;
			}
		}

		void HelmetSkin(GameObject helmetWithRB)
		{
			MeshRenderer mr = helmetWithRB.GetComponentInChildren<MeshRenderer>();
			MeshFilter mf = helmetWithRB.GetComponentInChildren<MeshFilter>();

			// An avatar without a helmet prefab wears no attachment, and the thrown helmet keeps its own look.
			if (mr != null && mf != null && riderAttachmentInst != null)
			{
				// The thrown helmet takes its mesh and material from the worn attachment, which
				// needs a renderer and a filter.
				MeshRenderer attMR = riderAttachmentInst.GetComponentInChildren<MeshRenderer>();
				MeshFilter attMF = riderAttachmentInst.GetComponentInChildren<MeshFilter>();

				// The shared properties reuse the worn helmet's assets rather than creating copies
				// for this renderer.
				mr.sharedMaterial = attMR.sharedMaterial;
				mf.sharedMesh = attMF.sharedMesh;
			}
		}

		void Update()
		{
		}

		/// <summary>
		/// Ends the hit window once hitIndicatorDuration seconds have passed since the save. This
		/// runs from FixedUpdate, where Time.deltaTime returns the fixed step, so the window is
		/// counted in physics steps.
		/// </summary>
		void ShowTookHitState()
		{
			if (bHitIndicator)
			{
				hitIndicationTimer += Time.deltaTime;
				if (hitIndicationTimer > hitIndicatorDuration)
				{
					bHitIndicator = false;
				}
			}
		}

		/// <summary>
		/// Process this instance. Called in the FixedUpdate Method
		/// </summary>
		void Process()
		{
			ShowTookHitState();

			switch (GameGlobals.Instance.state)
			{
				// Init lasts one step: reset, switch to Menus, and unmute music and effects.
				case eGameState.Init:
					ResetRider();
					GameGlobals.Instance.state = eGameState.Menus;

					// Start the game with sound on
					DataManager.Instance.GetTableByName("GameSettings").GetBool("MUSICMuted", true).Value = false;
					DataManager.Instance.GetTableByName("GameSettings").GetBool("SFXMuted", true).Value = false;
					break;
				case eGameState.Menus:
					MenusDriving();
					break;
				case eGameState.Normal:
					NormalDriving();
					break;
				case eGameState.Wipeout:
					WipedOut();
					break;
				case eGameState.GameOver:
					GameOver();
					break;

				// Default to Normal until other states are supported
				default:
					NormalDriving();
					break;
			}

			GameGlobals.Instance.speed = actualSpeed;
		}

		/// <summary>
		/// Fixed update for Physics
		/// </summary>
		void FixedUpdate ()
		{
			Process();

			// Process Physics movement
			switch (GameGlobals.Instance.state)
			{
				case eGameState.Init:
					break;
				case eGameState.Menus:
					UpdateRideState();
					break;
				case eGameState.Normal:
					UpdateRideState();
					break;
				case eGameState.Wipeout:
					UpdateRideState();
					break;
				case eGameState.GameOver:
					break;

				// Default to Normal until other states are supported
				default:
					UpdateRideState();
					break;
			}
		}

		/// <summary>
		/// Runs the vertical state machine first, then moves the Rigidbody and copies its pose onto
		/// this transform and the art.
		/// </summary>
		void UpdateRideState()
		{
			ProcessVerticality();

			Vector3 tgtPos = playerRB.position;
			// Eases x 10% of the way back to the start x each step. Example: at x = 2 with start
			// 0, the target is 1.8.
			tgtPos.x = Mathf.Lerp(tgtPos.x, playerStartPos.position.x, 0.1f);

			// A floor on height: anything below 0.45 is lifted to 0.5.
			if(tgtPos.y < 0.45f)
			{
				tgtPos.y = 0.50f;
			}

			// Move the player to the target position in a manner that can be effected by collisions etc.
			playerRB.MovePosition(tgtPos);

			/// Move the Player Art position towards the calculated route to align lanes.
			UpdatePlayerArtPosition();

			// Transfer the actual position of the Rigidbody to the player object holding this script
			gameObject.transform.localPosition = playerRB.position;
			gameObject.transform.localRotation = playerRB.rotation;
		}


		/// <summary>
		/// Scrolls the track at base speed behind the menus. It calls the track directly with
		/// false, unlike the private AdvanceTrack, which always passes true.
		/// </summary>
		void MenusDriving()
		{
			actualSpeed = speed;

			m_gameTrack.AdvanceTrack(actualSpeed, false);
		}

		/// <summary>
		/// Plays out the crash over wipeoutMaxDuration. Example with 6 s: nothing special until 0.5
		/// s; from 0.5 to 1 s the crash camera and slow motion start; while the body rises before 2
		/// s, time eases toward 0.5; after that it eases toward 1.25 and wipeout particles show.
		/// Past 6 s the game ends.
		/// </summary>
		void WipedOut()
		{
			StopBoostVfx();

			// fixedDeltaTime is scaled with timeScale below, so this timer counts game time, and
			// slow motion stretches the wipeout in real seconds.
			wipeoutTimer += Time.deltaTime;

			// Speed falls 5% of the remainder each step.
			actualSpeed = Mathf.Lerp(actualSpeed, 0f, 0.05f);
			AdvanceTrack(actualSpeed, false);

			if (wipeoutTimer < wipeoutMaxDuration / 12) {
			} else if (wipeoutTimer < wipeoutMaxDuration / 6) {
				// camType is a bit set: bit 1 for the crash camera and bit 2 for time scaling, so
				// camType 3 gets both.
				if ((camType & 1) > 0)
				{
					// Start the crash cam
					playerCamera.StartCrashCam(RagdollTransform);
				}
				// In this phase the timer is already past D/12, so the Min gives 1 and SmoothStep
				// yields 0.25 at once.
				if ((camType & 2) > 0)
				{
					// Slow down the clock during crash
					Time.timeScale = Mathf.SmoothStep(1f, .25f, Math.Min(1, wipeoutTimer/(wipeoutMaxDuration / 12)));
				}
			} else if (RagdollTopRB.velocity.y > 0 && wipeoutTimer < wipeoutMaxDuration / 3) {
				// Frame the character onscreen while travelling up
				if ((camType & 2) > 0)
				{
					// SmoothStep with t = 0.33 covers about 25% of the remaining gap each step
					// (0.33² × (3 − 0.66) ≈ 0.255).
					Time.timeScale = Mathf.SmoothStep(Time.timeScale, .5f, .33f);
				}
			} else {
				// Speed the clock back up
				if ((camType & 2) > 0)
				{
					Time.timeScale = Mathf.SmoothStep(Time.timeScale, 1.25f, .33f);
				}

				// Show crash particles
				if (avatarSel.vfxWipeoutPrefab != null)
				{
					// Taken from the pool again on every step of this last phase.
					pVFX_Avatar = CFX_SpawnSystem.GetNextObject(avatarSel.vfxWipeoutPrefab, false);
					pVFX_Avatar.SetActive(true);
				}
			}

			// Keeps the thrown body at y ≥ 0.05 so it cannot sink below the road.
			Vector3 tgtPos = RagdollTopRB.position;

			if(tgtPos.y < 0.05f)
			{
				tgtPos.y = 0.05f;
			}

			RagdollTopRB.MovePosition(tgtPos);

			if (pVFX_Avatar != null)
			{
				Vector3 playerPos = RagdollTopRB.gameObject.transform.position;
				playerPos += RagdollTopRB.gameObject.transform.up * 3f;

				pVFX_Avatar.transform.position = playerPos;
				pVFX_Avatar.transform.rotation = RagdollTopRB.gameObject.transform.rotation;
			}

			// Adjust the fixed timestep to conform to timescale
			Time.fixedDeltaTime = Time.timeScale * original_time_step;

			// Completely Done - drop back
			if (wipeoutTimer > wipeoutMaxDuration)
			{
				// Ends the run, then restores normal time and the fixed step captured in
				// WipeoutBegin, and releases the crash camera.
				SetGameOver();

				// Set timestep back to defaults
				Time.timeScale = 1f;
				Time.fixedDeltaTime = original_time_step;
				playerCamera.StopCrashCam();
			}
		}

		/// <summary>
		/// Ends the run: stops the track, saves data, shows the game-over menu, adds the run to the
		/// total distance, reports a record, and logs analytics including the crash segment.
		/// </summary>
		void SetGameOver ()
		{
			GameGlobals.Instance.GameGlobalTable.GetInt("coins", true).OnChanged -=
				new DataVar<int>.OnValueChangedDelegate(Handler_CoinsChanged);

			actualSpeed = 0f;
			AdvanceTrack(actualSpeed, false);

			GameGlobals.Instance.state = eGameState.GameOver;

			// Hides the thrown body that the crash camera followed.
			RagdollTransform.gameObject.SetActive(false);

			// Saves before the game-over menu opens.
			DataManager.Instance.Save();

			MenuManager.Instance.OnGameOver();

			GameGlobals.Instance.totalDistance += GameGlobals.Instance.distance;

			// Best Distance Leaderboard
			if (GameGlobals.Instance.distance >= GameGlobals.Instance.bestDistance && EBExternalGameServices.Instance != null)
			{
				// bestDistance is raised during the run by UpdateBestedPreviousResults, so on a
				// record run the two are equal and the >= test passes.
				EBExternalGameServices.Instance.ReportBestDistanceToLeaderboard(GameGlobals.Instance.bestDistance);
				EBExternalGameServices.Instance.CloudSave();
			}

			// Post results at Wipeout to Analytics
			MULFlurry.LogEvent("GameOver", new Dictionary<string, string>{
				{ "CoinsEarned",	GameGlobals.Instance.GameGlobalTable.GetInt("session_coins", 		true).Value.ToString() },
				{ "Distance",		GameGlobals.Instance.GameGlobalTable.GetFloat("distance", 			true).Value.ToString("F0") },
				{ "CrashedOn",		GameGlobals.Instance.GameGlobalTable.GetString("player_track_segment", 	true).Value.ToString() },
			});
		}
			
		void GameOver()
		{
		}

		/// <summary>
		/// Holds the speed sub-state as a string. Null or any unknown value falls to the default
		/// case in ProcessGroundState, which sets NORMAL_SPEED.
		/// </summary>
		string SubState_SpeedControl
		{
			get { return m_SpeedControlState; }
			set { m_SpeedControlState = value; }
		}

		string SubState_Vertical
		{
			get { return m_VerticalState; }
			set { m_VerticalState = value; }
		}

		/// <summary>
		/// The fixed step saved in WipeoutBegin. WipedOut scales from it and restores it when done.
		/// </summary>
		float original_time_step;

		string m_SpeedControlState;
		string m_VerticalState;
		bool boostActive = false;
		/// <summary>
		/// Seconds the current boost or slowdown lasts; it can grow when boosts stack.
		/// </summary>
		float boostMaxDuration = 2f;
		/// <summary>
		/// Above 1 means speed-up, below 1 slowdown, and 1 neutral. It multiplies base speed in
		/// ProcessAcceleration.
		/// </summary>
		float boostFactor = 1f;
		float boostTimer = 0f;
		float timeToAdjustedSpeed;
		float normalizedTimeToAdjustedSpeed = 1f;	// no adjustment under way: the speed follows its base
		/// <summary>
		/// Amount added to normalizedTimeToAdjustedSpeed per physics step; SetSpeedAdjustDuration
		/// sets it.
		/// </summary>
		float tSpeedAdjustDelta;
		/// <summary>
		/// Chosen by GetCamType; see the bit use in WipedOut.
		/// </summary>
		int camType;

		/// <summary>
		/// Returns boost state to neutral: factor 1, timer 0, 2 s default duration, inactive.
		/// </summary>
		void ResetBoost()
		{
			boostMaxDuration = 2f;
			boostTimer = 0f;
			boostFactor = 1f;
			boostActive = false;
		}

		void BoosterEngaged(Pickup pPickup)
		{
			ApplyBoostData(pPickup.data);
		}

		/// <summary>
		/// Starts or extends a speed change from a data table holding SpeedFactor and Duration.
		/// With cumulative time, a speed-up taken during a speed-up or during a slowdown adds its
		/// duration (2 + 3 = 5 s), and anything else replaces it. Otherwise the duration is
		/// replaced, and with renewal the timer restarts.
		/// </summary>
		private void ApplyBoostData(DataTable pData)
		{
			bool hasMultiBoost = GameGlobals.Instance.activeGameConfig.boostTimeIsCumulative;
			bool hasRefresher = GameGlobals.Instance.activeGameConfig.boostTimeIsRenewed;

			// Use this criteria to determine whether we should fire a boost
			bool bFireCondition = false;
			// If neither config option is on, a pickup taken while a boost is active is ignored
			// entirely.
			if (!boostActive) bFireCondition = true;
			if (hasMultiBoost) bFireCondition = true;
			if (hasRefresher) bFireCondition = true;

			if (bFireCondition)
			{
				// Set boost properties

				if (pData != null)
				{
					float oldBF = boostFactor;	// cache the current state before updating 

					boostFactor = pData.GetFloat("SpeedFactor", true).Value;
					float newDuration = pData.GetFloat("Duration", true).Value;
					
					if (hasMultiBoost)
					{
						if ((oldBF > 1f) && (boostFactor > 1f))
						{
							// Canister to Canister, and Booster to Booster add time
							boostMaxDuration += newDuration;
						}
						else if ((oldBF < 1f) && (boostFactor > 1f))
						{
							// Cooldown to Boosted, add time  
							boostMaxDuration += newDuration;
						}
						else
						{
							boostMaxDuration = newDuration;
						}
					}
					else
					{
						// Using the single boost methodology (i.e. don't add time, even renewable)
						boostMaxDuration = newDuration;

						if (hasRefresher)
						{
							boostTimer = 0f; // Reset Boost Timer
						}
					}
				}
				
				// A fresh boost starts its timer at 0. A stacked one keeps counting, now toward
				// the longer duration.
				if (!boostActive)
				{
					boostTimer = 0f;
				}

				boostActive = true;

				// A factor of exactly 1 marks the boost active but changes neither the sub-state
				// nor the boosting flag.
				if (boostFactor > 1f)
				{
					GameStats.GetInt("counter_boosters_taken", true).Value++;
					StartBoostVFX();
					SubState_SpeedControl = "START_SPEEDUP";
					AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Nitro", avatarSel.audioEventSuffix);

					GameGlobals.Instance.GameGlobalTable.GetBool("boosting", true).Value = true;
				}
				else if (boostFactor < 1f)
				{
					GameGlobals.Instance.GameGlobalTable.GetBool("boosting", true).Value = false;
					SubState_SpeedControl = "START_SLOWDOWN";
				}
			}
		}


		/// <summary>
		/// Advances the timer only while a boost is active, and reports true once it reaches
		/// boostMaxDuration (and every later call until reset).
		/// </summary>
		bool ProcessSpeedAdjustmentTimer()
		{
			if (boostActive == true)
			{
				boostTimer += Time.deltaTime;

				if (boostTimer >= boostMaxDuration)
				{
					// Initiate Speed Profile in Drive Control
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Assumes 60 physics steps per second. Example: 0.5 s gives a delta of 1/30, so the ease
		/// finishes after 30 steps; 0 finishes in one step.
		/// </summary>
		void SetSpeedAdjustDuration (float t)
		{
			timeToAdjustedSpeed = t;

			normalizedTimeToAdjustedSpeed = 0.0f; // start from the beginning every time
			if (t == 0.0f)
			{
				tSpeedAdjustDelta = 1f;
			}
			else
			{
				tSpeedAdjustDelta = 1f / (timeToAdjustedSpeed * 60f);
			}
		}

		void ProcessAcceleration()
		{
			// Example: secondsUntilMaxSpeed of 120 gives 1/7200, so each step closes that fraction
			// of the gap to maxTargetSpeed. The approach slows as the gap shrinks.
			float dSpeed = 1f / (GameGlobals.Instance.activeGameConfig.secondsUntilMaxSpeed * 60f);

			if (!GameGlobals.Instance.activeGameConfig.increaseSpeedWithTime)
			{
				dSpeed = 0;
			}

			// Each step moves speed a little toward maxTargetSpeed, so it builds up over time.
			speed = Mathf.Lerp(speed, GameGlobals.Instance.activeGameConfig.maxTargetSpeed, dSpeed);
			// Once normalizedTimeToAdjustedSpeed reaches 1, which is also its resting value,
			// actualSpeed equals boostedSpeed exactly, so outside an adjustment the bike tracks
			// base speed times factor.
			float basespeed = speed;
			float boostedSpeed = basespeed * boostFactor;

			normalizedTimeToAdjustedSpeed += tSpeedAdjustDelta;
			normalizedTimeToAdjustedSpeed = Mathf.Clamp(normalizedTimeToAdjustedSpeed, 0, 1f);

			// The blend weight itself grows each step. Example: with a 0.5 s adjustment, after 15
			// steps actualSpeed moves half of the remaining gap per step.
			actualSpeed = Mathf.Lerp(actualSpeed, boostedSpeed, normalizedTimeToAdjustedSpeed);

			if (engineLoopAudioSource != null)
			{
				if (boostFactor > 1.0f)
				{
					// During a speed-up the engine pitch rises from 1 to 2 along with the ease.
					engineLoopAudioSource.pitch = Mathf.Lerp(1.0f, 2.0f, normalizedTimeToAdjustedSpeed);
				}
				else
				{
					engineLoopAudioSource.pitch = 1.0f;
				}
			}
		}
		
		/// <summary>
		/// Updates speed, then steps the speed sub-state. A boost runs START_SPEEDUP → SPEEDUP →
		/// END_SPEEDUP → NORMAL_SPEED; a slowdown runs START_SLOWDOWN → SLOWDOWN → END_SLOWDOWN →
		/// NORMAL_SPEED. ApplyBoostData can jump into either start state at any time.
		/// </summary>
		void ProcessGroundState()
		{
			ProcessAcceleration();

			switch (SubState_SpeedControl)
			{
				case "":
				default:
					SubState_SpeedControl = "NORMAL_SPEED";
					break;

				case "NORMAL_SPEED":
					// animT counts time since the last bike clip started. The wheelie exit clip
					// gets 0.5 s before the bike returns to idle.
					animT += Time.deltaTime;

					if (wheelyActiveState == 3 && animT > 0.5f)
					{
						wheelyActiveState = 0;
						BikeAnimState();
					}
					break;

				case "START_SPEEDUP":
					ProcessSpeedAdjustmentTimer();

					// A boost taken while already holding a wheelie keeps state 2, so the pull
					// clip is not replayed.
					if(wheelyActiveState != 2)
					{
						wheelyActiveState = 1;
					}
					BikeAnimState();
					SetSpeedAdjustDuration(GameGlobals.Instance.activeGameConfig.boostAccelerationTime);
					SubState_SpeedControl = "SPEEDUP";
					break;

				case "SPEEDUP":
					wheelyActiveState = 2;
					if( ProcessSpeedAdjustmentTimer() == true)
					{
						SubState_SpeedControl = "END_SPEEDUP";
					}
					break;

				case "END_SPEEDUP":
					// Eases back to base over boostDecelerationTime, since ResetBoost returns the
					// factor to 1.
					SetSpeedAdjustDuration(GameGlobals.Instance.activeGameConfig.boostDecelerationTime);
					ResetBoost();
					wheelyActiveState = 3;
					BikeAnimState();
					StopBoostVfx();
					SubState_SpeedControl = "NORMAL_SPEED";

					break;

				case "START_SLOWDOWN":

					SetSpeedAdjustDuration(GameGlobals.Instance.activeGameConfig.slowAccelerationTime);

					BikeAnimState();

					SubState_SpeedControl = "SLOWDOWN";
					break;

				case "SLOWDOWN":
					if( ProcessSpeedAdjustmentTimer() == true)
					{
						SubState_SpeedControl = "END_SLOWDOWN";
					}
					break;

				case "END_SLOWDOWN":
					// No new ease duration is set here, so the return uses the progress left from
					// the slowdown. If that has reached 1, speed jumps back to base on the next
					// step.
					ResetBoost();
					BikeAnimState();
					SubState_SpeedControl = "NORMAL_SPEED";

					break;
			}
		}

		/// <summary>
		/// Always tells the track true, and checks for a new record only when asked.
		/// </summary>
		private void AdvanceTrack(float actualSpeed, bool bTestForRecord)
		{
			m_gameTrack.AdvanceTrack(actualSpeed, true);

			if (bTestForRecord)
			{
				UpdateBestedPreviousResults();
			}
		}

		/// <summary>
		/// Speed is updated before the track moves. The tutorial can hold the track at speed 0
		/// while its overlay waits, but the mapped action still runs afterwards, so the tutorial
		/// press also changes lane.
		/// </summary>
		void NormalDriving()
		{
			ProcessGroundState();

			playerInput.VirtualButtonTest(Input.mousePosition);

			string mappedAction = MapButtonInputToAction();
			
			if (UpdateFTUE(mappedAction))
			{
				AdvanceTrack(0, false);
			}
			else
			{
				AdvanceTrack(actualSpeed, true);
			}
			
			if (string.IsNullOrEmpty(mappedAction) == false)
			{
				switch (mappedAction)
				{
					case "ACTION01":
						ApplyBoostAction();
						break;
					case "UP":
						// Steering is allowed on the ground, and in the air only when the active
						// controls permit it. UP raises the lane number, DOWN lowers it.
						if (onGround == true || playerInput.activeControls.allowInAirSteer == true)
						{
							SetLane(lane + 1);	// lane increase
						}
						break;
					case "DOWN":
						if (onGround == true || playerInput.activeControls.allowInAirSteer == true)
						{
							SetLane(lane - 1);	// lane decrease
						}
						break;
					case "TOGGLE":
						playerCamera.NextCamera();
						break;
					case "RESET":
						GameGlobals.Instance.QuitGameToMenus();
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Later checks override earlier ones, so on a step where several are pressed, Down beats
		/// Up and Up beats Action01. Returns empty when nothing is pressed.
		/// </summary>
		string MapButtonInputToAction()
		{
			// remap action names
			string s = string.Empty;
			if (playerInput.PressedButton(eButtonFlags.Action01))	s = "ACTION01";
			if (playerInput.PressedButton(eButtonFlags.Up))		s = "UP";
			if (playerInput.PressedButton(eButtonFlags.Down))		s = "DOWN";
			return s;
		}

		int pastBarrel = 0;
		private Animator[] FTUEAnimation;
		/// <summary>
		/// Tutorial checkpoints in GameGlobals.distance units: first barrel, second barrel, end of
		/// tutorial.
		/// </summary>
		public float hardcodedBarrelDistanceCenter = 29f;
		public float hardcodedBarrelDistanceSides = 59f;
		public float hardcodedDistanceEndOfFTUE = 600f;
		private void ShowFTUEOverlay()
		{
			IXTADOR.Lanrirex.Menus.MenuManager.Instance.OverlayPanel("Overlay_FTUE_SWIPE", true);
			FTUEAnimation = IXTADOR.Lanrirex.Menus.MenuManager.Instance.GetPanelById("Overlay_FTUE_SWIPE").GetComponentsInChildren<Animator>();

			if (FTUEAnimation != null)
			{
				// In lane 1 the overlay animates a swipe right, and in any other lane a swipe
				// left.
				if(lane == 1)
					FTUEAnimation[0].Play("FTUE_Right");
				else
					FTUEAnimation[0].Play("FTUE_Left");
			}
		}

		private void HideFTUEOverlay()
		{
			if (FTUEAnimation != null)
				FTUEAnimation[0].Play("FTUE_Idle");
			IXTADOR.Lanrirex.Menus.MenuManager.Instance.OnRemoveOverlayClicked();
		}
		
		bool showFTUEAnimation = false;

		/// <summary>
		/// Runs the first-time tutorial and returns true while the track should stand still. At the
		/// first barrel (past 29), a rider in the center lane is stopped until UP or DOWN; a rider
		/// already off center passes. At the second (past 59), an off-center rider is stopped until
		/// steering toward the center. Past 600 the tutorial ends and distance and best distance
		/// reset to 0.
		/// </summary>
		private bool UpdateFTUE(string action)
		{
			DataVar<bool> ftueData = GameGlobals.Instance.GameGlobalTable.GetBool("first_time_user_experience", true);

			// Outside the tutorial this method always returns false.
			if (ftueData.Value == true)
			{
				if (GameGlobals.Instance.distance > hardcodedDistanceEndOfFTUE)
				{
					ftueData.Value = false;
					GameGlobals.Instance.distance = 0;
					GameGlobals.Instance.bestDistance = 0f;
					return false;
				}

				if (pastBarrel >=2)
				{
					return false;
				}

				// check if its time to pass a barrel
				if (!showFTUEAnimation)
				{
					// pastBarrel counts barrels handled: 0 before the first and 1 before the
					// second. At 2, the tutorial only waits for the end distance.
					if (pastBarrel == 0 && GameGlobals.Instance.distance > hardcodedBarrelDistanceCenter)
					{
						if (lane == 0)
						{
							showFTUEAnimation = true;
							ShowFTUEOverlay();
							return true;
						}
						else
						{
							pastBarrel++;
							return false;
						}
					}
					else if (pastBarrel == 1 && GameGlobals.Instance.distance > hardcodedBarrelDistanceSides)
					{
						// The second barrel sits in the side lanes, so only a rider off center
						// must be stopped and shown how to steer back.
						if (lane != 0)
						{
							showFTUEAnimation = true;
							ShowFTUEOverlay();
							return true;
						}
						else
						{
							pastBarrel++;
							return false;
						}
					}
				}
				else
				{
					if (action != null)
					{
						bool isValidButton = false;
						if (pastBarrel == 0)
						{
							if (action == "UP" || action == "DOWN")
							{
								isValidButton = true;
							}
						}
						else if (pastBarrel == 1)
						{
							// Only a press that moves toward the center counts: UP from lane -1 or
							// DOWN from lane 1.
							if (lane == -1 && action == "UP")
							{
								isValidButton = true;
								
							}
							else if (lane == 1 && action == "DOWN")
							{
								isValidButton = true;
							}
						}
						if (isValidButton)
						{
							showFTUEAnimation = false;
							HideFTUEOverlay();
							pastBarrel++;
							return false;
						}
					}

					// Without a valid press, the track stays stopped.
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Eases the art's z toward the target lane and copies it, with this transform's x, y and
		/// rotation, onto artContainer. Example: laneChangeTime 0.25 gives lerpT 1/15, so each step
		/// covers 1/15 of the remaining gap.
		/// </summary>
		void UpdatePlayerArtPosition()
		{
			Vector3 curPos = gameObject.transform.position;
			float lerpT = 1.0f / (GameGlobals.Instance.activeGameConfig.laneChangeTime * 60f);
			curPos.z = Mathf.Lerp(startLanePos.z, tgtLanePos.z, lerpT);

			startLanePos = curPos; // we are in flight now, so the old target position becomes the start

			if (artContainer != null)
			{
				artContainer.position = curPos;
				artContainer.rotation = gameObject.transform.rotation;
			}
		}

		float animT;
		public string currentBikeAnim;
		/// <summary>
		/// Picks the bike clip for the wheelie state, with idle for state 0.
		/// </summary>
		void BikeAnimState()
		{
			string boostAction = "idle";

			if(wheelyActiveState == 1)
			{
				boostAction = "pullWheely";
			}
			else if(wheelyActiveState == 2)
			{
				boostAction = "idleWheely";
			}
			else if(wheelyActiveState == 3)
			{
				boostAction = "idleWheelyExit";
			}

			SetBikeAnim(boostAction);
		}

		/// <summary>
		/// While a wheelie state is active, only clips whose names contain "Wheely" play, so lean
		/// and wobble requests are dropped. Playing a clip resets animT.
		/// </summary>
		void SetBikeAnim(string tgtAnim)
		{
			if (bikeAnimation != null)
			{
				if (wheelyActiveState > 0)
				{
					if (tgtAnim.Contains("Wheely"))
					{
						animT = 0f;
						currentBikeAnim = tgtAnim;
						bikeAnimation.Play(tgtAnim);
					}
				}
				else
				{
					animT = 0f;
					currentBikeAnim = tgtAnim;
					bikeAnimation.Play(tgtAnim);
				}
			}
		}

		void LeanLeftAnimation()
		{
			SetBikeAnim("leanLeft");
		}

		void LeanRightAnimation()
		{
			SetBikeAnim("leanRight");
		}
		void LeanLeftAnimationSaved()
		{
			SetBikeAnim("wobbleLeft");
		}

		void LeanRightAnimationSaved()
		{
			SetBikeAnim("wobbleRight");
		}

		RaycastHit raycastHit;
		Ray ray;
		/// <summary>
		/// Offsets for the lane-change rays: forward along x to the wheel tip, and up in y for the
		/// second front ray.
		/// </summary>
		public float WHEEL_TIP_RAYCAST = 1.0f;
		public float SAFE_FRONT_RAYCAST = 1.0f;
		/// <summary>
		/// Moves to the target lane when it is in -1..1 and the rays allow it, otherwise plays a
		/// blocked wobble. Out-of-range targets are clamped and blocked: below -1 leans right,
		/// above 1 leans left.
		/// </summary>
		void SetLane(int tgtLane)
		{
			// validate lane
			bool bMoveToLane = true;
			bool bBlockedMove = false;
			bool bLeanRight = false;
			bool bLeanLeft = false;
			Vector3 curPos = gameObject.transform.position;

			if (tgtLane < -1)
			{
				bBlockedMove = true;
				bLeanRight = true;
				bMoveToLane = false;
				tgtLane = -1;
			}
			else if (tgtLane > 1)
			{
				bBlockedMove = true;
				bLeanLeft = true;
				bMoveToLane = false;
				tgtLane = 1;
			}
			
			// flag for displacement along the y axis
			Vector3 tgtPos = curPos;

			if (bBlockedMove == false)
			{
				// Rays aim from the bike toward the target lane's z, up to one lane spacing long,
				// against RideSurface only.
				tgtPos.z = tgtLane * m_gameTrack.laneSpacing;
				Vector3 dir = tgtPos - curPos;
				ray.direction = dir.normalized;

				int layerMaskBit = 1 << LayerMask.NameToLayer("RideSurface");
				
				bool checkFrontSide = false;

				// TOP
				ray.origin = new Vector3(curPos.x + WHEEL_TIP_RAYCAST, curPos.y, curPos.z);

				// Low ray from the front wheel. A hit means something stands in the target lane.
				// Only with safeLaneChanges on does this enable the raised front check and the
				// curb lift below.
				if (Physics.Raycast(ray, out raycastHit, m_gameTrack.laneSpacing, layerMaskBit))
				{
					if (GameGlobals.Instance.activeControls.safeLaneChanges == true)
					{
						checkFrontSide = true; // we only need to check for the safe front if it returned true!!!
					}
				}


				// RIGHT  - MIDDLE
				ray.origin = new Vector3(curPos.x + WHEEL_TIP_RAYCAST, curPos.y + SAFE_FRONT_RAYCAST, curPos.z);
				// The same ray raised by SAFE_FRONT_RAYCAST. If it also hits, the obstacle is too
				// tall to climb and the move is blocked.
				if (checkFrontSide && Physics.Raycast(ray, out raycastHit, m_gameTrack.laneSpacing, layerMaskBit))
				{
					if (GameGlobals.Instance.activeControls.safeLaneChanges == true)
					{
						bMoveToLane = false;
						bBlockedMove = true;
					}
				}


				if(bMoveToLane) 
				{
					// MIDDLE
					ray.origin = new Vector3(curPos.x, curPos.y, curPos.z);

					// A hit from the bike's own center toward the lane blocks the move when
					// safeLaneChanges is on.
					if (Physics.Raycast(ray, out raycastHit, m_gameTrack.laneSpacing, layerMaskBit))
					{
						if (GameGlobals.Instance.activeControls.safeLaneChanges == true)
						{
							bMoveToLane = false;
							bBlockedMove = true;
						}
					}
				}

				// RIGHT  - CURB
				// DOWN 
				ray.origin = new Vector3(curPos.x + WHEEL_TIP_RAYCAST, MAX_RAYCAST_LENGTH, tgtPos.z);
				ray.direction = Vector3.down;

				// When the low front ray hit a climbable step, a ray cast down from y = 10 over
				// the target lane finds its top, and the target y is raised to 0.05 above it.
				if (bMoveToLane && checkFrontSide && Physics.Raycast(ray, out raycastHit, MAX_RAYCAST_LENGTH, layerMaskBit))
				{
					float yDiff = raycastHit.point.y - tgtPos.y;
					if (yDiff > 0.0f)
					{
						tgtPos.y = raycastHit.point.y + 0.05f;
					}
				}
			}

			// Sounds play only on the ground. A rising lane number plays the left lean, and a
			// falling one the right lean.
			if (bMoveToLane)
			{
				// lane testing
				if (bikeAnimation != null)
				{
					if (tgtLane > lane)
					{
						if (onGround)
						{
							AudioManager.Instance.TriggerOneShot("AUDIO_SFX_LaneChange", avatarSel.audioEventSuffix);
						}
						LeanLeftAnimation();
                    }
                    else if (tgtLane < lane)
					{
						if (onGround)
						{
							AudioManager.Instance.TriggerOneShot("AUDIO_SFX_LaneChange", avatarSel.audioEventSuffix);
						}
						LeanRightAnimation();
                    }

					// Restarts the skid trail on every real lane change on the ground, stopping
					// any trail still running.
					if (onGround == true && tgtLane != lane)
					{
						if (skids != null)
						{
							StopCoroutine(skids);
							skids = null;
						}
						
						skids = StartCoroutine ("SkidTrail");
					}
				}

				// Only a real change records the ease endpoints and moves the Rigidbody. The
				// target may carry a curb-raised y.
				if (tgtLane != lane)
				{
					lane = tgtLane;
					startLanePos = curPos;
					tgtLanePos = tgtPos;
					playerRB.MovePosition(tgtLanePos);
				}
			}
			else if (bBlockedMove == true)
			{
				if (bikeAnimation != null)
				{
					// A blocked move plays the wobble clip toward the side requested and a short
					// skid on the ground.
					if (tgtLane > lane || bLeanLeft)
					{
						if (onGround)
						{
							AudioManager.Instance.TriggerOneShot("AUDIO_SFX_LaneChangeStopped", avatarSel.audioEventSuffix);
						}
						LeanLeftAnimationSaved();
                    }
                    else if (tgtLane < lane || bLeanRight)
					{
						if (onGround)
						{
							AudioManager.Instance.TriggerOneShot("AUDIO_SFX_LaneChangeStopped", avatarSel.audioEventSuffix);
						}
						LeanRightAnimationSaved();
                    }

					if (onGround)
					{
						if (skids != null)
						{
							StopCoroutine(skids);
							skids = null;
						}
						skids = StartCoroutine ("SkidTrailShort");
					}
				}
			}
		}

		/// <summary>
		/// Handle of the running skid trail, kept so a new lane change can stop it first.
		/// </summary>
		Coroutine skids;

		IEnumerator SkidTrail()
		{
			// Frame rate = 60
			// For motorcycle speed is about 10*Time.fixedDelta;
			// I think we want 1/2" on the object for every skidVfxPrefab
			// For our units, then we want skid mark every 0.5*10*Time.fixedDelta seconds;
			// this works out to be 8 frames
			int cnt = 0;
			while (cnt < 8)
			{
				MakeSkidMarks(artContainer.position);
				yield return new WaitForFixedUpdate();
				cnt++;
			}
		}

		/// <summary>
		/// Six marks over six physics steps, for a blocked lane change.
		/// </summary>
		IEnumerator SkidTrailShort()
		{
			int cnt = 0;
			while (cnt < 6)
			{
				MakeSkidMarks(artContainer.position);
				yield return new WaitForFixedUpdate();
				cnt++;
			}
		}

		/// <summary>
		/// Takes a mark from the pool and places it at the art's z (the current lane), x = 0 and y
		/// = 0.1, with the prefab's rotation. Its scroller is given the track so the mark moves
		/// with the road.
		/// </summary>
		void MakeSkidMarks(Vector3 pos)
		{
			if (skidVfxPrefab != null)
			{
				GameObject next = PoolManager.Instance.Get(skidVfxPrefab);

				if (next != null)
				{
					next.SetActive(true);
					pos.x = 0f;
					pos.y = 0.1f;
					next.transform.localPosition = Vector3.zero;
					next.transform.position = pos;
					next.transform.rotation = skidVfxPrefab.transform.rotation;

					SceneElementScroller set = next.GetComponent<SceneElementScroller>();

					if (set != null)
					{
						set.gameTrack = m_gameTrack;
					}
				}
			}
		}

		/// <summary>
		/// Jumps with an upward impulse: sustainedUpForce when variable jump height is on,
		/// otherwise initialUpForce. It does nothing when jumps are unsupported or the player
		/// object is missing.
		/// </summary>
		void CheesyJumpStart()
		{
			// ignore is set in the game manager
			if (playerInput.activeControls.jumpSupported == false)
				return;

			if (m_PlayerObj == null)
				return;

			if (playerRB != null)
			{
				if (playerInput.activeControls.variableJumpHeight == true)
				{
					playerRB.AddForce(Vector3.up * GameGlobals.Instance.activeGameConfig.sustainedUpForce, ForceMode.Impulse);
				}
				else
				{
					playerRB.AddForce(Vector3.up * GameGlobals.Instance.activeGameConfig.initialUpForce, ForceMode.Impulse);
				}
			}
		}

		/// <summary>
		/// Arms a ramp jump once per pickup. The force defaults to the config's rampUpForce; a
		/// pickup with data uses its UpForce, or 23 when that value is absent. TAXIING fires the
		/// jump on its next step.
		/// </summary>
		void RampBoostEngaged(Pickup pPickup)
		{
			// should only fire once
			if (pPickup.bConsumed == false)
			{
				pPickup.bConsumed = true;

				rampBoostFired = true;
				rampUpForce = GameGlobals.Instance.activeGameConfig.rampUpForce;
				DataTable boostData = pPickup.data;

				if (boostData != null)
				{
					float localRampForce = 23.0f;
					DataVar<float> rampForce = boostData.GetFloat("UpForce", false);

					if (rampForce != null)
					{
						localRampForce = rampForce.Value;
					}
					rampUpForce = localRampForce;
				}
			}
		}

		void ApplyRampBoost()
		{
			// Zeroing motion first makes each ramp launch the same regardless of current speed or
			// spin.
			playerRB.velocity = Vector3.zero;
			playerRB.angularVelocity = Vector3.zero;

			playerRB.AddForce(Vector3.up * rampUpForce, ForceMode.Impulse);
			
			GameStats.GetInt("counter_ramps_taken", true).Value++;

			AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Motorcycle_RampJump", avatarSel.audioEventSuffix);
		}

		void RecordTakeoffPosition()
		{
			takeOffLocation = GameGlobals.Instance.distance;
		}
		
		void RecordLandingPosition()
		{
			landedLocation = GameGlobals.Instance.distance;
		}
		float takeOffLocation = 0f;
		/// <summary>
		/// Jump length in distance units, from the distance at take-off to the distance at landing.
		/// </summary>
		void RecordJumpDistance()
		{
			GameGlobals.Instance.lastJumpDistance = landedLocation - takeOffLocation;
		}
		float landedLocation = 0f;
		/// <summary>
		/// Called from DESCENDING when the ground is within heightOffGround. Clearing
		/// rampBoostFired drops any ramp armed in the air, so a landing never relaunches.
		/// </summary>
		void PlayerLanded()
		{
			onGround = true;

			rampBoostFired = false;
			RecordLandingPosition();
			RecordJumpDistance();

			playerRB.velocity = Vector3.zero;
			playerRB.angularVelocity = Vector3.zero;
		}

		private bool rampBoostFired;
		private float rampUpForce;

		public void DrawDebugRay(Ray ray, float length)
		{
			Vector3 rayVector = ray.direction * length;
			Debug.DrawRay(ray.origin, rayVector, Color.green);
		}

		public void DrawDebugCP(ContactPoint cp, float length)
		{
			Vector3 rayVector = cp.normal * length;
			Debug.DrawRay(cp.point, rayVector, Color.red);
		}

		RaycastHit 	groundContact;
		/// <summary>
		/// Keeps the distance of the last successful probe; a miss leaves it unchanged.
		/// </summary>
		float		distanceFromContact;
		/// <summary>
		/// Updated only for floor-like hits, and read by AlignSurfaceContact to tilt the bike.
		/// </summary>
		Vector3		contactNormal;

		public float heightOffGround;	// expected height in modeled space off the ground.

		/// <summary>
		/// Probes down for RideSurface. The normal is taken only if it is more vertical than
		/// horizontal along x and the hit lies within twice minDistance; with heightOffGround 0.5,
		/// that means within 1.
		/// </summary>
		void DetermineSurfaceContact(float minDistance)
		{
			Ray ray = new Ray(gameObject.transform.localPosition, Vector3.down);

			int layerMaskBit = 1 << LayerMask.NameToLayer("RideSurface");

			bool bDidHit = Physics.Raycast(ray, out groundContact, MAX_RAYCAST_LENGTH, layerMaskBit);

			if (bDidHit)
			{
				distanceFromContact = groundContact.distance;
				
				if ( Mathf.Abs(groundContact.normal.y) > Mathf.Abs(groundContact.normal.x) &&
				    	(groundContact.distance < minDistance * 2f))
				{
					contactNormal = groundContact.normal;
				}
			}
		}

		void AlignSurfaceContact()
		{
			Vector3 heading = playerRB.transform.up;
			// The rotation that carries the bike's current up onto the contact normal. Slerp then
			// moves 10% of the way there each step.
			Quaternion rotation = Quaternion.FromToRotation(heading, contactNormal);

			Quaternion startRot = playerRB.transform.rotation;
			
			playerRB.MoveRotation(Quaternion.Slerp(startRot, rotation, 0.1f));
		}

		/// <summary>
		/// Vertical flow: any unknown state becomes DESCENDING, DESCENDING lands into TOUCHDOWN,
		/// which becomes TAXIING, then TAKE_OFF when a ramp is armed, then AIRBORNE, then
		/// DESCENDING once falling.
		/// </summary>
		void ProcessVerticality()
		{
			// what state of jump are we in 
			switch (SubState_Vertical)
			{
				// Covers the initial null state too, after one ground probe.
				default:
				{
					// addresses a lift / step from the ground
					DetermineSurfaceContact(heightOffGround);
					
					SubState_Vertical = "DESCENDING";
				} break;
				
				// transition back to ground
				case "TOUCHDOWN":
				{
					// One aligning step, then riding on the ground.
					AlignSurfaceContact();
					
					SubState_Vertical = "TAXIING";
				} break;
				
				case "TAXIING":
				{
					DetermineSurfaceContact(heightOffGround);
					
					AlignSurfaceContact();
					
					// Ramps fire only from TAXIING, so the take-off happens on the step after the
					// pickup is handled.
					if (rampBoostFired)
					{
						ApplyRampBoost();
						
						onGround = false;
						
						SubState_Vertical = "TAKE_OFF";
					}
				} break;
				
				case "TAKE_OFF":
				{
					RecordTakeoffPosition();
					
					SubState_Vertical = "AIRBORNE";
				} break;
				
				case "AIRBORNE":
				{
					// level out once the climb slows down
					if (playerRB.velocity.y < 0.25f)
					{
						contactNormal = Vector3.up;
						AlignSurfaceContact();
					}

					// Any downward speed starts the landing checks.
					if (playerRB.velocity.y < 0f)
					{
						SubState_Vertical = "DESCENDING";	
					}
				} break;
				
				case "DESCENDING":
				{
					DetermineSurfaceContact(heightOffGround);
					
					// Landing needs the last probe's distance under heightOffGround. A missed
					// probe keeps an older distance.
					if (distanceFromContact < heightOffGround )
					{
						PlayerLanded();
						
						SubState_Vertical = "TOUCHDOWN";
					}
					
					AlignSurfaceContact();
				} break;
			}
		}
		
		/// <summary>
		/// State of UpdateVFX's back-and-forth value.
		/// </summary>
		private float inc_amount = .01f;
		private bool direction = true;
		private float multiplier;

		private GameObject mObstacleVFx;

		/// <summary>
		/// The one thrown helmet in flight; HelmetFlyoff replaces it and KillHelmet clears it.
		/// </summary>
		public GameObject helmetInstance;
		private GameObject boostVfxInst;
		private GameObject boostVfxInst_Avatar;
		private GameObject protectionVfxInst;

		bool hasRagdoll;

		/// <summary>
		/// What the crash camera follows and what WipedOut moves: the ragdoll root or, without one,
		/// the rider capsule. SetGameOver hides it.
		/// </summary>
		public Transform RagdollTransform;
		Rigidbody RagdollTopRB;
		
		/// <summary>
		/// Set by CreateRider. Sound and effect code reads its suffix and prefabs without null
		/// checks.
		/// </summary>
		private AvatarConfig avatarSel;

		private DataVar<int> dataVarAvatarSelection;
		
		private Dictionary<string, BaseEffect> CameraVFX;
		private Dictionary<string, LookupFilter3D> CameraVFX2;
		
		Ray BackWheel;

		/// <summary>
		/// Cleared when a ramp jump fires and set again on landing. It gates lane-change sounds,
		/// skids and ground-only steering.
		/// </summary>
		private bool onGround = true;

		private Coroutine killHelmetCoroutine;

		/// <summary>
		/// Makes the new-record cue play at most once per run.
		/// </summary>
		private bool bBestedDistanceNotifier = false;

		/// <summary>
		/// Top of the collider that caused the crash. LaunchRider starts the thrown body 1 unit
		/// above it.
		/// </summary>
		private float CollidedObjectHeight;

		private GameObject pVFX_Avatar;

		private PlayerInput m_PlayerInput;
		private PlayerCamera m_PlayerCamera;
		private PlayerPassengers m_PlayerPassengers;

		// ******************************************
		// Player Input
		// ******************************************
		
		public PlayerInput playerInput
		{
			get
			{
				// Looked up on this GameObject on first read and cached. A missing component is
				// looked up again on every read.
				if (m_PlayerInput == null)
				{
					m_PlayerInput = GetComponent<PlayerInput>();
				}
				return m_PlayerInput;
			}
		}
		
		public PlayerCamera playerCamera
		{
			get
			{
				if (m_PlayerCamera == null)
				{
					m_PlayerCamera = GetComponent<PlayerCamera>();
				}
				return m_PlayerCamera;
			}
		}

		public PlayerPassengers playerPassengers
		{
			get
			{
				if (m_PlayerPassengers == null)
				{
					m_PlayerPassengers = GetComponent<PlayerPassengers>();
				}
				return m_PlayerPassengers;
			}
		}

		/// <summary>
		/// Raises bestDistance live during a run outside the tutorial, and the first time per run
		/// that it does so, plays the record sound and shows the best-distance UI. Runs that began
		/// in the tutorial stay silent.
		/// </summary>
		private void UpdateBestedPreviousResults()
		{
			DataVar<bool> ftueData = GameGlobals.Instance.GameGlobalTable.GetBool("first_time_user_experience", true);

			if (GameGlobals.Instance.distance > GameGlobals.Instance.bestDistance && ftueData.Value == false)
			{
				GameGlobals.Instance.bestDistance = GameGlobals.Instance.distance;
				
				if (bBestedDistanceNotifier == false)
				{
					if (GameGlobals.Instance.bestDistance != 0 && bWasFtueAtGameStart==false) // we should have at least one play to get a best distance
					{
						AudioManager.Instance.TriggerOneShot("AUDIO_SFX_NewHighScore_Earned");
						bBestedDistanceNotifier = true;

						UIDataTable.GetBool("UI_DisplayBestDistance", true).Value = true;
					}
				}
			}
		}

		/// <summary>
		/// A helmet save: impact effect, sound and stat count, then the helmet flies off.
		/// </summary>
		private void ProcessPlayerRecoverableHit()
		{
			// Show a flash of the "inside" of the helmet
			StartImpactObstacleVfx();
			AudioManager.Instance.TriggerOneShot("AUDIO_SFX_TakeHelmetHit", avatarSel.audioEventSuffix);
			GameStats.GetInt("counter_helmet_saves", true).Value++;

			// Fly the helmet off
			HelmetFlyoff(gameObject.transform.position);
		}

		/// <summary>
		/// Starts the crash. The state becomes Wipeout before LaunchRider, the engine stops, the
		/// camera style is drawn, and the current fixed step is saved for WipedOut to scale.
		/// </summary>
		void WipeoutBegin()
		{
			AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Crashed", avatarSel.audioEventSuffix);

			wipeoutTimer = 0;
			GameGlobals.Instance.state = eGameState.Wipeout;

			LaunchRider();

			PlayEngine(false);

			GetCamType();

			original_time_step = Time.fixedDeltaTime;
		}

		/// <summary>
		/// Draws the crash camera style: below 0.5 none (50%), below 0.7 crash camera only (20%),
		/// below 0.9 slow motion only (20%), otherwise both with a slow-motion sound (10%).
		/// Example: 0.95 gives 3.
		/// </summary>
		void GetCamType() {
			float num = UnityEngine.Random.Range(0f, 1f);
			if (num < .5f) {
				camType = 0;
			} else if (num < .7f) {
				camType = 1;
			} else if (num < .9f) {
				camType = 2;
			} else {
				// Slow down the crash
				camType = 3;
				AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Crash_CameraMove_SloMo");
			}
		}

		/// <summary>
		/// Trigger contacts: a Trigger on the object or a parent is tried as a pickup, then as an
		/// obstacle. Without a Trigger, touching a ChaseController ends the run at once, helmet or
		/// not.
		/// </summary>
		private void OnTriggerEnter(Collider other)
		{
			// don't process items if we have already crashed... ( even though we might still be rolling )
			if (GameGlobals.Instance.state == eGameState.GameOver || GameGlobals.Instance.state == eGameState.Wipeout)
				return;

			Trigger pTrigger = other.gameObject.GetComponent<Trigger>();

			if (pTrigger == null)
			{
				pTrigger = other.gameObject.GetComponentInParent<Trigger>();
			}

			if (pTrigger != null)
			{
				bool bEval = ProcessAsPickup(pTrigger);

				if (bEval == false)
				{
					bEval = ProcessAsObstacle(pTrigger);
				}
			}
			else
			{
				ChaseController chaser = other.gameObject.GetComponent<ChaseController>();
				if (chaser != null)
				{
					WipeoutBegin();
				}
			}
		}

		/// <summary>
		/// Handles an unconsumed Obstacle met as a trigger: with a Rigidbody it is knocked away and
		/// spun, and without one it is removed. It costs the player nothing, and returns true for
		/// any unconsumed obstacle.
		/// </summary>
		bool ProcessAsObstacle(Trigger pTrigger)
		{
			Obstacle pObject = pTrigger as Obstacle;

			if (pObject != null && pObject.bConsumed == false)
			{
				Rigidbody rbBody = pTrigger.gameObject.GetComponent<Rigidbody>();
				if (rbBody != null)
				{
					GameStats.GetInt("counter_cone_hits", true).Value++;
					pObject.ImpactVfx();
					rbBody.isKinematic = false;

					// Knocked toward +x and, at random, toward +z or -z.
					Vector3 forceVector = Vector3.right;

					if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
					{
						forceVector += Vector3.forward;
					}
					else
					{
						forceVector -= Vector3.forward;
					}

					// One force in the default mode, (4, 2, ±4) in world axes, plus a spin impulse
					// about the obstacle's own z.
					rbBody.AddForce(forceVector * 4f + Vector3.up * 2f);
					rbBody.AddRelativeTorque(Vector3.forward * -3f, ForceMode.Impulse);
					pObject.ImpactEvent(0.5f);

					pObject.bConsumed = true;
				}
				else
				{
					pObject.Remove();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Every unconsumed pickup shows its effect and is marked consumed after its type is
		/// handled, but only collectables are removed. RampBoostEngaged still sees bConsumed false
		/// because the mark is set after the switch.
		/// </summary>
		bool ProcessAsPickup(Trigger pTrigger)
		{
			Pickup pPickup = pTrigger as Pickup;

			if (pPickup != null && pPickup.bConsumed == false)
			{
				bool bRemove = false;

				// process each type as appropriate.
				switch (pPickup.id)
				{
					case ePickupType.Collectable:
					{
						pPickup.Collected();

						if (pPickup.IsPassenger())
						{
							GameStats.GetInt("counter_critters_collected", true).Value++;

							// Critter Sound
							AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Quest_babyanimal_pickup", avatarSel.audioEventSuffix);
						}
						bRemove = true;

					} break;
						
					case ePickupType.SpeedModifier:
					{
						BoosterEngaged(pPickup);
					} break;

					case ePickupType.RampBooster:
					{
						RampBoostEngaged(pPickup);
					} break;
				}
				
				pPickup.ShowFX();
				pPickup.bConsumed = true;

				if (bRemove)
				{
					pPickup.Remove();
				}

				return true;
			}

			return false;
		}
		
		/// <summary>
		/// OnCollisionEnter method mostly for Foliage collision
		/// </summary>
		/// <param name="other">Other.</param>
		void OnCollisionEnter(Collision other)
		{
			if (GameGlobals.Instance.state != eGameState.Normal)
				return;

			Obstacle pObstacle = other.gameObject.GetComponent<Obstacle>();

			// deeper level object ( like multiple colliders below the rootbone )
			if (pObstacle == null)
			{
				pObstacle = other.gameObject.GetComponentInParent<Obstacle>();
			}

			if (pObstacle != null && pObstacle.bConsumed == false)
			{
				// The GeneralDamage bit has to be set in the obstacle's flags.
				if ((pObstacle.collisionFlags & eCollisionFlags.GeneralDamage) == eCollisionFlags.GeneralDamage)
				{
					// During an open hit window, a damaging obstacle is absorbed even with no
					// helmet left, and a helmet picked up in that window is not spent.
					if (protectionVar.Value > 0 || bHitIndicator == true)
					{
						mObstacleVFx = pObstacle.ImpactVfx();

						if (mObstacleVFx != null)
						{
							VFXScroller vfxScroller = mObstacleVFx.GetComponent<VFXScroller>();

							if (vfxScroller != null)
							{
								vfxScroller.gameTrack = m_gameTrack;
							}
						}

						pObstacle.bConsumed = true;
						other.gameObject.SetActive(false);

						// Only a hit outside the window spends the helmet and opens a new window.
						if (bHitIndicator == false)
						{
							ProcessPlayerRecoverableHit();
							protectionVar.Value = 0;

							// show hit indicator for a few seconds before taking another hit - this will also trigger the shader pop effect
							hitIndicationTimer = 0f;
							bHitIndicator = true;
						}
					}
					else
					{
						// Records the top of what was hit, for LaunchRider, and the track segment,
						// for analytics.
						CollidedObjectHeight = other.collider.bounds.max.y;
						LogCrashObjectAndSegment(other.gameObject);	// track what we crashed on for stats
						WipeoutBegin();
					}
				}
				else
				{
					// Contacts whose normal is mostly vertical are ignored, so landing on top of
					// an obstacle is safe. Among the rest, the first with a normal pointing toward
					// -x, a hit from the front, ends the run; side contacts are ignored.
					for (int i = 0; i < other.contacts.Length; i++)
					{
						float xAxisLengthFromNormal = Mathf.Abs(other.contacts[i].normal.x);
						float yAxisLengthFromNormal = Mathf.Abs(other.contacts[i].normal.y);
						float zAxisLengthFromNormal = Mathf.Abs(other.contacts[i].normal.z);

						if (yAxisLengthFromNormal > xAxisLengthFromNormal && yAxisLengthFromNormal > zAxisLengthFromNormal)
						{
							continue;
						}

						if (other.contacts[i].normal.x < 0f)
						{
							CollidedObjectHeight = other.collider.bounds.max.y;
							LogCrashObjectAndSegment(other.gameObject);	// track what we crashed on for stats
							WipeoutBegin();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks for a SceneObstacle on the object or a parent and stores the name of its track
		/// segment in player_track_segment, which SetGameOver reports as CrashedOn.
		/// </summary>
		void LogCrashObjectAndSegment(GameObject obj)
		{
			// obstacles (again) could be on higher and lower levels
			SceneObstacle sceneObstacle = obj.GetComponent<SceneObstacle>();
			if (sceneObstacle == null)
			{
				sceneObstacle = obj.GetComponentInParent<SceneObstacle>();
			}

			if (sceneObstacle != null)
			{
				if (sceneObstacle.gameObject != null && sceneObstacle.trackSegment != null)
				{
					GameGlobals.Instance.GameGlobalTable.GetString("player_track_segment", true).Value =
						sceneObstacle.trackSegment.name;
				}
			}
		}
	}
}
