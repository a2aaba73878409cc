using UnityEngine;
using System.Collections.Generic;
using PlatformVersioningSystem;

/// <summary>
/// One store tile bound to a single product. It polls the store manager and redraws only when the
/// purchase state changes. Clicks re-read the state first, so a stale tile does not act on the
/// click.
/// </summary>
public class UIMainMenuStoreProductDisplay : MonoBehaviour 
{
	/// <summary>
	/// Lets the owner handle clicks. Setting useDefaultClickAction to true also runs the built-in
	/// buy action afterward.
	/// </summary>
	public delegate void ScreenButtonClickDelegate( Products product, out bool useDefaultClickAction );
	
	public Products representedProduct
	{
		get { return _representedProduct; }
	}
	
	[SerializeField] Products _representedProduct;
	
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel bottomLabel;
	[SerializeField] UISprite statusSprite;
	[SerializeField] GameObject statusSpriteGameObject;
	[SerializeField] Transform commingSoon;
	[SerializeField] UIGenericClickButton screenButton;
	[SerializeField] UIGenericClickButton deleteButton;
	[SerializeField] UILabel discountRibbonText;
	
	const string STATUS_SPRITE_CHECK	= "Button_Yes";
	const string STATUS_SPRITE_DOWNLOAD	= "Button_Download";
	const string STATUS_SPRITE_BUY		= "Button_ShoppingCart";
	const string STATUS_SPRITE_PLAY		= "Button_Play";
	
	float refreshInterval;
	float nextRefreshTime;
	
	/// <summary>
	/// Starts at -1 so the first RefreshSeasonPassPrice call updates the labels for any
	/// non-negative purchase count.
	/// </summary>
	int lastTotalPurchased = -1;
	
	bool useAutomaticTitleLabel = true;
	
	string overridenTitleLabelLOCID = string.Empty;
	
	ScreenButtonClickDelegate screenButtonClickAction;
	
	ProductPurchaseState currentPurchaseState;
	
	
	//
	// audio
	//
		
	const string MainMenuAudioCueSheet  = "UI_MAIN_MENU";
	public const string AudioCue_Checkmark = "UI_MAINMENU_CHECKMARK";
	
