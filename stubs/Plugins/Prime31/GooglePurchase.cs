// Stand-in for Prime31 Google In-App Billing's purchase record: the fields of one purchase, read from a dictionary.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string packageName { get; private set; }
	public string orderId { get; private set; }
	public string productId { get; private set; }
	public string developerPayload { get; private set; }
	public string type { get; private set; }
	public long purchaseTime { get; private set; }
	public GooglePurchaseState purchaseState { get; private set; }
	public string purchaseToken { get; private set; }
	public string signature { get; private set; }
	public string originalJson { get; private set; }

	public GooglePurchase(Dictionary<string, object> dict)
	{
		packageName = Text(dict, "packageName");
		orderId = Text(dict, "orderId");
		productId = Text(dict, "productId");
		developerPayload = Text(dict, "developerPayload");
		type = Text(dict, "type");
		purchaseToken = Text(dict, "purchaseToken");
		signature = Text(dict, "signature");
		originalJson = Text(dict, "originalJson");
		object value;
		if (dict.TryGetValue("purchaseTime", out value) && value != null)
			purchaseTime = Convert.ToInt64(value);
		if (dict.TryGetValue("purchaseState", out value) && value != null)
			purchaseState = (GooglePurchaseState)Convert.ToInt32(value);
	}

	static string Text(Dictionary<string, object> dict, string key)
	{
		object value;
		return dict.TryGetValue(key, out value) && value != null ? value.ToString() : null;
	}
}
