/*
 * Drives a promotional banner that, when clicked, plays a rewarded video and pays out coins.
 * ConfigureDisplayElements seeds the shared "cooldown_video_promo" timer in the GameTimers table
 * and fills the visuals. OnBannerClicked logs the click, removes the banner, shows a loading
 * overlay with a 5-second error fallback, then after half a second asks the ad manager to show the
 * video with four callbacks. Those callbacks restore audio and hide the overlay, and two of them
 * set the cooldown from 0 hours and 3 minutes. The callback that pays out goes through
 * ShowPrizeState, which swaps this banner for a prize-offer banner.
 */
using IXTADOR.Core;
using IXTADOR.Core.Data;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace IXTADOR.Lanrirex.Banners
{
	public class BannerItemUIVideo : GameItemUI
	{
    public override void ConfigureDisplayElements(IXTADOR.Lanrirex.GameItems.GameItemConfig gameItemConfig)
    {
      gameItemConfigRef = gameItemConfig;

      DataVar<int> timerStamp = GameTimers.GetInt("cooldown_video_promo", true);
      // Only a timer at or below zero is reset; with a null table the helper keeps its defaults,
      // so the value comes from 0 hours and 1 minute.
      if (timerStamp.Value <= 0)
      {
        int cooldownTime = GetCooldownTimerFromDataTable(null, 0, 1);
        GameTimers.GetInt("cooldown_video_promo", true).Value = cooldownTime;
        timerStamp.Value = cooldownTime;
      }

      SetTextField(m_pTextDescription, gameItemConfig.description);
      SetImageField(m_pImageIcon, gameItemConfigRef.uiSprite);
      SetImageField(m_pImageIconShadow, gameItemConfigRef.uiSprite);
      SetImageFieldColor(m_pBGImage, gameItemConfigRef.customTint);
    }

		private void DestroyBanner()
		{
			containerRef.RemoveBanner(gameObject);
			UnityEngine.Object.Destroy(gameObject);
		}

    public override void OnBannerClicked()
    {
      // Fixed reward; the same number is logged as CoinsOffered and paid out in ShowPrizeState.
      int CoinAward = 100;

      Oblebex.MULFlurry.LogEvent(
        string.Format("{0}BannerClicked", gameItemConfigRef.id),
        new Dictionary<string, string>
        {
        { "CoinsOffered", CoinAward.ToString() }
        }
      );

      // The click event above reads gameItemConfigRef.id, so it is logged before the banner is
      // removed from its container and destroyed.
      DestroyBanner();


      Action showErrorPopup = () =>
      {
        IXTADOR.Lanrirex.Menus.MenuManager.Instance.ShowAlertPopup(
                  title: "Whoops!",
                  onAcceptanceAction: null,
                  description: "We're sorry! No videos are available at this time.",
                  acceptButtonTitle: "Ok");

        Oblebex.MULFlurry.LogEvent("IVAFailed");
      };

      Lanrirex.Menus.MenuManager.Instance.ShowLoadingOverlay();
      // If nothing cancels it within 5 seconds, the timeout runs showErrorPopup; the callback
      // below that mutes audio cancels it.
      Lanrirex.Menus.MenuManager.Instance.ScheduleLoadingOverlayTimeout(5f, showErrorPopup);

      DateTime startTime = DateTime.Now;
      // The delayed call runs on the ad manager because Unity stops a coroutine when its host
      // object is destroyed, and this banner was just destroyed.
      MULAdControl2Manager.Instance.StartCoroutine(Oblebex.GeneralUtil.ExecuteActionAfterTime(0.5f, () =>
      {
        // call the show method
        MULAdControl2Manager.Instance.DisplayIncentivizedVideoAd(
          () =>
          {
            Lanrirex.Menus.MenuManager.Instance.MuteGameAudio();
            Lanrirex.Menus.MenuManager.Instance.CancelLoadingOverlayTimeout();
  
            Fabric.Crashlytics.Crashlytics.SetKeyValue("LastAdNets", MULAdControl2Manager.AdControl.getLastAdNets());
          },
          () =>
          {
            Lanrirex.Menus.MenuManager.Instance.UnmuteGameAudio();

            showErrorPopup();
            GameTimers.GetInt("cooldown_video_promo", true).Value = GetCooldownTimerFromDataTable(null, 0, 3);
            Lanrirex.Menus.MenuManager.Instance.HideLoadingOverlay();
            Fabric.Crashlytics.Crashlytics.SetKeyValue("LastAdNets", MULAdControl2Manager.AdControl.getLastAdNets());
          },
          () =>
          {
            Lanrirex.Menus.MenuManager.Instance.UnmuteGameAudio();

            GameTimers.GetInt("cooldown_video_promo", true).Value = GetCooldownTimerFromDataTable(null, 0, 3);
            IXTADOR.Lanrirex.Menus.MenuManager.Instance.HideSimplePopup();
            ShowPrizeState(CoinAward);
            Lanrirex.Menus.MenuManager.Instance.HideLoadingOverlay();
            Fabric.Crashlytics.Crashlytics.SetKeyValue("LastAdNets", MULAdControl2Manager.AdControl.getLastAdNets());
          },
          () =>
          {
            Lanrirex.Menus.MenuManager.Instance.UnmuteGameAudio();

						// If the session time on IVA is too short, show error
            float secondsOfSession = (float)(DateTime.Now - startTime).TotalSeconds;
            // startTime was taken before the 0.5-second delay, so the delay counts toward the 5
            // seconds; this callback running 3.2 seconds after the click shows the error popup.
            if (secondsOfSession < 5)
            {
              showErrorPopup();
            }

            Lanrirex.Menus.MenuManager.Instance.HideSimplePopup();
            Lanrirex.Menus.MenuManager.Instance.HideLoadingOverlay();
          }
				);
      }));
    }

    /// <summary>
    /// Waits 5 seconds, then shows an alert whose accept button clears the MUSICMuted and SFXMuted
    /// settings and hides the loading overlay.
    /// </summary>
    private System.Collections.IEnumerator ShowAdErrorSpecialCaseCoroutine()
    {
      yield return new WaitForSeconds(5);

      IXTADOR.Lanrirex.Menus.MenuManager.Instance.ShowAlertPopup(
        title: "Whoops!",
        onAcceptanceAction: () =>
        {
          DataManager.Instance.GetTableByName("GameSettings").GetBool("MUSICMuted", true).Value = false;
          DataManager.Instance.GetTableByName("GameSettings").GetBool("SFXMuted", true).Value = false;
          Lanrirex.Menus.MenuManager.Instance.HideLoadingOverlay();
        },
        description: "We're sorry! A video was not available at this time.",
        acceptButtonTitle: "Ok");
    }

    private void ShowPrizeState(int coinAwardAmount)
    {
      Lanrirex.Menus.MenuManager.Instance.AwardUserCoinsWithAnimation(null, coinAwardAmount);

      containerRef.RemoveVideoPromoBanner();
      containerRef.AddPrizeOfferBanner();
    }
	}
}
