/// <summary>
/// The time scales TimeManager sets, and the steps the debug keys move through.
/// </summary>
public static class TimeScales
{
	public const float DefaultTimeScale = 1f;
	public const float PauseTimeScale = 0f;
	public const float SlowMotionTimeScale = 0.13f;
	// Unity refuses time scales above 100.
	public const float MaxTimeScale = 100f;

	public static readonly float[] Values = new float[] { 0.08f, 0.13f, 0.15f, 0.21f, 0.5f, 1f, 2f };
}
