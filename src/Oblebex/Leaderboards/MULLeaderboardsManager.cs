using UnityEngine;
using PlayGames;

namespace Oblebex.Leaderboards
{
	/// <summary>
	/// Reports scores to the game services' leaderboards.
	/// </summary>
	public class MULLeaderboardsManager
	{
		public void RecordNewLeaderboardData(string leaderboardId, long value)
		{
			PlayGamesPlatform.ReportScore(leaderboardId, value, (ok) =>
			{
				if (!ok) { Debug.LogWarning("Leaderboard " + leaderboardId + " not updated"); }
			});
		}
	}
}
