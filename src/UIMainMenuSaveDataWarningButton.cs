/*
 * Localizes the button label once in Start; on click, opens the main menu's episode 4 warning
 * window for the serialized episode, which defaults to EP4.
 */
using UnityEngine;

public class UIMainMenuSaveDataWarningButton : MonoBehaviour
{
    #region Public fields
    #endregion

    #region Private fields
    [SerializeField]
    private UILabel buttonLabel = null;
    [SerializeField]
    private ProgressionDatabase.Episode episode = ProgressionDatabase.Episode.EP4;
    #endregion

    #region Private Methods
    private void Start()
    {
        buttonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("iCloudPlayerPrefs31734290");
    }

    private void OnClick()
    {
        UIMainMenu.Instance.Episode4WarningUI.Show(episode);
    }
    #endregion
}
