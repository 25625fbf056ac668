// Stand-in for the UniRate rate-the-app plug-in: decides when to ask for a store rating and opens the store page;
// its state is kept in PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

public class UniRate : MonoBehaviour {
	const string RatedVersionKey = "UniRate.ratedVersion", LastRemindedKey = "UniRate.lastReminded";

	/// <summary>The app's id on the store; empty uses Application.identifier.</summary>
	public string appBundleId = "";
	/// <summary>Days to wait after a reminder before prompting again.</summary>
	public float remindPeriod = 1f;

	static UniRate instance;

	public static UniRate Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<UniRate>();
				if (instance == null) {
					GameObject go = new GameObject("UniRate");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<UniRate>();
				}
			}
			return instance;
		}
	}

	string BundleId { get { return string.IsNullOrEmpty(appBundleId) ? Application.identifier : appBundleId; } }
	string StoreUrl { get { return "market://details?id=" + BundleId; } }

	public bool ratedThisVersion { get { return PlayerPrefs.GetString(RatedVersionKey, "") == Application.version; } }

	/// <summary>When the user last chose to be reminded later (MinValue: never).</summary>
	public DateTime lastReminded {
		get {
			long ticks;
			return long.TryParse(PlayerPrefs.GetString(LastRemindedKey, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
				? new DateTime(ticks) : DateTime.MinValue;
		}
		set {
			PlayerPrefs.SetString(LastRemindedKey, value.Ticks.ToString(CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}
	}

	/// <summary>A prompt is due when this version is not rated and the reminder period has passed.</summary>
	public bool ShouldPromptForRating() {
		return !ratedThisVersion && (DateTime.Now - lastReminded).TotalDays >= remindPeriod;
	}

	public void UniRateUserWantRemind() {
		lastReminded = DateTime.Now;
		Engine.Log("UniRate", "remind later; next prompt after " + remindPeriod + " day(s)");
	}

	/// <summary>Opens the store page and marks this version rated.</summary>
	public void RateIfNetworkAvailable() {
		Engine.Log("UniRate", "rate version " + Application.version + " at " + StoreUrl);
		Application.OpenURL(StoreUrl);
		PlayerPrefs.SetString(RatedVersionKey, Application.version);
		PlayerPrefs.Save();
	}
}
