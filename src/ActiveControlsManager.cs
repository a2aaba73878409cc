using System;
using PlatformVersioningSystem;

/// <summary>
/// Which controls the player uses: touch, keyboard and mouse, or a gamepad. It starts at the
/// platform's default; on desktop the player may switch to a gamepad and back.
/// </summary>
public class ActiveControlsManager : GlobalSingletonWrapper<ActiveControlsManager>
{
    public enum ControlsMode
    {
        Touch,
        KeyboardMouse,
        Gamepad
    }

    public event Action<ControlsMode> OnControlsModeChanged;

    private ControlsMode _controlsMode;

    /// <summary>
    /// Gamepad on consoles, touch on mobile, keyboard and mouse on desktop.
    /// </summary>
    public ControlsMode DefaultControls
    {
        get
        {
            if (BuildPlatformUtil.IsConsolePlatform())
            {
                return ControlsMode.Gamepad;
            }
            return BuildPlatformUtil.IsMobilePlatform() ? ControlsMode.Touch : ControlsMode.KeyboardMouse;
        }
    }

    /// <summary>
    /// Only desktop players choose their controls; elsewhere the platform decides them.
    /// </summary>
    public bool ControlsChangeAllowed
    {
        get { return BuildPlatformUtil.IsDesktopPlatform(); }
    }

    protected override string GetInstantiatedObjectName() { return "Active Controls Manager"; }

    protected override void Init()
    {
        _controlsMode = DefaultControls;
    }

    public bool UsingGamepadControls()
    {
        return _controlsMode == ControlsMode.Gamepad;
    }

    /// <summary>
    /// The platform's default is always usable; a gamepad also on desktop; touch only on mobile.
    /// </summary>
    public bool CanUseControlsMode(ControlsMode mode)
    {
        return mode == DefaultControls || (mode == ControlsMode.Gamepad && ControlsChangeAllowed);
    }

    /// <summary>
    /// Switches to the mode if it can be used here; listeners hear of a change only.
    /// </summary>
    public void ForceControlsMode(ControlsMode mode)
    {
        if (mode != _controlsMode && CanUseControlsMode(mode))
        {
            _controlsMode = mode;
            if (OnControlsModeChanged != null)
            {
                OnControlsModeChanged(mode);
            }
        }
    }
}
