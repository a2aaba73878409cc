/// <summary>
/// Chooses jammed-radio audio: the longer delay cue only when the estimate exceeds seven seconds.
/// </summary>
public class PersonalRadio : Radio
{
	protected override string GetJammedCueSheet()
	{
		return "CHAR_Guard_Movement";
	}

	protected override string GetJammedCueName(float estimatedDuration)
	{
		return estimatedDuration > 7.0f  ? "CHAR_Guard_HackDelay10" : "CHAR_Guard_HackDelay5";
	}
}
