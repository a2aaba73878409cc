using UnityEngine;
using System.Collections;
using Rewired;

/// <summary>
/// RequireComponent guarantees that the GetComponent call in Awake finds a UIPanel, which OnShow
/// and FadeIn use without a null check.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIMainMenuMakingMovie : UIMainMenuContentManager
{

	private UIPanel uiPanel;
	/// <summary>
	/// Tracks whether the season pass callback is registered, so that OnHide and OnDestroy
	/// unregister it only once and only after OnShow registered it.
	/// </summary>
	private bool isRegisteredForEvents = false;
	
	[SerializeField] private UIMainMenuStoreProductDisplay[] displays;
		
	// Use this for initialization
	void Awake () 
	{
		uiPanel = GetComponent<UIPanel> ();
	}


	protected override void OnShow()
	{
		foreach(UIMainMenuStoreProductDisplay display in displays)
		{
			display.Initialize(HandleDisplayClick);
		}


		// The alpha is reset on every show, so FadeIn always starts from fully transparent.
		uiPanel.alpha = 0.0f;
		
		StartCoroutine(FadeIn());
			
		// When we show this content we want to send a server request as soon as possible, because we don't want to wait longer than 2-5 seconds for data.
		PlatformIndependentStoreManager.RequestServerData();		
		
		// Purchases can occur at multiple times for the Season Pass. When a batch of products are purchased, it is considered "verified"
		// at that point in time.  We use this callback to refresh the Season Pass product when verification has occurred.
		PlatformIndependentStoreManager.RegisterSeasonPassVerifiedCallback(HandleSeasonPassVerifiedEvent);
		isRegisteredForEvents = true;
		
	}

	protected override void OnHide()
	{
		foreach(UIMainMenuStoreProductDisplay display in displays)
		{
			display.Disable ();
		}

		this.gameObject.SetActive(false);

		if (isRegisteredForEvents)
		{
			PlatformIndependentStoreManager.UnregisterSeasonPassVerifiedCallback(HandleSeasonPassVerifiedEvent);
			isRegisteredForEvents = false;
		}
	}

	private void HandleSeasonPassVerifiedEvent()
	{
		for (int i=0; i<displays.Length; i++)
		{
			displays[i].RefreshDisplay(true);
		}
	}
	
	/// <summary>
	/// useDefaultDisplay starts true and becomes false only when the click is sent to the season
	/// pass upsell. An owned product plays its video while the flag stays true.
	/// </summary>
	private void HandleDisplayClick(Products product, out bool useDefaultDisplay)
	{
		// We need to determine if the product is available for purchase.  We can try to purchase it, and sometimes if we know the player will not be
		// able to buy it (due to some reason such as reaching a quota, a in game flag being set prevent them from purchasing products, etc)  We can show
		// a specialized display
		
		// Get the purchase state of the product by ignoring the 'disabled' flag (setting the param to true)
		ProductPurchaseState state = PlatformIndependentStoreManager.GetProductPurchaseState(product, true);

		useDefaultDisplay = true;
		
		if (state == ProductPurchaseState.Purchasable)
		{
			// Special case, playing part 0 requires the season pass
			if (product == Products.MakingOfPart0)
			{
				if (!PlatformIndependentStoreManager.SeasonPassPurchasedVerified)
				{
					// The current content is stored so that closing the bundle screen returns to
					// this one.
					UIMainMenuBundle.closeButtonContent = Singleton<UIMainMenu>.Instance.currentContent;
					var analyticsHierarchy = AnalyticsManager.GetAnalyticsStringFromHierarchy(new string[] 
			                                                                          {
							"Upsell",
							"MakingOfMovie"
					});
					Singleton<UIMainMenu>.Instance.ChangeContentToSeasonPassUpsell (analyticsHierarchy);
					useDefaultDisplay = false;
				}
				else
				{
					useDefaultDisplay = true;
				}
			} 
			else
			{
				useDefaultDisplay = true;
			}
		}
		else if (state == ProductPurchaseState.Ready)
		{
			PlatformIndependentStoreManager.PlayVideo(product);
		}		
	}
	
	/// <summary>
	/// Fades the panel in by raising its alpha until it is fully visible.
	/// </summary>
	private IEnumerator FadeIn()
	{
		// Alpha rises by deltaTime per frame, so the fade takes about one second. For example, at
		// 60 fps each step adds about 0.017.
		while(uiPanel.alpha < 1.0f)
		{
			uiPanel.alpha += Time.deltaTime * 1.0f;
			yield return null;
		}
		
	}
	#region cleanup
	private void OnDestroy()
	{
		if (isRegisteredForEvents)
		{
			PlatformIndependentStoreManager.UnregisterSeasonPassVerifiedCallback(HandleSeasonPassVerifiedEvent);
			isRegisteredForEvents = false;
		}
	}
	#endregion
}
