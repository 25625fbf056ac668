using System;
using UnityEngine;

namespace AdControl2.API
{
	/// <summary>
	/// Wraps a platform client and relays the listener callbacks as C# events.
	/// </summary>
	public class AdControl : AdControl2.Common.IAdControl2Listener
	{
		//IControlListener interface
		public event System.EventHandler<System.EventArgs> adDismissed = delegate(System.Object a, System.EventArgs b) { };
		/// <summary>
		/// Starting with an empty delegate means raising the event never hits null when nobody is
		/// subscribed.
		/// </summary>
		public event System.EventHandler<System.EventArgs> adRewarded = delegate(System.Object a, System.EventArgs b) { };
		public event System.EventHandler<System.EventArgs> adParamsReady = delegate(System.Object a, System.EventArgs b) { };

		void AdControl2.Common.IAdControl2Listener.FireAdDismissed()
		{
			adDismissed (this, EventArgs.Empty);
		}

		void AdControl2.Common.IAdControl2Listener.FireAdRewarded()
		{
			adRewarded (this, EventArgs.Empty);
		}

		void AdControl2.Common.IAdControl2Listener.FireAdParamsReady()
		{
			adParamsReady (this, EventArgs.Empty);
		}

		/**
		 * Instantiate this class to control Ads. */
		public AdControl(string paramsName)
		{
			// In the editor this gives the inactive client, on device the Android bridge.
			adc = AdControl2ClientFactory.getAdControl2Client(this, paramsName);
		}
		
		/// <summary>
		/// Turn logging on/off for debugging AdControl.
		/// </summary>
		/// <param name="log">Log.</param>
		public void setLogging(bool log)
		{
			adc.setLogging(log);
		}

		/// <summary>
		/// Sets the maximum time AdControl will wait internally for adparams to update before forcing it.
		/// </summary>
		/// <param name="timeout">Timeout in MS.</param>
		public void setAdParamsTimeout(int timeout)
		{
			adc.setAdParamsTimeout(timeout);
		}
		
		/// <summary>
		/// Display an interstitial ads based on a config
		/// </summary>
		/// <returns>true if an ad is available and displayed, false otherwise</returns>
		public bool displayAd()
		{
			return adc.displayAd();
		}
		
		/// <summary>
		/// Display a rewarded interstitial ad based on a config
		/// </summary>
		/// <returns>true if an ad is available and displayed, false otherwise</returns>
		public bool displayRewardedAd()
		{
			return adc.displayRewardedAd();
		}
		
		/// <summary>
		/// Check if there is a rewarded video ad available for display.
		/// </summary>
		/// <returns>true if one is available, false otherwise</returns>
		public bool isRewardedAdAvailable()
		{
			return adc.isRewardedAdAvailable();
		}

		/// <summary>
		/// Get what ad networks are being used to return ads for your most recent impression.
		/// </summary>
		/// <returns>Returns a list delimited by "|".</returns>
		public string getLastAdNets()
		{
			// Example: "netA|netB".
			return adc.getLastAdNets();
		}

		public string getAdparamString(string key, string defaultValue)
		{
			return adc.getAdparamString(key, defaultValue);
		}

		public int getAdparamInt(string key, int defaultValue)
		{
			return adc.getAdparamInt(key, defaultValue);
		}

		public bool getAdparamBool(string key, bool defaultValue)
		{
			return adc.getAdparamBool(key, defaultValue);
		}

		/// <summary>
		/// Turns the ad sound on or off.
		/// </summary>
		/// <param name="sound">If set to <c>true</c> sound.</param>
		public void setSound(bool sound)
		{
			adc.setSound(sound);
		}

		private AdControl2.Common.IAdControl2Client adc;
	}
}
