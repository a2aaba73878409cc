/// <summary>
/// A waypoint's distance from the sources of one DijkstraDistanceCalculator run.
/// </summary>
public class DijkstraRecord
{
	private uint key;
	private float distance;

	/// <summary>
	/// float.MaxValue when the run with this key did not reach the waypoint.
	/// </summary>
	public float GetDistance(uint runKey)
	{
		return this.key == runKey ? this.distance : float.MaxValue;
	}

	public void SetDistance(uint runKey, float distance)
	{
		this.key = runKey;
		this.distance = distance;
	}
}
