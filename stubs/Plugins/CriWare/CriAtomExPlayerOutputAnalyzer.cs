// Stand-in for CRI ADX2's CriAtomExPlayerOutputAnalyzer: measures a player's output; nothing sounds, so it has nothing to measure.
public class CriAtomExPlayerOutputAnalyzer
{
	public CriAtomExPlayerOutputAnalyzer(Type[] types)
	{
	}

	public enum Type
	{
		LevelMeter
	}
}
