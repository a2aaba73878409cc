/*
 * Lowers the global threat level by one step through GlobalThreatLevelManager when activated. The
 * hack is offered only when the ReduceThreatLevel ability is unlocked, the base checks pass and
 * the current threat level is above its minimum. It uses the threat poster colour in every state.
 */
using UnityEngine;

public class ThreatLevelHack : BioHack
{
    protected override void InitCustom()
    {
        this.hackType                                = hackTypes.ThreatLevel;
        this.hackName                                = "THREAT";
        this.canExecuteOutsideOmniOrDuringCameraSwitch = true;
    }

    protected override void HandleActivateHack()
    {
        // Without a manager, the fail sound plays and nothing else happens.
        if (GlobalThreatLevelManager.Instance != null)
        {
            this.PlaySuccessSound();
            GlobalThreatLevelManager.Instance.DecreaseThreatLevel();
        }
        else
        {
            this.PlayFailSound();
        }
    }

    public override bool CanUseHack()
    {
        // The threat checks only run when the base checks pass; a missing manager then makes the
        // hack unusable.
        bool canUseHacks = base.CanUseHack();

        if (canUseHacks)
        {
            if (GlobalThreatLevelManager.Instance != null)
            {
                canUseHacks = GlobalThreatLevelManager.Instance.CurrentThreatLevelIsAboveMinimum();
            }
            else
            {
                canUseHacks = false;
            }
        }

        return canUseHacks;
    }

    protected override bool HasAbilityToUse()
    {
        // Stays false when the ability manager or the ability record is missing.
        bool                 result       = false;
        AbilityManager       abilityMgr   = AbilityManager.Instance;

        if (abilityMgr != null)
        {
            Ability              ability     = abilityMgr.GetAbility(AbilityType.ReduceThreatLevel);

            if (ability != null)
            {
                result       = ability.Unlocked;
            }
        }
        return result;
    }

    protected override Color GetHackColorBasedOnAccessibleState(bool state)
    {
        return WorldProperties.Instance.colorThreatPoster;
    }

    public override Color GetNetMatColor()
    {
        return WorldProperties.Instance.colorThreatPoster;
    }
}
