/// <summary>
/// Flags over the bits of Waypoint.GetCornerType().
/// </summary>
[System.Flags]
public enum CornerType
{
	NONE = Waypoint.nonCornerMask,
	OUTSIDE_CORNER = Waypoint.outsideCornerMask,
	END_OF_COVER = Waypoint.edgeCornerMask,
}
