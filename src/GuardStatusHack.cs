/*
 * Guard info hack that shows a guard's network-mode FX while it is active and hides the FX on
 * deactivation. It is usable only while the guard's actor exists and is conscious, and only after
 * either of two abilities is unlocked.
 */
using UnityEngine;

public class GuardStatusHack : BioHack
{
    [SerializeField]
    private NPCNetworkModeFX guardFX;

    protected override void InitCustom()
    {
        hackType = hackTypes.GuardStatus;
        hackName = "GUARD INFO";
        canExecuteOutsideOmniOrDuringCameraSwitch = true;
    
        if(overrideIcons == false)
        {
            unlockedIcon = UIHackWidget.HackIcon.guardStatus;
            lockedIcon = UIHackWidget.HackIcon.guardStatus;
        }

        canCancel = false;
    }

    protected override bool HasAbilityToUse()
    {
        AbilityManager am = AbilityManager.Instance;

        if (am != null)
        {
            Ability patrolViz = am.GetAbility(AbilityType.PatrolViz);
            Ability bmi = am.GetAbility(AbilityType.BMI);

            // Either ability is enough; without an AbilityManager the hack is unavailable.
            return patrolViz.Unlocked || bmi.Unlocked;
        }

        return false;
    }

    protected override void HandleActivateHack()
    {
        if(guardFX != null)
        {
            guardFX.ShowUnlockedFX();
            hackWidget.RefreshWidgets();
        }
    }

    protected override void HandleDeactivateHack()
    {
        if(guardFX != null)
        {
            guardFX.HideUnlockedFX();
        }
    }

    public override bool CanUseHack()
    {
        // Also requires an FX with an actor, so an unconscious or missing guard blocks use.
        return base.CanUseHack() && guardFX != null && guardFX.Actor != null && guardFX.Actor.IsUnconscious() == false;
    }
}
