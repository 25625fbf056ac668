// Stand-in for the NativeShare plug-in: the device's share sheet; reports what would be shared.
using System.IO;
using UnityEngine;

public class NativeShare {
	static NativeShare() { Engine.Resetting += () => LastShare = null; }

	/// <summary>The report of the last share, for tests.</summary>
	public static string LastShare { get; private set; }

	public void Share(string shareText, string imagePath, string url, string subject = "") {
		string image = string.IsNullOrEmpty(imagePath) ? "none" : imagePath + (File.Exists(imagePath) ? " (exists)" : " (missing)");
		LastShare = "text \"" + shareText + "\", url " + url + ", subject \"" + subject + "\", image " + image;
		Engine.Log("Share", LastShare);
	}
}
