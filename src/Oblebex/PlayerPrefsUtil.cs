using UnityEngine;

namespace Oblebex
{
	/// <summary>
	/// Bools kept in PlayerPrefs as the ints 1 and 0.
	/// </summary>
	public static class PlayerPrefsUtil
	{
		public static bool GetBool(string key, bool defaultValue = false)
		{
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
	}
}
