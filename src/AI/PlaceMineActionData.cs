/*
 * Per-actor animation data for placing a mine, adding nothing to its base.
 */
namespace AI
{
public sealed class PlaceMineActionData : AnimateBaseActionData
	{
	public PlaceMineActionData()
	{
		
	}
	}
}
