/*
 * Runs the episode store screen. Awake localizes the static labels once and caches the UIPanel.
 * OnShow refreshes store data, resets the panel to fully opaque and wires up every product
 * display. OnHide disables the displays and fades the panel out before deactivating the object,
 * keeping the fade coroutine so a show during the fade can stop it. Clicking a purchasable season
 * pass opens the upsell screen, which returns here.
 */
using UnityEngine;
using System.Collections;

public class UIMainMenuEpisodeStore : UIMainMenuContentManager
{
    #region Public Fields
    #endregion

    #region Private Fields
    [SerializeField]
    private UIMainMenu uiMainMenu = null;
    [SerializeField]
    private UILabel episodeOneLabel = null;
    [SerializeField]
    private UILabel episodeTwoLabel = null;
    [SerializeField]
    private UILabel episodeThreeLabel = null;
    [SerializeField]
    private UILabel episodeFourLabel = null;    
    [SerializeField]
    private UILabel episodeFiveLabel = null;
    [SerializeField]
    private UILabel summerLabel = null;
    [SerializeField]
    private UILabel fallLabel = null;
    [SerializeField]
    private UILabel winterLabel = null;
    [SerializeField]
    private UIMainMenuStoreProductDisplay[] productDisplays = null;

    private UIPanel uiPanel;
    /// <summary>
    /// The fade-out started by OnHide, or null; OnShow stops it so a late fade cannot deactivate a
    /// screen that was just shown again.
    /// </summary>
    private Coroutine fadeCoroutine;
    #endregion

    #region Unity Methods
    /// <summary>
    /// Each label is optional and set only if assigned. A UIPanel must be on this object, because
    /// OnShow and FadeOut use it without a null check.
    /// </summary>
    private void Awake()
    {
        uiPanel = GetComponent<UIPanel>();
        if (episodeOneLabel != null)
        {
            this.episodeOneLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore90528952");
        }

        if (episodeTwoLabel != null)
        {
            this.episodeTwoLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore7111812");
        }

        if (episodeThreeLabel != null)
        {
            this.episodeThreeLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore92686032");
        }

        if (episodeFourLabel != null)
        {
            this.episodeFourLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore31289878");
        }

        if (episodeFiveLabel != null)
        {
            this.episodeFiveLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore63022452");
        }

        if (summerLabel != null)
        {
            this.summerLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore74772248");
        }

        if (fallLabel != null)
        {
            this.fallLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore5068052");
        }

        if (winterLabel != null)
        {
            this.winterLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore44750516");
        }
    }
    #endregion

    #region Override Methods
    protected override void OnShow()
    {
        // HACK: For some reason, StoreKit takes several passes
        // to get the products the first time the player uses
        // the app, so we need to request the server data just
        // in case we missed something.
        PlatformIndependentStoreManager.RequestServerData ();

        // Without stopping the fade and restoring alpha to 1, showing the screen again during a
        // fade would leave the panel partly transparent and then hidden.
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        this.uiPanel.alpha = 1;

        // A null array and null entries in it are both skipped.
        if (productDisplays != null)
        {
            for (int displayIndex = 0; displayIndex < productDisplays.Length; displayIndex++)
            {
                if (productDisplays[displayIndex] != null)
                {
                    productDisplays[displayIndex].Initialize(HandleDisplayClick);
                }
            }
        }
    }

    protected override void OnHide()
    {
        if (productDisplays != null)
        {
            for (int displayIndex = 0; displayIndex < productDisplays.Length; displayIndex++)
            {
                if (productDisplays[displayIndex] != null)
                {
                    productDisplays[displayIndex].Disable();
                }
            }
        }

        // The object stays active until FadeOut finishes rather than being deactivated here.
        fadeCoroutine = StartCoroutine(FadeOut());
    }

    /// <summary>
    /// continueDefaultAction is always false, so no click falls through to the display's default
    /// action. Only the season pass in the Purchasable state opens the upsell; other products or
    /// states do nothing.
    /// </summary>
    private void HandleDisplayClick(Products product, out bool continueDefaultAction)
    {
        ProductPurchaseState purchaseState = PlatformIndependentStoreManager.GetProductPurchaseState(product, true);
        continueDefaultAction = false;

        if((purchaseState == ProductPurchaseState.Purchasable) &&
           (product == Products.SeasonPass))
        {
            UIMainMenuBundle.closeButtonContent = UIMainMenu.Instance.currentContent;
            string upsellScreenAnalyticsHierarchy = AnalyticsManager.GetAnalyticsStringFromHierarchy
            (
                "DirectPurchase",
                "EpisodeSelectScreen"
            );
            uiMainMenu.ChangeContentToSeasonPassUpsell(upsellScreenAnalyticsHierarchy);
        }

        return;
    }

    /// <summary>
    /// Alpha drops by one unit per second of frame time, so a full fade takes about one second, or
    /// about 0.017 per step at 60 frames per second. The loop ends once alpha reaches or passes
    /// zero, and then the object is deactivated.
    /// </summary>
    private IEnumerator FadeOut()
    {
        while (this.uiPanel.alpha > 0)
        {
            this.uiPanel.alpha -= 1.0f * Time.deltaTime;
            yield return null;
        }
        this.gameObject.SetActive(false);
        yield break;
    }
    #endregion
}
