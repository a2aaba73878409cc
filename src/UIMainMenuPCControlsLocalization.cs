/*
 * Fills in the text of the PC control reference labels in the main menu from localized strings,
 * once, when the component starts. Each serialized label gets one lookup key passed to
 * HardcodedLocalizedTextManager.getLocalizedString, and the result replaces the label's text.
 * Every label field has to be assigned in the inspector for Start to finish.
 */
using UnityEngine;

public class UIMainMenuPCControlsLocalization : MonoBehaviour
{
    [SerializeField] private UILabel _labelButtonEscape;
    [SerializeField] private UILabel _labelButton1;
    [SerializeField] private UILabel _labelButton2;
    [SerializeField] private UILabel _labelButton3;
    [SerializeField] private UILabel _labelButton4;
    [SerializeField] private UILabel _labelButtonTab;
    [SerializeField] private UILabel _labelButtonQ;
    [SerializeField] private UILabel _labelButtonWASD;
    [SerializeField] private UILabel _labelButtonE;
    [SerializeField] private UILabel _labelButtonI;
    [SerializeField] private UILabel _labelButtonF;
    [SerializeField] private UILabel _labelButtonShift;
    [SerializeField] private UILabel _labelButtonB;
    [SerializeField] private UILabel _labelButtonSpace;
    [SerializeField] private UILabel _labelButtonLeftMouse;
    [SerializeField] private UILabel _labelButtonMiddleMouse;

    /// <summary>
    /// Unity runs Start once for this component, so the labels show the language active at that
    /// moment. A later language switch does not update them unless something runs this code again.
    /// The order of the assignments does not matter, because each one writes a different label.
    /// </summary>
    private void Start()
    {
        _labelButton1.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization94194544");
        _labelButton2.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization12708236");
        _labelButton3.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization29028800");
        _labelButton4.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization65321928");
        _labelButtonEscape.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization12292303");
        _labelButtonTab.text = HardcodedLocalizedTextManager.getLocalizedString("UINetworkMapButton29275886");
        _labelButtonQ.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization6373311");
        _labelButtonShift.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization32583538");
        _labelButtonWASD.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization20331386");
        _labelButtonF.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork75380240");
        _labelButtonB.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization6241239");
        _labelButtonSpace.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization8835614");
        _labelButtonI.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork21152320");
        _labelButtonLeftMouse.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization9143890");
        _labelButtonMiddleMouse.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization42583304");
        _labelButtonE.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPCControlsLocalization48156400");
    }
}
