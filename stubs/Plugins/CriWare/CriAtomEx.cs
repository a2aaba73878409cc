// Stand-in for CRI ADX2's CriAtomEx: the library's global calls (bus snapshots) and its cue information.
public static class CriAtomEx
{
	private static string s_DspBusSnapshot;

	public static void ApplyDspBusSnapshot(string snapshotName, int milliseconds)
	{
		s_DspBusSnapshot = snapshotName;
	}

	public struct CueInfo
	{
		public long length;
		public string userData;
	}
}
