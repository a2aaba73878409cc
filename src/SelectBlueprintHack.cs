/*
 * Opens the blueprint selection UI on a printer puzzle controller that registers itself through
 * SetOwnerPrinterPuzzleController. The hack is usable only while an owner is set and reports that
 * a blueprint can be selected.
 */
using UnityEngine;

public class SelectBlueprintHack : BioHack
{
    private PrinterPuzzleController _ownerPrinterPuzzleController;
	protected override void InitCustom()
	{
        hackType = hackTypes.PrinterPuzzleSelectBlueprint;
        hackName = HardcodedLocalizedTextManager.getLocalizedString("SelectBlueprintHack62236480");

        if (!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.gear;
            lockedIcon = UIHackWidget.HackIcon.gear;
        }
	}

    public void SetOwnerPrinterPuzzleController(PrinterPuzzleController owner)
    {
        _ownerPrinterPuzzleController = owner;
    }

    public override bool CanUseHack()
    {
        // The base CanUseHack checks are not included; availability comes from the owner alone.
        return _ownerPrinterPuzzleController != null && _ownerPrinterPuzzleController.CanSelectBlueprint();
    }

	 protected override void HandleActivateHack()
    {
        PlaySuccessSound();
        // Relies on the owner having been assigned before activation.
        _ownerPrinterPuzzleController.LaunchSelectBlueprintUI();
    }

}
