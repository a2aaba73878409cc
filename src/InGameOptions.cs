/*
 * Option state reached through the static Instance. Difficulty, autoswitch, camera switch method
 * and screen scaling live in fields. Each raises its matching event only when the stored value
 * really changes, and only after storing it, so handlers can read the new value back. Gamepad mode
 * is not stored here; it is read from and pushed to the ActiveControlsManager singleton.
 */
using System;
using UnityEngine;

public sealed class InGameOptions
{
    public delegate void GamepadModeChanged(bool gamepadMode);
    public delegate void AutoSwitchEnabledChanged(bool autoswitchEnabled);
    public delegate void CamSwitchMethodChanged(CamSwitchMethod newMethod);
    public delegate void ScreenScalingModeChanged(ScreenScalingMode newScalingMode);

    /// <summary>
    /// Built once when the type is initialized and returned by Instance.
    /// </summary>
    static readonly InGameOptions instance = new InGameOptions();

    private DifficultySetting _difficultySetting;

    private bool _autoswitchEnabled;

    private CamSwitchMethod _camSwitchMethod;

    private ScreenScalingMode _screenScalingMode;

    #region Events

    /// <summary>
    /// This event carries no argument, so handlers read the new value from DifficultySetting.
    /// </summary>
    public event Action OnChangedDifficulty;
    public event GamepadModeChanged OnGamepadModeChanged;
    public event AutoSwitchEnabledChanged OnAutoswitchEnabledChanged;
    public event CamSwitchMethodChanged OnCamSwitchMethodChanged;
    public event ScreenScalingModeChanged OnScreenScalingModeChanged;

    #endregion

    #region Properties

    public DifficultySetting DifficultySetting { get { return _difficultySetting; } }

    public bool GamepadMode
    {
        get {
            // Reports false when no ActiveControlsManager exists; otherwise it reports whatever
            // that manager says is in use.
            return GlobalSingletonWrapper<ActiveControlsManager>.Instance != null
                && GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls();
        }
    }

    public bool AutoswitchEnabled
    {
        get { return _autoswitchEnabled; }
        set
        {
            // Assigning the current value does nothing and raises nothing. CamSwitchMethod and
            // ScreenScalingMode follow the same pattern.
            if (_autoswitchEnabled != value)
            {
                _autoswitchEnabled = value;

                if (OnAutoswitchEnabledChanged != null)
                {
                    OnAutoswitchEnabledChanged(_autoswitchEnabled);
                }
            }
        }
    }

    public CamSwitchMethod CamSwitchMethod
    {
        get { return _camSwitchMethod; }
        set
        {
            if (_camSwitchMethod != value)
            {
                _camSwitchMethod = value;

                if (OnCamSwitchMethodChanged != null)
                {
                    OnCamSwitchMethodChanged(_camSwitchMethod);
                }
            }
        }
    }

    public ScreenScalingMode ScreenScalingMode
    {
        get { return _screenScalingMode; }
        set
        {
            if (_screenScalingMode != value)
            {
                _screenScalingMode = value;

                if (OnScreenScalingModeChanged != null)
                {
                    OnScreenScalingModeChanged(_screenScalingMode);
                }
            }
        }
    }

    public static InGameOptions Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    #region Methods

    public void SetDifficulty(DifficultySetting newSetting)
    {
        if (_difficultySetting != newSetting)
        {
            _difficultySetting = newSetting;

            if (OnChangedDifficulty != null)
            {
                OnChangedDifficulty();
            }
        }
    }

    public void SetGamepadMode(
        bool useGamepad,
        bool reload)
    {
        // Does nothing when the manager already matches the request. Turning gamepad off forces
        // the manager's DefaultControls rather than a fixed mode.
        if (useGamepad != GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls())
        {
            GlobalSingletonWrapper<ActiveControlsManager>.Instance.ForceControlsMode(
                (useGamepad)
                    ? ActiveControlsManager.ControlsMode.Gamepad
                    : GlobalSingletonWrapper<ActiveControlsManager>.Instance.DefaultControls);

            // With reload set, AbcController.Instance is told of the switch when it exists. The
            // mode has already been forced either way.
            if (reload && AbcController.Instance != null)
            {
                AbcController.Instance.HandleGamepadInputSwitch();
            }
        }
    }

    #endregion
}
