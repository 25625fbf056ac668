/*
 * Runs the prize machine screen as a string-driven state machine polled from Update. Enabling it
 * rolls three avatars into slots and starts the arrow cycling (INIT, then RANDOMIZE), and a click
 * moves it to PLAY. One Update pass through SpendCoins then deducts the cost, unlocks the slot's
 * avatar, spawns the 3D prizes, starts the reveal animation and parks in WAIT. The reveal reports
 * back through animator events, and AnimationFinished moves to PRIZEOPENFINISHED so the next
 * Update offers the follow-up buttons. Spawned avatars and shadows are kept in fields and
 * destroyed on restart or disable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Audio;
using IXTADOR.Core.Puzzle;
using IXTADOR.Lanrirex.GameItems;

using Random = UnityEngine.Random;


namespace IXTADOR.Lanrirex.Menus
{
	public class PrizeSelect : MonoBehaviour
	{
		/// <summary>
		/// Static, so it outlives this component: it holds the global avatar index last won, which
		/// the next roll excludes from all three slots. The starting -1 excludes nothing, because
		/// rolls start at 1.
		/// </summary>
		private static int LastCharacterRolledByPlayer = -1;

		/// <summary>
		/// One marker per slot; its length sets how many slots the arrow cycles through.
		/// </summary>
		public GameObject[] prizeMarkers;
		public GameObject[] prizeContents;

		public float prizeSlotDelay;

		/// <summary>
		/// One of INIT, RANDOMIZE, PLAY, WAIT or PRIZEOPENFINISHED; any other value leaves Update
		/// doing nothing.
		/// </summary>
		public string state;
		private float stateTime;

		public Animator prizeAnimator;

		public GameObject[] phase;
		public GameObject buttonBack;
		public GameObject buttonSpin;
		public GameObject buttonPlay;
		public GameObject buttonPlayOrSpinAgain;

		/// <summary>
		/// Slot index the arrow points at. It is not reset on restart, so a new spin resumes
		/// cycling from the last slot.
		/// </summary>
		private int prizeChosen;

		private DataVar<int> costToPlay;
		private DataVar<int> coinVar;

		private List<AvatarConfig> selectableSet;

		/// <summary>
		/// Indexed by slot like selectableSet: spriteRTT3D[i] parents slot i's spawned avatar and
		/// spriteRTT[i] is that slot's texture.
		/// </summary>
		public GameObject[] spriteRTT3D;
		public Texture[] spriteRTT;

		GameObject[] avatarInst;
		List<GameObject> miscObjects;

		public GameObject shadowPrefab;

		/// <summary>
		/// Local z offset of each spawned avatar under its slot parent.
		/// </summary>
		public float radius = 6.5f;


		/// <summary>
		/// phase needs at least three entries; null entries are skipped by ShowContainer.
		/// </summary>
		void Awake()
		{
			costToPlay = GameGlobals.Instance.GameGlobalTable.GetInt("cost_per_prize_machine_play", true);

			ShowContainer(phase[0],false);
			ShowContainer(phase[1],false);
			ShowContainer(phase[2],false);
		}

		void ShowContainer(GameObject container, bool bEnable)
		{
			if( container != null )
			{
				container.SetActive(bEnable);
			}
		}

		void OnEnable()
		{
			GameGlobals.ChangeLightAndCamera(true,false);	// Change to the menu Camera, but don't resume any time while this is the active menu
			GameGlobals.PlayEngineSound(false);

			StartPrizeMachine();
		}

		void StartPrizeMachine()
		{
			AudioManager.Instance.TriggerOneShot(
				"AUDIO_SFX_PrizeMachine_Button",
				null);

			// Cleanup runs before the new roll because it also clears selectableSet.
			CleanupAvatars3D();
			if(prizeAnimator != null)
			{
				prizeAnimator.Play("Prize_Idle");
			}

			coinVar = GameGlobals.Instance.GameGlobalTable.GetInt("coins", true);

			ShowContainer(phase[0],true);
			ShowContainer(phase[1],false);
			ShowContainer(phase[2],false);

			selectableSet = new List<AvatarConfig>();

			// Random configureation selection is done on startup -- not when coins are spent
			for(int i = 0 ; i < 3 ; i++)
			{
				var first_character_start_index = 1; // Skip Aombear because you can't unlock him
				int random_index = -1;

				do
				{
					// Random.Range with ints excludes the upper bound, so rolls fall in 1 to
					// avatars.Length - 1. Only the last won index is rerolled, so the three slots
					// can still repeat one another.
					random_index = Random.Range(first_character_start_index,GameGlobals.Instance.avatars.Length);
				}
				while(random_index == LastCharacterRolledByPlayer);


				AvatarConfig random_config = GameGlobals.Instance.avatars[random_index];

				selectableSet.Add(random_config);
			}

			UpdateUICounters();
			state = "INIT";
		}

		/// <summary>
		/// Collected is total minus locked. For example, 12 avatars with 4 locked writes 8 and 12.
		/// </summary>
		void UpdateUICounters()
		{
			int avatarsCollected = GameGlobals.Instance.avatars.Length - GameGlobals.Instance.GetLockedAvatars().Count;
			GameGlobals.Instance.GameGlobalTable.GetInt("counter_avatars_collected", true).Value = avatarsCollected;
			GameGlobals.Instance.GameGlobalTable.GetInt("target_avatars_collected", true).Value = GameGlobals.Instance.avatars.Length;
		}

		void OnDisable()
		{
			GameGlobals.ChangeLightAndCamera(false,true); // Change to the prior camera, but DO resume gameplay
			GameGlobals.PlayEngineSound(true);

			CleanupAvatars3D();
		}

		/// <summary>
		/// INIT and RANDOMIZE run every frame; PLAY and PRIZEOPENFINISHED each run once because
		/// their handlers set WAIT.
		/// </summary>
		void Update()
		{
			switch(state)
			{
				case "INIT":
					ShowContainer(buttonBack,true);
					ShowContainer(buttonSpin,true);
					ShowContainer(buttonPlay,false);
					ShowContainer(buttonPlayOrSpinAgain,false);
					state = "RANDOMIZE";
					stateTime = 0f;
					break;

				case "WAIT":
				break;

				case "RANDOMIZE":
					Randomize();
				break;

				case "PLAY":
					SpendCoins();
				break;

				case "PRIZEOPENFINISHED":
					PrizeOpenFinished();
				break;
			}
		}
        public void OnPlayPrizeMachinePlayAgain ()
        {
            StartPrizeMachine();
        }

		public void OnPlayPrizeMachineClicked()
		{
			// Only hides the navigation buttons now; the spend itself happens on the next Update.
			state = "PLAY";
			ShowContainer(buttonBack,false);
			ShowContainer(buttonSpin,false);
			ShowContainer(buttonPlayOrSpinAgain,false);
		}

		GameHUD gameHud()
		{
			return GetComponentInParent<GameHUD>();
		}

		public void OnBackButtonClicked()
		{
		}

		/// <summary>
		/// Maps the chosen slot to the avatar's index in the global list and stores it as the
		/// selected avatar before retrying; a negative index leaves the setting unchanged.
		/// </summary>
		public void OnPlayButtonClicked()
		{
			int indexSelected = prizeChosen;

			AvatarConfig configSelected = selectableSet[indexSelected];

			indexSelected = GameGlobals.Instance.GetAvatarIndex( configSelected );

			// Some customizations changed the menu presentation - and I no longer understand the required index gymnastics
			// Ok - back to the menus
			AudioManager.Instance.TriggerOneShot(
				"AUDIO_SFX_CharacterSelect_Select",
				configSelected.audioEventSuffix);

			if (indexSelected >= 0)
			{
				// Awkward - I should just have the item ref
				DataTable gameSettingTable = DataManager.Instance.GetTableByName("GameSettings");
				DataVar<int> tableAvatarSelection = gameSettingTable.GetInt("AvatarSelection", true);

				tableAvatarSelection.Value = indexSelected;
			}

			MenuManager.Instance.OnRetryClicked();
		}

		/// <summary>
		/// Reached from the reveal animation's end event through PrizeSelectAnimatorActions.
		/// </summary>
		public void AnimationFinished()
		{
			state = "PRIZEOPENFINISHED";
		}

		public void BoxShake()
		{
			AudioManager.Instance.TriggerOneShot(
				"AUDIO_SFX_PrizeMachine_BoxShakes",
				null);
		}

		public void CharacterAppears()
		{
			AudioManager.Instance.TriggerOneShot(
				"AUDIO_SFX_PrizeMachine_CharacterAppears",
				null);
		}

		public void PrizeOpenFinished()
		{
			ShowContainer(buttonBack,true);

			// Offers another spin only when the remaining coins cover the cost. For example, 250
			// coins against a cost of 100 shows play-or-spin-again, while 50 shows play only.
			if(coinVar.Value >= costToPlay.Value)
			{
				ShowContainer(buttonPlayOrSpinAgain,true);
			}
			else
			{
				ShowContainer(buttonPlay,true);
			}

			state = "WAIT";

			UpdateUICounters();

			AudioManager.Instance.StartMusicFade(0.4f, AudioManager.Instance.GetMusicVolume(), 1.0f, false);

			if( EBExternalGameServices.Instance != null )
			{
				EBExternalGameServices.Instance.PromptToEnableCloudSave();
			}
		}

		void SpendCoins()
		{
			AudioManager.Instance.TriggerOneShot(
				"AUDIO_SFX_PrizeMachine_Button",
				null);

            coinVar.Value -= costToPlay.Value;

            // Must come before Unlock: the Text_AlreadyHave label reads the avatar's lock state as
            // it was before this win.
            MakePrizeCharacters();

            AvatarConfig chosen_avatar = selectableSet[prizeChosen];

            LastCharacterRolledByPlayer = System.Array.IndexOf(GameGlobals.Instance.avatars, chosen_avatar);

            // Captured before Unlock for the same reason; it picks New or Repeat in the analytics
            // event and decides whether the unlock event is sent.
            bool new_or_repeat = chosen_avatar.locked == true;

			chosen_avatar.Unlock();

			DataTable statTable = DataManager.Instance.GetTableByName("GameStats");
			DataVar<int> tableTestDrives = statTable.GetInt("counter_test_drives", true);

			// If a test drive is active for the avatar just won, both its counter and its id are
			// cleared.
			if( tableTestDrives.Value > 0 )
			{
				DataVar<string> testDriveId = statTable.GetString("id_test_drive", true);

				if( chosen_avatar.id.Equals(testDriveId.Value) )
				{
					// Don't give back the scroll if they also won the character in the claw

					tableTestDrives.Value = 0;

					testDriveId.Value = string.Empty;
				}
			}

			Dictionary<string, string> flurryArgs = new Dictionary<string,string> { 
				{ "CoinsSpent", costToPlay.Value.ToString() },
				{ "AvatarGained", chosen_avatar.descriptionShort },
				{ "NewOrRepeat", new_or_repeat ? "New" : "Repeat" }
			};

			Oblebex.MULFlurry.LogEvent("GatchaUsed", flurryArgs);

			if( new_or_repeat )
				{
					EBFlurry.SendAppropriateCharactersUnlockedEvent();
				}

			// Set before the reveal starts so the next Update does not spend again.
			state = "WAIT";

			ShowPrizeSlotMarker();

			if(prizeAnimator != null)
			{
				// Slot 0 plays the left reveal, 1 the center, and any other index the right.
				if(prizeChosen == 0) // LEFT
				{
					prizeAnimator.Play("Prize_RevealLeft");
				}
				else if(prizeChosen == 1) // CENTER
				{
					prizeAnimator.Play("Prize_RevealCenter");
				}
				else // RIGHT
				{
					prizeAnimator.Play("Prize_RevealRight");
				}
			}

			AudioManager.Instance.StartMusicFade(0.2f, AudioManager.Instance.GetMusicVolume() * 0.6f, 0.1f, false);

			// Progress goes to the cloud service when one exists and always to disk.
			if( EBExternalGameServices.Instance != null )
			{
				EBExternalGameServices.Instance.CloudSave();
			}

			// Save to disk, too
			DataManager.Instance.Save();
		}

		void ShowPrizeSlotMarker()
		{
			for(int i = 0 ; i < prizeMarkers.Length ; i++)
			{
				bool bOn = false;

				if(i == prizeChosen)
				{
					bOn = true;
				}

				prizeMarkers[i].SetActive(bOn);
			}
		}

		/// <summary>
		/// stateTime keeps its remainder so the pace stays steady. With a delay of 0.1 and 0.016
		/// per frame, the seventh frame reaches 0.112, advances one slot and keeps 0.012; with
		/// three markers prizeChosen wraps from 2 to 0. It advances at most one slot per frame.
		/// </summary>
		void Randomize()
		{
			ShowPrizeSlotMarker();

			stateTime += Time.deltaTime;

			if(prizeMarkers != null)
			{
				if(stateTime > prizeSlotDelay)
				{
					stateTime -= prizeSlotDelay;

					prizeChosen ++;
					prizeChosen %= prizeMarkers.Length;
					AudioManager.Instance.TriggerOneShot(
						"AUDIO_SFX_PrizeMachine_ArrowMoves",
						null);
				}
			}
		}

        /// <summary>
        /// Builds one spawned avatar per slot and fills each slot's name text from selectableSet.
        /// </summary>
        void MakePrizeCharacters()
        {
        	int count = selectableSet.Count;

        	avatarInst = new GameObject[ count ];
        	miscObjects = new List<GameObject>();

			for(int i = 0 ; i < count ; ++i)
			{
				GameItemConfig config = ScriptableObject.CreateInstance<GameItemConfig>();
	        	AvatarConfig ac = selectableSet[i];

		        config.objRef = ac;
		        config.uiTexture = spriteRTT[i];
				spriteRTT3D[i].SetActive(true);

		        Vector3 pos = Vector3.zero;
		        pos.x = 0;
		        pos.y = 0;
		        pos.z = radius;

				Text[] allTextChildren = prizeContents[i].GetComponentsInChildren<Text>(true);

				foreach( Text tx in allTextChildren )
				{
					if( tx.name.Equals("Text_AvatarName") ) 
					{
						tx.text = ac.descriptionShort;
					}

					if( tx.name.Equals("Text_AlreadyHave") ) 
					{
						if( i == prizeChosen ) // This avatar is just revealed
						{
							tx.gameObject.SetActive( ! ac.locked ); // Show this message only if he has been previously unlocked
						}
						else
						{
							tx.gameObject.SetActive(false);
						}
					}
				}
	        	
	        	MakeAvatar3D(i, ac, pos, spriteRTT3D[i].transform);
	    	}
	    }

		void MakeAvatar3D(int i, AvatarConfig pAvatar, Vector3 pos, Transform parent)
		{
			// Uses the UI prefab when set, otherwise the gameplay prefab; the avatar spawns turned
			// 180 degrees about Y and is then placed at pos under the slot parent.
			GameObject mainObj = pAvatar.uiPrefab;
        	if(mainObj == null)
        	{
            	mainObj = pAvatar.gameplayPrefab;
            }

			GameObject avatarObj = Instantiate(mainObj,Vector3.zero,Quaternion.Euler(0.0f,180.0f,0.0f)) as GameObject;
			avatarInst[i] = avatarObj;
			avatarInst[i].transform.SetParent(parent);

			if( shadowPrefab != null )
			{
				// Each shadow is parented to its avatar and also listed in miscObjects for
				// cleanup.
				GameObject shadowObj = Instantiate(shadowPrefab,Vector3.zero,Quaternion.identity) as GameObject;
				shadowObj.transform.SetParent(avatarInst[i].transform);
				miscObjects.Add( shadowObj );
			}

			avatarInst[i].transform.localPosition = pos;
			Animator animator = avatarInst[i].GetComponentInChildren<Animator>();

			if(animator != null)
			{
				// The chosen slot celebrates; the others play an idle named by slot, such as
				// MenuIdle2 for slot 2.
				if(i == prizeChosen)
				{
					animator.Play("Celebrate");
				}
				else
				{
					animator.Play("MenuIdle"+i);
				}
			}
		}

		/// <summary>
		/// Called on start and on disable. It also nulls selectableSet, so reading the slots
		/// afterwards needs StartPrizeMachine to run again.
		/// </summary>
		void CleanupAvatars3D()
		{
			selectableSet = null;

			if(avatarInst != null)
			{
				for(var i = 0 ; i < avatarInst.Length ; i ++)
				{
					Destroy(avatarInst[i]);
					avatarInst[i] = null;
				}
				avatarInst = null;
			}

			if(miscObjects != null) {
				foreach(GameObject go_inst in miscObjects) {
					Destroy( go_inst );
				}
				miscObjects = null;
			}
		}
	}
}
