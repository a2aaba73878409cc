/// <summary>
/// One rumble played by the rumble thread for Duration milliseconds; Evaluate writes the motor
/// values for a running time.
/// </summary>
public interface IRumbleRequest
{
	bool Evaluate(long runningTime, ref int[] values);

	int Duration { get; }
}
