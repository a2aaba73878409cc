/*
 * Pushes the saved SFX, voice and music volumes into CRI Atom categories. On the first sync it
 * subscribes to option change events, so later changes apply at once.
 */
using UnityEngine;

public static class UserVolumeControl
{
	private static bool _subscribedToVolumeChangedCallbacks;

	public static void SyncAll(GameOptionsSaveData optionsData)
	{
		// sfx
		SetSFXVolume(optionsData.SfxVolume);

		// voice
		SetVoiceVolume(optionsData.VoiceVolume);

		// music
		SetMusicVolume(optionsData.MusicVolume);

		// Subscribe to future changes
		if (!_subscribedToVolumeChangedCallbacks)
		{
			GameOptionsSaveData.OnSFXVolumeChanged += SetSFXVolume;
			GameOptionsSaveData.OnVoiceVolumeChanged += SetVoiceVolume;
			GameOptionsSaveData.OnMusicVolumeChanged += SetMusicVolume;
			_subscribedToVolumeChangedCallbacks = true;
		}
	}

	public static void SyncAll()
	{
		// Does nothing when the app controller or its cached options are unavailable.
		if (GlobalSingletonWrapper<GlobalAppController>.Instance != null
			&& GlobalSingletonWrapper<GlobalAppController>.Instance.HasCachedGameOptionsSaveData)
		{
			SyncAll(GlobalSingletonWrapper<GlobalAppController>.Instance.CachedGameOptionsSaveData);
		}
	}

	private static void SetSFXVolume(float volume)
	{
		SetCategoryVolume("User_SFX", volume);
	}

	private static void SetVoiceVolume(float volume)
	{
		SetCategoryVolume("User_VO", volume);
	}

	private static void SetMusicVolume(float volume)
	{
		SetCategoryVolume("User_Music", volume);
	}

	private static void SetCategoryVolume(string category, float volume)
	{
		// Calls made before the CRI plugin initializes are dropped, not queued. Volumes are
		// clamped to 0..1, so 1.3 becomes 1.
		if (CriAtomPlugin.isInitialized)
		{
			CriAtom.SetCategoryVolume(category, Mathf.Clamp01(volume));
		}
	}
}
