// Stand-in for Amazon GameCircle's answer to a leaderboard score submission.
public class AGSSubmitScoreResponse
{
	public string error;
	public string leaderboardId;

	public bool IsError()
	{
		return !string.IsNullOrEmpty(error);
	}
}
