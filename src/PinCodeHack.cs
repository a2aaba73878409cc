/*
 * A BioHack for pin code entry. On activation it follows the SecuritySwipe on the same object to
 * its door, then to the door's UsageRestrictions, and checks the player against them. If the check
 * passes, the restrictions are told the player used them and the success sound plays. A failed
 * check, or any missing link along the way, plays the fail sound, and a missing link also logs an
 * error.
 */
using UnityEngine;

//The SecuritySwipe.cs scripts have a UI that is more general.
public class PinCodeHack : BioHack
{
    protected override void InitCustom()
    {
        // Sets the hack type and its display name.
        hackType = BioHack.hackTypes.PinCode;
        hackName = "PIN CODE";
    }
    protected override void HandleActivateHack()
    {
        SecuritySwipe ss = GetComponent<SecuritySwipe>();
        if (ss != null)
        {
            Door containingDoor = ss.GetDoor();
            if (containingDoor != null)
            {
                UsageRestrictions usageRestrictions = containingDoor.UsageRestrictions;
                if (usageRestrictions != null)
                {
                    // Whether the player satisfies the restrictions picks the sound.
                    if (UsageRestrictions.IsSatisfied(usageRestrictions.DoesActorSatisfy(Actor.GetPlayer())) == false)
                    {
                        PlayFailSound();
                    }
                    else
                    {
                        // Runs only when the restrictions are satisfied, and before the success
                        // sound.
                        usageRestrictions.OnUsed(Actor.GetPlayer());
                        PlaySuccessSound();
                    }
                }
                else
                {
                    PlayFailSound();
                    Debug.LogError("Door does not have UsageRestrictions attached for Pin Code entry.", this);
                }
            }
            else
            {
                PlayFailSound();
                Debug.LogError("SecuritySwipe has no door assigned", this);
            }
        }
        else
        {
            //Shouldn't happen anymore
            PlayFailSound();
            Debug.LogError("PinCodeHack attached to an object that has no SecuritySwipe component on it!", this);
        }
    }
}
