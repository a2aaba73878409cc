// Stand-in for FingerGestures' FingerPhase: what a finger did since the last frame.
public enum FingerPhase
{
	None,
	Began,
	Moved,
	Stationary,
	Ended
}
