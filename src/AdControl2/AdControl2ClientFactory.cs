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
			// Any non-editor player gets the Android client, even on other platforms.
			if (Application.isEditor) {
				return new AdControl2.Common.InactiveClient(listener);
			}

			return new AdControl2.Android.AndroidAdControl2Client(listener, paramsName);
		}
	}
}
