// Stand-in for Amazon GameCircle's client: a sign-in service with no player signed in, so it never becomes ready.
using System;

public static class AGSClient
{
	internal const string NotReadyError = "GameCircle service is not ready: no player is signed in";

	static bool s_PopUpEnabled = true;
	static GameCirclePopupLocation s_PopUpLocation;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		if (ServiceNotReadyEvent != null)
			ServiceNotReadyEvent(NotReadyError);
	}

	public static bool IsServiceReady()
	{
		return false;
	}

	public static void SetPopUpEnabled(bool enabled)
	{
		s_PopUpEnabled = enabled;
	}

	public static void SetPopUpLocation(GameCirclePopupLocation location)
	{
		s_PopUpLocation = location;
	}

	public static void ShowGameCircleOverlay()
	{
	}

	public static void ShowSignInPage()
	{
	}
}
