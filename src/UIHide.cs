/*
 * Shows or hides its GameObject by gamepad mode and build platform. Awake saves the starting
 * active state. It then either hides the object for a Pax build or subscribes to gamepad mode
 * changes and applies the current mode at once. OnDestroy unsubscribes.
 */
using UnityEngine;

public class UIHide : MonoBehaviour
{
	[SerializeField] private bool hideInGamepadMode;
	[SerializeField] private bool hideInNonGamepadMode;
	[EnumFlags]
	[SerializeField] private PlatformVersioningSystem.BuildPlatformFlags allowedGamepadModePlatforms;

	[SerializeField] private bool hideInPaxBuild;

	private static bool IsPaxBuild = false;

	private bool originalActivateState;

	private void Awake()
	{
		// This saved state is what the object returns to when no hide rule applies, so an object
		// placed inactive is never switched on here.
		originalActivateState = gameObject.activeSelf;
		if (IsPaxBuild && hideInPaxBuild)
		{
			gameObject.SetActive( false );
		}
		else
		{
			InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChange;
			OnGamepadModeChange( InGameOptions.Instance.GamepadMode );
		}
	}

	private void OnDestroy()
	{
		InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChange;
	}

	private void OnGamepadModeChange( bool gamepadMode )
	{
		PlatformVersioningSystem.BuildPlatform platform = PlatformVersioningSystem.BuildPlatformUtil.GetPlatform();

		// Platforms outside the allowed flags hide the object whatever the mode; on allowed
		// platforms, the flag for the current mode decides.
		if ( PlatformVersioningSystem.BuildPlatformUtil.ShouldExistOnPlatform( allowedGamepadModePlatforms, platform ) )
		{
			if ( gamepadMode && hideInGamepadMode )
				gameObject.SetActive( false );
			else if ( !gamepadMode && hideInNonGamepadMode )
				gameObject.SetActive( false );
			else
				gameObject.SetActive( originalActivateState );
		}
		else
			gameObject.SetActive( false );
	}
}
