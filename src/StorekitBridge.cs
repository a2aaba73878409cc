/*
 * Offers a store-style purchase and download API backed by PlayerPrefs and by coroutines on a
 * persistent surrogate object, with no calls to a store. A purchase waits half a second, marks the
 * product purchased, runs the callback, and then saves download progress in steps from 0 to 1
 * before raising DLCDownloadedAndReady. GetProductPurchaseState combines the in-memory flags, the
 * PlayerPrefs flags and any registered file-manager delegate into one state and caches it. Several
 * product-data getters return fixed values. inUse keeps a purchase or a product-data request from
 * starting while one of the timed coroutines is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public static class StorekitBridge
{
	#region Internal Variables
	/// <summary>
	/// PlayerPrefs keys are built by joining this prefix, a per-kind prefix and the identifier's
	/// enum name, for example STOREKIT_MANAGER_PREFIX_PURCHASED_PREFIX_ plus the name. Changing any
	/// of these strings makes values that are already stored unreachable.
	/// </summary>
	private const string STOREKIT_MANAGER_PREFIX = "STOREKIT_MANAGER_PREFIX_";
	private const string PURCHASED_PREFIX = "PURCHASED_PREFIX_";
	private const string QUEUED_DOWNLOAD_PREFIX = "QUED_DOWNLOAD_PREFIX_";
	private const string PRODUCT_NAME_SUFFIX = "PRODUCT_NAME_SUFFIX";
	private const string PRODUCT_PRICE_SUFFIX = "PRODUCT_PRICE_SUFFIX";
	private const string PRODUCT_SIZE_SUFFIX = "PRODUCT_SIZE_SUFFIX";
	private const string PRODUCT_CURRENCY_CODE_SUFFIX = "PRODUCT_CURRENCY_CODE_SUFFIX";
	private const string PRODUCT_HAS_DOWNLOAD_SUFFIX = "PRODUCT_HAS_DOWNLOAD_SUFFIX";
	private const string PRODUCT_DIRECTORY_PREFIX = "PRODUCT_DIRRECTORY_PREFIX_";
	private const string PRODUCT_VERION_SUFFIX = "PRODUCT_VERION_SUFFIX";
	private const string SERVER_PRODUCT_VERSION_SUFFIX = "SERVER_PRODUCT_VERSION_SUFFIX";
	private const string TRANSACTION_IDENTIFIER_PREFIX = "TRANSACTION_IDENTIFIER_PREFIX_";
	private const string DOWNLOAD_PERCENT_PREFIX = "DOWNLOAD_PERCENT_PREFIX_";
	private const string PRODUCT_RECEIPT_SUFFIX = "PRODUCT_RECEIPT_SUFFIX";
	private const string STORE_COUNTRY_CODE_PREFIX = "STORE_COUNTRY_CODE_PREFIX_";
	private static MonoBehaviour coroutineSurrogate;
	/// <summary>
	/// Holds the last state that GetProductPurchaseState returned for each product. It is read back
	/// only when checkVersioning is false.
	/// </summary>
	private static Dictionary<InAppPurchaseDataHolder.Identifiers, ProductPurchaseState> currentProductPurchaseState = new Dictionary<InAppPurchaseDataHolder.Identifiers, ProductPurchaseState>();
	private static InAppPurchaseDataHolder.Identifiers currentlyPurchasingProduct;
	/// <summary>
	/// Only one callback is held at a time. CallPurchaseCallback clears it after invoking it.
	/// </summary>
	private static System.Action<bool> productPurchaseStateCallback;
	private static bool isPurchasingProduct = false;
	private static List<InAppPurchaseDataHolder.Identifiers> currentlyDownloadingProducts = new List<InAppPurchaseDataHolder.Identifiers>();
	/// <summary>
	/// Per-product delegates that decide the downloaded state in GetProductPurchaseState. A new
	/// registration replaces the old one.
	/// </summary>
	private static Dictionary<InAppPurchaseDataHolder.Identifiers, FileManagerDelegate> fileManagers = new Dictionary<InAppPurchaseDataHolder.Identifiers, FileManagerDelegate>();
	private static List<InAppPurchaseDataHolder.Identifiers> productsDownloadedOnRestore = new List<InAppPurchaseDataHolder.Identifiers>();
	private static List<InAppPurchaseDataHolder.Identifiers> canceledDownloads = new List<InAppPurchaseDataHolder.Identifiers>();
	private static string purchaseCampaignID = string.Empty; // usefull when going to a purchase flow from an ad
	private static Dictionary<InAppPurchaseDataHolder.Identifiers, VersionNumber> versionNumberCache = new Dictionary<InAppPurchaseDataHolder.Identifiers, VersionNumber>();

	/// <summary>
	/// A fileManager function allows you to determine what the state of the file can be after you have downloaded the file.
	/// Therefore - this function is evoked when you attemp to find the state of an in app purchase.
	/// </summary>
	/// <param name="identifier">Identifier.</param>
	public delegate ProductPurchaseState FileManagerDelegate(InAppPurchaseDataHolder.Identifiers identifier);
	#endregion

	/// <summary>
	/// Raised with the identifier, an empty string and true once the purchase coroutine finishes.
	/// </summary>
	public static event Action<InAppPurchaseDataHolder.Identifiers, string, bool> DLCDownloadedAndReady;
	/// <summary>
	/// Raised with the identifier, whether this is the first purchase, and the current campaign ID.
	/// </summary>
	public static event Action<InAppPurchaseDataHolder.Identifiers, bool, string> ProductPurchased;

	public static bool inUse { get; private set; }

	public static bool productDataReceived { get; private set; }

	private static void CreateCoroutineSurrogate()
	{
		// Created lazily once and kept across scene loads, so coroutines survive scene changes.
		if (coroutineSurrogate == null)
		{
			coroutineSurrogate = new GameObject("Storekit Coroutine Surrogate").AddComponent<EmptyScript>();
			GameObject.DontDestroyOnLoad(coroutineSurrogate.gameObject);
		}
	}

	public static void Initialize()
	{
	}

	#region Purchaseing
	public static void PurchaseProduct(InAppPurchaseDataHolder.Identifiers identifier, Action<bool> callback = null, string campaignID = null)
	{
		// The callback is stored before the inUse check. When the manager is busy, this new
		// callback receives false at once and is then cleared.
		productPurchaseStateCallback = callback;
		if (!inUse)
		{
			purchaseCampaignID = campaignID;

			CreateCoroutineSurrogate();
			// StartCoroutine runs DownloadSimulation up to its first yield, so inUse and the
			// purchasing flags are already set when this call returns.
			coroutineSurrogate.StartCoroutine(DownloadSimulation(identifier));
		}
		else
		{
			CallPurchaseCallback(false);
		}
	}

	public static bool IsProductPurchased(InAppPurchaseDataHolder.Identifiers identifier)
	{
		// A stored 1 means purchased, and a missing key reads as 0.
		return PlayerPrefs.GetInt(STOREKIT_MANAGER_PREFIX + PURCHASED_PREFIX + identifier.ToString(), 0) == 1;
	}
	#endregion

	#region Restore
	public static void RestoreTransactions()
	{
	}
	#endregion

	#region Downloads
	public static IEnumerable<string> GetFilesInDirectory(InAppPurchaseDataHolder.Identifiers identifier)
	{
		string key = STOREKIT_MANAGER_PREFIX + PRODUCT_DIRECTORY_PREFIX + identifier.ToString();
		string directory = PlayerPrefs.GetString(key, string.Empty);

		string newPath;
		// When the helper returns a converted path, that path replaces the stored one so later
		// calls read it directly. Either way the path is made absolute before use.
		if (IOSSandboxFileUtilities.GetRelativeSandboxPath(directory, out newPath))
		{
			directory = newPath;
			PlayerPrefs.SetString(key, newPath);
			PlayerPrefs.Save();
		}

		directory = IOSSandboxFileUtilities.GetAbsoluteSandboxPath(directory);

		// An empty or missing directory yields no files.
		if (!System.IO.Directory.Exists(directory) || string.IsNullOrEmpty(directory))
		{
			yield break;
		}

		foreach (string file in System.IO.Directory.GetFiles(directory))
		{
			yield return file;
		}
	}

	public static void DeleteCachedObjects(InAppPurchaseDataHolder.Identifiers identifier)
	{
		// Only files directly inside the product directory are deleted. Subdirectories and the
		// directory itself stay.
		foreach (string filepath in GetFilesInDirectory(identifier))
		{
			if (System.IO.File.Exists(filepath))
			{
				System.IO.File.Delete(filepath);
			}
		}
	}
	#endregion

	#region Product Data
	public static string GetProductName(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return identifier.ToString();
	}

	public static bool GetProductHasDownload(InAppPurchaseDataHolder.Identifiers identifier)
	{
		// Always true, so every purchase runs the progress loop and purchased products are checked
		// for downloaded content.
		return true;
	}

	public static bool GetProductHasDownloadFallback(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return true;
	}

	public static VersionNumber GetServerProductVersion(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return new VersionNumber();
	}

	public static VersionNumber GetDownloadedProductVersion(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return new VersionNumber();
	}

	public static string GetProductPrice(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return "FREE!";
	}

	public static bool TryGetProductSize(InAppPurchaseDataHolder.Identifiers identifier, out float outFloat)
	{
		outFloat = 100;
		return true;
	}
	#endregion

	#region Product Data Retrieval
	public static bool IsProductDataAvailable(InAppPurchaseDataHolder.Identifiers identifier)
	{
		string key = STOREKIT_MANAGER_PREFIX + identifier.ToString();
		// The product-data keys append the suffix straight after the identifier with no separator.
		// This class never writes either key.
		return PlayerPrefs.HasKey(key + PRODUCT_NAME_SUFFIX) && PlayerPrefs.HasKey(key + PRODUCT_PRICE_SUFFIX);
	}

	public static void RequestAllProductData()
	{
		// A busy call is skipped silently, whereas PurchaseProduct reports false.
		if (!inUse)
		{
			CreateCoroutineSurrogate();
			coroutineSurrogate.StartCoroutine(SimulateGetProductData());
		}
	}

	private static IEnumerator SimulateGetProductData()
	{
		inUse = true;

		// The wait uses real time, so it lasts three seconds regardless of Time.timeScale.
		float endBreakTime = Time.realtimeSinceStartup + 3;
		while (Time.realtimeSinceStartup < endBreakTime)
		{
			yield return null;
		}

		inUse = false;
	}
	#endregion

	private static void CallPurchaseCallback(bool successfulPurchase)
	{
		if (productPurchaseStateCallback != null)
		{
			productPurchaseStateCallback(successfulPurchase);
		}
		// Clearing the callback makes it fire at most once per stored callback.
		productPurchaseStateCallback = null;
	}

	private static void ContinuePurchase()
	{
		ContinuePurchase(string.Empty);
	}

	private static void ContinuePurchase(string buttonString)
	{
	}

	private static IEnumerator DownloadSimulation(InAppPurchaseDataHolder.Identifiers identifier)
	{
		inUse = true;
		isPurchasingProduct = true;
		currentlyPurchasingProduct = identifier;
		float endBreakTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < endBreakTime)
		{
			yield return null;
		}
		// The flags are cleared before the download phase, so another purchase may start while
		// progress is still being saved. During that phase GetProductPurchaseState reports
		// Downloading through currentlyDownloadingProducts.
		inUse = false;
		isPurchasingProduct = false;

		// The product is marked before the callback runs, so the callback already sees
		// IsProductPurchased return true.
		MarkProductAsPurchased(identifier, true, purchaseCampaignID);
		purchaseCampaignID = string.Empty;
		CallPurchaseCallback(true);

		if (GetProductHasDownload(identifier))
		{
			currentlyDownloadingProducts.Add(identifier);

			// There are 101 steps, saving 0.00, 0.01, up to 1.00. Each step waits about 0.01 s but
			// at least one frame, so the download takes at least 101 frames.
			for (int i = 0; i <= 100; i++)
			{
				SaveDownloadProgress(identifier, i / 100.0f);
				endBreakTime = Time.realtimeSinceStartup + 0.01f;
				while (Time.realtimeSinceStartup < endBreakTime)
				{
					yield return null;
				}
			}
			currentlyDownloadingProducts.Remove(identifier);
		}

		// Raised after the download phase, and also when the product has no download.
		if (DLCDownloadedAndReady != null)
		{
			DLCDownloadedAndReady(identifier, string.Empty, true);
		}
	}

	private static IEnumerator VerifyReceiptCoroutine(string receipt, Action<bool> completionCallback, string identifierString)
	{
		// The receipt is not examined. The result is the local purchased flag for the identifier
		// parsed from identifierString.
		completionCallback(IsProductPurchased(InAppPurchaseDataHolder.instance.GetIdentifierForString(identifierString)));

		yield break;
	}

	public static ProductPurchaseState GetProductPurchaseState(InAppPurchaseDataHolder.Identifiers identifier, bool checkVersioning = true)
	{
		ProductPurchaseState returnState;
		// The checks run in priority order: purchasing in progress, then downloading or queued,
		// then the purchased cases, and otherwise Purchasable.
		if (isPurchasingProduct && currentlyPurchasingProduct == identifier)
		{
			returnState = ProductPurchaseState.Purchasing;
		}
		else if (currentlyDownloadingProducts.Contains(identifier) || IsProductQueued(identifier))
		{
			returnState = ProductPurchaseState.Downloading;
		}
		else if (IsProductPurchased(identifier))
		{
			if (!GetProductHasDownload(identifier))
			{
				returnState = ProductPurchaseState.Ready;
			}
			else if (fileManagers.ContainsKey(identifier))
			{
				ProductPurchaseState cachedValue;
				// With checkVersioning false, a cached downloaded state is reused without calling
				// the delegate. A cached Ready is returned as it is, while a cached Downloadable
				// triggers a new evaluation.
				if (!checkVersioning && currentProductPurchaseState.TryGetValue(identifier, out cachedValue) && IsDownloadedState(cachedValue))
				{
					returnState = cachedValue;
				}
				else
				{
					returnState = fileManagers[identifier](identifier);
				}
			}
			else if (IsFileDownloadInCache(identifier))
			{
				returnState = ProductPurchaseState.Ready;
			}
			else
			{
				returnState = ProductPurchaseState.Downloadable;
			}
		}
		else
		{
			returnState = ProductPurchaseState.Purchasable;
		}

		// Every call overwrites the cache, including for products in the Purchasing or Downloading
		// state.
		currentProductPurchaseState[identifier] = returnState;
		return currentProductPurchaseState[identifier];
	}

	private static bool IsDownloadedState(ProductPurchaseState state)
	{
		// These are the states that count as already downloaded, and only they may be reused from
		// the cache.
		return state == ProductPurchaseState.NeedsAssetUpdate
			|| state == ProductPurchaseState.NeedsBinaryUpdate
			|| state == ProductPurchaseState.Ready
			|| state == ProductPurchaseState.ReadyWithOptionalUpdate;
	}

	public static float GetDownloadProgress(InAppPurchaseDataHolder.Identifiers productionIdentifier)
	{
		string key = STOREKIT_MANAGER_PREFIX + DOWNLOAD_PERCENT_PREFIX + productionIdentifier.ToString();
		// Returns a value from 0 to 1 as saved by the purchase coroutine, or 0 if nothing was ever
		// saved.
		return PlayerPrefs.GetFloat(key, 0);
	}

	public static void TryVerifyReceipt(InAppPurchaseDataHolder.Identifiers identifier, System.Action<bool> completionCallback)
	{
		// The callback runs synchronously and always receives true.
		completionCallback(true);
	}

	#region Country Data
	public static string GetCurrencyCode()
	{
		// This class never writes this key, so the call returns PlayerPrefs' default empty string
		// unless the key was stored by other means.
		return PlayerPrefs.GetString(STOREKIT_MANAGER_PREFIX + PRODUCT_CURRENCY_CODE_SUFFIX);
	}

	public static string GetCountryCode()
	{
		return "us";
	}
	#endregion

	#region Public Helpers
	public static void RegisterNewFileManager(InAppPurchaseDataHolder.Identifiers identifier, FileManagerDelegate fileManager)
	{
		fileManagers[identifier] = fileManager;
	}

	public static void RegisterProductsDownloadedOnRestore(params InAppPurchaseDataHolder.Identifiers[] identifiers)
	{
		// Entries are appended without checking for duplicates.
		for (int i = 0; i < identifiers.Length; i++)
		{
			productsDownloadedOnRestore.Add(identifiers[i]);
		}
	}

	public static void CancelDownload(InAppPurchaseDataHolder.Identifiers identifier)
	{
		// Clears the persisted queued flag and the in-memory downloading entry, so
		// GetProductPurchaseState stops reporting Downloading for this product.
		SetProductQueued(identifier, false);
		currentlyDownloadingProducts.Remove(identifier);
		canceledDownloads.Add(identifier);
	}
	#endregion

	#region Private Util
	private static string GetReceipt(InAppPurchaseDataHolder.Identifiers identifier)
	{
		// Unlike the other per-product keys, here the identifier comes before the suffix.
		string key = STOREKIT_MANAGER_PREFIX + identifier.ToString() + PRODUCT_RECEIPT_SUFFIX;
		return PlayerPrefs.GetString(key, string.Empty);
	}

	private static void MarkProductAsPurchased(InAppPurchaseDataHolder.Identifiers identifier, bool isFirstPurchase, string campaignID = null)
	{
		// The first-purchase flag is computed before the purchased flag is written. Writing first
		// would make every call report false.
		isFirstPurchase = IsProductPurchased(identifier) ? false : isFirstPurchase;
		if (ProductPurchased != null)
		{
			// The event receives the static purchaseCampaignID field, which DownloadSimulation
			// clears only after this call returns.
			ProductPurchased(identifier, isFirstPurchase, purchaseCampaignID);
		}
		PlayerPrefs.SetInt(STOREKIT_MANAGER_PREFIX + PURCHASED_PREFIX + identifier.ToString(), 1);
		PlayerPrefs.Save();
	}

	private static bool IsProductQueued(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return PlayerPrefs.GetInt(STOREKIT_MANAGER_PREFIX + QUEUED_DOWNLOAD_PREFIX + identifier.ToString(), 0) == 1;
	}

	private static void SetProductQueued(InAppPurchaseDataHolder.Identifiers identifier, bool isQueued)
	{
		PlayerPrefs.SetInt(STOREKIT_MANAGER_PREFIX + QUEUED_DOWNLOAD_PREFIX + identifier.ToString(), isQueued ? 1 : 0);
		PlayerPrefs.Save();
	}

	private static bool IsFileDownloadInCache(InAppPurchaseDataHolder.Identifiers identifier)
	{
		return true;
	}

	private static void SaveDownloadProgress(InAppPurchaseDataHolder.Identifiers identifier, float progress)
	{
		// PlayerPrefs is saved on every step, which means 101 saves per purchase download.
		PlayerPrefs.SetFloat(STOREKIT_MANAGER_PREFIX + DOWNLOAD_PERCENT_PREFIX + identifier.ToString(), progress);
		PlayerPrefs.Save();
	}

	private static NetworkReachability InternetReachability
	{
		get { return Application.internetReachability; }
	}

	private static string GetStorekitTransactionIdentifier(string productionIdentifier)
	{
		// Takes the identifier as a string, so the caller supplies the name used in the key
		// directly.
		string key = STOREKIT_MANAGER_PREFIX + TRANSACTION_IDENTIFIER_PREFIX + productionIdentifier;
		return PlayerPrefs.GetString(key, string.Empty);
	}
	#endregion
}
