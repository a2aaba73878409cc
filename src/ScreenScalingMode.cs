/// <summary>
/// Screen scaling mode requested by games. "Device" is not a valid setting.
/// </summary>
public enum ScreenScalingMode
{
    /// <summary>
    /// Monitor is 0, so an unset field defaults to Monitor.
    /// </summary>
    Monitor,
    TV
};
