/// <summary>
/// Gives items by ID: to an actor, to an inventory, or to a loadout for a later spawn.
/// </summary>
public static class ItemGranter
{
    public static void GrantPlayerItem(string itemID)
    {
        Actor player = Actor.GetPlayer();
        if (player != null)
        {
            GrantItem(player, itemID);
        }
    }

    /// <summary>
    /// Also shows the pickup toast when the player got the item.
    /// </summary>
    public static void GrantPlayerItemWithPopup(string itemID)
    {
        Actor player = Actor.GetPlayer();
        BaseItemInstance item;
        if (player != null && ItemDatabase.Instance.ConstructBaseItemInstance(player, itemID, out item) && player.AddItem(item))
        {
            if (ItemPickUpToast.Instance != null)
            {
                ItemPickUpToast.Instance.OnItemPickUp(item.BaseItem);
            }
        }
    }

    public static void GrantItem(Actor actor, string itemID)
    {
        BaseItemInstance item;
        if (ItemDatabase.Instance.ConstructBaseItemInstance(actor, itemID, out item))
        {
            actor.AddItem(item);
        }
    }

    public static void GrantItem(MasterInventory inventory, string itemID)
    {
        BaseItemInstance item;
        if (ItemDatabase.Instance.ConstructBaseItemInstance(inventory.Owner, itemID, out item))
        {
            inventory.AddItem(item);
        }
    }

    /// <summary>
    /// The item is added to the loadout the next spawn is equipped from.
    /// </summary>
    public static void GrantItem(InventoryLoadoutMgr loadout, string itemID)
    {
        loadout.ItemIDs.Add(itemID);
    }
}
