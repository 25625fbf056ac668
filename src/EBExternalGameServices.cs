/*
 * Acts as the one persistent hub between game data and external services: cloud save,
 * achievements, leaderboards, local notifications, native sharing and launch analytics. The
 * Instance property finds or spawns the object, and Awake keeps it across scenes and builds its
 * managers. Start then wires data-variable callbacks that turn value changes into achievement
 * reports and notification cancellation. Pausing or quitting schedules local notifications from
 * the game timers and the notification setting; resuming clears them.
 */
using UnityEngine;

using Oblebex;
using Oblebex.Leaderboards;
using Prime31;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;


/// <summary>
/// Hooks to the Play Saver, Achievements and Leaderboards extension
/// </summary>
public class EBExternalGameServices : MonoBehaviour {

    public const string BEST_DISTANCE_LEADERBOARD_ID = "best_distance";

    private NativeShare nativeShare;

    public EBAchievementsManager AchievementsManager;
    public MULLeaderboardsManager LeaderboardsManager;
    public EBNotificationManager NotificationsManager;

    /// <summary>
    /// Per-game flags that stop an achievement from being reported again on every change once its
    /// target is reached; each is cleared when its tracked value drops back below the target.
    /// </summary>
    private bool EarnedAchievement2InThisGame = false;
    private bool EarnedAchievement4InThisGame = false;
    private bool EarnedAchievement5InThisGame = false;

    private EBGooglePlayServices gpServices;

