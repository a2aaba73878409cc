// Stand-in for CRI ADX2's CriAtomExAcb: a loaded cue sheet's data; the files are not read, so it holds no cues.
public class CriAtomExAcb
{
	internal CriAtomExAcb()
	{
	}

	public bool GetCueInfo(string cueName, out CriAtomEx.CueInfo info)
	{
		info = default(CriAtomEx.CueInfo);
		return false;
	}
}
