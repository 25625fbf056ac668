using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using Oblebex;

namespace IXTADOR.Lanrirex.Menus {
	/// <summary>
	/// Menus of the gameplay scene. Each panel is a child object whose name is its id: GoToPanel shows
	/// one and hides the others, overlays are shown on top of it and removed last first. The popup,
	/// the loading overlay and the coin animation are shown over everything and are left alone by
	/// GoToPanel.
	/// </summary>
	public class MenuManager : MonoBehaviour {
		[Header("Panel ids (child names):")]
		public string startPanel = "Panel_START";
		public string hudPanel = "Panel_HUD";
		public string gameOverPanel = "Panel_GAME_OVER";
		public string pausePanel = "Overlay_PAUSE";
		public string loadingOverlay = "Overlay_LOADING";
		public string popupPanel = "Popup_ALERT";

		[Header("Popup:")]
		public Text popupTitle;
		public Text popupDescription;
		public Text popupAcceptTitle;
		public Button popupAcceptButton;

		[Header("Coin award animation:")]
		public CoinGet coinGet;

		List<GameObject> overlays = new List<GameObject>();
		Action popupAcceptAction;
		Coroutine loadingTimeout;

		// Mute state to put back on unmute; set only while muted by MuteGameAudio.
		bool audioMutedByMenus;
		bool savedMusicMuted;
		bool savedSFXMuted;

