using System;
using UnityEngine;

namespace Oblebex
{
	/// <summary>
	/// The support button: opens a mail to support that starts with the app and device facts.
	/// Games override GenerateBody to add their own state.
	/// </summary>
	public class MULCustomerSupportHelper : MonoBehaviour
	{
		public string supportEmail = "support@example.com";
		public string subject = "Support Request";

		/// <summary>
		/// App version, platform, OS, device and date, one a line.
		/// </summary>
		public virtual string GenerateBody()
		{
			return "App Version: " + Application.version +
				"\nPlatform: " + Application.platform +
				"\nOS: " + SystemInfo.operatingSystem +
				"\nDevice: " + SystemInfo.deviceModel +
				"\nDate: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Handler of the support button.
		/// </summary>
		public void OnSupportButtonClicked()
		{
			Application.OpenURL("mailto:" + supportEmail +
				"?subject=" + Uri.EscapeDataString(subject) +
				"&body=" + Uri.EscapeDataString(GenerateBody()));
		}
	}
}
