/*
 * Builds, from one inventory, a list of display entries per UIInventory content type, which the
 * inventory UI later reads back by type. Initialize runs five filters over the inventory (the
 * equipment filter depends on whether the inventory is the player's), wraps each result in
 * CollectedItem entries, and stores each list under its content type. The Equipment list gets an
 * extra passport entry with no item behind it. Once the dictionary is filled it notifies
 * UIInventory.Instance and switches it to Equipment, so that instance must exist before Initialize
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIInventory))]
public class UICollectManager : MonoBehaviour
{
    #region public var

    #endregion

    #region private var

    /// <summary>
    /// Created only by Initialize, so GetItemListBasedOnContentType needs a prior Initialize with a
    /// non-null inventory.
    /// </summary>
    private Dictionary<UIInventory.ContentType, List<CollectedItem>> inventoryListDictionary;    // This dictionary is used to switch betweeen content type, and update UIItems accordingly

    private MasterInventory masterInventory;

    #endregion

    #region public function

    public MasterInventory MasterInventory
    {
        get{ return masterInventory; }
    }

    /// <summary>
    /// A null inventory leaves every field untouched. Each call builds a fresh dictionary, so
    /// calling it again does not collide with keys from an earlier call.
    /// </summary>
    public void Initialize(MasterInventory activeInventory)
    {
        if (activeInventory != null)
        {
            masterInventory = activeInventory;

            inventoryListDictionary = new Dictionary<UIInventory.ContentType, List<CollectedItem>>();

            List<BaseItemInstance> coreItems;

            // Different factions have different equipments
            if (activeInventory.IsFromPlayer())
            {
                activeInventory.GetFilteredItems (CommonItemFilters.GetCoreHopeItems, out coreItems);    // Filtered Equipments for Hope
            } else
            {
                activeInventory.GetFilteredItems (CommonItemFilters.GetGuardItems, out coreItems);   // Filtered Equipments for Guard
            }

            // The Equipment list is the one that receives the passport entry at index 0.
            InitializeInventoryItemList (coreItems, UIInventory.ContentType.Equipment);

            List<BaseItemInstance> zagerTapeItems;
            activeInventory.GetFilteredItems (CommonItemFilters.GetZagerTapeItems, out zagerTapeItems); // Filtered Communiques
            InitializeInventoryItemList (zagerTapeItems, UIInventory.ContentType.Communique);

            List<BaseItemInstance> bannedBookItems;
            activeInventory.GetFilteredItems (CommonItemFilters.GetBannedBookItems, out bannedBookItems);    // Filtered Banned Books
            InitializeInventoryItemList (bannedBookItems, UIInventory.ContentType.BannedBooks);

            List<BaseItemInstance> bannedGameItems;
            activeInventory.GetFilteredItems (CommonItemFilters.GetBannedGameItems, out bannedGameItems);    // Filtered Game Cartridges
            InitializeInventoryItemList (bannedGameItems, UIInventory.ContentType.GameCartridges);
        
            List<BaseItemInstance> petridishItems;
            activeInventory.GetFilteredItems (CommonItemFilters.GetPetriDishItems, out petridishItems);    // Filtered Petri Dishes
            InitializeInventoryItemList (petridishItems, UIInventory.ContentType.PetriDishes);

            // The UI is notified only after all five lists exist, and only then switched to
            // Equipment, which reads its list from this dictionary.
            UIInventory.Instance.OnUICollectManagerInitialized();
            UIInventory.Instance.ChangeContent(UIInventory.ContentType.Equipment,true);
        }
    }
        
    /// <summary>
    /// Returns null for a content type that Initialize did not fill, because TryGetValue leaves the
    /// out value at its default.
    /// </summary>
    public List<CollectedItem> GetItemListBasedOnContentType(UIInventory.ContentType contentType)
    {
        List<CollectedItem> itemList;
        inventoryListDictionary.TryGetValue (contentType, out itemList);

        return itemList;
    }

    #endregion

    #region private function

    #endregion

    #region nested List<BaseItemInstance> items

    /// <summary>
    /// Pairs an item with a flag; a passport entry carries a null item and IsPassport true.
    /// </summary>
    [System.Serializable]
    public class CollectedItem
    {
        private BaseItemInstance _itemInstance;
        private bool _isPassport;
        public CollectedItem(BaseItemInstance itemInstance, bool isPassport)
        {
            _itemInstance = itemInstance;
            _isPassport = isPassport;
        }

        public BaseItemInstance ItemInstance { get { return _itemInstance; } }
        public bool IsPassport { get { return _isPassport; } }
    }

    #endregion

    /// <summary>
    /// Wraps each item in order. For Equipment with three filtered items the list holds four
    /// entries, the passport first. A null item list still yields a list: empty, or only the
    /// passport for Equipment. Add throws if the type was already stored in the current dictionary.
    /// </summary>
    private void InitializeInventoryItemList(List<BaseItemInstance> items, UIInventory.ContentType contentType)
    {
        List<CollectedItem> collectedItemList = new List<CollectedItem> ();
        if (contentType == UIInventory.ContentType.Equipment)
        {
            CollectedItem passport = new CollectedItem(null, true);
            collectedItemList.Add (passport);
        }

        if(items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                collectedItemList.Add(new CollectedItem(items[i], false));
            }
        }

        inventoryListDictionary.Add (contentType, collectedItemList);
    }
}
