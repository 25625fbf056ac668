/*
 * Runs a character-selection screen with one 3D model per configured avatar, laid out in a row
 * under a container. Each model is dimmed and padlocked if it is not selectable. The chosen index
 * lives in the shared data variable "UI_AvatarSelection". Touch drags through EasyTouch move a
 * scroll offset that picks the nearest model. Update re-lays the row and eases the camera toward
 * the selected model every frame. SelectionSetUI refreshes name, status and the select or buy
 * button when the index changes. Select, buy and restore write the saved "AvatarSelection" setting
 * or go through the in-app purchase manager, and finished purchases and restores rebuild the
 * models.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Audio;

namespace IXTADOR.Lanrirex.Menus
{
	public class CharacterSelect : MonoBehaviour
	{
		/// <summary>
		/// Parallel to GameGlobals avatars: index i holds that avatar's instance and its transform.
		/// Both arrays are null between DestroyAvatars and the next MakeAvatars.
		/// </summary>
		GameObject[] avatarInst;
		Transform[] targets;
		/// <summary>
		/// Padlocks and shadows parented under avatars, kept so DestroyAvatars can destroy them
		/// explicitly.
		/// </summary>
		List<GameObject> miscObjects;

		Camera characterCamera;
		public float heightTgt = 1.024f;
		public float heightCam = -3.402f;
		public int maxAvatars = 16;
		/// <summary>
		/// Set from targets.Length by PositionHorizontal; it bounds WrapSelection and
		/// ClampSelection and guards camera indexing.
		/// </summary>
		int numAvatars;
		Vector3 lookDir = Vector3.forward;
		/// <summary>
		/// Last index SelectionSetUI displayed; -1 forces the next call to refresh text, buttons
		/// and animations.
		/// </summary>
		int previousIndex = -1;
		/// <summary>
		/// Row spacing on x; with 3.0 the avatar at index 4 sits at x = 12.
		/// </summary>
		public float horzStep = 3.0f;
		
		public GameObject rttObject;
		public GameObject container3D;
		public GameObject padlockPrefab;
		public GameObject shadowPrefab;
		public Material lockedMtl;

		public GameObject selectButton;
		public GameObject buyButton;

		private DataVar<int> characterSelection;
		private DataTable m_GameSettings;
		/// <summary>
		/// Fetched from the DataManager on first access and cached afterwards.
		/// </summary>
		public DataTable GameSettings{
			get{
				if(m_GameSettings==null){
					m_GameSettings=IXTADOR.Core.DataManager.Instance.GetTableByName("GameSettings");
				}
				return m_GameSettings;
			}
		}

		private DataTable m_UIDisplayTable;
		public DataTable UIDisplayTable{
			get{
				if(m_UIDisplayTable==null){
					m_UIDisplayTable=IXTADOR.Core.DataManager.Instance.GetTableByName("UIDisplayTable");
				}
				return m_UIDisplayTable;
			}
		}

		// Rotation
		float lookAngle = 0;

		// Drag
		bool isDragging;
		/// <summary>
		/// Camera x target in container-local units; a drag adds to it, and
		/// scrollOffsetWhenDragStarted keeps the value from the drag's first frame.
		/// </summary>
		float scrollOffset;
		float scrollOffsetWhenDragStarted;
		/// <summary>
		/// Distance dragged since the drag began, measured in avatar spacings; read by
		/// RoundUpToNextCharacter on release.
		/// </summary>
		float dragDistanceScaledToCharacters;

		// Circular
		float arcStep;
		/// <summary>
		/// In the row layout every avatar sits at z = radius; the circular layout uses it as the
		/// circle's radius.
		/// </summary>
		public float radius = 5.75f;
		/// <summary>
		/// Degrees between neighbours in the circular layout and per selection step in AngleDrag;
		/// 360/8 gives 45.
		/// </summary>
		public float arcDeg = (360.0f / 8);

		// Purchase
		private bool isPurchasing;
		public GameObject backButton;

		void Start()
		{
			// Overwrites the inspector value with the real avatar count.
			maxAvatars = GameGlobals.Instance.avatars.Length;
		}

		void Awake()
		{
		}

		/// <summary>
		/// Order matters: models must exist and be positioned (setting numAvatars) before
		/// SelectionAdvance wraps and displays the restored selection.
		/// </summary>
		void OnEnable()
		{
			GameGlobals.ChangeLightAndCamera(true, false);
			GameGlobals.PlayEngineSound(false);		// false=stop
			AddOnTouchHandlers();

			characterSelection = UIDisplayTable.GetInt("UI_AvatarSelection", true);
			// Removed again in OnDisable so repeated enables do not stack subscriptions.
			characterSelection.OnChanged += Handler_OnCharacterSelectionChanged;

			if (container3D != null) {
				container3D.SetActive(true);
				if(characterCamera == null) {
					characterCamera = container3D.GetComponentInChildren<Camera>();
				}

				MakeAvatars();
			}

			if (rttObject != null) {
				rttObject.SetActive(true);
			}

			// Set last saved selection and then move to the next & prev
			characterSelection.Value = GameSettings.GetInt("AvatarSelection", true).Value;
			// Resetting to -1 makes SelectionAdvance(0) refresh the UI even if the saved index
			// equals the last one shown.
			previousIndex = -1;
			SelectionAdvance(0);

			isPurchasing = false;
		}

		/// <summary>
		/// Uses the avatar's UI prefab, or its gameplay prefab when none is set. Avatars that are
		/// not selectable get the locked material and a padlock. Counts as collected those that are
		/// selectable and not locked. Example: five avatars with two locked and three open gives
		/// counter 3 and target 5.
		/// </summary>
		void MakeAvatars()
		{
			targets = new Transform[GameGlobals.Instance.avatars.Length];
			avatarInst = new GameObject[GameGlobals.Instance.avatars.Length];
			miscObjects = new List<GameObject>();

			int numCollected = 0;

			for (int i = 0; i < GameGlobals.Instance.avatars.Length; ++i)
			{
				AvatarConfig avatarConfig = GameGlobals.Instance.avatars[i];

				GameObject avatarPrefab = avatarConfig.uiPrefab;
				if (avatarPrefab == null) {
					avatarPrefab = avatarConfig.gameplayPrefab;
				}

				var avatarGO = Instantiate (avatarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				avatarInst[i] = avatarGO;
				targets [i] = avatarGO.transform;
				avatarGO.transform.SetParent (container3D.transform);
				if (!avatarConfig.isSelectableForPlay()) {
					SkinnedMeshRenderer smr = avatarGO.GetComponentInChildren<SkinnedMeshRenderer>();
					if(smr != null) {
						smr.sharedMaterial = lockedMtl;
					}

					if(padlockPrefab != null)
					{
						GameObject go = Instantiate(padlockPrefab, Vector3.zero, Quaternion.identity) as GameObject;
						go.transform.SetParent(avatarGO.transform);
						miscObjects.Add(go);
					}
				} else {
					if(avatarConfig.locked==false){
						numCollected++;
					}
				}
				// Every new model starts in a random idle; the selected one is switched to
				// Celebrate later by SelectionSetUI.
				AnimateAvatar(i, false);

				if(shadowPrefab != null)
				{
					GameObject go = Instantiate(shadowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					go.transform.SetParent(avatarGO.transform);
					go.transform.localScale=Vector3.one;
					miscObjects.Add(go);
				}
			}

			GameGlobals.Instance.GameGlobalTable.GetInt("counter_avatars_collected", true).Value = numCollected;
			GameGlobals.Instance.GameGlobalTable.GetInt("target_avatars_collected", true).Value = GameGlobals.Instance.avatars.Length;

			PositionAvatars();
		}

		/// <summary>
		/// Random.Range with int bounds excludes the max, so idle states are "MenuIdle0" or
		/// "MenuIdle1". Models without an Animator are left untouched.
		/// </summary>
		void AnimateAvatar(int index, bool selected)
		{
			GameObject go = avatarInst[index];

			Animator animator = go.GetComponentInChildren<Animator>();
			if(animator!=null)
			{
				string stateName="Celebrate";
				if(selected==false){
					int r=Random.Range(0, 2);
					stateName="MenuIdle"+r;
				}
				animator.Play(stateName);
			}
		}

		/// <summary>
		/// Reverses OnEnable: restores gameplay light, camera and engine sound, destroys the models
		/// and drops the touch and selection subscriptions.
		/// </summary>
		void OnDisable()
		{
			GameGlobals.ChangeLightAndCamera(false, true);
			GameGlobals.PlayEngineSound(true);		// true=start
			if (rttObject != null) {
				rttObject.SetActive(false);
			}
			DestroyAvatars();

			if (container3D != null) {
				container3D.SetActive(false);
			}

			RemoveOnTouchHandlers();
			characterSelection.OnChanged -= Handler_OnCharacterSelectionChanged;
		}

		/// <summary>
		/// Rebuilds every model so lock materials and padlocks match current unlock state. The UI
		/// text updates only if previousIndex differs from the selection.
		/// </summary>
		void RedisplayAvatars()
		{
			DestroyAvatars();
			MakeAvatars();
			SelectionAdvance(0);
		}

		/// <summary>
		/// Expects the arrays and list built by MakeAvatars; it loops over the avatar count, so
		/// that count must not change between the two calls.
		/// </summary>
		void DestroyAvatars()
		{
			for(int i = 0; i < GameGlobals.Instance.avatars.Length; ++i)
			{
				Destroy(avatarInst[i]);
				avatarInst[i] = null;
				targets [i] = null;
			}

			foreach(GameObject go in miscObjects)
			{
				Destroy(go);
			}
			miscObjects.Clear();
			miscObjects = null;

			avatarInst = null;
			targets = null;
		}

		//-----------------------
		void AddOnTouchHandlers()
		{
			EasyTouch.On_TouchStart							+= On_TouchStart;
			EasyTouch.On_TouchDown							+= On_TouchDown;
			EasyTouch.On_TouchUp							+= On_TouchUp;
		}
		
		void RemoveOnTouchHandlers()
		{
			EasyTouch.On_TouchStart							-= On_TouchStart;
			EasyTouch.On_TouchDown							-= On_TouchDown;
			EasyTouch.On_TouchUp							-= On_TouchUp;
		}

		/// <summary>
		/// Left swipes step forward one avatar and right swipes step back, with wrap-around.
		/// </summary>
		void HandleOn_Drag(Gesture gesture)
		{
			if (isPurchasing) {
				return;
			}
			switch (gesture.swipe)
			{
			case EasyTouch.SwipeDirection.Left:
				SelectionAdvance (1);
				break;
			case EasyTouch.SwipeDirection.Right:
				SelectionAdvance (-1);
				break;
			default:
				break;
			}
		}

		public void On_TouchStart(Gesture gesture)
		{
		}
		void On_TouchDown(Gesture gesture)
		{
			ScrollDrag(gesture);
		}

		/// <summary>
		/// Example: a 1080 px wide screen gives 14/1080 ≈ 0.013 units per pixel. A finger moving
		/// 100 px left adds about 1.3 to scrollOffset. With spacing 3, an offset of 4.7 selects
		/// (4.7 + 1.5) / 3 → index 2. Needs at least two avatars to measure spacing.
		/// </summary>
		void ScrollDrag(Gesture gesture)
		{
			if (isPurchasing) {
				return;
			}
			if (isDragging == false) {
				// The baseline is captured only on the first frame of a drag, because isDragging
				// stays true until On_TouchUp.
				scrollOffsetWhenDragStarted = scrollOffset;
			}
			isDragging = true;

			// -------
			float avatarSpacingX = targets [1].localPosition.x - targets [0].localPosition.x;
			float screenToWorldX = ((1.0f / Screen.width) * 14);		// Approx width of grid when avatars tightly touching
			scrollOffset += -(gesture.deltaPosition.x * screenToWorldX);

			float scrollOffsetDiff = scrollOffset - scrollOffsetWhenDragStarted;
			dragDistanceScaledToCharacters = scrollOffsetDiff / avatarSpacingX;		//if +1 moved left, if -1 moved right

			// Update "target" avatar as it scrolls left and right
			SelectionSet((int)((scrollOffset + (avatarSpacingX/2.0f)) / avatarSpacingX), true);
		}

		/// <summary>
		/// Rotates lookDir by -0.25° per pixel, measures its angle from +x as 0–180°, and maps each
		/// 45° band to an index with wrap-around.
		/// </summary>
		void AngleDrag(Gesture gesture)
		{
			if (isPurchasing) {
				return;
			}
			isDragging = true;
			Quaternion rotationQ = Quaternion.AngleAxis (-(gesture.deltaPosition.x * 0.25f), Vector3.up);
			lookDir = rotationQ * lookDir;
			lookAngle = Mathf.Acos(Vector3.Dot (lookDir, Vector3.right)) * Mathf.Rad2Deg;	// 0..180

			SelectionSet ((int)(lookAngle / arcDeg), false);
		}

		/// <summary>
		/// Once a drag passes one spacing, any leftover of 0.15 or more is completed to the next
		/// whole avatar. Example: 1.3 spacings leaves 0.3, so 0.7 × spacing is added and the offset
		/// lands on 2 whole spacings. Drags under one spacing get no push.
		/// </summary>
		void RoundUpToNextCharacter()
		{
			float avatarSpacingX = targets [1].localPosition.x - targets [0].localPosition.x;

			if (dragDistanceScaledToCharacters >= 1.0f) {
				float increment = dragDistanceScaledToCharacters - Mathf.Floor (dragDistanceScaledToCharacters);
				if (increment >= 0.15) {
					scrollOffset += (1.0f - increment) * avatarSpacingX;
					SelectionSet ((int)((scrollOffset + (avatarSpacingX/2.0f)) / avatarSpacingX), true);
				}
			} else if (dragDistanceScaledToCharacters <= -1.0f) {
				float increment = dragDistanceScaledToCharacters - Mathf.Ceil(dragDistanceScaledToCharacters);
				if (increment <= -0.15) {
					scrollOffset -= (1.0f + increment) * avatarSpacingX;
					SelectionSet ((int)((scrollOffset + (avatarSpacingX/2.0f)) / avatarSpacingX), true);
				}
			}
		}

		/// <summary>
		/// Clearing isDragging first lets PositionCameraHorizontal go back to easing toward the
		/// selection after the rounding.
		/// </summary>
		void On_TouchUp(Gesture gesture)
		{
			if (isPurchasing) {
				return;
			}
			isDragging = false;

			RoundUpToNextCharacter();
		}

		/// <summary>
		/// Direction mapping is the reverse of HandleOn_Drag: a left swipe steps back one avatar.
		/// </summary>
		void HandleOn_SwipeEnd(Gesture gesture)
		{
			if (isPurchasing) {
				return;
			}
			switch (gesture.swipe)
			{
			case EasyTouch.SwipeDirection.Left:
				SelectionAdvance (-1);
				break;
			case EasyTouch.SwipeDirection.Right:
				SelectionAdvance (1);
				break;
			default:
				break;
			}
		}

		void SetButtonState(GameObject buttonObj, bool bEnable)
		{
			if (buttonObj != null) {
				buttonObj.SetActive (bEnable);
			}
		}

		void SetButtonString(GameObject buttonObj, string buttonText)
		{
			if (buttonObj != null) {
				Text buttonTextComp = buttonObj.GetComponentInChildren<Text>();
				if (buttonTextComp != null) {
					buttonTextComp.text = buttonText;
				}
			}
		}
		
		// "Moving" refers to the orbit position, while "scrolling" is the camera position.
		void SelectionSet(int sel, bool bClamp)
		{
			if (bClamp) {
				sel = ClampSelection (sel);
			} else {
				sel = WrapSelection (sel);
			}
			characterSelection.Value = sel;

			SelectionSetUI ();
		}

		/// <summary>
		/// Plays the move sound on every call, including the zero step from OnEnable and
		/// RedisplayAvatars. Example: index 0 advanced by -1 with 8 avatars wraps to 7.
		/// </summary>
		void SelectionAdvance(int adjSel)
		{
			AudioManager.Instance.TriggerOneShot ("AUDIO_SFX_CharacterSelect_Move2Character");
			
			int sel = characterSelection.Value;
			sel += adjSel;
			sel = WrapSelection (sel);						// No need to clamp, as the UI won't let us advance left.  But, we still need to wrap.

			characterSelection.Value = sel;
			
			SelectionSetUI ();
		}

		/// <summary>
		/// Does nothing unless the index changed. Selectable avatars show Select and celebrate.
		/// Locked ones show Buy with the cost in cents as dollars (cost 199 gives "$1.99"). The
		/// previous avatar then goes back to idle.
		/// </summary>
		void SelectionSetUI()
		{
			int selObj = characterSelection.Value;

			if(selObj!=previousIndex)
			{
				AvatarConfig config = GameGlobals.Instance.avatars[selObj];
				DataVar<string> selectionName = UIDisplayTable.GetString("UI_SelectionAvatarName", true);
				selectionName.Value = config.descriptionShort;

				DataVar<string> selectionStatus = UIDisplayTable.GetString("UI_SelectionAvatarStatus", true);
				selectionStatus.Value = string.Empty;

				SetButtonState (buyButton, false);
				SetButtonState (selectButton, false);
				if (config.isSelectableForPlay ()) {
					if (config.bTimeLimitedFreePlay) {
						selectionStatus.Value = "FREE play for Limited Time!";
					} else {
						selectionStatus.Value = string.Empty;
					}
					SetButtonState (selectButton, true);
					AnimateAvatar(selObj, true);
				} else {
					selectionStatus.Value = "LOCKED!";
					SetButtonState (buyButton, true);
					float costDollars = config.cost / 100.0f;
					SetButtonString(buyButton, "$" + costDollars.ToString("N2"));
				}

				if(previousIndex>=0)
				{
					AnimateAvatar(previousIndex, false);
				}
				previousIndex=selObj;
			}
		}
	
		//-----------------------
		public void Handler_OnCharacterSelectionChanged(DataVar<int> dataVar)
		{
		}

		//-----------------------
		int WrapSelection(int index)
		{
			if (index < 0) {
				index += numAvatars;
			}
			if (index >= numAvatars) {
				index -= numAvatars;
			}
			return index;
		}
		
		int ClampSelection(int index)
		{
			if (index < 0) {
				index = 0;
			}
			if (index > numAvatars - 1) {
				index = numAvatars - 1;
			}
			return index;
		}

		void PositionAvatars()
		{
			PositionHorizontal();
		}

		/// <summary>
		/// Runs every frame through Update. Places avatar i at x = horzStep × i on a line at depth
		/// radius, each turned 180° about y.
		/// </summary>
		void PositionHorizontal()
		{
			if (targets != null) {
				numAvatars = targets.Length;

				for(int i = 0; i < targets.Length; ++i)
				{
					Vector3 v = Vector3.zero;
					v.x = horzStep * i;
					v.z = radius;
					targets[i].localPosition = v;
					targets[i].localRotation = Quaternion.Euler(0, 180, 0);
				}
			}
		}

		/// <summary>
		/// Spaces avatars arcDeg apart on a circle around the container origin. With 45°, avatar 2
		/// sits at (0, radius). Each one turns about y only, to face the camera.
		/// </summary>
		void PositionAvatarsCircle()
		{
			if (targets != null) {
				numAvatars = targets.Length;

				arcStep = arcDeg * Mathf.Deg2Rad;		// 360.0f / 8; = 45 deg
				float arc = 0;

				Vector3 camPos = characterCamera.transform.localPosition;
				for (int i = 0; i < numAvatars; ++i) {
					Vector3 v = Vector3.zero;
					v.x = Mathf.Cos (arc) * radius;
					v.z = Mathf.Sin (arc) * radius;
					targets [i].localPosition = v;

					Vector3 dirAvatar2Cam = camPos - v;
					dirAvatar2Cam.y = 0.0f;						// Only rotate around vertical axis
					dirAvatar2Cam.Normalize();
					targets[i].localRotation = Quaternion.LookRotation(dirAvatar2Cam, Vector3.up);

					arc += arcStep;
				}
			}
		}

		/// <summary>
		/// Layout and camera are recomputed every frame, so the camera eases continuously toward
		/// the selection.
		/// </summary>
		void Update()
		{
			PositionAvatars();

			PositionCamera ();
		}

		void PositionCamera()
		{
			PositionCameraHorizontal ();		// Gives us the scrolling behavior "trailing" the selection, regardless of rot/circ avatar positioning behavior.
		}
		/// <summary>
		/// Camera height is fixed. Rotation comes from the first avatar with x zeroed, so the view
		/// direction does not change as the camera slides. While dragging, x snaps to scrollOffset;
		/// otherwise it closes 10% of the gap each frame, and scrollOffset copies the result so the
		/// next drag starts from there. Example: camera x 0, target x 6 → 0.6 after one frame.
		/// </summary>
		void PositionCameraHorizontal()
		{
			if (targets != null) {
				// Step 1: Camera position
				Transform camTransform = characterCamera.transform;
				Vector3 camPos = camTransform.localPosition;
				camPos.y = heightCam;

				// Step 2: Camera rotation
				Vector3 targetPos = targets[0].localPosition;		// Using const for camera look at ensures z dir
				targetPos.y += heightTgt;
				
				Vector3 dirCam2Target = targetPos - camPos;					// Gives us a constant direction, because targets are all at same z
				dirCam2Target.x = 0;											// Force back to z for consistent direction (avoids any z drift)
				dirCam2Target.Normalize();
				camTransform.localRotation = Quaternion.LookRotation (dirCam2Target, Vector3.up);
					
				// Step 3: Override the initial target position with the scrolled "look at" position
				int selAvatar = characterSelection.Value;

				Vector3 targetCurrPos = camPos;
				// Skips the move when the selection is outside the current model count.
				if(selAvatar < numAvatars)
				{
					targetPos = targets [selAvatar].localPosition;
					Vector3 targetTgt = camPos;
					targetTgt.x = targetPos.x;

					// Lerp to the target center
					if (isDragging) {
						targetCurrPos.x = scrollOffset;			// Snap to avoid kick at end of drag
					} else {
						targetCurrPos = Vector3.Lerp (camPos, targetTgt, 0.1f);
						scrollOffset = targetCurrPos.x;			// For initial drag offset calc
					}
				}
				camTransform.localPosition = targetCurrPos;
			}
		}

		/// <summary>
		/// Eases the camera's aim 10% per frame: toward lookDir while dragging, otherwise toward
		/// the selected avatar raised by heightTgt.
		/// </summary>
		void PositionCameraRotation()
		{
			if (targets != null) {
				Transform camTransform = characterCamera.transform;

				Vector3 newPos = camTransform.localPosition;
				newPos.y = heightCam;
				camTransform.localPosition = newPos;			// Update Cam height here for vertical drag support
								
				// Step 2: Look at
				// Get targetted avatar
				int sel = characterSelection.Value;
				if(sel < numAvatars)
				{
					Vector3 target = targets [sel].localPosition;
					target.y += heightTgt;
					
					Vector3 dirCam2Target = target - newPos;		// Don't use orbit position, because orbit position is what our orbit function anchors to and so can only be changed by drag...
					dirCam2Target.Normalize ();
					Quaternion currRot = camTransform.localRotation;
						
					if (isDragging) {
						lookDir.y = dirCam2Target.y;
						camTransform.localRotation = Quaternion.Slerp(currRot, Quaternion.LookRotation (lookDir, Vector3.up), 0.1f);
					}
					else {
						camTransform.localRotation = Quaternion.Slerp(currRot, Quaternion.LookRotation (dirCam2Target, Vector3.up), 0.1f);
					}
				}
			}
		}

		/// <summary>
		/// Only a selectable avatar is saved as the setting and starts play. The music fade runs
		/// either way.
		/// </summary>
		public void BUTTON_Select()
		{
			int selObj = characterSelection.Value;
			AvatarConfig config = GameGlobals.Instance.avatars[selObj];
			if(config.isSelectableForPlay ()){
				AudioManager.Instance.TriggerOneShot ("AUDIO_SFX_CharacterSelect_Select", config.audioEventSuffix);

				// Update Settings - In classic, PlayerSelectScript.SelectHero
				DataVar<int> gameSettingsAvatarNum = GameSettings.GetInt("AvatarSelection", true);
				gameSettingsAvatarNum.Value = selObj;

				MenuManager.Instance.OnRetryClicked();
			}

			AudioManager.Instance.StartMusicFade(0.75f, (AudioManager.Instance.GetMusicVolume() * 0.3f), 0.1f, true);
		}

		/// <summary>
		/// Requires backButton to carry a Button component.
		/// </summary>
		public void SetPurchasing(bool purchasing)
		{
			this.isPurchasing=purchasing;
			this.backButton.GetComponent<Button>().interactable= !purchasing;
		}

		/// <summary>
		/// The location and cost strings stored here are read back by PurchaseCompleted for its
		/// analytics event.
		/// </summary>
		public void BUTTON_Buy()
		{
			int selObj = characterSelection.Value;
			AvatarConfig config = GameGlobals.Instance.avatars[selObj];

			if (config.isSelectableForPlay ()) {
				// Update Settings - In classic, PlayerSelectScript.SelectHero
				DataVar<int> gameSettingsAvatarNum = GameSettings.GetInt ("AvatarSelection", true);
				gameSettingsAvatarNum.Value = selObj;
				
				MenuManager.Instance.OnRetryClicked();
			} else {
				SetPurchasing(true);
				AudioManager.Instance.TriggerOneShot ("AUDIO_SFX_CharacterSelect_BuyCharacterButton");
				float costDollars = config.cost / 100.0f;
				string costDollarsString = "$" + costDollars.ToString("N2");
				GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_location",true).Value="CharacterSelect";
				GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_cost",true).Value=costDollarsString;
				IAPSystem.IAPManager.Instance.PurchaseAvatar (config.id, PurchaseCompleted);
			}
		}
		
		/// <summary>
		/// The loading overlay stays up until RestoreCompleted or RestoreFailed hides it.
		/// </summary>
		public void BUTTON_Restore()
		{
			MenuManager.Instance.ShowLoadingOverlay();
			IAPSystem.IAPManager.Instance.RestoreTransactions(RestoreItem, RestoreCompleted, RestoreFailed);
		}
		
		/// <summary>
		/// Input is unlocked in both outcomes. On success the avatar is saved as the selection,
		/// unlocked, logged and data saved. Errors containing "User cancelled" get no error panel.
		/// previousIndex is reset so the rebuild refreshes the buttons.
		/// </summary>
		public void PurchaseCompleted(bool didSucceed, string error)
		{
			SetPurchasing(false);
			int selObj = characterSelection.Value;

			if (didSucceed) {
				DataVar<int> gameSettingsAvatarNum = GameSettings.GetInt ("AvatarSelection", true);
				gameSettingsAvatarNum.Value = selObj;

				AvatarConfig config = GameGlobals.Instance.avatars [selObj];
				config.Unlock ();
				
				Oblebex.MULFlurry.LogEvent("CharacterPurchased", new Dictionary<string, string> {{ "Character", config.descriptionShort }, { "Cost", GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_cost",true).Value }, { "Source", GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_location",true).Value } });
				EBFlurry.SendAppropriateCharactersUnlockedEvent();

				AudioManager.Instance.TriggerOneShot("AUDIO_SFX_CharacterSelect_ConfirmPurchase", config.audioEventSuffix);
				DataManager.Instance.Save();
			} else {
				MWLog.LogError (error);
				if (!error.Contains ("User cancelled")) {
					MenuManager.Instance.PurchasingErrorPanel (error);
				}
			}
			previousIndex = -1;
			RedisplayAvatars();
		}
		
		/// <summary>
		/// Only IDs from 1 through avatars.Length - 1 unlock anything; others are ignored without a
		/// message.
		/// </summary>
		public void RestoreItem(int avatarID)
		{
			if (avatarID > 0 && avatarID < GameGlobals.Instance.avatars.Length) {
				AvatarConfig config = GameGlobals.Instance.avatars[avatarID];
				config.Unlock();
				Debug.Log("Restoring Avatar: " + avatarID);
			}
		}
		
		/// <summary>
		/// Saves the unlocks, hides the overlay opened by BUTTON_Restore and rebuilds models so
		/// padlocks match.
		/// </summary>
		public void RestoreCompleted()
		{
			Debug.Log("Saving Data");
			DataManager.Instance.Save();
			
			Debug.Log("Hiding Overlay");
			MenuManager.Instance.HideLoadingOverlay();
			
			Debug.Log("Redisplaying Avatars");
			RedisplayAvatars();
		}
		
		/// <summary>
		/// Rebuilds the models even on failure, after showing the error in an alert.
		/// </summary>
		public void RestoreFailed(string error)
		{
			MenuManager.Instance.HideLoadingOverlay();
			MenuManager.Instance.ShowAlertPopup("Whoops!", null, "We were unable to restore your transactions (" + error + ")", "Ok");
			RedisplayAvatars();
		}
	}
}
