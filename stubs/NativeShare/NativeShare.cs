// Stand-in for the NativeShare plug-in: the device's share sheet; reports what would be shared.
using System.IO;
using UnityEngine;

public class NativeShare {
	public void Share(string shareText, string imagePath, string url, string subject = "") {
		string image = string.IsNullOrEmpty(imagePath) ? "none" : imagePath + (File.Exists(imagePath) ? " (exists)" : " (missing)");
		Engine.Log("Share", "text \"" + shareText + "\", url " + url + ", subject \"" + subject + "\", image " + image);
	}
}
