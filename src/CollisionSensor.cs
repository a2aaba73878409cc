/// <summary>
/// Bit numbers of Actor.collisionSensorHits and slots of its hit info: the left, front and right
/// probes look ahead, so they share the slots of the forward rays.
/// </summary>
public enum CollisionSensor
{
	ForwardLeft = 1,
	Forward = 2,
	ForwardRight = 3,
	Left = ForwardLeft,
	Front = Forward,
	Right = ForwardRight,
}
