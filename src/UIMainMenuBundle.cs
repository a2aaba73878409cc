/*
 * Drives the season pass upsell screen. When shown, it requests store data and fills the discount
 * ribbon and five text lines according to how many paid chapters are owned. It then zooms the
 * camera in and hooks the close button, the buy button and a season-pass-purchased callback.
 * Hiding or destroying it removes those hooks, so OnShow and OnHide must stay paired. While
 * active, Update checks about once a second whether the season pass can be bought and shows or
 * hides the buy button to match. Closing, or a completed season pass purchase, switches the menu
 * to the static closeButtonContent, which other screens set before opening this one.
 */
using UnityEngine;

public class UIMainMenuBundle : UIMainMenuContentManager
{
    #region Constants
    private const string MainMenuAudioCueSheet = "UI_MAIN_MENU";

    public const string AudioCue_Checkmark = "UI_MAINMENU_CHECKMARK";
    #endregion

    #region Private Fields
    [SerializeField]
    private UIMainMenu uiMainMenu = null;
    [SerializeField]
    private UIGenericClickButton closeButton = null;
    [SerializeField]
    private UIGenericClickButton buyButton = null;
    [SerializeField]
    private UIMainMenuCameraMotion uiMainMenuCameraMotion = null;
    [SerializeField]
    private UIMainMenuZappingText[] lines = new UIMainMenuZappingText[0];
    [SerializeField]
    private UILabel discountRibbonText = null;
    [SerializeField]
    private UILabel restorePurchasesMessageLabel = null;
    [SerializeField]
    private GenericUIClickButtonCallback restorePurchasesButton = null;
    [SerializeField]
    private UILabel restorePurchasesButtonLabel = null;

    /// <summary>
    /// Set from outside through ReasonSentToBundleScreen and cleared in OnHide, so each visit
    /// starts with an empty reason.
    /// </summary>
    private string reasonSentToUpsellScreen = string.Empty;
    /// <summary>
    /// Realtime of the last purchasability poll; because it starts at zero, the first poll waits
    /// until more than one second after startup.
    /// </summary>
    private float lastBuyButtonPollingTime = 0f;

    /// <summary>
    /// Screen to return to on close or purchase. It is static so the episode store, the end-of-game
    /// menu and the load button can set it before switching here. OnHide does not reset it.
    /// </summary>
    public static UIMainMenu.Content closeButtonContent;
    #endregion

    #region Public Properties
    public string ReasonSentToBundleScreen
    {
        get { return this.reasonSentToUpsellScreen; }
        set { this.reasonSentToUpsellScreen = value; }
    }
    #endregion

    #region Unity Methods
    #endregion

