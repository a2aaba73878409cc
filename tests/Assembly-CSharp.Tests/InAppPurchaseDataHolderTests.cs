/*
 * Product ids are the bundle identifier, a dot and the identifiers entry picked by the enum value:
 * Chapter3 gives product12 and product19 maps back to SeasonPass. The same product under another
 * bundle gives Chapter2. Once the list is cut to 20 entries, SeasonPassMinusOne has no entry and
 * gives an empty string.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InAppPurchaseDataHolderTests
{
	public InAppPurchaseDataHolderTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void BuildsStoreProductIdsAndMapsThemBack()
	{
		InAppPurchaseDataHolder holder = new GameObject("iOSDataHolder").AddComponent<InAppPurchaseDataHolder>();
		holder.bundleIdentifier = "com.example.game";
		holder.identifiers = new List<string>();
		for (int i = 0; i < 24; i++)
			holder.identifiers.Add("product" + i);

		Assert.Equal("com.example.game.product12", holder.GetProductIdentifier(InAppPurchaseDataHolder.Identifiers.Chapter3));
		Assert.Equal(InAppPurchaseDataHolder.Identifiers.SeasonPass, holder.GetIdentifierForString("com.example.game.product19"));
		Assert.Equal(InAppPurchaseDataHolder.Identifiers.Chapter2, holder.GetIdentifierForString("com.other.product19"));
		holder.identifiers.RemoveRange(20, 4);
		Assert.Equal(string.Empty, holder.GetProductIdentifier(InAppPurchaseDataHolder.Identifiers.SeasonPassMinusOne));
	}
}
