using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the organization and distribution of inventory items, including the equip states available for these items.
/// </summary>
[DoNotSerializePublic]
public class MasterInventory
{
	public delegate void OnItemDelegate(BaseItemInstance baseItemInstance);

	public delegate bool ItemFilterDelegate(BaseItemInstance item);

	public delegate void EventDelegateItemAdded(MasterInventory masterInventory, BaseItemInstance itemInstance, bool newItemAdd);
	public event EventDelegateItemAdded OnItemAdded;

	public delegate void EventDelegateItem(MasterInventory masterInventory, BaseItemInstance itemInstance);
	public event EventDelegateItem OnItemDiscarded;

	// Triggers when the inventory state changes (equip change, add/remove etc.)
	public delegate void EventDelegateState(MasterInventory masterInventory);
	public event EventDelegateState OnStateChanged;

	public event Action<BaseItemInstance> OnItemEquipped;

	// The inventory's owning actor.  This can be a null reference in the case of a crate stack.
	private Actor _owner = null;

	// List of item references by item ID
	[SerializeThis]
	private Dictionary<String, BaseItemInstance> _items;

	// Current weapon equipped by this inventory's owner.  This is used by the owner for visual purposes.
	private WeaponItem _equippedWeaponItem = null;

	// Representing the current equipped item, which allows us to have only one logical equippable item.
	// This is separate from the above because we want to always be able to query the weapon item until we switch away from it, but
	// we need to make sure that consumables are also able to be selected at the same time.
	private BaseItemInstance _equippedItem = null;

	// Adding a filter lambda to this is used to restrict the types of items that can go into this inventory.  In the case
	// of weapons, we want to garuntee that there's no cross-contamination between stashes, since consumables, grenades,
	// and money all shared the same pool otherwise.
	private ItemFilterDelegate _onAddItemFilter;

	// No default ctor
	private MasterInventory()
	{
	}

	/// <summary>
	/// SetupMasterInventory runs before _items is created, so the owner must not read Items during
	/// that call.
	/// </summary>
	public MasterInventory(Actor owner, ItemFilterDelegate onAddItemFilter)
	{
		_owner = owner;
		if (_owner != null)
		{
			_owner.SetupMasterInventory(this);
		}

		// A null filter accepts every item type.
		_onAddItemFilter = onAddItemFilter;
		_items = new Dictionary<String, BaseItemInstance>();
	}

	#region Properties

	public WeaponItem EquippedWeaponItem
	{
		get { return _equippedWeaponItem; }
	}

	public BaseItemInstance EquippedItem
	{
		get { return _equippedItem; }
	}

	public Actor Owner
	{
		get { return _owner; }
	}

	public String Name
	{
		get
		{
			String result = "Anonymous inventory";
			if (_owner != null)
			{
				result = _owner.name;
			}

			return result;
		}
	}

	public Dictionary<String, BaseItemInstance> Items
	{
		get { return _items; }
	}

	#endregion // Properties

	// DRAGONS: Hack.  This was to support PC's legacy equip scheme, but the main flow of the game doesn't use equip anymore to determine weapon use.
	public bool EquipItem(WeaponItem weaponToEquip)
	{
		return EquipItem(weaponToEquip, false);
	}

	/// <summary>
	/// Equips the provided item if possible.  This will look at the actual types instead of relying on items being stored in either.
	/// </summary>
	/// <param name="itemToEquip">The item instance of the instance the player wishes to use.</param>
	/// <returns>True if the item was available to switch to.  False otherwise.</returns>
	private bool EquipItem(BaseItemInstance itemToEquip, bool immediateUnholster)
	{
		// Equipping a non-weapon clears _equippedWeaponItem. Passing null unequips both fields.
		WeaponItem weaponItem = itemToEquip as WeaponItem;

		BaseItemInstance lastEquippedItem = _equippedItem;
		_equippedItem = itemToEquip;

		_equippedWeaponItem = weaponItem;

		// Actors can be null for a crate stash
		if (_owner != null)
		{
			// Weapons will actually restore ammo as well, but we still need to inform this component something is changing.
			_equippedWeaponItem = weaponItem;
			// The owner gets both the previous and the new item. This method always returns true.
			_owner.InformOfItemEquipped(lastEquippedItem, _equippedItem, immediateUnholster);
		}

		if (OnItemEquipped != null)
		{
			OnItemEquipped(_equippedItem);
		}

		return true;
	}

