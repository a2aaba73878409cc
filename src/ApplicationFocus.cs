using UnityEngine;

/// <summary>
/// Forces a pause of real-time driven code while the application has lost focus.
/// </summary>
public class ApplicationFocus : MonoBehaviour
{
	private static bool pauseForced;

	public static bool PauseForced
	{
		get { return pauseForced; }
	}

	void OnApplicationFocus(bool hasFocus)
	{
		pauseForced = !hasFocus;
	}
}