    private static EBExternalGameServices _instance = null; //Never access this, use property below
    public static EBExternalGameServices Instance
    {
        get
        {
            // Looks for an existing instance in the scene first, and only if none exists
            // instantiates the "_ExternalGameServices" prefab from Resources.
            if (_instance == null) {
                _instance = Object.FindObjectOfType(typeof(EBExternalGameServices)) as EBExternalGameServices;
                if (_instance == null) {
                    //load game object from resources to not mess up any dependencies
                    GameObject gsGO = Resources.Load("_ExternalGameServices", typeof(GameObject)) as GameObject;
                    _instance = (Instantiate(gsGO, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<EBExternalGameServices>();
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Reading Instance here registers this object when none is cached yet; a second copy finds
        // a different cached instance and destroys itself, so the managers are built once.
        if (EBExternalGameServices.Instance == this)
        {
            DontDestroyOnLoad(this.gameObject);

            AchievementsManager = new EBAchievementsManager();
            LeaderboardsManager = new MULLeaderboardsManager();
            NotificationsManager = new EBNotificationManager();

            gpServices = new EBGooglePlayServices();
            gpServices.Init(this);

            NotificationsManager.AddEndpoint(new EBPrime31NotificationEndpoint());

            nativeShare = new NativeShare();

        } else {
			Destroy(this.gameObject);
		}
    }

    #region GENERAL

    private void Start()
    {
        RegisterToCallbacksForAchievements();
        RegisterToCallbacksForNotifications();

        CheckIfAppWasLaunchedFromNotification();
    }

    public void PromptToEnableCloudSave() {
        gpServices.AskToEnableCloudSave(false);
    }

    public void ShowCloudSaveScreen()
    {
        gpServices.ShowCloudSaveScreen();
    }

    public void ShowAchievementsScreen()
    {
        gpServices.ShowAchievementsScreen();
    }

    public void ShowLeaderboardsScreen() {
        gpServices.ShowLeaderboardsScreen();
    }

    public void ShowUserAuthScreen()
    {
        gpServices.ShowUserAuthScreen();
    }

    public void CloudSave()
    {
        // Saves a fresh snapshot of unlocks, best distance and coins taken from GameGlobals at the
        // moment of the call.
        gpServices.StartCloudSave(EBCloudData.FromCurrentSessionData());
    }

    public void CloudLoad()
    {
        gpServices.StartCloudLoad("Save");
    }

    public void ToggleNotificationsSetting()
    {
        DataTable gameSettingDT = DataManager.Instance.GetTableByName("GameSettings");
        DataVar<bool> notiSettingDV = gameSettingDT.GetBool("NOTIFICATIONS", true);
        
        // Flipping the value fires its OnChanged handlers, so turning it off cancels scheduled
        // notifications through RegisterToCallbacksForNotifications.
        notiSettingDV.Value = !notiSettingDV.Value;
    }

    private void OnApplicationPause (bool paused)
    {
        // Notifications are scheduled when the app leaves the foreground and cleared when it
        // returns.
        if (paused)
        {
            ScheduleNotifications();
        }
        else {
            NotificationsManager.ClearNotifications();
        }
    }

    private void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    public void Share (string shareText, string imagePath, string url, string subject = "")
    {
        if (nativeShare == null) { nativeShare = new NativeShare(); }
        if (nativeShare != null) {
            nativeShare.Share (shareText, imagePath, url, subject);
        }
    }

    #endregion GENERAL

    #region NOTIFICATIONS

    private void ScheduleNotifications()
    {
        //To be consistent with what the player has chosen for the notification setting,
        //either schedule all or none of the notifications;
        DataTable gameSettingDT = DataManager.Instance.GetTableByName("GameSettings");
        bool isNotificationOn = gameSettingDT.GetBool("NOTIFICATIONS", true).Value;

        // With the setting off nothing is scheduled, and earlier notifications were already
        // cancelled when the setting changed.
        if (!isNotificationOn) { return; }

        // Cancelling first keeps repeated pauses from stacking duplicate notifications.
        NotificationsManager.CancelAllNotifications();

        DataTable gameTimerDT = DataManager.Instance.GetTableByName("GameTimers");
        int bonusRemainingMs = gameTimerDT.GetInt("cooldown_free_gift", true).Value;
        int questRemainingMs = gameTimerDT.GetInt("cooldown_next_quest", true).Value;

        // Integer division drops partial seconds: 90500 ms becomes 90 s, but 999 ms becomes 0.
        int bonusRemainingSec = bonusRemainingMs / 1000;
        int questRemainingSec = questRemainingMs / 1000;

        // Only one short-term notification is scheduled, chosen in this order: the gift cooldown,
        // then the quest cooldown, then a 12-hour reminder when the gift timer is exactly 0
        // seconds. A negative gift timer with no quest cooldown schedules none of these three.
        if (bonusRemainingSec > 0) {
            NotificationsManager.ScheduleLocalNotification(1, 
                                                    System.DateTime.Now.AddSeconds(bonusRemainingSec));
        } else if (questRemainingSec > 0) {
            NotificationsManager.ScheduleLocalNotification(0, 
                                                    System.DateTime.Now.AddSeconds(questRemainingSec));
        } else if (bonusRemainingSec == 0) { //not yet determined, negative value, possible behavior has not yet happened since bootup 
            NotificationsManager.ScheduleLocalNotification(2, 
                                                    System.DateTime.Now.AddHours(12));
        }

        // The 3-day and 7-day reminders are scheduled whenever notifications are on, whichever
        // short-term case applied.
        NotificationsManager.ScheduleLocalNotification(3, 
                                                System.DateTime.Now.AddDays(3));
        NotificationsManager.ScheduleLocalNotification(4, 
                                                System.DateTime.Now.AddDays(7));
    }

    #region Receive Notification From Launch

    private void CheckIfAppWasLaunchedFromNotification()
    {
        System.Action<string> callback = (stringFromNoti) =>
        {
            // Only a non-empty notification string is logged, and it is sent as the
            // WhichNotification parameter.
            if (stringFromNoti != null && !stringFromNoti.Equals(string.Empty)) {
                MULFlurry.LogEvent(EBFlurry.k_EventName_NotificiationLaunch, 
                                    new System.Collections.Generic.Dictionary<string, string> { 
                                            { EBFlurry.k_EventParameter_WhichNotification , stringFromNoti } });
            }
        };
        // The launch check is passed to GeneralUtil.ExecuteActionAfterTime with a delay of 3
        // instead of running right away in Start.
        StartCoroutine(GeneralUtil.ExecuteActionAfterTime(3, 
            () => gpServices.CheckIfAppWasLaunchedFromNotification(callback)));
    }

    #endregion Receive Notification From Launch

    #endregion NOTIFICATIONS

    #region LEADERBOARDS

    public void ReportBestDistanceToLeaderboard (float best)
    {
        // The score is rounded up, e.g. 123.2 is reported as 124.
        LeaderboardsManager.RecordNewLeaderboardData(BEST_DISTANCE_LEADERBOARD_ID, Mathf.CeilToInt(best));
    }

    #endregion LEADERBOARDS

    #region ACHIEVEMENTS

    private float PercentToCharactersUnlockedAchievement()
    {
        float numOfCharsUnlocked = 0f;
        foreach (AvatarConfig ac in GameGlobals.Instance.avatars)
        {
            if (!ac.locked) { numOfCharsUnlocked += 1f; }
        }
        // Returns the unlocked fraction capped at 1, e.g. 3 unlocked against a target of 6 gives
        // 0.5, and 8 against 6 gives 1.
        return Mathf.Min(1f, numOfCharsUnlocked / EBAchievements.TargetValue.NID_1_JoinTheCub);
    }

    private void RegisterToCallbacksForAchievements()
    {
        DataTable gameGlobalTable = GameGlobals.Instance.GameGlobalTable;

        // One delegate is shared by every avatar's locked variable, and each call recounts all
        // avatars, so any single lock change reports the full progress.
        DataVar<bool>.OnValueChangedDelegate allCharsLockedDelegate = (DataVar<bool> dv) =>
        {
            AchievementsManager.RecordAchievementProgress(
            EBAchievements.ID.NID_1_JoinTheCub, PercentToCharactersUnlockedAchievement());
        };
        foreach (AvatarConfig ac in GameGlobals.Instance.avatars)
        {
            ac.getLockedDataVar().OnChanged += allCharsLockedDelegate;
        }

        gameGlobalTable.GetInt("session_coins", true).OnChanged += (DataVar<int> dv) =>
        {
            // A new game resets session_coins below the target, which clears the flag so the
            // achievement can be recorded once again.
            if (dv.Value < EBAchievements.TargetValue.NID_2_PiggyBanked) {
                EarnedAchievement2InThisGame = false;
            };
            if (!EarnedAchievement2InThisGame && 
                dv.Value >= EBAchievements.TargetValue.NID_2_PiggyBanked) {
                EarnedAchievement2InThisGame = true;
                AchievementsManager.RecordAchievementEarned (EBAchievements.ID.NID_2_PiggyBanked);
            };
        };

        gameGlobalTable.GetFloat("total_distance", true).OnChanged += (DataVar<float> dv) =>
        {
            // Progress is total distance divided by the target, e.g. 500 against a target of 1000
            // reports 0.5.
            AchievementsManager.RecordAchievementProgress(
                EBAchievements.ID.NID_3_NoMonkeyingAround, 
                dv.Value / EBAchievements.TargetValue.NID_3_NoMonkeyingAround);
        };

        gameGlobalTable.GetInt("session_helmets", true).OnChanged += (DataVar<int> dv) =>
        {
            if (dv.Value < EBAchievements.TargetValue.NID_4_BullHeaded) {
                EarnedAchievement4InThisGame = false;
            };
            if (!EarnedAchievement4InThisGame && 
                dv.Value >= EBAchievements.TargetValue.NID_4_BullHeaded) {
                EarnedAchievement4InThisGame = true;
                AchievementsManager.RecordAchievementEarned(EBAchievements.ID.NID_4_BullHeaded);
            };
        };

        gameGlobalTable.GetFloat("distance", true).OnChanged += (DataVar<float> dv) =>
        {
            // This uses <= while the check below uses >=, so a value exactly at the target clears
            // the flag and then sets it again in the same call.
            if (dv.Value <= EBAchievements.TargetValue.NID_5_MobilityBear) {
                EarnedAchievement5InThisGame = false;
            };
            if (!EarnedAchievement5InThisGame && 
                dv.Value >= EBAchievements.TargetValue.NID_5_MobilityBear) {
                EarnedAchievement5InThisGame = true;
                AchievementsManager.RecordAchievementEarned(EBAchievements.ID.NID_5_MobilityBear);
            };
        };
    }

    #endregion ACHIEVEMENTS

    #region NOTIFICATION

    private void RegisterToCallbacksForNotifications()
    {
        DataTable gameSettingDT = DataManager.Instance.GetTableByName("GameSettings");
        DataVar<bool> notiSettingDV = gameSettingDT.GetBool("NOTIFICATIONS", true);
        notiSettingDV.OnChanged += (DataVar<bool> dv) =>
        {
            // Turning the setting off cancels pending notifications; turning it on schedules
            // nothing until the next pause or quit.
            if (!dv.Value) { NotificationsManager.CancelAllNotifications(); }
        };
    }

    #endregion NOTIFICATIONS

}
