// Stand-in for Prime31 Google In-App Billing's product details: a product's id, title and price text.
using System.Collections.Generic;

public class GoogleSkuInfo
{
	public string title { get; private set; }
	public string price { get; private set; }
	public string productId { get; private set; }

	public GoogleSkuInfo(Dictionary<string, object> dict)
	{
		object value;
		if (dict.TryGetValue("title", out value) && value != null)
			title = value.ToString();
		if (dict.TryGetValue("price", out value) && value != null)
			price = value.ToString();
		if (dict.TryGetValue("productId", out value) && value != null)
			productId = value.ToString();
	}
}
