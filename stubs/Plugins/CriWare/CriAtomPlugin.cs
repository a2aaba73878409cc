// Stand-in for CRI ADX2's CriAtomPlugin: the audio library's state; it is initialised when a CriWareInitializer wakes.
public static class CriAtomPlugin
{
	public static bool isInitialized { get; private set; }

	internal static void InitializeLibrary()
	{
		isInitialized = true;
	}
}
