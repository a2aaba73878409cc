/*
 * Maps the game's Products onto the queries of the platform store and relays that store's purchase
 * notifications to game code. The static constructor joins the iOS or Android store events once,
 * on first use of the class. Those handlers set the verified flag and raise the private events
 * that callers join through the Register and Unregister methods. On iOS each product is looked up
 * by its store identifier, and owning any of several season-pass identifiers counts as owning the
 * season pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the game asks about purchases. It hands each call on to the store of the platform it runs
/// on: StorekitBridge on iOS, GooglePlayPricingManager on Android. Other platforms have no store:
/// there nothing is owned, nothing can be bought and every state is NotDetermined.
/// </summary>
public static class PlatformIndependentStoreManager
{
	/// <summary>
	/// These listener lists are private, so only the Register and Unregister methods below change
	/// them; the store handlers raise them.
	/// </summary>
	private static event Action s_seasonPassPurchased;
	private static event Action s_seasonPassVerified;
	private static event Action<Products> s_productPurchased;

	/// <summary>
	/// Set true only by HandleSeasonPassVerified and never cleared here;
	/// SeasonPassPurchasedVerified also needs the pass to still be owned.
	/// </summary>
	private static bool s_seasonPassVerifiedFlag;

	/// <summary>
	/// Several products share one identifier: MakingOfPart0, SeasonPass and FullGame all resolve to
	/// SeasonPass. The reverse lookup in HandleStorekitProductPurchased never reaches them for that
	/// identifier, because the equivalents check catches it first.
	/// </summary>
	private static readonly Dictionary<Products, InAppPurchaseDataHolder.Identifiers> s_storekitIdentifiers = new Dictionary<Products, InAppPurchaseDataHolder.Identifiers>()
	{
		{ Products.Chapter2, InAppPurchaseDataHolder.Identifiers.Chapter2 },
		{ Products.Chapter3, InAppPurchaseDataHolder.Identifiers.Chapter3 },
		{ Products.Chapter4, InAppPurchaseDataHolder.Identifiers.Chapter4 },
		{ Products.Chapter5, InAppPurchaseDataHolder.Identifiers.Chapter5 },
		{ Products.MakingOfPart0, InAppPurchaseDataHolder.Identifiers.SeasonPass },
		{ Products.MakingOfPart1, InAppPurchaseDataHolder.Identifiers.MakingOfChapter1 },
		{ Products.MakingOfPart2, InAppPurchaseDataHolder.Identifiers.MakingOfChapter2 },
		{ Products.MakingOfPart3, InAppPurchaseDataHolder.Identifiers.MakingOfChapter3 },
		{ Products.MakingOfPart4, InAppPurchaseDataHolder.Identifiers.MakingOfChapter4 },
		{ Products.MakingOfPart5, InAppPurchaseDataHolder.Identifiers.MakingOfChapter5 },
		{ Products.SeasonPass, InAppPurchaseDataHolder.Identifiers.SeasonPass },
		{ Products.FullGame, InAppPurchaseDataHolder.Identifiers.SeasonPass }
	};

	/// <summary>
	/// Owning any one of these makes SeasonPassIsPurchased true on iOS, and buying any one is
	/// reported as a season-pass purchase.
	/// </summary>
	private static readonly InAppPurchaseDataHolder.Identifiers[] s_storekitSeasonPassEquivalents = new InAppPurchaseDataHolder.Identifiers[]
	{
		InAppPurchaseDataHolder.Identifiers.SeasonPass,
		InAppPurchaseDataHolder.Identifiers.FreeSeasonPass,
		InAppPurchaseDataHolder.Identifiers.SeasonPassMinusOne,
		InAppPurchaseDataHolder.Identifiers.SeasonPassMinusTwo,
		InAppPurchaseDataHolder.Identifiers.SeasonPassMinusThree
	};

	/// <summary>
	/// Runs once, before the class is first used, so the store events are joined before any query.
	/// On platforms other than iOS and Android nothing is joined, so these handlers never raise the
	/// registered callbacks there.
	/// </summary>
	static PlatformIndependentStoreManager()
	{
		if (IsIOS)
		{
			StorekitBridge.ProductPurchased += HandleStorekitProductPurchased;
		}
		else if (IsAndroid)
		{
			GooglePlayPricingManager.SeasonPassPurchasedEvent += HandleSeasonPassPurchased;
			GooglePlayPricingManager.SeasonPassVerifiedEvent += HandleSeasonPassVerified;
			GooglePlayPricingManager.PurchasedProductEvent += HandleProductPurchased;
		}
	}

	private static bool IsIOS
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	private static bool IsAndroid
	{
		get { return Application.platform == RuntimePlatform.Android; }
	}

	internal static InAppPurchaseDataHolder.Identifiers GetStorekitIdentifier(Products product)
	{
		// The dictionary indexer throws KeyNotFoundException for a product missing from the table,
		// so every iOS path below needs the product listed there.
		return s_storekitIdentifiers[product];
	}

	#region Props
	public static int PaidChaptersPurchased
	{
		get
		{
			if (IsAndroid)
			{
				return GooglePlayPricingManager.PaidChaptersPurchased;
			}
			int count = 0;
			// Counts the four paid chapters one by one; for example, owning Chapter2 and Chapter4
			// gives 2. A season pass alone adds nothing here, because only the chapter identifiers
			// are checked.
			if (IsIOS)
			{
				foreach (Products chapter in new Products[] { Products.Chapter2, Products.Chapter3, Products.Chapter4, Products.Chapter5 })
				{
					count += StorekitBridge.IsProductPurchased(GetStorekitIdentifier(chapter)) ? 1 : 0;
				}
			}
			return count;
		}
	}

	public static bool SeasonPassIsPurchased
	{
		get
		{
			if (IsAndroid)
			{
				return GooglePlayPricingManager.GetIsProductPurchased(Products.SeasonPass);
			}
			if (IsIOS)
			{
				// Stops at the first owned equivalent, so the order of the array changes only how
				// many store queries are made.
				foreach (InAppPurchaseDataHolder.Identifiers identifier in s_storekitSeasonPassEquivalents)
				{
					if (StorekitBridge.IsProductPurchased(identifier))
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True once the store has confirmed a season pass that is owned.
	/// </summary>
	public static bool SeasonPassPurchasedVerified
	{
		get { return s_seasonPassVerifiedFlag && SeasonPassIsPurchased; }
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Asks the store for its prices and for what is owned; on iOS an owned season pass has its
	/// receipt checked.
	/// </summary>
	public static void RequestServerData()
	{
		if (IsIOS)
		{
			StorekitBridge.RequestAllProductData();
			// The receipt check is only requested when a pass is already owned locally. The
			// callback may run later, and a false result leaves the verified flag unchanged.
			if (SeasonPassIsPurchased)
			{
				StorekitBridge.TryVerifyReceipt(InAppPurchaseDataHolder.Identifiers.SeasonPass, verified =>
				{
					if (verified)
					{
						HandleSeasonPassVerified();
					}
				});
			}
		}
		else if (IsAndroid)
		{
			// On Android, verification arrives through SeasonPassVerifiedEvent, which the static
			// constructor joined.
			GooglePlayPricingManager.Init();
		}
	}

	public static void BuyProduct(Products product, string analytics = null)
	{
		if (IsIOS)
		{
			StorekitBridge.PurchaseProduct(GetStorekitIdentifier(product), null, analytics);
		}
		else if (IsAndroid)
		{
			GooglePlayPricingManager.BuyProduct(product);
		}
		else
		{
			Debug.Log("[PlatformIndependentStoreManager] There is no store on this platform: " + product + " was not bought");
		}
	}

	public static bool GetIsProductPurchased(Products product)
	{
		if (IsIOS)
		{
			// On iOS an owned season pass makes every product count as purchased, even one whose
			// own identifier is not owned.
			return SeasonPassIsPurchased || StorekitBridge.IsProductPurchased(GetStorekitIdentifier(product));
		}
		if (IsAndroid)
		{
			return GooglePlayPricingManager.GetIsProductPurchased(product);
		}
		return false;
	}

	public static ProductPurchaseState GetProductPurchaseState(Products product, bool checkVersioning = true)
	{
		if (IsIOS)
		{
			return StorekitBridge.GetProductPurchaseState(GetStorekitIdentifier(product), checkVersioning);
		}
		if (IsAndroid)
		{
			return GooglePlayPricingManager.GetProductPurchaseState(product);
		}
		return ProductPurchaseState.NotDetermined;
	}

	public static string GetProductPriceString(Products product)
	{
		if (IsIOS)
		{
			return StorekitBridge.GetProductPrice(GetStorekitIdentifier(product));
		}
		if (IsAndroid)
		{
			return GooglePlayPricingManager.GetProductPriceString(product);
		}
		return string.Empty;
	}

	/// <summary>
	/// The size is in megabytes; false when the store does not know it.
	/// </summary>
	public static bool GetProductFileSize(Products product, out float size)
	{
		if (IsIOS)
		{
			return StorekitBridge.TryGetProductSize(GetStorekitIdentifier(product), out size);
		}
		if (IsAndroid)
		{
			return GooglePlayPricingManager.GetProductFileSize(product, out size);
		}
		// The size is set to zero before returning false, because an out parameter must be
		// assigned on every path.
		size = 0f;
		return false;
	}

	public static float GetDownloadProgress(Products product)
	{
		if (IsIOS)
		{
			return StorekitBridge.GetDownloadProgress(GetStorekitIdentifier(product));
		}
		if (IsAndroid)
		{
			return GooglePlayPricingManager.GetDownloadProgress(product);
		}
		return 0f;
	}

	public static void DeleteProduct(Products product)
	{
		if (IsIOS)
		{
			StorekitBridge.DeleteCachedObjects(GetStorekitIdentifier(product));
		}
		else if (IsAndroid)
		{
			GooglePlayPricingManager.DeleteProduct(product);
		}
	}

	/// <summary>
	/// Plays the making-of movie the product holds; on iOS the movie is stored messed.
	/// </summary>
	public static void PlayVideo(Products product)
	{
		if (IsIOS)
		{
			foreach (string file in StorekitBridge.GetFilesInDirectory(GetStorekitIdentifier(product)))
			{
				// Only the first file ending in .MESS plays, and the match is case-sensitive; with
				// no such file nothing plays.
				if (file.EndsWith(".MESS"))
				{
					EtceteraBridge.PlayMessedMovieFile(file);
					return;
				}
			}
		}
		else if (IsAndroid)
		{
			GooglePlayPricingManager.PlayVideo(product);
		}
	}
	#endregion

	#region Callbacks
	public static void RegisterSeasonPassPurchasedCallback(Action callback)
	{
		s_seasonPassPurchased += callback;
	}

	public static void UnregisterSeasonPassPurchasedCallback(Action callback)
	{
		s_seasonPassPurchased -= callback;
	}

	public static void RegisterSeasonPassVerifiedCallback(Action callback)
	{
		s_seasonPassVerified += callback;
	}

	public static void UnregisterSeasonPassVerifiedCallback(Action callback)
	{
		s_seasonPassVerified -= callback;
	}

	public static void RegisterProductPurchasedCallback(Action<Products> callback)
	{
		s_productPurchased += callback;
	}

	public static void UnregisterProductPurchasedCallback(Action<Products> callback)
	{
		s_productPurchased -= callback;
	}

	private static void HandleSeasonPassPurchased()
	{
		if (s_seasonPassPurchased != null)
		{
			s_seasonPassPurchased();
		}
	}

	private static void HandleSeasonPassVerified()
	{
		// The flag is set before the listeners run, so a listener reading
		// SeasonPassPurchasedVerified already sees true when the pass is owned.
		s_seasonPassVerifiedFlag = true;
		if (s_seasonPassVerified != null)
		{
			s_seasonPassVerified();
		}
	}

	private static void HandleProductPurchased(Products product)
	{
		if (s_productPurchased != null)
		{
			s_productPurchased(product);
		}
	}

	private static void HandleStorekitProductPurchased(InAppPurchaseDataHolder.Identifiers identifier, bool isFirstPurchase, string campaignID)
	{
		// A season-pass equivalent raises both the season-pass event and the product event. For
		// example, buying SeasonPassMinusTwo reports Products.SeasonPass.
		if (Array.IndexOf(s_storekitSeasonPassEquivalents, identifier) >= 0)
		{
			HandleSeasonPassPurchased();
			HandleProductPurchased(Products.SeasonPass);
			return;
		}
		// Otherwise the first table entry holding that identifier names the product; an identifier
		// absent from the table raises nothing.
		foreach (KeyValuePair<Products, InAppPurchaseDataHolder.Identifiers> pair in s_storekitIdentifiers)
		{
			if (pair.Value == identifier)
			{
				HandleProductPurchased(pair.Key);
				return;
			}
		}
	}
	#endregion
}
