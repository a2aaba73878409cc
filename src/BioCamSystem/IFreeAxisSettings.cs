/*
 * Read-only tuning values for a free axis: speed limit, acceleration, deceleration and input
 * thresholds.
 */
namespace BioCamSystem
{
	public interface IFreeAxisSettings
	{
		float SpeedLimit { get; }
		float Acceleration{ get; }
		float Deceleration{ get; }
		float InputRestMarginOfError{ get; }
		float InputSignificanceThreshold{ get; }
	}
}
