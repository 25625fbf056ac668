namespace AdControl2.Common
{
	/// <summary>
	/// Inactive client either for testing or if the actual client isn't available.
	/// </summary>
	internal class InactiveClient : IAdControl2Client
	{
		/// <summary>
		/// The listener is ignored, so no ad events ever fire in the editor.
		/// </summary>
		public InactiveClient(IAdControl2Listener listener)
		{
		}

		/// <summary>
		/// Always reports no ad, so callers take their no-ad path.
		/// </summary>
		public bool displayAd()
		{
			return false;
		}

		public bool displayRewardedAd()

		{
			return false;
		}

		public bool isRewardedAdAvailable()
		{
			return false;
		}

		public string getLastAdNets()
		{
			return string.Empty;
		}

		/// <summary>
		/// The adparam getters echo the caller's default.
		/// </summary>
		public string getAdparamString(string key, string defaultValue)
		{
			return defaultValue;
		}

		public int getAdparamInt(string key, int defaultValue)
		{
			return defaultValue;
		}

		public bool getAdparamBool(string key, bool defaultValue)
		{
			return defaultValue;
		}

		public void setSound(bool sound)
		{
			// Purposefully Blank
		}

		public void setLogging(bool log)
		{
			// Purposefully Blank
		}

		public void setAdParamsTimeout(int timeout)
		{
			// Purposefully Blank
		}
	}
}
