/// <summary>
/// The game options the main menu's options page edits: loaded once from the app controller, and
/// changed through the setters the page's rows call when it saves.
/// </summary>
public static class UIMainMenuOptionsManager
{
    /// <summary>
    /// The options object the page edits. The setters below only change this object in memory and
    /// don't save it themselves.
    /// </summary>
    private static GameOptionsSaveData gameOptions;

    /// <summary>
    /// Null while there is no app controller to load them from.
    /// </summary>
    public static GameOptionsSaveData GetGameOptionsData()
    {
        // Once a load returns an object, later calls reuse it and don't ask the controller again.
        // While the controller is missing or returns null, each call tries again.
        if (gameOptions == null && GlobalSingletonWrapper<GlobalAppController>.Instance != null)
        {
            gameOptions = GlobalSingletonWrapper<GlobalAppController>.Instance.LoadGameOptions();
        }
        return gameOptions;
    }

    /// <summary>
    /// Puts every option the page edits back to its default value and saves them.
    /// </summary>
    public static void RestoreDefaults()
    {
        // Works on the cached object itself, so the setters and any other holder of it see the
        // defaults at once.
        GameOptionsSaveData options = GetGameOptionsData();
        if (options == null)
        {
            return;
        }

        // A freshly built GameOptionsSaveData supplies the defaults. Only the fields copied below
        // are reset, so any other option in the object keeps its current value.
        GameOptionsSaveData defaults = new GameOptionsSaveData();
        options.IsDestinationMarkerOn = defaults.IsDestinationMarkerOn;
        options.IsDevCommentaryIconsOn = defaults.IsDevCommentaryIconsOn;
        options.CameraZoomSensitivity = defaults.CameraZoomSensitivity;
        options.CameraRotationSpeed = defaults.CameraRotationSpeed;
        options.IsXAxisInvertOn = defaults.IsXAxisInvertOn;
        options.IsYAxisInvertOn = defaults.IsYAxisInvertOn;
        options.IsSubtitlesOn = defaults.IsSubtitlesOn;
        options.MusicVolume = defaults.MusicVolume;
        options.SfxVolume = defaults.SfxVolume;
        options.VoiceVolume = defaults.VoiceVolume;
        options.Gamma.NormalizedValue = defaults.Gamma.NormalizedValue;

        // Saves right away, unlike the setters, which only change the object in memory.
        GlobalSingletonWrapper<GlobalAppController>.Instance.SaveGameOptions(true);
    }

    /// <summary>
    /// Each setter goes through GetGameOptionsData, so the options load on first use. When there is
    /// no controller to load them from, the setter does nothing.
    /// </summary>
    public static void SetObjectiveMarkerState(bool isOn)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.IsDestinationMarkerOn = isOn;
        }
    }

    public static void SetDeveloperCommentaryState(bool isOn)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.IsDevCommentaryIconsOn = isOn;
        }
    }

    public static void SetCameraZoomSpeed(float normalizedSpeedValue)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.CameraZoomSensitivity = normalizedSpeedValue;
        }
    }

    public static void SetCameraPanSpeed(float normalizedSpeedValue)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.CameraRotationSpeed = normalizedSpeedValue;
        }
    }

    public static void SetCameraXAxisInvertState(bool isOn)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.IsXAxisInvertOn = isOn;
        }
    }

    public static void SetCameraYAxisInvertState(bool isOn)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.IsYAxisInvertOn = isOn;
        }
    }

    public static void SetSubtitlesEnableState(bool isOn)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.IsSubtitlesOn = isOn;
        }
    }

    public static void SetMusicVolume(float normalizedVolumeValue)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.MusicVolume = normalizedVolumeValue;
        }
    }

    /// <summary>
    /// One slider drives both the effects and the voices.
    /// </summary>
    public static void SetSoundVolume(float normalizedSoundValue)
    {
        if (GetGameOptionsData() != null)
        {
            // Both get the same number: a slider at 0.6 sets SfxVolume and VoiceVolume to 0.6.
            gameOptions.SfxVolume = normalizedSoundValue;
            gameOptions.VoiceVolume = normalizedSoundValue;
        }
    }

    public static void SetGamma(float normalizedGammaValue)
    {
        if (GetGameOptionsData() != null)
        {
            gameOptions.Gamma.NormalizedValue = normalizedGammaValue;
        }
    }
}
