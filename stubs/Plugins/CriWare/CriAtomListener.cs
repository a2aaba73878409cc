// Stand-in for CRI ADX2's CriAtomListener: the scene's listener component; the enabled one is the active listener.
using UnityEngine;

public class CriAtomListener : MonoBehaviour
{
	public static CriAtomListener activeListener { get; private set; }

	private void OnEnable()
	{
		activeListener = this;
	}

	private void OnDisable()
	{
		if (activeListener == this)
		{
			activeListener = null;
		}
	}
}
