/*
 * Shows the end-of-episode screen. OnShow writes a teaser label chosen by the serialized episode
 * and wires up the season pass display and the teaser button; OnHide and OnDestroy undo that
 * wiring. Clicking the season pass display while it is purchasable records the current screen as
 * the upsell's return target, then opens the season pass upsell with an analytics path that ends
 * in the episode name.
 */
using UnityEngine;

public class UIMainMenuEndOfGameMenu : UIMainMenuContentManager
{
    #region Public Fields
    #endregion

    #region Private Fields
    [SerializeField]
    private UIMainMenu uiMainMenu = null;
    [SerializeField]
    private UIGenericClickButton teaserButton = null;
    [SerializeField]
    private UIMainMenuStoreProductDisplay seasonPassDisplay = null;
    [SerializeField]
    private UILabel teaserLabel = null;
    /// <summary>
    /// Set per instance in the inspector; it selects the teaser text and becomes the last part of
    /// the analytics path.
    /// </summary>
    [SerializeField]
    private ProgressionDatabase.Episode episode = ProgressionDatabase.Episode.EP1;
    #endregion

    #region Public Methods
    #endregion

    #region Private Methods
    #endregion

    #region Override Methods
    protected override void OnShow()
    {
        if (teaserLabel != null)
        {
            teaserLabel.text = GetTeaserLabelText(episode);
        }

        RegisterEvents();
    }

    /// <summary>
    /// Either reference may be left unassigned; each is wired only if present.
    /// </summary>
    private void RegisterEvents()
    {
        if (seasonPassDisplay != null)
        {
            seasonPassDisplay.Initialize(HandleBundleClick);
        }

        if (teaserButton != null)
        {
            teaserButton.clickedEvent += HandleTeaserClick;
        }
    }

    /// <summary>
    /// EP1 to EP4 each map to their own localized key; other values return fixed text.
    /// </summary>
    private string GetTeaserLabelText(ProgressionDatabase.Episode episode)
    {
        string resultText;
        switch (episode)
        {
            case ProgressionDatabase.Episode.EP1:
                resultText = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu26599864");
                break;
            case ProgressionDatabase.Episode.EP2:
                resultText = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu26759710");
                break;
            case ProgressionDatabase.Episode.EP3:
                resultText = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu33313146");
                break;
            case ProgressionDatabase.Episode.EP4:
                resultText = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu80138208");
                break;
            case ProgressionDatabase.Episode.EP5:
                resultText = "INVALID EPISODE! PLEASE ADD A CASE FOR IT.";
                break;
            default:
                resultText = "INVALID EPISODE! PLEASE ADD A CASE FOR IT!";
                break;
        }
        return resultText;
    }

    /// <summary>
    /// Overrides the base hide, so it deactivates the object itself after unwiring.
    /// </summary>
    protected override void OnHide()
    {
        UnRegisterEvents();
        this.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        UnRegisterEvents();
    }

    private void UnRegisterEvents()
    {
        if (seasonPassDisplay != null)
        {
            seasonPassDisplay.Disable();
        }
        
        if (teaserButton != null)
        {
            teaserButton.clickedEvent -= HandleTeaserClick;
        }
    }

    /// <summary>
    /// useDefaultActions is always set to false, so the display's own default handling never runs;
    /// states other than Purchasable make the click do nothing. The current content is stored first
    /// because the upsell screen returns to closeButtonContent when it closes.
    /// </summary>
    private void HandleBundleClick(Products product, out bool useDefaultActions)
    {
        ProductPurchaseState purchaseState = PlatformIndependentStoreManager.GetProductPurchaseState(product, true);
        useDefaultActions = false;

        if (purchaseState == ProductPurchaseState.Purchasable)
        {
            UIMainMenuBundle.closeButtonContent = UIMainMenu.Instance.currentContent;
            string upsellScreenAnalyticsHierarchy = AnalyticsManager.GetAnalyticsStringFromHierarchy
            (
                "DirectPurchase",
                "EndEpisodeMenu",
                episode.ToString()
            );
            uiMainMenu.ChangeContentToSeasonPassUpsell(upsellScreenAnalyticsHierarchy);
        }
    }

    /// <summary>
    /// Opens a fixed web address in the system browser.
    /// </summary>
    private void HandleTeaserClick()
    {
        Application.OpenURL("http://www.teaser.example");
    }
    #endregion
}