	/// <summary>
	/// Takes an item ID and figures out whether it's available to be equipped or not.
	/// </summary>
	/// <param name="itemId">The name of the item (BaseItem ID)</param>
	/// <returns>True if the item was found in the list of available items.  False otherwise.</returns>
	public bool EquipItemByID(String itemId)
	{
		return EquipItemByID(itemId, false);
	}
	/// <summary>
	/// A null or empty ID unequips, and always with immediateUnholster false. An unknown ID leaves
	/// the equip state unchanged and returns false.
	/// </summary>
	public bool EquipItemByID(String itemId, bool immediateUnholster)
	{
		bool retVal;

		if (!String.IsNullOrEmpty(itemId))
		{
			BaseItemInstance item;
			if (_items.TryGetValue(itemId, out item))
			{
				retVal = EquipItem(item, immediateUnholster);
			}
			else
			{
				retVal = false;
			}
		}
		else
		{
			retVal = EquipItem(null);
		}

		return retVal;
	}

	public bool ToggleEquipmentForward()
	{
		return ToggleEquipment(1);
	}

	public bool ToggleEquipmentBackward()
	{
		return ToggleEquipment(-1);
	}


	/// <summary>
	/// Zero throws. Only the sign is used, so 5 behaves like 1 and -3 like -1.
	/// </summary>
	public bool ToggleEquipment(int increment)
	{
		if (increment == 0)
		{
			throw new ArgumentException("Increment must be nonzero.");
		}

		// Throw away everything except the sign of the increment
		increment = Mathf.Clamp(increment, -1, 1);

		// Fetch the nice item name
		String equippedItemName = (_equippedItem == null) ? null : _equippedItem.BaseItem.ID;
		bool retVal = EquipmentSelectionMode.CycleEquipment(this, equippedItemName, increment);

		return retVal;
	}

