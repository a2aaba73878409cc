// Stand-in for Amazon GameCircle's answer to an achievement update.
public class AGSUpdateAchievementResponse
{
	public string error;
	public string achievementId;

	public bool IsError()
	{
		return !string.IsNullOrEmpty(error);
	}
}
