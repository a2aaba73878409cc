/*
 * Static predicates that decide whether one inventory item belongs to a category, by its base item
 * type, collectible type, flags or ID suffix. Most collectible tests check ItemType first, so the
 * CollectibleItem cast and property read happen only after that check passes. Several filters are
 * built by combining others. Debug_GetBaseItemIDs instead walks ItemDatabase's definition tables
 * and returns the IDs that also have a base item entry.
 */
using System;
using System.Collections.Generic;

public class CommonItemFilters
{
    public static bool GetWeaponItems(BaseItemInstance item)
    {
        return item.BaseItem.ItemType == EItemType.Weapon;
    }
	
	public static bool GetToolItems(BaseItemInstance item)
	{
		// The && short-circuits, so non-collectible items return false before the cast is
		// evaluated.
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Tool;
	}

	public static bool GetKeyItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Key;
	}

	public static bool GetPinCodeItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.PinCode;
	}
	
	public static bool GetThumbPrintItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.ThumbPrint;
	}
	
	public static bool GetVoiceCodeItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.VoiceCode;
	}

	public static bool GetGearItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Gear;
	}

	public static bool GetGadgetItems(BaseItemInstance item)
	{
		// Gadgets cover Gadget collectibles plus every Consumable item, whatever its consumable
		// type.
		return (item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Gadget)
			|| item.BaseItem.ItemType == EItemType.Consumable;
	}

	/// <summary>
	/// Selects both zager artifacts and audio tapes for purposes of zager computer items, without us having to manage Collectible item types too much
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public static bool GetZagerArtifactItems(BaseItemInstance item)
	{
		// Matches two collectible types, ZagerArtifact and AudioTape, so tapes are selected here
		// as well as by GetZagerTapeItems.
		return item.BaseItem.ItemType == EItemType.Collectible && ((item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.ZagerArtifact
			||(item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.AudioTape);
	}

	public static bool GetZagerTapeItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.AudioTape;
	}

	public static bool GetBannedBookItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.BannedBook;
	}
	
	public static bool GetBannedGameItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.BannedGame;
	}
	
	public static bool GetPetriDishItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.PetriDish;
	}

	public static bool GetEncodedPetriDishItems(BaseItemInstance item)
	{
		// Encoded and decoded dishes are split only by the ID suffix. An ID ending in _Decoded is
		// decoded and any other PetriDish ID is encoded, so the two filters never both match one
		// item.
		return GetPetriDishItems(item) && !item.BaseItem.ID.EndsWith("_Decoded");
	}

	public static bool GetDecodedPetriDishItems(BaseItemInstance item)
	{
		return GetPetriDishItems(item) && item.BaseItem.ID.EndsWith("_Decoded");
	}

	public static bool GetBlueprintItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Blueprint;
	}
	
	public static bool GetQuestItems(BaseItemInstance item)
	{
		// Selects by the IsQuestItem flag from the collectible record, not by collectible type, so
		// a collectible of any type can be a quest item.
		return ( ( item.BaseItem.ItemType == EItemType.Collectible ) && ( ( item as CollectibleItem ).IsQuestItem ) );
	}

	public static bool GetContrabandNonWeaponItems(BaseItemInstance item)
	{
		// Keeps confiscatable non-weapons, except the item whose ID is exactly SleepMine.
		// String.Equals here is case-sensitive.
		return ((item.BaseItem.IsConfiscatable) && (item.BaseItem.ItemType != EItemType.Weapon)&& item.BaseItem.ID.Equals("SleepMine") == false);
	}

	public static bool GetContrabandAndCollectibleItems(BaseItemInstance item)
	{
		// Either condition suffices, so confiscatable weapons and non-confiscatable collectibles
		// both pass.
		return (item.BaseItem.IsConfiscatable || item.BaseItem.ItemType == EItemType.Collectible);
	}

	public static bool GetCoreHopeItems(BaseItemInstance item)
	{
		// Union of two filters, so a quest collectible passes even if it is not confiscatable.
		return (GetContrabandNonWeaponItems(item) || GetQuestItems(item));
	}

	public static bool GetGuardItems(BaseItemInstance item)
	{
		return (GetContrabandAndCollectibleItems(item));
	}


	public static bool GetDataItems(BaseItemInstance item)
	{
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Data;
	}
	
	public static bool GetVisibleDataItems(BaseItemInstance item)
	{
		// Same test as GetDataItems, but also requires the instance's VisibleOnInventory, which
		// ConstructBaseItemInstance sets from its isVisibleOnInventory argument.
		return item.BaseItem.ItemType == EItemType.Collectible && (item as CollectibleItem).CollectibleType == CollectibleItem.ECollectibleType.Data && item.VisibleOnInventory;
	}

	public static bool GetConfiscatableItems(BaseItemInstance item)
	{
		return item.BaseItem.IsConfiscatable;
	}
	
	public static bool GetSellableItems(BaseItemInstance item)
	{
		return item.BaseItem.IsSellable;
	}

	public static bool GetCollectibleItems(BaseItemInstance item)
	{
		// Excludes confiscatable collectibles, which GetConfiscatableItems selects instead.
		return item.BaseItem.ItemType == EItemType.Collectible && item.BaseItem.IsConfiscatable == false;
	}

	public static bool GetPlayerInventoryDataItems(BaseItemInstance item)
	{
		if (item.BaseItem.ItemType == EItemType.Collectible)
		{
			CollectibleItem collectible = item as CollectibleItem;
			// PinCode, ThumbPrint and VoiceCode collectibles count as data items here. Every other
			// item, including all non-collectibles, returns false.
			if (collectible.CollectibleType == CollectibleItem.ECollectibleType.PinCode
				|| collectible.CollectibleType == CollectibleItem.ECollectibleType.ThumbPrint
				|| collectible.CollectibleType == CollectibleItem.ECollectibleType.VoiceCode)
				return true;
		}
			
		return false;
	}

	public static bool GetPlayerActorInventoryItems(BaseItemInstance item)
	{
		// Exact complement of GetPlayerInventoryDataItems, so each item passes exactly one of the
		// two filters.
		return !GetPlayerInventoryDataItems(item);
	}

	/// <summary>
	/// The code to validate the interaction prompt ultimately screen will use baseitem IDs... WHILE 
	/// tools don't need the full base item, basic descriptor IDs are no longer 1-1 with item IDs, so we
	/// are no longer checking against that table. Instead, use the ItemDatabase to get a list of item IDs
	/// that qualify and then find them (later on) by ID. 
	/// </summary>
	/// <param name="onlyToolsAndGearsAndKeys">Limit list to tools, gears, and keys?</param>
	/// <returns></returns>
	public static List<string> Debug_GetBaseItemIDs(bool onlyToolsAndGearsAndKeys)
	{
		List<string> itemIDs = new List<string>();
		ItemDatabase database = ItemDatabase.Instance;
		// Returns an empty list when no database instance exists yet.
		if (database != null)
		{
			foreach(CollectibleItem.ConstructData data in database.CollectibleDatas.Values)
			{
                // With the flag set, only Tool and Gear collectibles pass this check; with it
                // cleared, every collectible does.
                if (!onlyToolsAndGearsAndKeys || data._collectibleType == CollectibleItem.ECollectibleType.Tool || data._collectibleType == CollectibleItem.ECollectibleType.Gear)
				{
					// IDs that have a type-specific record but no base item entry are skipped, so
					// every returned ID can be looked up with GetBaseItem.
					if (database.ValidateBaseItem(data._id))
					{
						itemIDs.Add(data._id);
					}
				}
			}

			// Consumables are added regardless of the flag.
			foreach(ConsumableItem.ConstructData data in database.ConsumableDatas.Values)
			{
				if (database.ValidateBaseItem(data._id))
				{
					itemIDs.Add(data._id);
				}
			}

			// Weapons are added only when the flag is cleared.
			if (!onlyToolsAndGearsAndKeys)
			{
				foreach(WeaponItem.ConstructData data in database.WeaponDatas.Values)
				{
					if (database.ValidateBaseItem(data._id))
					{
						itemIDs.Add(data._id);
					}
				}
			}
		}
		
		return itemIDs;
	}
}
