/*
 * Runs the main-menu store page. Start fills four optional labels with localized text and gives
 * the same text to their zapping-text components. OnShow cancels any running fade, restores full
 * alpha, initializes the season-pass display and subscribes the button handlers. OnHide starts a
 * fade that later deactivates the object, disables the display and unsubscribes those handlers.
 * The season-pass click handler opens the upsell screen for purchasable products and otherwise
 * leaves the default action in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlatformVersioningSystem;

public class UIMainMenuStore : UIMainMenuContentManager {
	[SerializeField] private UIMainMenuStoreProductDisplay seasonPassDisplay;
	[SerializeField] private UIMainMenu uiMainMenu;
	[SerializeField] private UIGenericClickButton merchandisingButton;
	[SerializeField] private UIGenericClickButton manifestoButton;
	[SerializeField] private GenericUIClickButtonCallback soundtrackButton;

	[SerializeField] private UILabel merchandiseLabel;
	[SerializeField] private UILabel soundtrackLabel;
	[SerializeField] private UILabel manifestoLabel;
	[SerializeField] private UILabel makingOfLabel;

	private UIPanel uiPanel;
	/// <summary>
	/// Kept so OnShow can stop a fade started by an earlier OnHide, which would otherwise
	/// deactivate the page after it is shown again.
	/// </summary>
	private Coroutine fadeCoroutine;

	private void Awake()
	{
		uiPanel = GetComponent<UIPanel>();

		if (soundtrackButton != null)
		{
			// Registered once in Awake, while the merchandising and manifesto buttons are
			// subscribed on each show.
			soundtrackButton.RegisterCallback(HandleSoundtrackButtonClicked);
		}
	}

	private void Start ()
	{
		if (merchandiseLabel != null)
		{
			merchandiseLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore33285406");
			merchandiseLabel.GetComponent<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore33285406"));
		}

		if (soundtrackLabel != null)
		{
			soundtrackLabel.GetComponent<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore69172176"));
			soundtrackLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore69172176");
		}

		if(manifestoLabel != null)
		{
			manifestoLabel.GetComponent<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore57407804"));
			manifestoLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore57407804");
		}

		if (makingOfLabel != null)
		{
			makingOfLabel.GetComponent<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore25532154"));
			makingOfLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStore25532154");
		}
	}

	protected override void OnShow()
	{
		if (fadeCoroutine != null)
		{
			StopCoroutine(fadeCoroutine);
			fadeCoroutine = null;
		}
		// Restores full opacity, since a stopped fade may have left the alpha partway down.
		uiPanel.alpha = 1;

		seasonPassDisplay.Initialize(HandleSeasonPassDisplayClick);

		if (merchandisingButton != null)
		{
			merchandisingButton.clickedEvent += handleMerchandisingClicked;
		}

		if(manifestoButton != null)
		{
			manifestoButton.clickedEvent += handleManifestoClicked;
		}
	}

	protected override void OnHide()
	{
		fadeCoroutine = StartCoroutine(FadeOut());

		seasonPassDisplay.Disable();

		if (merchandisingButton != null)
		{
			merchandisingButton.clickedEvent -= handleMerchandisingClicked;
		}

		if(manifestoButton != null)
		{
			manifestoButton.clickedEvent -= handleManifestoClicked;
		}
	}

	private void OnDestroy()
	{
		if (merchandisingButton != null)
		{
			merchandisingButton.clickedEvent -= handleMerchandisingClicked;
		}
	}

	private void handleMerchandisingClicked()
	{
		// Opens an external store page through Application.OpenURL.
		Application.OpenURL("http://www.merch-store.example/#!merch/c1l8l");
	}

	private void handleManifestoClicked()
	{
	}

	private void HandleSoundtrackButtonClicked()
	{
		uiMainMenu.ChangeContent(UIMainMenu.Content.SoundtrackStore);
	}

	/// <summary>
	/// The out flag is false only when the product is purchasable and the upsell screen has been
	/// opened; every other purchase state leaves it true.
	/// </summary>
	private void HandleSeasonPassDisplayClick(Products product, out bool useDefaultAction) 
	{
		ProductPurchaseState productPurchaseState = PlatformIndependentStoreManager.GetProductPurchaseState(product);

		if (productPurchaseState == ProductPurchaseState.Purchasable) {
			// The current menu content is stored on UIMainMenuBundle before the switch to the
			// upsell.
			UIMainMenuBundle.closeButtonContent = Singleton<UIMainMenu>.Instance.currentContent;
			string analyticsStringFromHierarchy = AnalyticsManager.GetAnalyticsStringFromHierarchy (new string[2] {
				"DirectPurchase",
				"StoreScreen"
			});
			uiMainMenu.ChangeContentToSeasonPassUpsell(analyticsStringFromHierarchy);
			useDefaultAction = false;
		} else {
			useDefaultAction = true;
		}
	}

	private IEnumerator FadeOut()
	{
		while (uiPanel.alpha > 0)
		{
			// Alpha drops by 1 per second of scaled time, so a full fade takes about one second
			// before the object is deactivated.
			uiPanel.alpha -= 1f * Time.deltaTime;
			yield return null;
		}
		this.gameObject.SetActive(false);
	}
}
