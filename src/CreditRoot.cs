/*
 * Wraps a credits camera motion so other scripts can listen for its fade-out completion, reset it
 * or force a fade-out, and turns two optional background objects on or off.
 */
using UnityEngine;

public class CreditRoot : MonoBehaviour {
	[SerializeField] private UIMainMenuCreditCameraMotion cameraMotion;
	[SerializeField] private GameObject background;
	[SerializeField] private GameObject subtitleBackground;

	private void Start()
	{
		// Both backgrounds are shown only when no UIMainMenu instance exists, and hidden when one
		// does.
		bool state = Singleton<UIMainMenu>.Instance == null;
		EnableBackground(state);
		EnableSubtitleBackground(state);
	}

	public void SubscribeForFadeOut(System.Action callback)
	{
		cameraMotion.OnCompleteFadeOutAction += callback;
	}

	public void UnsubscribeForFadeOut(System.Action callback)
	{
		cameraMotion.OnCompleteFadeOutAction -= callback;
	}

	public void ResetCameraMotion()
	{
		cameraMotion.Reset();
	}
	
	public void ForceFadeOut()
	{
		// SendMessage calls PanelFadeOut by name on the components of the camera motion's
		// GameObject, which reaches that private method, so renaming the method silently breaks
		// this call.
		cameraMotion.SendMessage("PanelFadeOut");
	}

	public void EnableBackground(bool newState)
	{
		if (background != null)
		{
			background.SetActive(newState);
		}
	}

	public void EnableSubtitleBackground(bool newState)
	{
		if (subtitleBackground != null)
		{
			subtitleBackground.SetActive(newState);
		}
	}
}
