/*
 * Sets the button label to one localized string once, in Start; the label reference must be
 * assigned in the inspector.
 */
using UnityEngine;

public class UIMainMenuNextEpisodeButton : MonoBehaviour
{
    #region Public fields
    #endregion

    #region Private fields
    [SerializeField]
    private UILabel buttonLabel = null;
    #endregion

    #region Private Methods
    private void Start()
    {
        buttonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu57495432");
    }
    #endregion
}