    #region Public Methods
    /// <summary>
    /// Plays the given cue from the main menu cue sheet at the origin with the AlwaysContinue play
    /// speed match, and hands the resulting player back to the caller.
    /// </summary>
    public AudioCuePlayer PlaySoundEffect(string audioCue)
    {
        return AudioCuePlayer.PlayAudioCue(MainMenuAudioCueSheet, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }
    #endregion

    #region Override Methods
    protected override void OnShow()
    {
        PlatformIndependentStoreManager.RequestServerData();

        // One key is used for zero paid chapters, a shared key for one to three, and another for
        // four; any other count leaves the previous ribbon text in place.
        if (discountRibbonText != null)
        {
            switch(PlatformIndependentStoreManager.PaidChaptersPurchased)
            {
                case 0:
                    discountRibbonText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItems19517294");
                    break;

                case 1:
                case 2:
                case 3:
                    discountRibbonText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle44639664");
                    break;

                case 4:
                    discountRibbonText.text = HardcodedLocalizedTextManager.getLocalizedString("StorekitPricingManager81140480");
                    break;
            }
        }

        PlatformIndependentStoreManager.RequestServerData();

        // Indices 0 to 4 are written directly, so exactly five entries are required; any other
        // length only logs a warning and leaves every line untouched.
        if (lines.Length == 5)
        {

            switch (PlatformIndependentStoreManager.PaidChaptersPurchased)
            {
                case 0:
                    lines[0].SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBandle77984104"), true);
                    break;
                case 1:
                    lines[0].SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle32389870"), true);
                    break;
                case 2:
                    lines[0].SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle47405164"), true);
                    break;
                case 3:
                    lines[0].SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle1961589"), true);
                    break;
                case 4:
                    lines[0].SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle82681752"), true);
                    break;
            }

            lines[1].SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBandle38509124"), true);
            
            switch(PlatformIndependentStoreManager.PaidChaptersPurchased)
            {
                case 0:
                    lines[2].SetMainText(string.Empty, true);
                    break;

                case 4:
                    lines[2].SetMainText(string.Empty, true);
                    break;

                default:
                    lines[2].SetMainText(string.Empty, true);
                    break;
            }
            
            lines[3].SetMainText("* " + HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore10285558"), true);
            lines[4].SetMainText("* " + HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore89786760"), true);
        }
        else
        {
            Debug.LogWarning("[UIMainMenuBundle] Lines not set properly on UIMainMenuBundle component. Text will not be displayed.", this);
        }

        if (restorePurchasesMessageLabel != null)
        {
            restorePurchasesMessageLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle39497500");
        }

        if (restorePurchasesButtonLabel != null)
        {
            restorePurchasesButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions97790112");
        }

        // These subscriptions are undone in both OnHide and OnDestroy; showing twice without a
        // hide in between would attach each handler twice.
        uiMainMenuCameraMotion.MotionZoomInBandle(this.showDuration);
        PlatformIndependentStoreManager.RegisterSeasonPassPurchasedCallback(HandleSeasonPassPurchase);
        this.closeButton.clickedEvent += HandleCloseButtonClick;
        this.buyButton.clickedEvent += HandleBuyButtonClick;

        // Removes a UIMainMenuGameobjectFlashOn component if one is attached; Unity's Destroy
        // takes effect at the end of the frame, not immediately.
        UIMainMenuGameobjectFlashOn flashOn = GetComponent<UIMainMenuGameobjectFlashOn>();
        if (flashOn != null)
        {
            Destroy(flashOn);
        }
    }

    /// <summary>
    /// Replaces the base OnHide, so it deactivates the object itself after starting the camera
    /// zoom-out, then drops the hooks added in OnShow and clears the stored reason.
    /// </summary>
    protected override void OnHide()
    {
        this.uiMainMenuCameraMotion.MotionZoomOut(this.hideDuration);
        this.gameObject.SetActive(false);
        PlatformIndependentStoreManager.UnregisterSeasonPassPurchasedCallback(HandleSeasonPassPurchase);
        this.closeButton.clickedEvent -= HandleCloseButtonClick;
        this.buyButton.clickedEvent -= HandleBuyButtonClick;
        this.reasonSentToUpsellScreen = string.Empty;
        return;
    }

    /// <summary>
    /// The buy button is toggled only when the result differs from its current active state. For
    /// example, a poll at 3.4s stores 3.4, and the next poll runs on the first frame after 4.4s.
    /// </summary>
    private void Update()
    {
        // Only poll the purchase status at a set interval, or
        // else the UI will flicker.
        if ((buyButton != null) &&
            ((Time.realtimeSinceStartup - lastBuyButtonPollingTime) > 1.0f))
        {
            this.lastBuyButtonPollingTime = Time.realtimeSinceStartup;
            bool canPurchaseBundle = GetIsPurchasable();
            if (canPurchaseBundle != buyButton.gameObject.activeSelf)
            {
                this.buyButton.gameObject.SetActive(canPurchaseBundle);
            }
        }
    }

    /// <summary>
    /// Removes the same hooks as OnHide, covering destruction while the screen is still shown;
    /// removing an event handler that is not attached leaves the event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        PlatformIndependentStoreManager.UnregisterSeasonPassPurchasedCallback(HandleSeasonPassPurchase);
        this.closeButton.clickedEvent -= HandleCloseButtonClick;
        this.buyButton.clickedEvent -= HandleBuyButtonClick;
    }
    #endregion

    #region Private Methods
    private void HandleRestorePurchaseButonPressed()
    {
        PlaySoundEffect(AudioCue_Checkmark);
        StorekitBridge.RestoreTransactions();
    }

    /// <summary>
    /// Reached through the store callback registered in OnShow; it leaves the screen the same way
    /// the close button does.
    /// </summary>
    private void HandleSeasonPassPurchase()
    {
        this.GoToPreviousMenu();
        return;
    }

    private void HandleCloseButtonClick()
    {
        this.GoToPreviousMenu();
    }

    /// <summary>
    /// True only when the season pass reports Purchasable. Any other state hides the buy button in
    /// Update and makes HandleBuyButtonClick do nothing.
    /// </summary>
    private bool GetIsPurchasable()
    {
        ProductPurchaseState seasonPassState = PlatformIndependentStoreManager.GetProductPurchaseState (Products.SeasonPass, true);
        
        bool canPurchaseBundle = seasonPassState == ProductPurchaseState.Purchasable;

        return canPurchaseBundle; 
    }

    /// <summary>
    /// Purchasability is checked again on click because the button's visibility can lag the store
    /// state by up to about one polling second.
    /// </summary>
    private void HandleBuyButtonClick()
    {
        if (this.GetIsPurchasable() == true)
        {
            PlaySoundEffect(AudioCue_Checkmark);
            PlatformIndependentStoreManager.BuyProduct(Products.SeasonPass, null);
        }
    }

    /// <summary>
    /// Switches to whatever closeButtonContent holds at the moment of the call.
    /// </summary>
    private void GoToPreviousMenu()
    {
        this.uiMainMenu.ChangeContent(closeButtonContent);
    }
    #endregion
}
