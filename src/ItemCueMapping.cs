/// <summary>
/// The dialog cue an item gives in each situation: the situation's generic cue name with the
/// item's ID in place of Generic. Callers fall back to the generic cue when the sheet lacks it.
/// </summary>
public static class ItemCueMapping
{
    public static string GetPickUpSuccessCueFromItem(BaseItemInstance item)
    {
        return "PickUpItem_Success_" + item.BaseItem.ID;
    }

    public static string GetPickUpFailureCueFromItem(BaseItemInstance item)
    {
        return "PickUpItem_Failure_" + item.BaseItem.ID;
    }

    public static string GetLootCueFromItem(BaseItemInstance item)
    {
        return "LootSuccess_" + item.BaseItem.ID;
    }

    public static string GetCueForItemBoxLockedBy(BaseItem item)
    {
        return "ItemBox_Locked_" + item.ID;
    }

    public static string GetUsedCueForItem(BaseItem item)
    {
        return "UseItem_" + item.ID;
    }
}
