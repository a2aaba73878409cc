/*
 * Keeps options by marking each private backing field with SerializeThis, while
 * DoNotSerializePublic leaves the public properties out of the saved form, so a new option needs
 * both a marked field and a property. Only the three volume setters go through SetVolume and raise
 * an event; every other setter just stores its value. The events are static, so a listener hears
 * changes made on any instance.
 */
using System;
using Serialization;

/// <summary>
/// The player's game options, kept by GlobalAppController and saved to disk with it. Volumes,
/// speeds and gamma are normalized (0 to 1). A volume change is announced through the static
/// events, so the audio follows the options.
/// </summary>
[DoNotSerializePublic]
public class GameOptionsSaveData
{
    /// <summary>
    /// Also the starting value of _isSubtitlesOn.
    /// </summary>
    public const bool IsSubtitlesOn_DefaultValue = true;

    /// <summary>
    /// A listener gets the new value, not the old one.
    /// </summary>
    public static event Action<float> OnSFXVolumeChanged;
    public static event Action<float> OnVoiceVolumeChanged;
    public static event Action<float> OnMusicVolumeChanged;

    /// <summary>
    /// Saved as a nested object through its own marked field.
    /// </summary>
    [DoNotSerializePublic]
    public class GammaSetting
    {
        [SerializeThis]
        private float _normalizedValue = 0.5f;

        public float NormalizedValue
        {
            get { return _normalizedValue; }
            set { _normalizedValue = value; }
        }
    }

    /// <summary>
    /// A new object starts at full volume; values set later are stored as given, without clamping.
    /// </summary>
    [SerializeThis]
    private float _sfxVolume = 1f;
    [SerializeThis]
    private float _voiceVolume = 1f;
    [SerializeThis]
    private float _musicVolume = 1f;
    [SerializeThis]
    private bool _isSubtitlesOn = IsSubtitlesOn_DefaultValue;
    [SerializeThis]
    private bool _isDestinationMarkerOn = true;
    [SerializeThis]
    private float _cameraZoomSensitivity = 0.5f;
    [SerializeThis]
    private float _cameraRotationSpeed = 0.5f;
    [SerializeThis]
    private bool _isXAxisInvertOn;
    [SerializeThis]
    private bool _isYAxisInvertOn;
    /// <summary>
    /// Has no setter; gamma changes through Gamma.NormalizedValue, which raises no event.
    /// </summary>
    [SerializeThis]
    private GammaSetting _gamma = new GammaSetting();
    [SerializeThis]
    private bool _isDevCommentaryIconsOn = true;
    [SerializeThis]
    private bool _shouldLogUserIn;

    public float SfxVolume
    {
        get { return _sfxVolume; }
        // Hands over the static event itself, which is null with no listeners; SetVolume then
        // skips the call.
        set { SetVolume(ref _sfxVolume, value, OnSFXVolumeChanged); }
    }

    public float VoiceVolume
    {
        get { return _voiceVolume; }
        set { SetVolume(ref _voiceVolume, value, OnVoiceVolumeChanged); }
    }

    public float MusicVolume
    {
        get { return _musicVolume; }
        set { SetVolume(ref _musicVolume, value, OnMusicVolumeChanged); }
    }

    public bool IsSubtitlesOn
    {
        get { return _isSubtitlesOn; }
        set { _isSubtitlesOn = value; }
    }

    public bool IsDestinationMarkerOn
    {
        get { return _isDestinationMarkerOn; }
        set { _isDestinationMarkerOn = value; }
    }

    public float CameraZoomSensitivity
    {
        get { return _cameraZoomSensitivity; }
        set { _cameraZoomSensitivity = value; }
    }

    public float CameraRotationSpeed
    {
        get { return _cameraRotationSpeed; }
        set { _cameraRotationSpeed = value; }
    }

    public bool IsXAxisInvertOn
    {
        get { return _isXAxisInvertOn; }
        set { _isXAxisInvertOn = value; }
    }

    public bool IsYAxisInvertOn
    {
        get { return _isYAxisInvertOn; }
        set { _isYAxisInvertOn = value; }
    }

    public GammaSetting Gamma
    {
        get { return _gamma; }
    }

    public bool IsDevCommentaryIconsOn
    {
        get { return _isDevCommentaryIconsOn; }
        set { _isDevCommentaryIconsOn = value; }
    }

    public bool ShouldLogUserIn
    {
        get { return _shouldLogUserIn; }
        set { _shouldLogUserIn = value; }
    }

    /// <summary>
    /// The event is raised only when the value changes.
    /// </summary>
    private static void SetVolume(ref float volume, float value, Action<float> onChanged)
    {
        // Exact comparison: setting 0.5 over 0.5 raises nothing, while 0.5 to 0.51 raises the
        // event with 0.51.
        if (volume != value)
        {
            volume = value;
            if (onChanged != null)
            {
                // Runs after the field is stored, so a listener reading the property sees the new
                // value.
                onChanged(value);
            }
        }
    }
}
