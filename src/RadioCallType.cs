/// <summary>
/// Radio calls are scheduled as plain ints: 1 asks for help with a locked door, 2 raises the alert.
/// </summary>
public static class RadioCallType
{
	public const int NoCallRequired = 0;
}
