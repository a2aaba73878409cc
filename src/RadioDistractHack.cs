/*
 * Jams a linked radio for the hack's lifetime and fixes it when the hack deactivates. Use requires
 * the Delay ability and a conscious owner actor.
 */
using UnityEngine;

public class RadioDistractHack : BioHack
{
    [SerializeField]
    private Radio _radio;

    [SerializeField]
    private Actor _owner;

    protected override void InitCustom()
    {
        hackType = hackTypes.Overload;
        // The label is left empty, and the cancel flag is set after the icons, so this hack can be
        // cancelled once running.
        hackName = string.Empty;

        canExecuteOutsideOmniOrDuringCameraSwitch = true;

        if (!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.delay;
            lockedIcon = UIHackWidget.HackIcon.delay;
        }

        canCancel = true;
    }

    protected override bool HasAbilityToUse()
    {
        return AbilityManager.IsAbilityUnlocked(AbilityType.Delay);
    }

    protected override void HandleActivateHack()
    {
        float time = OriginalHackLifeTime;

        if (_owner != null && _owner.IsEscorting())
        {
            // While the owner is escorting, the jam is shortened; a lifetime of 10 with a modifier
            // of 2 gives a 5-second jam.
            time = time / HackRateModifierWhenUsed;
        }

        _radio.Jam(time);
    }

    protected override void HandleDeactivateHack()
    {
        _radio.Fix();
    }

    public override bool CanUseHack()
    {
        // A null owner makes the hack unusable, on top of the base checks.
        return base.CanUseHack() && _owner != null && _owner.IsUnconscious() == false;
    }
}
