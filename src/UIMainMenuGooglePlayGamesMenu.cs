/*
 * Runs the Google Play Games submenu. Start wires up the leaderboards, achievements and sign-out
 * buttons and localizes their labels once. Leaderboards and achievements open through
 * SnapshotsWrapper, which reports back a code; any nonzero code returns to the screen before this
 * submenu. Sign-out signs out of both the bridge and the wrapper, then goes to the social menu.
 */
using UnityEngine;

public class UIMainMenuGooglePlayGamesMenu : UIMainMenuContentManager
{
    #region Private Fields
    [SerializeField]
    private GenericUIClickButtonCallback _buttonLeaderboards = null;
    [SerializeField]
    private UILabel _leaderboardsLabel = null;
    [SerializeField]
    private GenericUIClickButtonCallback _buttonSignOut = null;
    [SerializeField]
    private UILabel _signOutLabel = null;
    [SerializeField]
    private GenericUIClickButtonCallback _buttonAchievements = null;
    [SerializeField]
    private UILabel _achievementsLabel = null;
    #endregion

    #region Unity Methods
    /// <summary>
    /// All six serialized references must be assigned, since none of them is null-checked.
    /// </summary>
    private void Start()
    {
        _buttonLeaderboards.RegisterCallback(HandleLeaderboardsButton);
        _buttonAchievements.RegisterCallback(HandleAchievementsButton);
        _buttonSignOut.RegisterCallback(HandleSignOutButton);

        _leaderboardsLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuGooglePlayGamesMenu41227788");
        _signOutLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuGooglePlayGamesMenu64215748");
        _achievementsLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuGooglePlayGamesMenu58573444");
    }
    #endregion

    #region Private Methods
    private void HandleLeaderboardsButton()
    {
        SnapshotsWrapper.ShowLeaderboards(null, HandleShowCallback);
    }
    private void HandleAchievementsButton()
    {
        SnapshotsWrapper.ShowAchievements(null, HandleShowCallback);
    }
    private void HandleSignOutButton()
    {
        GooglePlayGamesBridge.SignOut();
        SnapshotsWrapper.SignOut(null, null);
        UIMainMenu.Instance.ChangeContent(UIMainMenu.Content.SocialMenu);
    }

    /// <summary>
    /// A code of zero leaves the menu as it is; any other code switches to the back content of
    /// GooglePlaySubMenu.
    /// </summary>
    private void HandleShowCallback(int code)
    {
        if (code != 0)
        {
            UIMainMenu.Instance.ChangeContent(UIMainMenu.Instance.GetBackContent(UIMainMenu.Content.GooglePlaySubMenu));
        }            
    }
    #endregion
}
