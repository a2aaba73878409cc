/*
 * Plays a named full-motion video through the network bar and grants a configured item, with a
 * popup, once playback completes.
 */
using UnityEngine;

public class PlayFMVHack : BioHack
{
    [SerializeField]
    private string _fmv;
    [SerializeField]
    private string grantedItemID;

    private UIRestrictionDisplay itemAcquiredPopup;

    public string FMV { get { return _fmv; } }

    protected override void InitCustom()
    {
        hackType = hackTypes.PlayFMV;
        hackName = "VIEW";

        if (!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.fmv;
            lockedIcon   = UIHackWidget.HackIcon.fmv;
        }
    }

    protected override void HandleActivateHack()
    {
        // Activation does nothing when no video name is set or no network bar instance exists, so
        // in that case no item is granted either.
        if (_fmv.Length > 0 && null != UINetworkBar.Instance)
        {
            UINetworkBar.Instance.PlayFmv(_fmv, OnFMVComplete);
        }
    }

    private void OnFMVComplete()
    {
        // Runs only as the completion callback passed to PlayFmv.
        ItemGranter.GrantPlayerItemWithPopup(this.grantedItemID);
    }

}
