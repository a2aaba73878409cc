// Stand-in for Prime31 Google In-App Billing: billing is there but nothing is owned and nothing can be bought (unpaid).
using System.Collections.Generic;

public static class GoogleIAB
{
	static bool s_Bound;

	public static void init(string publicKey)
	{
		s_Bound = true;
		GoogleIABManager.RaiseBillingSupported();
	}

	/// Answers with no purchases and a plain entry (no price) for each product asked for.
	public static void queryInventory(string[] skus)
	{
		if (!s_Bound)
		{
			GoogleIABManager.RaiseQueryInventoryFailed("Billing service is not bound");
			return;
		}
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["productId"] = sku;
			dict["title"] = sku;
			dict["price"] = "-";
			infos.Add(new GoogleSkuInfo(dict));
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string sku)
	{
		GoogleIABManager.RaisePurchaseFailed("Billing unavailable: " + sku + " was not bought");
	}

	public static void unbindService()
	{
		s_Bound = false;
	}
}
