/*
 * One-time hack that raises the player's hacker level, then shuts itself down permanently and
 * plays an FMV if one is set. It cannot be used once the hacker level reaches the serialized cap.
 */
using UnityEngine;

[DoNotSerializePublic()]
public class LevelUpHack : BioHack
{
    [SerializeField]
    string _fmv;
    public string FMV
    {
        get { return _fmv; }
    }

    [SerializeField]
    private int _maxAllowedLevelUp = 5;

    protected override void InitCustom()
    {
        hackType = hackTypes.LevelUp;

        hackName = HardcodedLocalizedTextManager.getLocalizedString("UIHackWidget8830012");
        hackLowerText = "OMNI VER.";

        if(overrideIcons == false)
        {
            unlockedIcon = UIHackWidget.HackIcon.levelUp;
            lockedIcon = UIHackWidget.HackIcon.levelUp;
        }
    }

    protected override void HandleActivateHack()
    {
        if (NetworkMode.Instance != null)
        {
            NetworkMode.Instance.HackerLevelUp();
            PlaySuccessSound();
            // The permanent shutdown stops this level-up from being used twice.
            PermaShutdownHack();

            //only play FMV if we have a valid NetworkMode instance - we need the UI to play the FMV
            if (string.IsNullOrEmpty(_fmv) == false && UINetworkBar.Instance != null)
            {
                UINetworkBar.Instance.PlayFmv(_fmv, null);
            }
        } 
        else 
        {
            PlayFailSound();
        }
    }

    public override bool CanUseHack()
    {
        bool result = base.CanUseHack();

        if(result)
        {
            // E.g. with the cap at 5, levels 0 to 4 allow use and level 5 does not.
            result = NetworkMode.Instance.hackerLevel < _maxAllowedLevelUp;
        }

        return result;
    }
}
