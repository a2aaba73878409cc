/// <summary>
/// Traversal status.
/// </summary>
public enum TraversalStatus
{
	/// <summary>
	/// COMPLETE is 0, so a default TraversalStatus reads as complete.
	/// </summary>
	COMPLETE,
	TRAVERSING,
	INVALID,
	NO_PATH,
	WAITING,
    MOVING_BY_GAMEPAD
};
