/*
 * Stateless helpers that format a millisecond count as hours and minutes (with or without
 * seconds), convert hours and minutes into milliseconds, build a PNG path under the persistent
 * data folder, and render a camera into a render texture before copying a region of it into a new
 * Texture2D.
 */
using IXTADOR.Core.Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace IXTADOR.Core {
	/// <summary>
	/// This is a Static Utility Class. It mainly just has some useful, stateless methods.
	/// It tends to accumulate junk, but that's to be expected.
	/// </summary>
    public static class Tools
    {
        public static string GetHoursMinutesTimer(int t)
        {
            int millisecondsPerHour = 1000 * 60 * 60;
            int millisecondsPerMinute = 1000 * 60;

            // Each unit is taken from the full total and then wrapped. For example, t = 5,400,000
            // gives 1 hour and 90 minutes, and 90 % 60 = 30, so the result is "1h 30m"; 25 hours
            // wraps to 1h.
            int HOURS = t / millisecondsPerHour;
            int MINUTES = t / millisecondsPerMinute;

            HOURS = HOURS % 24;
            MINUTES = MINUTES % 60;

            return HOURS + "h " + MINUTES + "m";
        }

        public static string GetHoursMinutesSecondsTimer(int t)
        {
            int hour = (1000 * 60 * 60);
            int minute = (1000 * 60);
            int second = (1000);

            int HOURS = t / hour;
            int MINUTES = t / minute;
            int SECONDS = t / second;

            HOURS = HOURS % 24;
            MINUTES = MINUTES % 60;
            SECONDS = SECONDS % 60;

            return HOURS + "h " + MINUTES + "m " + SECONDS + "s";
        }

        public static int HoursMinutesToMiliseconds(int h, int m)
		{
			int millisecondsPerHour = 1000 * 60 * 60;
			int millisecondsPerMinute = 1000 * 60;

			int total = h * millisecondsPerHour;
			total += (m * millisecondsPerMinute);

			return total;
        }

        public static string ScreenShotName(string name)
        {
			return string.Format("{0}/{1}.png", 
								 Application.persistentDataPath,
								 name);
        }

        public static Texture2D GetRTPixels(Camera cam, RenderTexture rt, int x = 0, int y = 0, int width = 512, int height = 512)
        {
            // The active render texture is saved here and restored after reading, so the caller's
            // render target is left unchanged.
            RenderTexture currentRT = RenderTexture.active;
            RenderTexture.active = rt;
            cam.Render();

            // The texture takes the full size of the render texture, but only the width-by-height
            // rect at x, y is copied into it, starting at its bottom-left corner.
            Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);

			// Read from our off-screen buffer
            tex.ReadPixels(new Rect(x, y, width, height), 0, 0);
            tex.Apply();

            RenderTexture.active = currentRT;

            return tex;
        }
	} // end Tools API class
} // end IXTADOR.Core.Tools
