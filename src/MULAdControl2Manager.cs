using System;
using UnityEngine;
using AdControl2.API;

/// <summary>
/// Owns the AdControl and shows rewarded video ads; made on first use and kept across scenes, so
/// callers may run coroutines on it after their own objects are gone.
/// </summary>
public class MULAdControl2Manager : UnitySingleton<MULAdControl2Manager>
{
	/// <summary>
	/// Name of the ad parameters set the ad client reads.
	/// </summary>
	public const string AdParamsName = "adcontrol2_params";

	private static AdControl _adControl;
	public static AdControl AdControl
	{
		get
		{
			if (_adControl == null) {
				_adControl = new AdControl(AdParamsName);
			}
			return _adControl;
		}
	}

	/// <summary>
	/// Shows a rewarded video when one is available: onStarted once it shows, then onRewarded on the
	/// ad's rewarded event and onClosed on its dismissed event. Otherwise onFailed.
	/// </summary>
	public void DisplayIncentivizedVideoAd(Action onStarted, Action onFailed, Action onRewarded, Action onClosed)
	{
		AdControl ads = AdControl;
		if (ads.isRewardedAdAvailable()) {
			EventHandler<EventArgs> rewarded = null;
			EventHandler<EventArgs> dismissed = null;
			rewarded = (sender, args) => {
				if (onRewarded != null) { onRewarded(); }
			};
			dismissed = (sender, args) => {
				ads.adRewarded -= rewarded;
				ads.adDismissed -= dismissed;
				if (onClosed != null) { onClosed(); }
			};
			ads.adRewarded += rewarded;
			ads.adDismissed += dismissed;

			if (ads.displayRewardedAd()) {
				if (onStarted != null) { onStarted(); }
				return;
			}
			ads.adRewarded -= rewarded;
			ads.adDismissed -= dismissed;
		}
		Debug.Log("AdControl: no rewarded video shown");
		if (onFailed != null) { onFailed(); }
	}
}