	public AudioCuePlayer PlaySoundEffect(string audioCue)
	{
		return AudioCuePlayer.PlayAudioCue(MainMenuAudioCueSheet, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}
	
	//
	// LOC for Products
	//
	static Dictionary<Products, string> productLOCIDs = null;
	
	static Dictionary<Products, string> ProductLOCIDs
	{
		get
		{
			GetProductLOCIDs();
			
			return productLOCIDs;
		}
	}
	
	/// <summary>
	/// A static, lazily built table shared by every tile. Products not listed here get an empty
	/// title.
	/// </summary>
	static void GetProductLOCIDs()
	{
		if (productLOCIDs == null)
		{
			productLOCIDs = new Dictionary<Products, string>();
			
			productLOCIDs.Add(Products.SeasonPass, "UIMainMenuStoreItemDisplay84168544");
			productLOCIDs.Add(Products.MakingOfPart0, "UIMainMenuMakingMovie97111472");
			productLOCIDs.Add(Products.MakingOfPart1, "UIMainMenuStoreItemDisplay64153200");
			productLOCIDs.Add(Products.MakingOfPart2, "UIMainMenuStoreProductDisplay9013320");
			productLOCIDs.Add(Products.MakingOfPart3, "UIMainMenuStoreProductDisplay51489480");
			productLOCIDs.Add(Products.MakingOfPart4, "UIMainMenuStoreProductDisplay59275548");
			productLOCIDs.Add(Products.MakingOfPart5, "UIMainMenuStoreProductDisplay38791220");
			productLOCIDs.Add(Products.Chapter2, "UIMainMenuStoreProductDisplay55991500");
		}
	}
	
	string GetTitleLabelText()
	{
		string text;
		
		if (useAutomaticTitleLabel)
		{
			if (ProductLOCIDs.ContainsKey(representedProduct))
			{
				text = HardcodedLocalizedTextManager.getLocalizedString(productLOCIDs[representedProduct]);
			}
			else
			{
				text = string.Empty;
			}
		}
		else
		{
			text = HardcodedLocalizedTextManager.getLocalizedString(overridenTitleLabelLOCID);
		}
		
		return text;
	}
	
	string GetBottomLabelText()
	{
		string text;
		
		switch (currentPurchaseState)
		{
		case ProductPurchaseState.Downloading:
			// Progress is a fraction. For example, 0.456 rounds to "46%".
			int intProgress = Mathf.RoundToInt( PlatformIndependentStoreManager.GetDownloadProgress( representedProduct ) * 100);
			text = intProgress.ToString() + "%";
			break;
			
		case ProductPurchaseState.Downloadable:
			text = HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuEpisodeStore38505536" ); // "Coming Soon"
			break;
			
		// Once the season pass is verified, an available product shows the "Coming Soon" text and
		// the download icon instead of a price.
		case ProductPurchaseState.Purchasable:
			if( PlatformIndependentStoreManager.SeasonPassPurchasedVerified )
			{
				text = HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuEpisodeStore38505536" ); // "Coming Soon"
			}
			else
			{
				// up the season pass text
				if (representedProduct == Products.MakingOfPart0)
				{
					// Trim only removes ':' from the two ends of the string, not from the middle.
					text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBandle38509124").Trim(":".ToCharArray());
				}
				else
				{
					text = PlatformIndependentStoreManager.GetProductPriceString( representedProduct );
				}
			}
			break;

		case ProductPurchaseState.Purchasing:
			text = string.Empty;
			break;

		case ProductPurchaseState.Ready:
			if( representedProduct == Products.SeasonPass )
			{
				text = string.Empty;
			}
			else
			{
				text = HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuEpisodeStore74972280" ); // "Play"
			}
			break;
			
		case ProductPurchaseState.NotDetermined:
			text = string.Empty;
			break;
			
		default:
			text = string.Empty;
			break;
		}
		
		return text;
	}
	
	string GetStatusSpriteName()
	{
		string text;
		
		switch (currentPurchaseState)
		{
		case ProductPurchaseState.Downloading:			
			text = STATUS_SPRITE_DOWNLOAD;
			break;
			
		case ProductPurchaseState.Downloadable:
			// check if the icon required for season pass.
			if( representedProduct == Products.SeasonPass )
			{
				text = STATUS_SPRITE_CHECK; // "Check";
			}
			else
			{
				text = STATUS_SPRITE_DOWNLOAD;
			}
			break;
			
		case ProductPurchaseState.Purchasable:
			if( PlatformIndependentStoreManager.SeasonPassPurchasedVerified )
			{
				text = STATUS_SPRITE_DOWNLOAD;
			}
			else
			{
				text = STATUS_SPRITE_BUY; // "Shopping Cart";
			}
			break;

		case ProductPurchaseState.Purchasing:
			text = string.Empty;
			break;

		case ProductPurchaseState.Ready:
			if( representedProduct == Products.SeasonPass )
			{
				text = STATUS_SPRITE_CHECK; // "Check";
			}
			else
			{
				text = STATUS_SPRITE_PLAY; // "Play";
			}
			break;
			
		case ProductPurchaseState.NotDetermined:
			text = string.Empty;
			break;
			
		default:
			text = string.Empty;
			break;
		}

		return text;
	}

	bool GetShowCommingSoon()
	{
		// The coming-soon overlay follows NotDetermined, not the Downloadable state.
		return currentPurchaseState == ProductPurchaseState.NotDetermined;
	}
	
	bool GetShowDeleteButton()
	{
		return currentPurchaseState == ProductPurchaseState.Ready;
	}
	
	bool GetShowDiscountBanner()
	{
		return currentPurchaseState == ProductPurchaseState.Purchasable;
	}
	
	void Awake()
	{
		RefreshDisplay(true);

		// Mobile polls the store once per second. Elsewhere, 0 means it polls every frame.
		refreshInterval = PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform () ? 1f : 0f;
	}
	
	void OnEnable()
	{
		// Re-enabling forces a poll on the next Update.
		nextRefreshTime = Time.realtimeSinceStartup;
	}
	
	void OnDestroy()
	{
		if (screenButton != null)
		{
			screenButton.clickedEvent -= HandleScreenButtonClicked;
		}

		if (deleteButton != null)
		{
			deleteButton.clickedEvent -= HandleDeleteButtonClicked;
		}
	}
	
	/// <summary>
	/// If the state changed since the tile was drawn, the click only redraws and is otherwise
	/// dropped, so the user sees the new state before acting on it.
	/// </summary>
	void HandleScreenButtonClicked()
	{
		var oldPurchaseState = currentPurchaseState;
		
		// refresh the display to make sure
		RefreshDisplay( true );
		
		// check that we didn't change state
		if ( oldPurchaseState == currentPurchaseState)
		{
			PlaySoundEffect(AudioCue_Checkmark);
			if (screenButtonClickAction == null)
			{
				DefaultScreenButtonClickedActions();
			}
			else
			{
				bool useDefaultAction;
				screenButtonClickAction( representedProduct, out useDefaultAction );
				
				if ( useDefaultAction )
				{
					DefaultScreenButtonClickedActions();
				}
			}
		}
	}
	
	void DefaultScreenButtonClickedActions()
	{
		switch (currentPurchaseState)
		{
		case ProductPurchaseState.Downloading:
			// we are currently downloading
			break;
			
		// Both Downloadable and Purchasable start a purchase. Every other state ignores the click.
		case ProductPurchaseState.Downloadable:
			PlatformIndependentStoreManager.BuyProduct( representedProduct );
			break;
			
		case ProductPurchaseState.Purchasable:
			PlatformIndependentStoreManager.BuyProduct( representedProduct );
			break;

		case ProductPurchaseState.Purchasing:
			// we are currently downloading and installing content
			// we really can't do anything here
			break;

		case ProductPurchaseState.Ready:
			break;
			
		case ProductPurchaseState.NotDetermined:
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// Applies the same stale-state check as the screen button. The uninstall prompt only appears
	/// in Ready.
	/// </summary>
	void HandleDeleteButtonClicked()
	{
		var oldPurchaseState = currentPurchaseState;
		
		// refresh the display to make sure
		RefreshDisplay( true );
		
		// check that we didn't change state
		if ( oldPurchaseState != currentPurchaseState)
		{
			// we have changed state, we clicked the incorrect button
			return;
		}
		
		// check if we can show the box.
		if (GetShowDeleteButton())
		{
			PlaySoundEffect(AudioCue_Checkmark);
			DWAlertWrapper.ShowAlert(
				obj =>
			{
				if (obj == DWAlertWrapper.ReturnValue.Negative)
				{
					DeleteItem(string.Empty);
				}
			},
			title:	HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay58027012"), // "Uninstall"
			message1:	HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay59845428"), // "Are you sure you want to uninstall this content?"
			button1Text: HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay97952936"), // "Uninstall"
			button2Text: HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay39339872") // "Cancel"
			);
		}
	}
	
	/// <summary>
	/// On mobile, the bottom label and ribbon are redrawn only when the paid-chapter count changes.
	/// Counts outside 0–4 leave the ribbon text unchanged. Update calls this on every poll, so on
	/// desktop and console the tile destroys itself at its first poll. Other platforms do nothing
	/// here.
	/// </summary>
	public void RefreshSeasonPassPrice()
	{
		if (BuildPlatformUtil.IsMobilePlatform())		
		{
			// mobile platform
			if ( lastTotalPurchased != PlatformIndependentStoreManager.PaidChaptersPurchased )
			{
				lastTotalPurchased = PlatformIndependentStoreManager.PaidChaptersPurchased;
				
				if ( bottomLabel != null )
				{
					bottomLabel.text = GetBottomLabelText();
				}
				
				if ( discountRibbonText != null )
				{
					switch ( lastTotalPurchased )
					{
						case 0:
						{
							discountRibbonText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItems19517294");
							//"Bundle of each make the movie episodes + the first *Full Released* chapter!" //make the movie episodes + the first released chapter
							
							break;
						}
						case 1:
						case 2:
						case 3:
						{
							//make the movie episodes + save buck!
							discountRibbonText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle44639664");

							break;
						}
						case 4:
						{
							discountRibbonText.text = HardcodedLocalizedTextManager.getLocalizedString("StorekitPricingManager81140480");
							//"BUNDLE OF EACH MOVIE ONLY 99 CENTS!"
							break;
						}
					}
				}
			}
			
			GetProductLOCIDs();	
		}	
		else if (BuildPlatformUtil.IsDesktopPlatform() || BuildPlatformUtil.IsConsolePlatform() )	
		{
			// desktop platform, or console
			Destroy(this.gameObject);
			return;
		}		
	}
		
	void PurchaseProduct()
	{
		// check if there is enough room to download
		string diskName;
		long freeSpaceInBytes;
		MemoryUsageWrapper.GetFreeDiskSpace(out diskName, out freeSpaceInBytes);
		
		float productFileSize;
		//check if we are able to get this information
		if (PlatformIndependentStoreManager.GetProductFileSize(representedProduct,out productFileSize))
		{
			// The product size is in megabytes. For example, 250 MB becomes 262,144,000 bytes,
			// which is compared against free space. If the size is unavailable, the purchase goes
			// ahead without the check.
			if ((float)freeSpaceInBytes < (productFileSize * 1048576f))
			{
				// there is not enough space for the new product, display warning.
				DWAlertWrapper.ShowAlert(obj =>
				{
					if (obj == DWAlertWrapper.ReturnValue.Negative)
					{
						ContinueWithPurchase(string.Empty);
					}
				},
				title:	HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreDataManager56359740"), // "Warning"
				message1:	HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreDataManager14060785"), // "Insufficient Disk Space to install this chapter. Continue with purchase?"
				button1Text: HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreDataManager97999760"), // "Other Chapter"
				button2Text: HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreDataManager65443748") // "Cancel"
				);
				
				// don't perform any further action, just return as we have displayed a message.
				return;
			}
		}
		
		
		// initiate the purchase process
		PlatformIndependentStoreManager.BuyProduct( representedProduct );
	}
	
	void ContinueWithPurchase(string myString)
	{
		// initiate the purchase process
		PlatformIndependentStoreManager.BuyProduct( representedProduct );
	}
	
	void DeleteItem(string buttonLabel)
	{
		PlatformIndependentStoreManager.DeleteProduct( representedProduct );
	}
	
	void Update()
	{
		if ( Time.realtimeSinceStartup >= nextRefreshTime )
		{
			// The frequent poll passes false for checkVersioning. Clicks and Initialize pass true.
			var newPurchaseState = PlatformIndependentStoreManager.GetProductPurchaseState( representedProduct, false );
			
			if ( currentPurchaseState != newPurchaseState )
			{
				// the state is different, lets update the display
				RefreshDisplay( newPurchaseState );
			}
			
			nextRefreshTime = Time.realtimeSinceStartup + refreshInterval;
			
			// Runs on every poll, not only on a state change, because the paid-chapter count can
			// change without this product's state changing.
			RefreshSeasonPassPrice();
		}

		// Download progress is redrawn every frame, independent of the poll interval.
		if ( bottomLabel != null && currentPurchaseState == ProductPurchaseState.Downloading )
		{
			bottomLabel.text = GetBottomLabelText();
		}
	}
	
	public void RefreshDisplay()
	{
		RefreshDisplay( true );
	}

	public void RefreshDisplay( bool checkVersioning )
	{
		RefreshDisplay( PlatformIndependentStoreManager.GetProductPurchaseState( representedProduct, checkVersioning ) );
	}

	/// <summary>
	/// Every widget is optional. The status sprite is hidden when its name is empty, which happens
	/// in Purchasing, NotDetermined and unknown states.
	/// </summary>
	void RefreshDisplay( ProductPurchaseState state )
	{
		currentPurchaseState = state;
		
		if ( titleLabel != null )
		{
			titleLabel.text = GetTitleLabelText();
		}
		
		if ( bottomLabel != null )
		{
			bottomLabel.text = GetBottomLabelText();
		}
		
		if ( statusSprite != null && statusSpriteGameObject != null )
		{
			string statusSpriteName = GetStatusSpriteName();
			if (string.IsNullOrEmpty(statusSpriteName))
			{
				statusSpriteGameObject.SetActive(false);
			}
			else
			{
				statusSpriteGameObject.SetActive(true);
				statusSprite.spriteName = GetStatusSpriteName();
			}	
		}
		
		if ( deleteButton != null )
		{
			deleteButton.gameObject.SetActive( GetShowDeleteButton() );
		}

		if ( commingSoon != null )
		{
			commingSoon.gameObject.SetActive(GetShowCommingSoon());
		}
		
		if ( discountRibbonText != null )
		{
			// The ribbon label's parent holds the banner, so the parent is the object toggled.
			discountRibbonText.transform.parent.gameObject.SetActive(GetShowDiscountBanner());
		}
	}
	
	/// <summary>
	/// Event += adds a handler each time, so calling this twice without Disable in between runs
	/// each handler twice per click.
	/// </summary>
	public void Initialize( ScreenButtonClickDelegate screenButtonClickDelegate )
	{
		screenButtonClickAction = screenButtonClickDelegate;
		
		if ( screenButton != null )
		{
			screenButton.clickedEvent += HandleScreenButtonClicked;
		}

		if ( deleteButton != null )
		{
			deleteButton.clickedEvent += HandleDeleteButtonClicked;
		}
		
		RefreshDisplay(true);
	}
	
	public void Disable()
	{
		if ( screenButton != null )
		{
			screenButton.clickedEvent -= HandleScreenButtonClicked;
		}
		
		if ( deleteButton != null )
		{
			deleteButton.clickedEvent -= HandleDeleteButtonClicked;
		}
	}
}
