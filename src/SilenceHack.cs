/*
 * Configures a Silence-type hack named JAM RADIO that may run outside omni or during a camera
 * switch, usable only once the Silence ability is unlocked.
 */
using UnityEngine;


[RequireComponent(typeof(BioObject))]
public class SilenceHack : BioHack
{
    protected override void InitCustom()
    {
        hackType = hackTypes.Silence;
        hackName = "JAM RADIO";
        canExecuteOutsideOmniOrDuringCameraSwitch=true;
    }

	protected override bool HasAbilityToUse()
	{
        Ability silence = AbilityManager.Instance.GetAbility(AbilityType.Silence);
        return silence.Unlocked;
    }


}
