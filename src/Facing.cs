/// <summary>
/// One of four directions, or NONE when no direction applies.
/// </summary>
public enum Facing
{
	NONE,
	FORWARD,
	BACK,
	LEFT,
	RIGHT,
}
