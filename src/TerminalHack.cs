/*
 * Defines a terminal hack that, on activation, plays a success sound and activates this object's
 * SecurityScreens for the player; without a player it plays a fail sound.
 */
using UnityEngine;

public class TerminalHack : BioHack
{
    protected override void InitCustom()
    {
        hackType = hackTypes.Terminal;
        hackName = "HACK TERMINAL";

        if(!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.beast;
            lockedIcon = UIHackWidget.HackIcon.beast;
        }
       
    }

    protected override void HandleActivateHack()
    {
        Actor player = Actor.GetPlayer();
        if(player != null)
        {
            SecurityScreens thisSScreens = GetComponent<SecurityScreens>();
            // With a player but no SecurityScreens component, no sound plays and nothing
            // activates.
            if (thisSScreens != null)
            {
                PlaySuccessSound();
                thisSScreens.Activate(player);
            }
        }
        else
            PlayFailSound();
    }

    /// <summary>
    /// Ignores state, so locked and unlocked share one color.
    /// </summary>
    protected override Color GetHackColorBasedOnAccessibleState(bool state)
    {
        return WorldProperties.Instance.colorThreatPoster;
    }
}
