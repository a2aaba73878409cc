/*
 * Tests purchasing with no platform store, Google Play billing through GooglePlayPricingManager,
 * and the App Store through StorekitBridge. The Google Play tests put a data holder with one
 * identifier per enum value into the private static instance by reflection. They also raise
 * billing's private purchase-succeeded event directly, so a payment is reported only when a test
 * chooses to report it.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoreTests
{
	public StoreTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void WithNoStoreOnThisPlatformNothingIsOwnedAndBuyingChangesNothing()
	{
		// Prefix lists put each operator before its operands. AND, NOT, SeasonPass, EpisodeTwo
		// therefore builds (NOT SeasonPass) AND EpisodeTwo.
		BooleanExpression notPassAndEpisodeTwo = BooleanExpressionFactory.CreateFromPrefixList(new[] {
			BooleanExpressionFactory.BooleanExpressionType.AND, BooleanExpressionFactory.BooleanExpressionType.NOT,
			BooleanExpressionFactory.BooleanExpressionType.SeasonPassPurchased, BooleanExpressionFactory.BooleanExpressionType.EpisodeTwoPurchased });
		BooleanExpression notSeasonPass = BooleanExpressionFactory.CreateFromPrefixList(new[] {
			BooleanExpressionFactory.BooleanExpressionType.NOT, BooleanExpressionFactory.BooleanExpressionType.SeasonPassPurchased });
		// A list whose operators lack operands yields null.
		Assert.Null(BooleanExpressionFactory.CreateFromPrefixList(new[] { BooleanExpressionFactory.BooleanExpressionType.AND, BooleanExpressionFactory.BooleanExpressionType.NOT }));

		PlatformIndependentStoreManager.BuyProduct(Products.SeasonPass, "test");
		PlatformIndependentStoreManager.BuyProduct(Products.Chapter2);
		// A second of frames gives any purchase response time to arrive before ownership is
		// checked.
		TestScene.Run(1f);

		// With nothing owned, NOT SeasonPass is true and the AND fails on EpisodeTwo.
		Assert.True(notSeasonPass.IsTrue());
		Assert.False(notPassAndEpisodeTwo.IsTrue());
		Assert.Equal(0, PlatformIndependentStoreManager.PaidChaptersPurchased);
		Assert.False(PlatformIndependentStoreManager.SeasonPassPurchasedVerified);
		Assert.Equal(ProductPurchaseState.NotDetermined, PlatformIndependentStoreManager.GetProductPurchaseState(Products.Chapter2));
	}

	// The Google Play store with its billing answering unpaid: the products are known and can be
	// bought, but a chapter that was not bought is neither owned nor opened.
	[Fact]
	public void GooglePlayKeepsAnUnboughtChapterClosed()
	{
		BuildGooglePlayStore();
		Products? purchased = null;
		GooglePlayPricingManager.PurchasedProductEvent += p => purchased = p;

		GooglePlayPricingManager.Init();
		Assert.Equal(ProductPurchaseState.Purchasable, GooglePlayPricingManager.GetProductPurchaseState(Products.Chapter2));
		Assert.Equal(ProductPurchaseState.Purchasable, GooglePlayPricingManager.GetProductPurchaseState(Products.SeasonPass));

		bool? opened = null;
		// The callback reports whether the chapter may be opened. It is expected to run
		// synchronously with false, and no purchase event is raised.
		GooglePlayPricingManager.PrepareLevel(Products.Chapter2, ok => opened = ok);

		Assert.False(opened);
		Assert.Null(purchased);
		Assert.False(GooglePlayPricingManager.GetIsProductPurchased(Products.Chapter2));
		Assert.Equal(0, GooglePlayPricingManager.PaidChaptersPurchased);
		Assert.Equal(ProductPurchaseState.Purchasable, GooglePlayPricingManager.GetProductPurchaseState(Products.Chapter2));
	}

	static void BuildGooglePlayStore()
	{
		TestScene.FreshDataPath();
		GooglePlayIABDataHolder holder = new GameObject("GooglePlayIABDataHolder").AddComponent<GooglePlayIABDataHolder>();
		// Each identifier is registered as "sku." plus its enum name, which is the form
		// BillingReportsPaid passes.
		foreach (GooglePlayIABDataHolder.Identifiers identifier in Enum.GetValues(typeof(GooglePlayIABDataHolder.Identifiers)))
			holder.identifiers.Add("sku." + identifier);
		// The holder goes into the private static _instance, which the pricing manager reads as
		// the holder.
		typeof(GooglePlayIABDataHolder).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, holder);
	}

	// Google Play reporting that the player paid for a product: this test's own call, never the stand-in's.
	static void BillingReportsPaid(string sku)
	{
		// The private static delegate is read and invoked as billing would on success. Invoking it
		// throws if no handler is attached, and Init is called before it in the test that uses it.
		Action<GooglePurchase> succeeded = (Action<GooglePurchase>)typeof(GoogleIABManager)
			.GetField("purchaseSucceededEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		succeeded(new GooglePurchase(new System.Collections.Generic.Dictionary<string, object> { { "productId", sku }, { "orderId", "GPA.test" } }));
	}

	[Fact]
	public void APaidChapterIsOwnedAndKeptEncryptedUntilTheStoresInventoryNoLongerHoldsIt()
	{
		BuildGooglePlayStore();
		System.Collections.Generic.List<Products> purchased = new System.Collections.Generic.List<Products>();
		Action<Products> onPurchased = p => purchased.Add(p);
		GooglePlayPricingManager.PurchasedProductEvent += onPurchased;
		try
		{
			GooglePlayPricingManager.Init();
			GooglePlayPricingManager.BuyProduct(Products.Chapter3);
			// Buying alone does not make the chapter owned; ownership follows only the paid
			// report.
			Assert.False(GooglePlayPricingManager.GetIsProductPurchased(Products.Chapter3));

			BillingReportsPaid("sku.Chapter3");

			Assert.Equal(new[] { Products.Chapter3 }, purchased);
			Assert.True(GooglePlayPricingManager.GetIsProductPurchased(Products.Chapter3));
			Assert.False(GooglePlayPricingManager.GetIsProductPurchased(Products.Chapter2));
			Assert.Equal(ProductPurchaseState.Downloadable, GooglePlayPricingManager.GetProductPurchaseState(Products.Chapter3));
			// The purchase cache in prefs.bytes must not contain the sku as plain text.
			string cache = File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.bytes"));
			Assert.DoesNotContain("sku.Chapter3", cache);

			// Calling Init again reloads from billing's inventory, which lacks the chapter, so
			// ownership is dropped and the paid count returns to 0.
			GooglePlayPricingManager.Init();
			Assert.False(GooglePlayPricingManager.GetIsProductPurchased(Products.Chapter3));
			Assert.Equal(0, GooglePlayPricingManager.PaidChaptersPurchased);
		}
		finally
		{
			GooglePlayPricingManager.PurchasedProductEvent -= onPurchased;
		}
	}

	// The App Store bridge buys through its own purchase simulation, started here by the test's own call.
	[Fact]
	public void AnAppStorePurchaseOwnsOnlyThatProductAndDownloadsItUntilReady()
	{
		TestScene.FreshDataPath();
		InAppPurchaseDataHolder.Identifiers chapter = InAppPurchaseDataHolder.Identifiers.Chapter2;
		bool? bought = null;
		InAppPurchaseDataHolder.Identifiers? ready = null;
		Action<InAppPurchaseDataHolder.Identifiers, string, bool> onReady = (id, path, ok) => ready = id;
		StorekitBridge.DLCDownloadedAndReady += onReady;
		try
		{
			StorekitBridge.PurchaseProduct(chapter, ok => bought = ok);
			// The simulated purchase moves from Purchasing to Downloading within 0.6 s and to
			// Ready within 2 s more.
			Assert.Equal(ProductPurchaseState.Purchasing, StorekitBridge.GetProductPurchaseState(chapter));
			Assert.False(StorekitBridge.IsProductPurchased(chapter));

			TestScene.Run(0.6f);
			Assert.True(bought);
			Assert.True(StorekitBridge.IsProductPurchased(chapter));
			Assert.Equal(ProductPurchaseState.Downloading, StorekitBridge.GetProductPurchaseState(chapter));

			TestScene.Run(2f);
			Assert.Equal(chapter, ready);
			// Download progress reaches exactly 1 once the chapter is ready. Chapter3 was never
			// bought and stays unowned.
			Assert.Equal(1f, StorekitBridge.GetDownloadProgress(chapter));
			Assert.Equal(ProductPurchaseState.Ready, StorekitBridge.GetProductPurchaseState(chapter));
			Assert.False(StorekitBridge.IsProductPurchased(InAppPurchaseDataHolder.Identifiers.Chapter3));
		}
		finally
		{
			StorekitBridge.DLCDownloadedAndReady -= onReady;
		}
	}
}
