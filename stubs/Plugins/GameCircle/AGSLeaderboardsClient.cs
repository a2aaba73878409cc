// Stand-in for Amazon GameCircle's leaderboards client: with no player signed in, every submission answers with an error.
using System;

public static class AGSLeaderboardsClient
{
	public static event Action<AGSSubmitScoreResponse> SubmitScoreCompleted;

	public static void SubmitScore(string leaderboardId, long score, int userData)
	{
		if (SubmitScoreCompleted != null)
			SubmitScoreCompleted(new AGSSubmitScoreResponse { error = AGSClient.NotReadyError, leaderboardId = leaderboardId });
	}
}