	/// <summary>
	/// Sets the owner of this inventory.  This is mostly a fix for a broken legacy screwup
	/// on the ExpMgr side, and should be phased out.
	/// </summary>
	public void SetOwner(Actor owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// Returns null when the ID is absent. A null ID makes the dictionary lookup throw.
	/// </summary>
	public BaseItemInstance GetItemInstanceIfExists(String itemID)
	{
		BaseItemInstance result;

		_items.TryGetValue(itemID, out result);

		return result;
	}

	public BaseItemInstance GetItemInstanceIfExists(BaseItem baseItem)
	{
		BaseItemInstance resultInstance = GetItemInstanceIfExists(baseItem.ID);
		return resultInstance;
	}

	// Wrapper to satisfy regular adds, where we may not care about swapped quantities.
	public bool AddItem(BaseItemInstance itemToAdd)
	{
		bool swappedItemQuantities;
		return AddItem(itemToAdd, out swappedItemQuantities);
	}

	/// <summary>
	/// An existing stackable entry merges only when the incoming quantity is above zero. Swappable
	/// items trade quantities only if the incoming stack is larger: holding 2 and picking up 5
	/// leaves 5 held and 2 on the incoming instance.
	/// </summary>
	public bool AddItem(BaseItemInstance itemToAdd, out bool swappedItemQuantities)
	{
		bool retVal;
		bool isItemTypeNew;

		// We already have an item with this ID.
		BaseItemInstance currentItem = GetItemInstanceIfExists(itemToAdd.BaseItem);
		if (currentItem != null)
		{
			// Not sure why this is necessary, but 0 quantity items cannot be added for some reason.
			if (itemToAdd.BaseItem.IsStackable)
			{
				// This shouldn't ever happen but let's be safe.
				if (itemToAdd.Quantity > 0)
				{
					// This was initially implemented for grenades, which are unlimited in PAX.  For non-swappable items such as
					// money, ammo, and others, the new amount should just be added to the player's reserve.
					if (itemToAdd.BaseItem.IsSwappable)
					{
						// If we already have more of the item indicated, don't bother swapping.
						if (currentItem.Quantity < itemToAdd.Quantity)
						{
							if (BaseItemInstance.SwapQuantity(currentItem, itemToAdd))
							{
								retVal = true;
								swappedItemQuantities = true;
							}
							else
							{
								retVal = false;
								swappedItemQuantities = false;
							}
						}
						else
						{
							// No changed made, can discard the new item.
							retVal = false;
							swappedItemQuantities = false;
						}
					}
					else // !itemToAdd.BaseItem.IsSwappable
					{
						// We make sure to do a clean total of the items being swapped.
						// Add as many as possible to the existing amount in the pouch.
						int amountLeftOver;
						int amountTryingToAdd = itemToAdd.Quantity;

						// AdjustQuantity will automatically cap the quantity at whatever can be stored in the
						// player's master inventory.  If we try to add 20 and only 10 fit, it will add those 10 and
						// hand back the other 10 as the amount left over.
						if (currentItem.AdjustQuantity(itemToAdd.Quantity, out amountLeftOver))
						{
							// Leave the amount that did not fit on the incoming item in order to properly inform the caller.
							if (!itemToAdd.SetQuantity(amountLeftOver))
							{
								// This shouldn't hit, the call to AdjustQuantity should zero out retVal and return with no effect.
							}


						}

						// Compute the quantity delta that we were able to add.
						amountTryingToAdd -= amountLeftOver;

						// Total amount added was greater than 0 if we call this successful.
						retVal = (amountTryingToAdd > 0);
						swappedItemQuantities = false;
					}
				}
				else
				{
					retVal = false;
					swappedItemQuantities = false;
				}
			}
			else
			{
				retVal = false;
				swappedItemQuantities = false;
			}

			// Merged quantities are not reported as a new item type.
			isItemTypeNew = false;
		}
		else // (currentItem == null)
		{
			// 0-quantity = TOOL
			if ((itemToAdd.Quantity > 0) || CommonItemFilters.GetToolItems(itemToAdd))
			{
				// The filter is applied only to new item types. Merges into an existing entry skip
				// it.
				if (IsItemOfProperType(itemToAdd))
				{
					// Assuming we don't have this item and that it passed the filtration test, go ahead
					// and set the item's owner if it's being added to an actor inventory.
					if (_owner != null)
					{
						// Ownerless inventories such as crates leave the item's Owner unchanged.
						itemToAdd.Owner = _owner;
					}

					// Add the item to the inventory, and show a notification if it's a new pickup.
					_items.Add(itemToAdd.BaseItem.ID, itemToAdd);
					retVal = true;
				}
				else
				{
					retVal = false;
				}
			}
			else
			{
				retVal = false;
			}

			swappedItemQuantities = false;

			// Counts as a new type only when a dictionary entry was actually inserted.
			isItemTypeNew = retVal;
		}

		// This function will return true for any inventory including inventories without owners (like weapon caches)
		if (retVal)
		{
			// Events fire only on success, with OnItemAdded before OnStateChanged.
			if (OnItemAdded != null)
			{
				OnItemAdded(this, itemToAdd, isItemTypeNew);
			}

			if (OnStateChanged != null)
			{
				OnStateChanged(this);
			}
		}

		return retVal;
	}

	public bool DiscardItem(BaseItem baseItem)
	{
		return DiscardItem(baseItem.ID);
	}

	/// <summary>
	/// Discard events fire before the item is unequipped and before OnDiscard runs, so listeners
	/// still see it equipped.
	/// </summary>
	public bool DiscardItem(String itemId)
	{
		bool retVal = false;

		BaseItemInstance itemToErase = GetItemInstanceIfExists(itemId);
		if (itemToErase != null)
		{
			_items.Remove(itemId);
			retVal = true;
		}
		else
		{
			retVal = false;
		}

		if (retVal)
		{
			if (OnItemDiscarded != null)
			{
				OnItemDiscarded(this, itemToErase);
			}

			if (OnStateChanged != null)
			{
				OnStateChanged(this);
			}

			// De-equip the item, if it's equipped.
			if (_equippedItem != null)
			{
				// Only the exact equipped instance is unequipped; a different instance with the
				// same BaseItem is left equipped.
				if ((_equippedItem.BaseItem == itemToErase.BaseItem) && (_equippedItem == itemToErase))
				{
					EquipItem(null);
				}
			}

			// Item base discard
			itemToErase.OnDiscard();
		}

		return retVal;
	}

	public int GetItemQuantity(BaseItem baseItem)
	{
		int retVal;

		BaseItemInstance instance = GetItemInstanceIfExists(baseItem);
		if (instance != null)
		{
			retVal = instance.Quantity;
		}
		else
		{
			retVal = 0;
		}

		return retVal;
	}

	public bool HasItem(BaseItem baseItem)
	{
		// Requires a positive quantity, so a zero-quantity TOOL counts as absent here.
		return (GetItemQuantity(baseItem) > 0);
	}

	public bool HasItem(String baseItemID)
	{
		bool retVal;

		BaseItem baseItem = ItemDatabase.Instance.GetBaseItem(baseItemID);
		if (baseItem != null)
		{
			retVal = HasItem(baseItem);
		}
		else
		{
			retVal = false;
		}

		return retVal;
	}

	public bool HasItems(List<String> baseItemIDs)
	{
		BaseItem dummy;
		return HasItems(baseItemIDs, out dummy);
	}

	/// <summary>
	/// A null or empty list returns false. An ID unknown to the database returns false and leaves
	/// firstItemNotInInventory null.
	/// </summary>
	public bool HasItems(List<String> baseItemIDs, out BaseItem firstItemNotInInventory)
	{
		firstItemNotInInventory = null;

		bool retVal;

		// We hit nulls even for quest items that pretty much always carry them
		if ((baseItemIDs == null) || (baseItemIDs.Count == 0))
		{
			retVal = false;
		}
		else
		{
			retVal = true;

			for (int i = 0; i < baseItemIDs.Count; i++)
			{
				String itemId = baseItemIDs[i];
				BaseItem baseItem = ItemDatabase.Instance.GetBaseItem(itemId);

				if (baseItem != null)
				{
					if (!HasItem(baseItem))
					{
						retVal = false;
						firstItemNotInInventory = baseItem;

						break;
					}
				}
				else
				{
					retVal = false;
					break;
				}
			}
		}

		return retVal;
	}

	/// <summary>
	/// Swaps items in this inventory with items in the source inventory.
	/// </summary>
	public void SwapInInventory(MasterInventory rhsInventory, ItemFilterDelegate itemFilterDelegate, OnItemDelegate onItemTransferDelegate, bool cleanLHSFirst = false, bool removeFromRHS = true)
	{
		if (cleanLHSFirst)
		{
			_items.Clear();

			// Nothing can stay equipped once its item is gone.
			if (_equippedItem != null || _equippedWeaponItem != null)
			{
				EquipItem(null);
			}
		}

		// Make a copy of the item list.  This fixes issues with addition of RHS components during the loop.
		List<BaseItem> itemsToRemoveFromRHS = new List<BaseItem>();

		// Discarding from rhsInventory inside this loop would modify the dictionary being
		// enumerated, so removals are collected first.
		foreach (BaseItemInstance itemInstance in rhsInventory.Items.Values)
		{
			// If no filter, default true.  Otherwise, return what the filter wants.
			bool shouldTransfer = (itemFilterDelegate == null) || itemFilterDelegate(itemInstance);

			if (shouldTransfer)
			{
				// A failed add is logged and the item stays in the source. Items merged into an
				// existing entry are still removed from the source.
				if (AddItem(itemInstance))
				{
					if (onItemTransferDelegate != null)
					{
						onItemTransferDelegate(itemInstance);
					}

					// Mark to remove it from the original container, as long as the type is appropriate.
					if (removeFromRHS)
					{
						itemsToRemoveFromRHS.Add(itemInstance.BaseItem);
					}
				}
				else
				{
					Debug.LogError("Item '" + itemInstance.BaseItem.ID + "' was not swapped from RHS Iventory.");
				}
			}
		}

		// Now remove the item references from the source inventory.  Can't do in the loop above.
		for (int i = 0; i < itemsToRemoveFromRHS.Count; ++i)
		{
			BaseItem item = itemsToRemoveFromRHS[i];
			rhsInventory.DiscardItem(item);
		}
	}

	/// <summary>
	/// Remove all items from the current inventory and replace them with the items contained in rhs.
	/// </summary>
	public void ReplaceWithInventory(MasterInventory rhsInventory, bool removeFromRHS)
	{
		SwapInInventory(rhsInventory, null, null, true, removeFromRHS);
	}

	public void ClearInventory()
	{
		_items.Clear();

		_equippedItem = null;
		_equippedWeaponItem = null;
	}

	// Returns true if we can add this item to the list, based on item type, etc.
	private bool IsItemOfProperType(BaseItemInstance item)
	{
		return (_onAddItemFilter == null) || _onAddItemFilter(item);
	}

	/// <summary>
	/// A null filter yields a null list, not an empty one.
	/// </summary>
	public void GetFilteredItems(ItemFilterDelegate itemFilterDelegate, out List<BaseItemInstance> outItems)
	{
		outItems = null;
		if (itemFilterDelegate != null)
		{
			outItems = new List<BaseItemInstance>();
			foreach (BaseItemInstance itemInstance in _items.Values)
			{
				if (itemFilterDelegate(itemInstance))
				{
					outItems.Add(itemInstance);
				}
			}
		}
	}

	public bool GetFilteredItems(ItemFilterDelegate itemFilterDelegate)
	{
		List<BaseItemInstance> unusedOutList;
		GetFilteredItems(itemFilterDelegate, out unusedOutList);

		return unusedOutList != null && unusedOutList.Count > 0;
	}

	// Misc utility for stripping items
	public void StripExcess()
	{
		foreach (BaseItemInstance itemInstance in _items.Values)
		{
			if (itemInstance.Quantity > itemInstance.BaseItem.MaxQuantity)
			{
				// Trims each item down to its MaxQuantity. For example, 12 held with a max of 10
				// is adjusted by -2.
				itemInstance.AdjustQuantity(itemInstance.BaseItem.MaxQuantity - itemInstance.Quantity);
			}
		}
	}

	/// <summary>
	/// Determines if this particular instance is sharing the PlayerInventory.  This may not be garunteed in some cases in Hope.
	/// </summary>
	public bool IsFromPlayer()
	{
		bool retVal;

		if (_owner != null)
		{
			retVal = _owner.IsPlayer();
		}
		else
		{
			// An ownerless inventory counts as the player's only if it is the same object as the
			// ProgressionMgr player inventory.
			retVal = (GlobalSingletonWrapper<ProgressionMgr>.Instance != null) && (GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory == this);
		}

		return retVal;
	}
}
