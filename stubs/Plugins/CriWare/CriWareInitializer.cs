// Stand-in for CRI's CriWareInitializer: the scene component that initialises the audio library when it wakes.
using UnityEngine;

public class CriWareInitializer : MonoBehaviour
{
	public static bool IsInitialized()
	{
		return CriAtomPlugin.isInitialized;
	}

	private void Awake()
	{
		CriAtomPlugin.InitializeLibrary();
	}
}
