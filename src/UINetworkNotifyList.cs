using System;
using System.Collections.Generic;

/// <summary>
/// What the network buttons still have to point out: the kinds of notice pending, and the items
/// picked up that the player has not looked at yet.
/// </summary>
public static class UINetworkNotifyList
{
    private static readonly HashSet<UINetworkNotify.ENotifyType> pendingNotifies = new HashSet<UINetworkNotify.ENotifyType>();
    private static readonly HashSet<string> pendingItems = new HashSet<string>();

    public static event Action OnNotifyChanged;

    /// <summary>
    /// A new item waits to be looked at; the inventory button points it out.
    /// </summary>
    public static void NotifyItem(string itemID)
    {
        pendingItems.Add(itemID);
        pendingNotifies.Add(UINetworkNotify.ENotifyType.Expand);
        RaiseChanged();
    }

    public static bool IsNotifyActive(UINetworkNotify.ENotifyType notifyType)
    {
        return pendingNotifies.Contains(notifyType);
    }

    public static void ClearNotify(UINetworkNotify.ENotifyType notifyType)
    {
        if (pendingNotifies.Remove(notifyType))
        {
            RaiseChanged();
        }
    }

    public static void ClearNotificationForItem(string itemID)
    {
        if (pendingItems.Remove(itemID))
        {
            RaiseChanged();
        }
    }

    public static bool IsNotificationNeededForItem(string itemID)
    {
        return pendingItems.Contains(itemID);
    }

    private static void RaiseChanged()
    {
        if (OnNotifyChanged != null)
        {
            OnNotifyChanged();
        }
    }
}
