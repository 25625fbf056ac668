using System;
using UnityEngine;
using Oblebex;
using IXTADOR.Core;
using IXTADOR.Lanrirex.Menus;
using PlayGames;

/// <summary>
/// Sign-in, cloud save, achievement and leaderboard screens on the game services, and the launch
/// notification check.
/// </summary>
public class EBGooglePlayServices
{
	public const string CLOUD_SAVE_ENABLED_KEY = "EB_CloudSaveEnabled";
	/// <summary>
	/// The save slot; EBExternalGameServices.CloudLoad reads the same name.
	/// </summary>
	public const string SAVE_NAME = "Save";

	private EBExternalGameServices services;

	public bool CloudSaveEnabled
	{
		get { return PlayerPrefsUtil.GetBool(CLOUD_SAVE_ENABLED_KEY); }
	}

	/// <summary>
	/// Signs in and, where cloud save is enabled, loads the cloud save.
	/// </summary>
	public void Init(EBExternalGameServices services)
	{
		this.services = services;
		// The local tables are read (DataManager loads them when made) before the cloud merges into them.
		DataManager localData = DataManager.Instance;
		PlayGamesPlatform.SignIn((signedIn) => {
			if (signedIn && CloudSaveEnabled) {
				services.CloudLoad();
			}
		});
	}

	/// <summary>
	/// Asks the player to turn cloud save on when it is off (or always, when forceAsk); a yes
	/// records the choice and saves.
	/// </summary>
	public void AskToEnableCloudSave(bool forceAsk)
	{
		if ((CloudSaveEnabled && !forceAsk) || MenuManager.Instance == null) {
			return;
		}
		MenuManager.Instance.ShowAlertPopup("Cloud Save", () => {
			PlayerPrefsUtil.SetBool(CLOUD_SAVE_ENABLED_KEY, true);
			PlayerPrefs.Save();
			if (!PlayGamesPlatform.IsSignedIn) {
				PlayGamesPlatform.SignIn(null);
			}
			services.CloudSave();
		}, "Keep your characters and best distance safe in the cloud?", "Enable");
	}

	/// <summary>
	/// Merges the data with what the cloud holds and writes it back; only when cloud save is enabled.
	/// </summary>
	public void StartCloudSave(EBCloudData data)
	{
		if (!CloudSaveEnabled || data == null) {
			return;
		}
		ReadCloud(SAVE_NAME, (cloud) => {
			if (cloud != null) {
				data.Merge(cloud);
			}
			PlayGamesPlatform.SaveGame(SAVE_NAME, data.ToByteArray(), (saved) => {
				if (!saved) { Debug.LogWarning("Cloud save failed"); }
			});
		});
	}

	/// <summary>
	/// Reads the named save and applies it to the local data.
	/// </summary>
	public void StartCloudLoad(string name)
	{
		ReadCloud(name, (cloud) => {
			if (cloud != null) {
				cloud.WriteToLocalData();
			}
		});
	}

	/// <summary>
	/// Reads the named save; onRead gets null when there is none or it holds no usable data.
	/// </summary>
	void ReadCloud(string name, Action<EBCloudData> onRead)
	{
		PlayGamesPlatform.LoadGame(name, (loaded, bytes) => {
			EBCloudData cloud = loaded && bytes != null ? EBCloudData.FromByteArray(bytes) : null;
			onRead(cloud != null && cloud.UnlockedCharacters != null ? cloud : null);
		});
	}

	public void ShowCloudSaveScreen()
	{
		PlayGamesPlatform.ShowSavedGamesUI();
	}

	public void ShowAchievementsScreen()
	{
		PlayGamesPlatform.ShowAchievementsUI();
	}

	public void ShowLeaderboardsScreen()
	{
		PlayGamesPlatform.ShowLeaderboardUI();
	}

	public void ShowUserAuthScreen()
	{
		PlayGamesPlatform.ShowSignInUI();
	}

	/// <summary>
	/// Passes on the id of the notification that launched the app, or null when none did.
	/// </summary>
	public void CheckIfAppWasLaunchedFromNotification(Action<string> callback)
	{
		int id = Prime31.LocalNotifications.LaunchNotificationId;
		callback(id < 0 ? null : id.ToString());
	}
}
