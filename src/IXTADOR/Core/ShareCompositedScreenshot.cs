/*
 * Builds and shares a screenshot. GenerateScreenshot renders FinalCamera, copies the imageX,
 * imageY, imageWidth and imageHeight region into a new Texture2D and shows it on FinalOutput.
 * SaveScreenshot writes that texture as a PNG in the persistent data folder. ShareScreenshot runs
 * those two in order, then passes the file path and a score message to EBExternalGameServices.
 * SaveScreenshot must come after GenerateScreenshot because it encodes LastSavedScreenshot. The
 * static lastSavedPath file is deleted on quit.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace IXTADOR.Core
{
    public class ShareCompositedScreenshot : MonoBehaviour
    {
        public const string kScreenshotFileName = "shareScreenshot";
        public RawImage RawImage = null;
        public KodakMoment KodakMoment;
        public GameObject ShareImageCanvas;
        public Camera FinalCamera = null;
        public RawImage FinalOutput = null;

        public int imageX = 0;
		public int imageY = 0;
		public int imageWidth = 0;
		public int imageHeight = 0;

		public Texture2D LastSavedScreenshot = null;

		void OnApplicationQuit() {
			if(lastSavedPath != null) {
				File.Delete(lastSavedPath);
			}
		}

		void Update()
		{
			// LastSavedSnapshot is static on the KodakMoment type, so this reads the latest
			// capture from any KodakMoment, not through the assigned field.
			if ( KodakMoment.LastSavedSnapshot != null )
			{
                RawImage.texture = KodakMoment.LastSavedSnapshot;
			}
		}

        public static string lastSavedPath = null;

		public void ShareScreenshot()
		{
			GenerateScreenshot();

			string lastPath = SaveScreenshot();
			lastSavedPath = lastPath;

			string store = "http://store.example/share";

			// Both distances are rounded to the nearest whole number before they are formatted.
			string shareText = 
				string.Format("I just scored {0} in Excite Bear. My top score is {1}! #PrideDex {2}",
				              Mathf.RoundToInt(GameGlobals.Instance.distance), 
							  Mathf.RoundToInt(GameGlobals.Instance.bestDistance),
			                  store);

			EBExternalGameServices.Instance.Share(shareText, lastPath, string.Empty, "Excite Bear!!");
		}

		public void GenerateScreenshot() 
		{
			FinalCamera.gameObject.SetActive(true);
			
			// Crops using imageX, imageY, imageWidth and imageHeight. With the defaults of 0, the
			// read rect is empty. The earlier screenshot is destroyed first.
			if(LastSavedScreenshot != null)
				Destroy(LastSavedScreenshot);
			LastSavedScreenshot = Tools.GetRTPixels(FinalCamera, FinalCamera.targetTexture, imageX, imageY, imageWidth, imageHeight);
			FinalOutput.texture = LastSavedScreenshot;

			FinalCamera.gameObject.SetActive(false);			
			// Note, don't deactivate Canvas...
		}

		public string SaveScreenshot() 
		{
			var bytes = LastSavedScreenshot.EncodeToPNG();
			// The name is constant, so each share overwrites the same file.
			string path = Tools.ScreenShotName(kScreenshotFileName);
			File.WriteAllBytes(path, bytes);
			Debug.Log("Screenshot saved to: " + path);
			return path;
		}

		public void AboutToShowScreenshot() 
		{
			ShareImageCanvas.SetActive(true);
			FinalCamera.gameObject.SetActive(true);
		}

		public void DoneWithScreenshot() 
		{
			ShareImageCanvas.SetActive(false);
			FinalCamera.gameObject.SetActive(true);
		}

    }
}
