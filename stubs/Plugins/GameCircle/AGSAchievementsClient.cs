// Stand-in for Amazon GameCircle's achievements client: with no player signed in, every update answers with an error.
using System;

public static class AGSAchievementsClient
{
	public static event Action<AGSUpdateAchievementResponse> UpdateAchievementCompleted;

	public static void UpdateAchievementProgress(string achievementId, float progress, int userData)
	{
		if (UpdateAchievementCompleted != null)
			UpdateAchievementCompleted(new AGSUpdateAchievementResponse { error = AGSClient.NotReadyError, achievementId = achievementId });
	}
}
