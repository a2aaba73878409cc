/// <summary>
/// Stages of moving into, holding and leaving cover.
/// </summary>
public enum CoverStatus
{
	NotInCover,
	EnteringCover,
	InCover,
	ExitingCover,
}
