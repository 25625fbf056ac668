using System.Collections.Generic;
using FlurryAnalytics;

namespace Oblebex
{
	/// <summary>
	/// Analytics calls shared by the games: starts the session with the platform's key and hands
	/// events to Flurry.
	/// </summary>
	public class MULFlurry
	{
		public static void Initialize(string iosKey, string androidKey)
		{
#if UNITY_IOS
			Flurry.StartSession(iosKey);
#else
			Flurry.StartSession(androidKey);
#endif
		}

		public static void LogEvent(string eventName)
		{
			Flurry.LogEvent(eventName);
		}

		public static void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			Flurry.LogEvent(eventName, parameters);
		}
	}
}