		static MenuManager _instance;
		/// <summary>
		/// The menu manager of the loaded scene, or null where there is none.
		/// </summary>
		public static MenuManager Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<MenuManager>();
				}
				return _instance;
			}
		}

		void Awake() {
			_instance = this;
			// A new gameplay scene starts unpaused, even when the last one was left from the pause panel.
			GameGlobals.isPaused = false;
			// The rider is built with the scene, so a test drive is kept or ended here.
			KeepTestDrive();
		}

		void Start() {
			if (popupAcceptButton != null) {
				popupAcceptButton.onClick.AddListener(OnPopupAcceptClicked);
			}
			SetChildActive(popupPanel, false);
			SetChildActive(loadingOverlay, false);
			if (!string.IsNullOrEmpty(startPanel)) {
				GoToPanel(startPanel);
			}
		}

		void OnDestroy() {
			if (_instance == this) {
				_instance = null;
			}
		}

		#region Panels

		public GameObject GetPanelById(string id) {
			foreach (Transform child in transform) {
				if (child.name == id) {
					return child.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Shows the panel and hides every other panel and overlay.
		/// </summary>
		public void GoToPanel(string id) {
			overlays.Clear();
			foreach (Transform child in transform) {
				if (IsOverEverything(child.gameObject)) {
					continue;
				}
				child.gameObject.SetActive(child.name == id);
			}
		}

		public void OverlayPanel(string id, bool show) {
			GameObject panel = GetPanelById(id);
			if (panel == null) {
				Debug.LogWarning("MenuManager: no overlay " + id);
				return;
			}
			overlays.Remove(panel);
			if (show) {
				overlays.Add(panel);
			}
			panel.SetActive(show);
		}

		/// <summary>
		/// Hides the overlay shown last.
		/// </summary>
		public void OnRemoveOverlayClicked() {
			if (overlays.Count == 0) {
				return;
			}
			GameObject panel = overlays[overlays.Count - 1];
			overlays.RemoveAt(overlays.Count - 1);
			if (panel != null) {
				panel.SetActive(false);
			}
		}

		bool IsOverEverything(GameObject child) {
			return child.name == popupPanel || child.name == loadingOverlay ||
				(coinGet != null && child == coinGet.gameObject);
		}

		void SetChildActive(string id, bool active) {
			GameObject panel = GetPanelById(id);
			if (panel != null) {
				panel.SetActive(active);
			}
		}

		#endregion

		#region Game flow

		/// <summary>
		/// The ride button of the start panel: starts the run and shows the HUD.
		/// </summary>
		public void OnPlayClicked() {
			AvatarConfig trial = TestDriveAvatar();
			if (trial != null && trial.locked && trial == GameGlobals.Instance.avatars[Settings.GetInt("AvatarSelection", true).Value]) {
				Stats.GetInt("counter_test_drives", true).Value--;
			}
			GameGlobals.Instance.StartNewGame();
			GoToPanel(hudPanel);
		}

		static DataTable Settings { get { return DataManager.Instance.GetTableByName("GameSettings"); } }
		static DataTable Stats { get { return DataManager.Instance.GetTableByName("GameStats"); } }

		/// <summary>
		/// The session's copy of the rider on a test drive, or null when none is on one.
		/// </summary>
		static AvatarConfig TestDriveAvatar() {
			int index = Settings.GetInt("TestDriveAvatar", true).Value;
			return index < 0 ? null : GameGlobals.Instance.avatars[index];
		}

		/// <summary>
		/// A locked rider on a test drive may be played while drives are left (each ride on it uses
		/// one). The trial is over once it is unlocked or has no drives left; a locked one that is
		/// selected gives way to the rider from before the test drive.
		/// </summary>
		static void KeepTestDrive() {
			AvatarConfig trial = TestDriveAvatar();
			if (trial == null) {
				return;
			}
			trial.bTimeLimitedFreePlay = trial.locked && Stats.GetInt("counter_test_drives", true).Value > 0;
			if (trial.bTimeLimitedFreePlay) {
				return;
			}
			DataVar<int> selection = Settings.GetInt("AvatarSelection", true);
			if (trial.locked && trial == GameGlobals.Instance.avatars[selection.Value]) {
				selection.Value = Settings.GetInt("SavedAvatarSelection", true).Value;
			}
			Settings.GetInt("TestDriveAvatar", true).Value = -1;
			Stats.GetString("id_test_drive", true).Value = string.Empty;
		}

		public void OnGameOver() {
			GoToPanel(gameOverPanel);
		}

		/// <summary>
		/// Ends the run and reloads the gameplay scene, where the rider is rebuilt with the selected avatar.
		/// </summary>
		public void OnRetryClicked() {
			GameGlobals.Instance.ExitGame();
			Loading.Instance.LoadLevelById("Gameplay");
		}

		public void OnPauseClicked() {
			GameGlobals.TogglePause();
			OverlayPanel(pausePanel, GameGlobals.isPaused);
		}

		#endregion

		#region Loading overlay

		public void ShowLoadingOverlay() {
			SetChildActive(loadingOverlay, true);
		}

		/// <summary>
		/// Hides the overlay; a pending timeout belongs to it and is dropped.
		/// </summary>
		public void HideLoadingOverlay() {
			CancelLoadingOverlayTimeout();
			SetChildActive(loadingOverlay, false);
		}

		/// <summary>
		/// Runs the action after the given time unless CancelLoadingOverlayTimeout comes first.
		/// </summary>
		public void ScheduleLoadingOverlayTimeout(float seconds, Action action) {
			CancelLoadingOverlayTimeout();
			loadingTimeout = StartCoroutine(GeneralUtil.ExecuteActionAfterTime(seconds, () => {
				loadingTimeout = null;
				if (action != null) {
					action();
				}
			}));
		}

		public void CancelLoadingOverlayTimeout() {
			if (loadingTimeout != null) {
				StopCoroutine(loadingTimeout);
				loadingTimeout = null;
			}
		}

		#endregion

		#region Popup

		/// <summary>
		/// Fills the popup's texts and shows it; its button hides it and runs the action.
		/// </summary>
		public void ShowAlertPopup(string title, Action onAcceptanceAction, string description, string acceptButtonTitle) {
			if (popupTitle != null) { popupTitle.text = title; }
			if (popupDescription != null) { popupDescription.text = description; }
			if (popupAcceptTitle != null) { popupAcceptTitle.text = acceptButtonTitle; }
			popupAcceptAction = onAcceptanceAction;
			SetChildActive(popupPanel, true);
		}

		public void HideSimplePopup() {
			popupAcceptAction = null;
			SetChildActive(popupPanel, false);
		}

		public void OnPopupAcceptClicked() {
			Action action = popupAcceptAction;
			HideSimplePopup();
			if (action != null) {
				action();
			}
		}

		public void PurchasingErrorPanel(string error) {
			ShowAlertPopup("Purchase Failed", null, error, "Ok");
		}

		#endregion

		#region Audio

		/// <summary>
		/// Mutes music and sound effects, keeping the settings to put back on unmute.
		/// </summary>
		public void MuteGameAudio() {
			DataVar<bool> music = Settings.GetBool("MUSICMuted", true);
			DataVar<bool> sfx = Settings.GetBool("SFXMuted", true);
			if (!audioMutedByMenus) {
				savedMusicMuted = music.Value;
				savedSFXMuted = sfx.Value;
				audioMutedByMenus = true;
			}
			music.Value = true;
			sfx.Value = true;
		}

		public void UnmuteGameAudio() {
			if (!audioMutedByMenus) {
				return;
			}
			audioMutedByMenus = false;
			Settings.GetBool("MUSICMuted", true).Value = savedMusicMuted;
			Settings.GetBool("SFXMuted", true).Value = savedSFXMuted;
		}

		#endregion

		/// <summary>
		/// Plays the coin award animation for the amount; onDone runs when it finishes.
		/// </summary>
		public void AwardUserCoinsWithAnimation(Action onDone, int coins) {
			GameGlobals.Instance.GameGlobalTable.GetInt("coinget_anim_coins", true).Value = coins;
			// Restarts the animation if one is still playing.
			coinGet.gameObject.SetActive(false);
			coinGet.CompletionCallback = onDone;
			coinGet.gameObject.SetActive(true);
		}
	}
}
