using System;

/// <summary>
/// Tells listeners about items that went into the player's inventory.
/// </summary>
public static class ItemNotifier
{
	public static event Action<BaseItemInstance> OnItemAdded;

	public static void NotifyOnItemAdded(BaseItemInstance item)
	{
		if (OnItemAdded != null)
		{
			OnItemAdded(item);
		}
	}
}
