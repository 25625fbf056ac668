using UnityEngine;

namespace AdControl2
{
	/// <summary>
	/// Final decision about the AdControl2 Client to use
	/// </summary>
	internal class AdControl2ClientFactory
	{
		internal static AdControl2.Common.IAdControl2Client getAdControl2Client(AdControl2.Common.IAdControl2Listener listener, string paramsName)
		{
			// Only an Android player has the Java bridge the Android client needs.
			if (Application.isEditor || Application.platform != RuntimePlatform.Android) {
				return new AdControl2.Common.InactiveClient(listener);
			}

			return new AdControl2.Android.AndroidAdControl2Client(listener, paramsName);
		}
	}
}
