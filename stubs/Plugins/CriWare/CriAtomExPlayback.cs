// Stand-in for CRI ADX2's CriAtomExPlayback: the handle of one started cue; nothing sounds, so it is removed at once.
public struct CriAtomExPlayback
{
	private readonly Status m_Status;

	internal CriAtomExPlayback(Status status)
	{
		m_Status = status;
	}

	public Status status
	{
		get { return m_Status; }
	}

	public enum Status
	{
		Prep,
		Playing,
		Removed
	}
}
