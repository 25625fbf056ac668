using UnityEngine;
using AdControl2.Common;
using System.Runtime.CompilerServices;

namespace AdControl2.Android
{
	/// <summary>
	/// A callback class the Java AdControl direct calls
	/// </summary>
	internal class AdControl2Listener : AndroidJavaProxy
	{
		IAdControl2Listener listener;

		/// <summary>
		/// The Java interface name has to match the Java side exactly. Its callbacks arrive by
		/// method name, so these private methods must keep their names.
		/// </summary>
		internal AdControl2Listener(IAdControl2Listener listener) : base("com.pridedex.advertising.UnityAdControlListener")
		{
			this.listener = listener;
		}

		/**
		 * Java adparams object calls this function whenever it receives a Ad Dimssed */
		private void adDismissed() {
			// Runs on the Java callback thread, not the Unity main thread.
			listener.FireAdDismissed();
		}
		
		/**
		 * Java adparams object calls this function whenever it receives a Ad Rewarded */
		private void adRewarded() {
			listener.FireAdRewarded();
		}

		/**
		 * Java adparams object calls this function whenever it receives an adparams update */
		private void adParamsReady() {
			listener.FireAdParamsReady();
		}
	}

	/// <summary>
	/// android ad control2 client.  Note this is case sensitive!!! 
	/// </summary>
	internal class AndroidAdControl2Client : IAdControl2Client
	{
		AndroidJavaObject adControl;

		public AndroidAdControl2Client(IAdControl2Listener listener, string paramsName)
		{
			// retrieve the unity context
	        AndroidJavaClass unityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
	        // The Unity activity is passed to the Java constructor together with the proxy and
	        // params name.
	        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" );

			// instantiate the adcontrol java object
			this.adControl = new AndroidJavaObject("com.pridedex.advertising.UnityAdControl", 
			    activity, new AdControl2Listener(listener), paramsName);
		}

		public bool displayAd()
		{
			return adControl.Call<bool>("displayAd");
		}

		public bool displayRewardedAd()
		{
			return adControl.Call<bool>("displayRewardedAd");
		}

		public bool isRewardedAdAvailable()
		{
			return adControl.Call<bool>("isRewardedAdAvailable");
		}

		public string getLastAdNets()
		{
			return adControl.Call<string>("getLastAdNets");
		}

		public string getAdparamString(string key, string defaultValue)
		{
			return adControl.Call<string>("getAdparamString", key, defaultValue);
		}

		public int getAdparamInt(string key, int defaultValue)
		{
			return adControl.Call<int>("getAdparamInt", key, defaultValue);
		}

		public bool getAdparamBool(string key, bool defaultValue)
		{
			return adControl.Call<bool>("getAdparamBool", key, defaultValue);
		}

		public void setSound(bool sound)
		{
			adControl.Call("setSound", sound);
		}

		public void setLogging(bool log)
		{
			adControl.Call("setLogging", log);
		}

		public void setAdParamsTimeout(int timeout)
		{
			// The Java method name differs from the C# one. It is setListenerTimeout.
			adControl.Call("setListenerTimeout", timeout);
		}
	}
}
