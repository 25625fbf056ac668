using UnityEngine;

namespace IXTADOR
{
	/// <summary>
	/// The game's log gate: each kind of message has a flag bit, and only the kinds enabled with
	/// SetFlagEnabled reach Debug. 263 (bits 0, 1, 2 and 8) enables info, warnings, errors and
	/// critical messages.
	/// </summary>
	public static class MWLog
	{
		const int FLAG_ERROR = 1 << 2;
		const int FLAG_CRITICAL = 1 << 8;

		static int s_EnabledFlags;

		public static void SetFlagEnabled(int flags)
		{
			s_EnabledFlags |= flags;
		}

		public static void LogError(string message)
		{
			if ((s_EnabledFlags & FLAG_ERROR) != 0)
				Debug.LogError(message);
		}

		public static void LogCritical(string message)
		{
			if ((s_EnabledFlags & FLAG_CRITICAL) != 0)
				Debug.LogError("CRITICAL: " + message);
		}
	}
}
