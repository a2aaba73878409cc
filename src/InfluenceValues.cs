/// <summary>
/// The danger a waypoint carries for each Waypoint.OcclusionStatus.
/// </summary>
public static class InfluenceValues
{
	// One entry per OcclusionStatus, in its order.
	public static readonly float[] All = { 0.0f, 1.0f, 4.0f, 8.0f, 16.0f };

	public static float Get(Waypoint.OcclusionStatus status)
	{
		return All[(int)status];
	}
}
