using UnityEngine;

/// <summary>
/// The parts of a hack widget drawn in gamepad mode: its background, its OMNI icon, its label, its
/// progress label and the button to press.
/// </summary>
public class UIGamepadOmniWidget : MonoBehaviour
{
    [SerializeField]
    private UISprite background = null;
    [SerializeField]
    private UISprite omniSprite = null;
    [SerializeField]
    private UILabel label = null;
    [SerializeField]
    private UILabel progressLabel = null;
    [SerializeField]
    private UIGamepadButton gamepadButton = null;

    public UISprite Background
    {
        get { return background; }
    }

    public UISprite OmniSprite
    {
        get { return omniSprite; }
    }

    public UILabel Label
    {
        get { return label; }
    }

    public UILabel ProgressLabel
    {
        get { return progressLabel; }
    }

    public UIGamepadButton GamepadButton
    {
        get { return gamepadButton; }
    }
}
