using UnityEngine;
using PlayGames;

/// <summary>
/// Reports achievement progress and unlocks to the game services.
/// </summary>
public class EBAchievementsManager
{
	/// <summary>
	/// Reports progress as a fraction of the target (clamped to 0..1).
	/// </summary>
	public void RecordAchievementProgress(string achievementId, float fraction)
	{
		double percent = Mathf.Clamp01(fraction) * 100.0;
		PlayGamesPlatform.ReportProgress(achievementId, percent, (ok) => {
			if (!ok) { Debug.LogWarning("Achievement progress not reported: " + achievementId); }
		});
	}

	public void RecordAchievementEarned(string achievementId)
	{
		PlayGamesPlatform.UnlockAchievement(achievementId, (ok) => {
			if (!ok) { Debug.LogWarning("Achievement not unlocked: " + achievementId); }
		});
	}
}
