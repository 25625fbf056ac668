/*
 * Lists the calls a platform ad client offers: showing a normal or rewarded ad, checking rewarded
 * availability, reading typed ad parameters with defaults, and sound, logging and timeout
 * switches.
 */
namespace AdControl2.Common
{
	/// <summary>
	/// A platform's ad client, driven by AdControl.
	/// </summary>
	public interface IAdControl2Client
	{
		bool displayAd();
		bool displayRewardedAd();
		bool isRewardedAdAvailable();
		string getLastAdNets();
		string getAdparamString(string key, string defaultValue);
		int getAdparamInt(string key, int defaultValue);
		bool getAdparamBool(string key, bool defaultValue);
		void setSound(bool sound);
		void setLogging(bool log);
		void setAdParamsTimeout(int timeout);
	}
}
