/*
 * Tracks Google Play purchases of chapters, making-of videos and season-pass bundles, keeps them
 * in an encrypted file under persistentDataPath, and hands owned content to the DLC downloader and
 * OBB loader. A billing session runs as a chain: Init binds the plugin, BillingSupported queries
 * inventory, QuerySucceeded refreshes s_purchases and s_skus and then starts the pending purchase
 * or closes, and the purchase callbacks close it. isBusy and isPurchasing are shared across that
 * chain and reset only by CloseIAB. GetNeededPurchase maps every product onto the store identifier
 * that grants it, so one owned season-pass equivalent, or all four chapters, covers every product.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public static class GooglePlayPricingManager
{
	#region Enums, Keys, Dictionary Members
	/// <summary>
	/// Key handed to GoogleIAB.init each time a billing session starts.
	/// </summary>
	private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	/// <summary>
	/// Owned purchases keyed by identifier. The encrypted file fills it at startup, inventory
	/// queries replace it and successful purchases add to it; every ownership check in this class
	/// reads it.
	/// </summary>
	private static Dictionary<GooglePlayIABDataHolder.Identifiers, GooglePurchase> s_purchases = new Dictionary<GooglePlayIABDataHolder.Identifiers, GooglePurchase>();
	
	/// <summary>
	/// Maps each product to the identifier it is sold under when no bundle rule in
	/// GetNeededPurchase applies; MakingOfPart0, FullGame and SeasonPass all share the SeasonPass
	/// identifier.
	/// </summary>
	private static Dictionary<Products, GooglePlayIABDataHolder.Identifiers> s_conversions = new Dictionary<Products, GooglePlayIABDataHolder.Identifiers>()
	{
		{ Products.Chapter2, GooglePlayIABDataHolder.Identifiers.Chapter2 },
		{ Products.Chapter3, GooglePlayIABDataHolder.Identifiers.Chapter3 },
		{ Products.Chapter4, GooglePlayIABDataHolder.Identifiers.Chapter4 },
		{ Products.Chapter5, GooglePlayIABDataHolder.Identifiers.Chapter5 },
		{ Products.MakingOfPart0, GooglePlayIABDataHolder.Identifiers.SeasonPass },
		{ Products.MakingOfPart1, GooglePlayIABDataHolder.Identifiers.MakingOfPart1 },
		{ Products.MakingOfPart2, GooglePlayIABDataHolder.Identifiers.MakingOfPart2 },
		{ Products.MakingOfPart3, GooglePlayIABDataHolder.Identifiers.MakingOfPart3 },
		{ Products.MakingOfPart4, GooglePlayIABDataHolder.Identifiers.MakingOfPart4 },
		{ Products.MakingOfPart5, GooglePlayIABDataHolder.Identifiers.MakingOfPart5 },
		{ Products.FullGame, GooglePlayIABDataHolder.Identifiers.SeasonPass },
		{ Products.SeasonPass, GooglePlayIABDataHolder.Identifiers.SeasonPass }
	};
	
	/// <summary>
	/// Maps a bought identifier back to the product to download and announce after a purchase. All
	/// three bundle identifiers resolve to SeasonPass, so this is not the inverse of s_conversions.
	/// </summary>
	private static Dictionary<GooglePlayIABDataHolder.Identifiers, Products> s_reverseConversions = new Dictionary<GooglePlayIABDataHolder.Identifiers, Products>()
	{
		{ GooglePlayIABDataHolder.Identifiers.Chapter2, Products.Chapter2 },
		{ GooglePlayIABDataHolder.Identifiers.Chapter3, Products.Chapter3 },
		{ GooglePlayIABDataHolder.Identifiers.Chapter4, Products.Chapter4 },
		{ GooglePlayIABDataHolder.Identifiers.Chapter5, Products.Chapter5 },
		{ GooglePlayIABDataHolder.Identifiers.MakingOfPart1, Products.MakingOfPart1 },
		{ GooglePlayIABDataHolder.Identifiers.MakingOfPart2, Products.MakingOfPart2 },
		{ GooglePlayIABDataHolder.Identifiers.MakingOfPart3, Products.MakingOfPart3 },
		{ GooglePlayIABDataHolder.Identifiers.MakingOfPart4, Products.MakingOfPart4 },
		{ GooglePlayIABDataHolder.Identifiers.MakingOfPart5, Products.MakingOfPart5 },
		{ GooglePlayIABDataHolder.Identifiers.SeasonPass, Products.SeasonPass },
		{ GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle2, Products.SeasonPass },
		{ GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle3, Products.SeasonPass },
		{ GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle4, Products.SeasonPass }
	};
	
	/// <summary>
	/// Store listings per product, rebuilt by each successful inventory query. Until one arrives,
	/// every product reports NotDetermined and the name and price getters return their fallback
	/// text.
	/// </summary>
	private static Dictionary<Products, GoogleSkuInfo> s_skus = new Dictionary<Products, GoogleSkuInfo>();
	
	/// <summary>
	/// Identifiers that each grant the whole season; GetNeededPurchase returns the first owned one
	/// in this order.
	/// </summary>
	private static List<GooglePlayIABDataHolder.Identifiers> s_seasonPassEquivalents = new List<GooglePlayIABDataHolder.Identifiers>()
	{
		GooglePlayIABDataHolder.Identifiers.SeasonPass,
		GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle2,
		GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle3,
		GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle4
	};
	#endregion
	
	#region Events
	/// <summary>
	/// Raised after a purchase that completes the season, either by buying a season-pass equivalent
	/// or by buying the fourth chapter.
	/// </summary>
	public static event Action SeasonPassPurchasedEvent;
	/// <summary>
	/// Raised during an inventory refresh when ownership of the season is confirmed; it can fire
	/// more than once in one query.
	/// </summary>
	public static event Action SeasonPassVerifiedEvent;
	public static event Action<Products> PurchasedProductEvent;
	#endregion
	
	#region Props
	/// <summary>
	/// Counts the owned chapters 2 through 5, giving 0 to 4. Other code treats the value 4 as
	/// owning the season.
	/// </summary>
	public static int PaidChaptersPurchased
	{
		get
		{
			return 
				(s_purchases.ContainsKey(GooglePlayIABDataHolder.Identifiers.Chapter2) ? 1 : 0) + 
				(s_purchases.ContainsKey(GooglePlayIABDataHolder.Identifiers.Chapter3) ? 1 : 0) +
				(s_purchases.ContainsKey(GooglePlayIABDataHolder.Identifiers.Chapter4) ? 1 : 0) +
				(s_purchases.ContainsKey(GooglePlayIABDataHolder.Identifiers.Chapter5) ? 1 : 0);
		}
	}
	#endregion
	
	#region File IO
	
	/// <summary>
	/// isBusy is true from Init until CloseIAB and blocks new sessions. isPurchasing and productId
	/// carry a pending purchase through the inventory query that runs before it.
	/// </summary>
	static bool isBusy = false, isPurchasing = false;
	static string productId = string.Empty;
	
	/// <summary>
	/// Loads the cached purchases on first use of the class, so ownership is known before the store
	/// answers.
	/// </summary>
	static GooglePlayPricingManager()
	{
		ReadFromFile();
	}
	
	private static string GetInfoName
	{
		get { return Path.Combine(Application.persistentDataPath, "prefs.bytes"); }
	}
	
	/// <summary>
	/// Builds the cipher for the purchase file from three inputs: the device identifier as
	/// password, a salt kept in PlayerPrefs, and the text of a bundled resource. Without that
	/// resource, each call returns a cipher made of fresh random values.
	/// </summary>
	private static Encryption GetEncryptor()
	{
		Func<int, string> GetRandom = (int length) =>
		{
			StringBuilder builder = new StringBuilder(length);
			byte[] randomBytes = new byte[length];
			using(RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
				rng.GetBytes(randomBytes);
			// Maps each random byte into printable ASCII 33 to 125. For example, byte 200 gives
			// 200 % 93 = 14, plus 33 = 47, which is '/'.
			for (int i = 0; i < length; ++i)
				builder.Append((char)(33 + randomBytes[i] % 93));
			return builder.ToString();
		};
		
		// Generate or retrieve salt
		string salt;
		// The salt is created once and persisted, so later calls, including calls after a restart,
		// rebuild the cipher from the same inputs.
		if (PlayerPrefs.HasKey("IAP_CRYPTO_SALT"))
			salt = PlayerPrefs.GetString("IAP_CRYPTO_SALT");
		else
		{
			salt = GetRandom(64);
			PlayerPrefs.SetString("IAP_CRYPTO_SALT", salt);
		}
		TextAsset resource = Resources.Load<TextAsset>("GooglePlayGamesFeatures/GooglePlay");
		if (resource != null)
			return new Encryption(SystemInfo.deviceUniqueIdentifier, salt, resource.text);
		else
			return new Encryption(
				GetRandom(32), //password
				GetRandom(64), //salt
				GetRandom(16)  //vector
			);
	}
	
	#endregion
	#region Public Methods
	/// <summary>
	/// Starts a billing session; the rest of the session runs in the plugin callbacks wired below.
	/// Does nothing while a session is open or in the editor.
	/// </summary>
	public static void Init()
	{
		if(isBusy || Application.isEditor) return;
		
		// Removing each handler before adding it keeps one subscription per handler, even when
		// Init runs for many sessions.
		GoogleIABManager.billingSupportedEvent -= BillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= QuerySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= QueryFailed;
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
		DLCDownloader.DLCDownloadFailed -= DownloadFailed;
		
		GoogleIABManager.billingSupportedEvent += BillingSupported;
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent += QuerySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += QueryFailed;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
		DLCDownloader.DLCDownloadFailed += DownloadFailed;

		// Set before init so that repeated calls are ignored until CloseIAB and
		// GetProductPurchaseState can report Purchasing.
		isBusy = true;
		GoogleIAB.init(PUBLIC_KEY);
	}
	
	/// <summary>
	/// For a purchasable product, records the store id to buy and opens a session; QuerySucceeded
	/// then starts the purchase once inventory is fresh. A product that is owned but not yet
	/// downloaded starts its download instead, and other states are ignored.
	/// </summary>
	public static void BuyProduct(Products product)
	{
		if(isBusy) return;
		// The needed purchase can be a bundle rather than the product's own id. For example, with
		// two chapters owned, buying SeasonPass requests FullSeasonPassBundle3.
		GooglePlayIABDataHolder.Identifiers neededPurchase = GetNeededPurchase(product);
		ProductPurchaseState state = GetProductPurchaseState(product);
		switch(state)
		{
			case(ProductPurchaseState.Purchasable):
				isPurchasing = true;
				productId = GooglePlayIABDataHolder.instance.GetProductIdentifier(neededPurchase);
				Init();
				break;
			case(ProductPurchaseState.Downloadable):
				DLCDownloader.DownloadProduct(product);
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Returns fixed fallback text until a successful inventory query has loaded the listing.
	/// </summary>
	public static string GetProductDisplayNameString(Products product)
	{
		return s_skus.ContainsKey(product) ? s_skus[product].title : "unknown";
	}
	
	public static string GetProductPriceString(Products product)
	{
		return s_skus.ContainsKey(product) ? s_skus[product].price : "$unknown";
	}
	
	/// <summary>
	/// Gets a chapter ready to play by showing an alert, starting a download or purchase, or
	/// opening its OBB, depending on its state. completionCallback can receive true only through
	/// AndroidDLCLoader.OpenOBB. For NotDetermined, Purchasing, Downloading and Deleted it is not
	/// called at all, and non-chapter products get false at once.
	/// </summary>
	public static void PrepareLevel(Products product, Action<bool> completionCallback)
	{
		if(product == Products.Chapter2 || product == Products.Chapter3 || product == Products.Chapter4 || product == Products.Chapter5)
		{
			Action callbackFalse = () => { if(completionCallback != null) completionCallback(false); };
			// Both alert handlers report false before acting, so the level does not load from
			// these paths whatever the answer.
			Action<DWAlertWrapper.ReturnValue> outdatedCompletion = (DWAlertWrapper.ReturnValue result) =>
			{
				callbackFalse();
				if(result == DWAlertWrapper.ReturnValue.Positive)
					DLCDownloader.RedownloadProduct(product);
			};
			Action<DWAlertWrapper.ReturnValue> upToDateCompletion = (DWAlertWrapper.ReturnValue result) =>
			{
				callbackFalse();
				if(result == DWAlertWrapper.ReturnValue.Positive)
				{
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
				}
			};
			// A positive answer redownloads the outdated data; any other answer plays the current
			// files through OpenOBB.
			Action<DWAlertWrapper.ReturnValue> wifiCompletion = (DWAlertWrapper.ReturnValue result) =>
			{
				if(result == DWAlertWrapper.ReturnValue.Positive)
				{
					callbackFalse();
					DLCDownloader.RedownloadProduct(product);
				}
				else
					AndroidDLCLoader.OpenOBB(product, completionCallback);
			};
			ProductPurchaseState state = GetProductPurchaseState(product);
			switch(state)
			{
				case ProductPurchaseState.IncorrectVersion:
					DWAlertWrapper.ShowAlert(outdatedCompletion, HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager78414336"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager20716838"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager67215176"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager1608217"), (int)ModalPanel.ModalAlignment.BOTH_BUTTONS);
					break;
				case ProductPurchaseState.Error:
					DWAlertWrapper.ShowAlert(upToDateCompletion, HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager28735200"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager86135376"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager98163184"), null, (int)ModalPanel.ModalAlignment.BOTH_BUTTONS);
					break;
				case ProductPurchaseState.Downloadable:
					callbackFalse();
					DLCDownloader.DownloadProduct(product);
					break;
				case ProductPurchaseState.Purchasable:
					callbackFalse();
					BuyProduct(product);
					break;
				case ProductPurchaseState.Ready:
					AndroidDLCLoader.OpenOBB(product, completionCallback);
					break;
				case ProductPurchaseState.OutOfDate:
					DWAlertWrapper.ShowAlert(wifiCompletion, HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager59905060"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager85293080"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager50279884"), HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager95079288"), (int)ModalPanel.ModalAlignment.BOTH_BUTTONS);
					break;
				case ProductPurchaseState.NotDetermined:
				case ProductPurchaseState.Purchasing:
				case ProductPurchaseState.Downloading:
				case ProductPurchaseState.Deleted:
					break;
			}
		}
		else
		{
			if(completionCallback != null)
				completionCallback(false);
		}
	}
	
	/// <summary>
	/// Opens the video bundle and plays the first file with a .3gp or .mp4 extension. The
	/// comparison is case-sensitive, and nothing plays when opening fails or no file matches.
	/// Products other than the making-of parts are ignored.
	/// </summary>
	public static void PlayVideo(Products product)
	{
		if(	product == Products.MakingOfPart0 || 
			product == Products.MakingOfPart1 || 
			product == Products.MakingOfPart2 || 
			product == Products.MakingOfPart3 || 
			product == Products.MakingOfPart4 || 
			product == Products.MakingOfPart5 )
			AndroidDLCLoader.OpenOBB(product, (bool complete) =>
			{
				if(complete)
				{
					string[] files = AndroidDLCLoader.GetFilesInBundle(product);
					foreach(string file in files)
					{
						if(Path.GetExtension(file) == ".3gp" || Path.GetExtension(file) == ".mp4")
						{
							Handheld.PlayFullScreenMovie(file, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
							return;
						}
					}
				}
			});
	}
	
	public static void CancelDownload(Products product)
	{
		DLCDownloader.CancelDownload(product);
	}
	
	/// <summary>
	/// Also true for products covered by an owned season pass or by all four chapters, because
	/// GetNeededPurchase then returns that owned identifier.
	/// </summary>
	public static bool GetIsProductPurchased(Products product)
	{
		GooglePlayIABDataHolder.Identifiers neededPurchase = GetNeededPurchase(product);
		return s_purchases.ContainsKey(neededPurchase);
	}
	
	/// <summary>
	/// Derives the state from three sources in order: store listings, owned purchases and DLC
	/// files. For an owned product with downloaded files, a wrong version outranks out of date,
	/// which outranks Ready. Owned content with no download is Ready at once.
	/// </summary>
	public static ProductPurchaseState GetProductPurchaseState(Products product)
	{
		GooglePlayIABDataHolder.Identifiers neededPurchase = GetNeededPurchase(product);
		if(!s_skus.ContainsKey(product))
			return ProductPurchaseState.NotDetermined;
		if(s_purchases.ContainsKey(neededPurchase))
		{
			if(DLCDownloader.HasDownload(product))
			{
				if(DLCDownloader.IsDownloading(product))
					return ProductPurchaseState.Downloading;
				else if(DLCDownloader.IsProductDownloaded(product))
				{
					if(DLCDownloader.IsDownloadedVersionIncorrect(product))
						return ProductPurchaseState.IncorrectVersion;
					else if(!DLCDownloader.IsProductUpToDate(product))
						return ProductPurchaseState.OutOfDate;
					else
						return ProductPurchaseState.Ready;
				}
				else
					return ProductPurchaseState.Downloadable;
			}
			else
				return ProductPurchaseState.Ready;
		}
		else if(s_skus.ContainsKey(product))
		{
			// Reports Purchasing only while this exact store id is the pending purchase of the
			// open session; after CloseIAB the product is Purchasable again.
			return isBusy && isPurchasing && productId == GooglePlayIABDataHolder.instance.GetProductIdentifier(neededPurchase) ? 
				ProductPurchaseState.Purchasing : ProductPurchaseState.Purchasable;
		}
		return ProductPurchaseState.NotDetermined;
	}
	
	public static float GetDownloadProgress(Products product)
	{
		return DLCDownloader.GetDownloadProgress(product);
	}
	
	public static void DeleteProduct(Products product)
	{
		DLCDownloader.DeleteProductFiles(product);
	}
	
	/// <summary>
	/// useResources takes precedence over the product. Only chapters load from their bundle, and
	/// every other product yields null.
	/// </summary>
	public static UnityEngine.Object GetAssetBundleResource(Products product, string assetName, bool useResources)
	{
		if(useResources)
			return Resources.Load(assetName);
		if( product == Products.Chapter2 || product == Products.Chapter3 || product == Products.Chapter4 || product == Products.Chapter5 )
			return AndroidDLCLoader.LoadResource(product, assetName);
		return null;
	}
	
	/// <summary>
	/// A negative size from DLCDownloader means the size is unknown and makes this return false.
	/// </summary>
	public static bool GetProductFileSize(Products product, out float size)
	{
		size = DLCDownloader.GetProductSize(product);
		return size >= 0;
	}
	#endregion

	#region Callbacks from DownloadedFilesMover
	
	public static bool DownloadCompletionHandler(InAppPurchaseDataHolder.Identifiers identifier, string directory, bool isSimulator)
	{
		return true;
	}

	#endregion
	
	#region Private Methods
	/// <summary>
	/// Billing is available, so every known identifier is queried; the answer arrives in
	/// QuerySucceeded or QueryFailed.
	/// </summary>
	private static void BillingSupported()
	{
		GoogleIAB.queryInventory(GooglePlayIABDataHolder.instance.identifiers.ToArray());
	}
	
	private static void BillingNotSupported(string error)
	{
		CloseIAB();
	}
	
	/// <summary>
	/// Replaces the owned set with the store's answer, refreshes the listings, then either starts
	/// the pending purchase or ends the session.
	/// </summary>
	private static void QuerySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Dictionary<GooglePlayIABDataHolder.Identifiers, GooglePurchase> tempPurchases = new Dictionary<GooglePlayIABDataHolder.Identifiers, GooglePurchase>(purchases.Count);
		for(int i = 0; i < purchases.Count; ++i)
		{
			GooglePlayIABDataHolder.Identifiers identifier = GooglePlayIABDataHolder.instance.GetIdentifierForString(purchases[i].productId);
			// A later entry with the same identifier overwrites an earlier one.
			tempPurchases[identifier] = purchases[i];
			if(s_seasonPassEquivalents.Contains(identifier) && SeasonPassVerifiedEvent != null)
				SeasonPassVerifiedEvent();
		}
		// The sets are compared by key only: equal counts and no old key missing from the new set
		// means no change. The file is therefore rewritten only when ownership changes, not when
		// purchase details differ. For example, old {Chapter2} and new {Chapter3} have equal
		// counts but a non-empty Except, so the file is rewritten.
		if(s_purchases.Count != tempPurchases.Count || 
			s_purchases.Except(tempPurchases, new KeyEquals()).Any())
		{
			s_purchases = tempPurchases;
			WriteToFile();
		}
		
		// Owning all four chapters also counts as verifying the season.
		if(PaidChaptersPurchased == 4 && SeasonPassVerifiedEvent != null)
			SeasonPassVerifiedEvent();
		
		// Each product takes the listing of the id it would currently need, so its price and title
		// follow bundle pricing. MakingOfPart4 and MakingOfPart5 always use their own ids.
		s_skus.Clear();
		foreach(Products product in Enum.GetValues(typeof(Products)))
		{
				GooglePlayIABDataHolder.Identifiers mainID = product == Products.MakingOfPart5 || product == Products.MakingOfPart4 ? s_conversions[product] : GetNeededPurchase(product);
				string incomingID = GooglePlayIABDataHolder.instance.GetProductIdentifier(mainID);
				for(int i = 0; i < skus.Count; ++i)
					if(skus[i].productId == incomingID)
						s_skus[product] = skus[i];
		}
		
		// productId was set by BuyProduct before Init, so the purchase starts only after ownership
		// data has been refreshed.
		if(isPurchasing)
			GoogleIAB.purchaseProduct(productId);
		else
			CloseIAB();
	}
	
	private static void QueryFailed(string error)
	{
		CloseIAB();
	}
	
	private static void PurchaseSucceeded(GooglePurchase purchase)
	{
		// Closing first clears isBusy, so handlers raised below may call BuyProduct or Init again.
		CloseIAB();
		// Captured before the purchase is added, so buying the fourth chapter raises
		// SeasonPassPurchasedEvent once, and a bought bundle does not raise it twice.
		int prevAmount = PaidChaptersPurchased;
		GooglePlayIABDataHolder.Identifiers identifier = GooglePlayIABDataHolder.instance.GetIdentifierForString(purchase.productId);
		s_purchases[identifier] = purchase;
		if(s_seasonPassEquivalents.Contains(identifier))
		{
			if(SeasonPassPurchasedEvent != null)
				SeasonPassPurchasedEvent();
		}
		else if(prevAmount != 4 && PaidChaptersPurchased == 4 && SeasonPassPurchasedEvent != null)
			SeasonPassPurchasedEvent();
		// Starts the download at once when the bought product has downloadable content.
		if(GetProductPurchaseState(s_reverseConversions[identifier]) == ProductPurchaseState.Downloadable)
		{
			DLCDownloader.DownloadProduct(s_reverseConversions[identifier]);
		}
		if(PurchasedProductEvent != null)
		{
			PurchasedProductEvent(s_reverseConversions[identifier]);
		}
		// Persisted last, after every handler has run.
		WriteToFile();
	}

	private static void PurchaseFailed(string error)
	{
		CloseIAB();
	}

	/// <summary>
	/// Shows the downloader's error code appended to a localized message.
	/// </summary>
	private static void DownloadFailed(Products identifier, string code)
	{
		DWAlertWrapper.ShowAlert(null, HardcodedLocalizedTextManager.getLocalizedString("StorekitBridge23505608"), HardcodedLocalizedTextManager.getLocalizedString("GooglePlayPricingManager18793204") + " " + code, HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager98163184"), null, (int)ModalPanel.ModalAlignment.BOTH_BUTTONS);
	}
	
	/// <summary>
	/// Ends a session by clearing the busy and pending-purchase flags and unbinding the plugin
	/// service. Each failure and completion callback of a session ends here.
	/// </summary>
	private static void CloseIAB()
	{
		isBusy = false;
		isPurchasing = false;
		GoogleIAB.unbindService();
	}
	#endregion

	#region Private Helper Methods
	/// <summary>
	/// Compares purchase entries by identifier only, so Except in QuerySucceeded detects added or
	/// removed products and ignores changed purchase data.
	/// </summary>
	private class KeyEquals : IEqualityComparer<KeyValuePair<GooglePlayIABDataHolder.Identifiers, GooglePurchase>>
	{
		public KeyEquals()
		{
			
		}
		
		public bool Equals(KeyValuePair<GooglePlayIABDataHolder.Identifiers, GooglePurchase> x, KeyValuePair<GooglePlayIABDataHolder.Identifiers, GooglePurchase> y)
		{
			return x.Key.Equals(y.Key);
		}
		
		public int GetHashCode(KeyValuePair<GooglePlayIABDataHolder.Identifiers, GooglePurchase> obj)
		{
			return obj.Key.GetHashCode();
		}
	}

	/// <summary>
	/// Chooses the store identifier that grants the product. An owned season-pass equivalent is
	/// returned for any product, and with all four chapters owned the owned Chapter2 is returned.
	/// For SeasonPass and MakingOfPart0, the bundle depends on the chapters owned: 0 gives
	/// SeasonPass, 1 gives Bundle2, 2 gives Bundle3 and 3 gives Bundle4. Other products use
	/// s_conversions.
	/// </summary>
	private static GooglePlayIABDataHolder.Identifiers GetNeededPurchase(Products product)
	{
		for(int i = 0; i < s_seasonPassEquivalents.Count; ++i)
			if(s_purchases.ContainsKey(s_seasonPassEquivalents[i]))
				return s_seasonPassEquivalents[i];
		
		if(PaidChaptersPurchased == 4)
			return GooglePlayIABDataHolder.Identifiers.Chapter2;
		else if(product == Products.SeasonPass || product == Products.MakingOfPart0)
		{
			switch(PaidChaptersPurchased)
			{
				case 1:
					return GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle2;
				case 2:
					return GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle3;
				case 3:
					return GooglePlayIABDataHolder.Identifiers.FullSeasonPassBundle4;
				case 4:
					return GooglePlayIABDataHolder.Identifiers.Chapter2;
				default:
					return GooglePlayIABDataHolder.Identifiers.SeasonPass;
			}
		}
		return s_conversions[product];
	}

	/// <summary>
	/// Reads the encrypted cache: an Int32 count followed by that many records in WriteGP format,
	/// each keyed by the identifier of its productId. Any failure, including a missing file, failed
	/// decryption or a short read, leaves the map empty and deletes the file.
	/// </summary>
	private static void ReadFromFile()
	{
		s_purchases.Clear();
		try
		{
			byte[] prefsData = File.ReadAllBytes(GetInfoName);
			Encryption encrypt = GetEncryptor();
			byte[] decrypted = encrypt.DecryptBytes(prefsData);
			using(MemoryStream memStream = new MemoryStream(decrypted))
			{
				using(BinaryReader reader = new BinaryReader(memStream))
				{
					int count = reader.ReadInt32();
					for(int i = 0; i < count; ++i)
					{
						GooglePurchase purchase = ReadGP(reader);
						GooglePlayIABDataHolder.Identifiers identifier = GooglePlayIABDataHolder.instance.GetIdentifierForString(purchase.productId);
						s_purchases[identifier] = purchase;
					}
				}
			}
		}
		catch(Exception)
		{
			s_purchases.Clear();
			if(File.Exists(GetInfoName))
				File.Delete(GetInfoName);
		}
	}

	/// <summary>
	/// Deletes the old file before writing, so a failed write leaves no cache rather than a stale
	/// one.
	/// </summary>
	private static void WriteToFile()
	{
		if(File.Exists(GetInfoName))
			File.Delete(GetInfoName);
		try
		{
			// The capacity is only an initial size hint of 100 bytes per purchase.
			using(MemoryStream memStream = new MemoryStream(100 * s_purchases.Count))
			{
				using(BinaryWriter writer = new BinaryWriter(memStream))
				{
					writer.Write(s_purchases.Count);
					foreach(KeyValuePair<GooglePlayIABDataHolder.Identifiers, GooglePurchase> purchase in s_purchases)
						WriteGP(writer, purchase.Value);
					Encryption encrypt = GetEncryptor();
					// BinaryWriter writes straight through to the MemoryStream, so ToArray already
					// holds every record here.
					File.WriteAllBytes(GetInfoName, encrypt.EncryptBytes(memStream.ToArray()));
				}
			}
		}
		catch(Exception)
		{
			if(File.Exists(GetInfoName))
				File.Delete(GetInfoName);
		}
	}

	/// <summary>
	/// Field order and presence flags must match WriteGP exactly; a field whose flag is false is
	/// left out of the dictionary.
	/// </summary>
	private static GooglePurchase ReadGP(BinaryReader reader)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>(10);
		if(reader.ReadBoolean()) dict["packageName"] = reader.ReadString();
		if(reader.ReadBoolean()) dict["orderId"] = reader.ReadString();
		if(reader.ReadBoolean()) dict["productId"] = reader.ReadString();
		if(reader.ReadBoolean()) dict["developerPayload"] = reader.ReadString();
		if(reader.ReadBoolean()) dict["type"] = reader.ReadString();
		dict["purchaseTime"] = reader.ReadInt64();
		dict["purchaseState"] = reader.ReadInt32();
		if(reader.ReadBoolean()) dict["purchaseToken"] = reader.ReadString();
		if(reader.ReadBoolean()) dict["signature"] = reader.ReadString();
		if(reader.ReadBoolean()) dict["originalJson"] = reader.ReadString();
		return new GooglePurchase(dict);
	}

	/// <summary>
	/// Each string is written as a bool presence flag, followed by the string only when it is
	/// non-null, so a null orderId costs one false byte. purchaseTime and purchaseState are always
	/// written, as Int64 and Int32. Changing this layout makes existing files fail to parse, and
	/// ReadFromFile then discards them.
	/// </summary>
	private static void WriteGP(BinaryWriter writer, GooglePurchase gp)
	{
		writer.Write(gp.packageName != null);
		if(gp.packageName != null)
			writer.Write(gp.packageName);
		writer.Write(gp.orderId != null);
		if(gp.orderId != null)
			writer.Write(gp.orderId);
		writer.Write(gp.productId != null);
		if(gp.productId != null)
			writer.Write(gp.productId);
		writer.Write(gp.developerPayload != null);
		if(gp.developerPayload != null)
			writer.Write(gp.developerPayload);
		writer.Write(gp.type != null);
		if(gp.type != null)
			writer.Write(gp.type);
		writer.Write(gp.purchaseTime);
		writer.Write((int)gp.purchaseState);
		writer.Write(gp.purchaseToken != null);
		if(gp.purchaseToken != null)
			writer.Write(gp.purchaseToken);
		writer.Write(gp.signature != null);
		if(gp.signature != null)
			writer.Write(gp.signature);
		writer.Write(gp.originalJson != null);
		if(gp.originalJson != null)
			writer.Write(gp.originalJson);
	}
	#endregion
}
