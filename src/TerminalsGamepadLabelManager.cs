/*
 * Fills the gamepad hint labels with localized text at Start, skipping any that are not assigned,
 * and adds a trailing space to the purchase text.
 */
using UnityEngine;

public class TerminalsGamepadLabelManager : MonoBehaviour
{
    [SerializeField]
    private UILabel confirmLabel;

    [SerializeField]
    private UILabel backLabel;

    [SerializeField]
    private UILabel purchaseLabel;

    void Start()
    {
        if(confirmLabel)
        {
            confirmLabel.text = HardcodedLocalizedTextManager.getLocalizedString("MireillePathUILocalizedStrings24628690");
        }

        if (backLabel)
        {
            backLabel.text = HardcodedLocalizedTextManager.getLocalizedString("PrinterPuzzleSelectBlueprint11881341");
        }

        if(purchaseLabel)
        {
            purchaseLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuLaunchGameButton27929238") + " ";
        }
    }
}
