/*
 * On click, Android builds hand off to the snapshot play flow on UIMainMenu, while every other
 * platform switches to the profile select screen and plays the checkmark cue.
 */
using UnityEngine;

public class UIMainMenuPlayButton : MonoBehaviour
{
    #region Public fields
    #endregion

    #region Private fields
    #endregion

    #region Private Methods
    private void OnClick()
    {
        if (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() == PlatformVersioningSystem.BuildPlatform.ANDROID)
        {
            UIMainMenu.Instance.SnapshotPlay();
        }
        else
        {
            UIMainMenu.Instance.ChangeContent(UIMainMenu.Content.ProfileSelect);
            UIMainMenu.Instance.PlaySoundEffect("UI_MAINMENU_CHECKMARK");
        }
    }
    #endregion
}
