/*
 * Handles the network exit button: its sprite hides while gamepad mode is on, following mode
 * changes through an InGameOptions event. A click swaps panels on mobile, opens the PC pause menu
 * on desktop, and plays the select sound on any platform.
 */
using UnityEngine;

public class UINetworkExitButton : MonoBehaviour {
	[SerializeField] private Transform home;
	[SerializeField] private Transform next;

	void Awake()
	{
		// The handler is also run once now so the sprite matches the current mode; OnDestroy
		// removes the subscription.
		InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChanged;		
		OnGamepadModeChanged( InGameOptions.Instance.GamepadMode );
	}

	void OnDestroy()
	{
		InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChanged;
	}

	void OnGamepadModeChanged( bool gamepadMode )
	{
		UISprite sprite = GetComponent<UISprite>();
		if( sprite != null )
		{
			sprite.enabled = !gamepadMode;
		}
	}

	void OnClick()
	{
		if( PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform() == true )
		{
			if (home != null)
			{
				home.gameObject.SetActive(false);
			}
			if (next != null)
			{
				next.gameObject.SetActive(true);
			}
		}
		else if( PlatformVersioningSystem.BuildPlatformUtil.IsDesktopPlatform() == true )
		{
			NetworkMode.Instance.DisplayPCPauseMenuUI( display: true );
		}
		// The sound plays even when the platform is neither mobile nor desktop.
		if( UINetwork.Instance != null )
		{
			UINetwork.Instance.PlaySoundEffect("UI_Network_Select");
		}
	}
}
