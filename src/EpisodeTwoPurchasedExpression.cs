/// <summary>
/// True when the store manager reports the Chapter2 product as purchased.
/// </summary>
public class EpisodeTwoPurchasedExpression : BooleanExpression
{
	public override bool IsTrue()
	{
		return PlatformIndependentStoreManager.GetIsProductPurchased(Products.Chapter2);
	}

	public override string ToString()
	{
		return "IsEpisodeTwoPurchased";
	}
}
