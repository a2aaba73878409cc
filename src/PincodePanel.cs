/*
 * Picks the pincode settings for the current build platform and opens the pincode UI with the
 * serialized code and mode, handing the three callbacks straight through. Before that, an
 * Impossible mode is switched to Corrupted once its switch condition is satisfied.
 */
using UnityEngine;
using PlatformVersioningSystem;

public class PincodePanel : MonoBehaviour
{
    [SerializeField] private PincodePanelSettings _mobileSettings = null;
    [SerializeField] private PincodePanelSettings _pcSettings = null;
    [SerializeField] private PincodePanelSettings _consoleSettings = null;
    [SerializeField] private ProgressionRestrictions _impossibleSwitchCondition = null;

    [SerializeField] private string _code = "0000";
    [SerializeField] private UIPincodePanel.PincodeMode _mode = UIPincodePanel.PincodeMode.Basic;

    public void Activate(System.Action SuccessCallback, System.Action FailCallback, System.Action TimeoutCallback)
    {
        // The switch is written back to `_mode`, so every later activation stays Corrupted even if
        // the condition stops holding.
        if (_mode == UIPincodePanel.PincodeMode.Impossible && _impossibleSwitchCondition != null && _impossibleSwitchCondition.IsSatisfied())
        {
            _mode = UIPincodePanel.PincodeMode.Corrupted;
        }

        PincodePanelSettings settings;

        switch (BuildPlatformUtil.GetPlatform())
        {
            case BuildPlatform.PC:
            case BuildPlatform.MAC:
                settings = _pcSettings;
                break;

            case BuildPlatform.PS4:
                settings= _consoleSettings;
                break;

            case BuildPlatform.IOS:
            case BuildPlatform.ANDROID:
            case BuildPlatform.AMAZON:
            // Any platform not listed above, including future ones, uses the mobile settings.
            default:
                settings = _mobileSettings;
                break;
        }

        // If the chosen settings slot is unassigned, nothing opens and none of the callbacks is
        // ever invoked.
        if (settings != null)
        {
            UIPincodePanel.OpenPanel(_code, _mode, settings.Timer, settings.KeyboardShuffleDelay, settings.MaxShuffleWithoutTargetDigit, SuccessCallback, FailCallback, TimeoutCallback);
        }
    }
}
