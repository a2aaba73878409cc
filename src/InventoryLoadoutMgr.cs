/*
 * Fills a MasterInventory from a serialized list of item IDs, building each entry through
 * ItemDatabase and then adding it. The list can be replaced with IDs received from a data
 * rerouter. SetupActorLoadout empties or creates the actor's inventory before loading, then
 * assigns it back to the actor and sets its owner. The static overload does the same with an empty
 * inventory when no loadout manager is given. Failures are logged and reported through the boolean
 * result without stopping the remaining items.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryLoadoutMgr : MonoBehaviour, IDataRerouterReceiver<BaseItemsListRerouterData>
{

    [SerializeField]
    private List<string> _inventoryItems;

    public List<string> ItemIDs
    {
        get { return _inventoryItems; }
    }

    /// <summary>
    /// Setup inventory loadout
    /// </summary>
    /// <returns> false if any loadout item could not be constructed or added</returns>
    public bool SetupInventoryLoadout(MasterInventory inventory, Actor owner = null)
    {
        bool success = true;
        if ( inventory == null )
        {
            inventory = new MasterInventory(owner, null);
        }
        for (int i = 0; i < _inventoryItems.Count; i++)
        {
            string itemId = _inventoryItems[i];
            // Null or empty entries are skipped and do not count as failures.
            if (!string.IsNullOrEmpty(itemId))
            {
                BaseItemInstance baseItemInstance;
                if (ItemDatabase.Instance.ConstructBaseItemInstance(owner, itemId, out baseItemInstance, true))
                {
                    if (!inventory.AddItem(baseItemInstance))
                    {
                        Debug.LogError("[InventoryLoadoutMgr] SetupInventoryLoadout - Could not add item specified in Loadout: '" + itemId + "'.", this);
                        success = false;
                    }
                }
                else
                {
                    Debug.LogError("[InventoryLoadoutMgr] SetupInventoryLoadout - Could not construct item specified in Loadout: '" + itemId + "'.", this);
                    success = false;
                }
            }
        }
        return success;

    }

    /// <summary>
    /// Setup the Actor's inventory according to this loadout.
    /// </summary>
    /// <returns> false if any loadout item could not be constructed or added </returns>
    public bool SetupActorLoadout(Actor actor)
    {
        bool success = true;
        if (actor != null)
        {
            MasterInventory inventory = actor.GetInventory();

            // An existing inventory is cleared, not replaced, so the actor keeps the same
            // inventory object and ends up holding only the loadout items.
            if (inventory == null)
            {
                inventory = new MasterInventory(actor, null);
            }
            else
            {
                inventory.ClearInventory();
            }
            // The inventory is assigned and given its owner even when some items failed, so the
            // actor ends up with whatever part of the loadout succeeded.
            success = SetupInventoryLoadout(inventory, actor);
            actor.SetInventory(inventory);
            inventory.SetOwner(actor);
        }
        else
        {
            Debug.LogError("[InventoryLoadoutMgr] SetupActorLoadout - Owner Actor specified is null.", this);
        }
        return success;
    }

    /// <summary>
    /// Same clear-or-create step as SetupActorLoadout, used when there is no loadout manager.
    /// </summary>
    private static MasterInventory GetEmptyInventory(Actor actor) {
        MasterInventory inventory = actor.GetInventory();

        if (inventory == null) {
            inventory = new MasterInventory(actor, null);
        }
        else {
            inventory.ClearInventory();
        }

        return inventory;
    }

    /// <summary>
    /// On the fallback path, actor must be non-null because GetEmptyInventory uses it directly. The
    /// instance method instead logs a null actor.
    /// </summary>
    public static void SetupActorLoadout(Actor actor, InventoryLoadoutMgr lom) {
        if (lom != null) {
            lom.SetupActorLoadout(actor);
        }
        else {
            MasterInventory inventory = GetEmptyInventory(actor);

            actor.SetInventory(inventory);
            inventory.SetOwner(actor);
        }
    }

    public bool ReceiveRerouterData(BaseItemsListRerouterData rerouterData)
    {
        if (rerouterData != null)
        {
            // Stores the rerouter's own list reference, so later edits to either list are seen by
            // both. A null rerouter leaves the loadout unchanged and returns false.
            _inventoryItems = rerouterData.BaseItemIDs;
            return true;
        }
        else
        {
            return false;
        }
    }
}
