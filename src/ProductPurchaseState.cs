/// <summary>
/// Where a product stands with the platform's store, as StorekitBridge and GooglePlayPricingManager
/// report it and the store screens read it. Only Ready and the states after it mean the content is
/// owned and on the device.
/// </summary>
public enum ProductPurchaseState
{
	NotDetermined,
	Purchasable,
	Purchasing,
	Downloadable,
	Downloading,
	Deleted,
	Error,
	Ready,
	ReadyWithOptionalUpdate,
	OutOfDate,
	IncorrectVersion,
	NeedsAssetUpdate,
	NeedsBinaryUpdate
}
