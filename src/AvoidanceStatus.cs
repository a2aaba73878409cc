/// <summary>
/// Two states telling whether avoidance is currently active.
/// </summary>
public enum AvoidanceStatus
{
	NOT_AVOIDING,
	ACTIVELY_AVOIDING,
}
