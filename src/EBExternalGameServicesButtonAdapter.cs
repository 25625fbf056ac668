/*
 * Exposes the external-services actions as parameterless instance methods, suitable as targets for
 * UI button events. Each call forwards to EBExternalGameServices.Instance, which finds or spawns
 * the service object if none exists yet.
 */
using Oblebex;
using UnityEngine;

public class EBExternalGameServicesButtonAdapter : MonoBehaviour {
    
    public EBExternalGameServicesButtonAdapter() 
    {
    }

    public void PromptToEnableCloudSave()
    {
        EBExternalGameServices.Instance.PromptToEnableCloudSave();
    }

    public void ShowCloudSaveScreen()
    {
        EBExternalGameServices.Instance.ShowCloudSaveScreen();
    }

    public void ShowAchievementsScreen()
    {
        EBExternalGameServices.Instance.ShowAchievementsScreen();
    }

    public void ShowLeaderboardsScreen()
    {
        EBExternalGameServices.Instance.ShowLeaderboardsScreen();
    }

    public void ShowUserAuthScreen()
    {
        EBExternalGameServices.Instance.ShowUserAuthScreen();
    }

    public void ToggleNotificationSetting()
    {
        EBExternalGameServices.Instance.ToggleNotificationsSetting();
    }
}
