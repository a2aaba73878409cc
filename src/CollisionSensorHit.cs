/// <summary>
/// The corner search's hits, bit i for ray slot i: Left, ForwardLeft, Forward, ForwardRight, Right.
/// </summary>
[System.Flags]
public enum CollisionSensorHit
{
	Left = 1 << 0,
	ForwardLeft = 1 << 1,
	Forward = 1 << 2,
	ForwardRight = 1 << 3,
	Right = 1 << 4,
}
