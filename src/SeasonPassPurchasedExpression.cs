/// <summary>
/// True when the store manager reports the season pass as purchased.
/// </summary>
public class SeasonPassPurchasedExpression : BooleanExpression
{
	public override bool IsTrue()
	{
		return PlatformIndependentStoreManager.SeasonPassIsPurchased;
	}

	public override string ToString()
	{
		return "IsSeasonPassPurchased";
	}
}
