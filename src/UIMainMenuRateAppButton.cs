/*
 * Shows a localized rating button only on mobile builds, destroying itself elsewhere, and opens
 * the app's store page when clicked.
 */
using UnityEngine;

public class UIMainMenuRateAppButton : MonoBehaviour
{
    #region Private Fields
    [SerializeField]
    private UILabel buttonLabel = null;
    #endregion

    #region Private Methods
    /// <summary>
    /// Removed on non-mobile platforms, so Start and OnClick run only on mobile.
    /// </summary>
    private void Awake()
    {
        if (PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform() == false)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        buttonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu26696124");
    }

    /// <summary>
    /// Nothing here calls this method; it runs by name as a message when the button is clicked.
    /// </summary>
    private void OnClick()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=APP_PACKAGE_ID");
    }
    #endregion
}
