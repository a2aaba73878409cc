/*
 * Holds all item definitions in four dictionaries keyed by item ID: base items, plus weapon,
 * collectible and consumable records, each filled once from its XML resource. CreateInstance
 * builds and stores the single shared instance, whose Initialize loads base items first and then
 * the type-specific tables. ConstructBaseItemInstance later looks up a base item by ID and picks a
 * constructor by its ItemType. Weapons, collectibles and consumables are paired with the record
 * that has the same ID, while simple and equippable items need only the base item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Repository of item data...
/// </summary>
public class ItemDatabase
{
	#region Constants

	/// <summary>
	/// These are Resources paths without file extensions, passed to the XML loaders below.
	/// </summary>
	public const string _baseItemDatabaseXML		= "XML/Inventory/BaseItems";
	public const string _costumeDatabaseXML			= "XML/Inventory/Costumes";
	public const string _weaponDatabaseXML			= "XML/Inventory/Weapons";
	public const string _collectibleDatabaseXML		= "XML/Inventory/Collectibles";
	public const string _consumableDatabaseXML		= "XML/Inventory/Consumables";

	/// <summary>
	/// Fixed item IDs; each must match an id attribute in the loaded XML for lookups with it to
	/// succeed.
	/// </summary>
	public const string TaserId						= "Taser_a_01";
	public const string InfiniTaserId				= "Taser_a_02";
	public const string PepperSprayId				= "PepperSpray";
	public const string SleepGrenadeId				= "SleepGas";
	public const string CellphoneBatteryId			= "CellphoneBatteryS";
	public const string SleepMineId					= "SleepMine";
	public const string EquippablePhone				= "EP4Phone";
	public const string ScrewDriverId				= "ScrewDriver";
	public const string BoltCuttersId				= "BoltCutters";
	public const string WalkmanId					= "Walkman";
	public const string SupervisorKeyCardId			= "CH3_SupervisorKey";
	public const string MattieKeyCardId				= "CH3_MattieKey";
	public const string GardenKeyId					= "CH4_GardenKey";
	public const string MasterKeyBlueprintId		= "MasterKeyBlueprint";
	public const string WalkmanBlueprintId			= "WalkmanBlueprint";

    #endregion

    #region Public properties

	//Used by debug tools
	public Dictionary<string, BaseItem> BaseItems { get { return _items; } }
	/// <summary>
	/// These properties return the dictionaries themselves, not copies, so changes made through
	/// them alter the database's contents.
	/// </summary>
	public Dictionary<string, WeaponItem.ConstructData> WeaponDatas { get { return _weapons; } }
	public Dictionary<string, CollectibleItem.ConstructData> CollectibleDatas { get { return _collectibles; } }
	public Dictionary<string, ConsumableItem.ConstructData> ConsumableDatas { get { return _consumables; } }
    #endregion

	#region Private properties
 	
	private static ItemDatabase _instance = null;
	/// <summary>
	/// Static, so it is shared by every ItemDatabase object. Once any instance has loaded,
	/// Initialize on another instance logs an error and loads nothing.
	/// </summary>
	private static bool			_initialized = false;

	private Dictionary<string, BaseItem>						    _items		     = new Dictionary<string, BaseItem>();
	private Dictionary<string, WeaponItem.ConstructData>		    _weapons	     = new Dictionary<string, WeaponItem.ConstructData>();
	private Dictionary<string, CollectibleItem.ConstructData>	    _collectibles    = new Dictionary<string, CollectibleItem.ConstructData>();
	private Dictionary<string, ConsumableItem.ConstructData>	    _consumables     = new Dictionary<string, ConsumableItem.ConstructData>();
    #endregion

	#region Public methods
	public static ItemDatabase CreateInstance()
	{
		// Calling this again after an instance exists logs an error and returns that same
		// instance, so it never replaces the stored database.
		_instance = InstantiateItemDatabase();
		return _instance;
	}
	#endregion

	private	static	ItemDatabase InstantiateItemDatabase()
	{
		if (null == _instance)
		{
			ItemDatabase database = new ItemDatabase();
			database.Initialize();
			return database;
		}
		else
		{
			Debug.LogError("[ItemDatabase] Instantiating Item Database, but there is already one!");
			return _instance;
		}
	}

	#region Public properties
	/// <summary>
	/// Returns the singleton instance of the ItemDatabase.
	/// </summary>
	public static ItemDatabase Instance	{ get { return _instance; } }
	#endregion

	#region Public methods
	public void	Initialize()
	{
		// The four loads run in this order. Construction later needs a base item entry plus, for
		// typed items, the matching record with the same ID.
		if (false == _initialized)
		{
			LoadBaseItems();
			LoadWeapons();
			LoadCollectibles();
			LoadConsumables();

			// Set only after all four loads complete; if one throws, the flag stays false.
			_initialized = true;
		}
		else
		{
			Debug.LogError("ItemDatabase::Initialize - Trying to initialize but already has.");
		}
	}
	#endregion

    #region Item Retrieval methods APIs
	public	BaseItem			GetBaseItem(string itemID)
	{
		// Returns null for an unknown ID; a null ID makes ContainsKey throw ArgumentNullException.
		return ( _items.ContainsKey(itemID) ? _items[itemID] : null );
	}
	
	public	WeaponItem.ConstructData	GetWeaponData(string weaponID)
	{
		return ( _weapons.ContainsKey(weaponID) ? _weapons[weaponID] : null );
	}

	public	CollectibleItem.ConstructData	GetCollectibleData(string collectibleID)
	{
		return ( _collectibles.ContainsKey(collectibleID) ? _collectibles[collectibleID] : null );
	}

	public	ConsumableItem.ConstructData	GetConsumableData(string consumableID)
	{
		return ( _consumables.ContainsKey(consumableID) ? _consumables[consumableID] : null );
	}
	#endregion

	#region BaseItem validation methods
	public	bool	ValidateBaseItem(string baseItemID)
	{
		// True when the ID has a base item entry; the type-specific tables are not checked.
		return (null == GetBaseItem(baseItemID) ? false : true);
	}
	#endregion 

    #region Item Instantiation methods
	/// <summary>
	/// Takes in a BaseItem ID and generates an instance of either a typed ItemInstance (if such an instance
	/// exists - if not, generates a BaseItemInstance.
	/// </summary>
	/// <param name="owner">Holds reference to the Actor who owns the Inventory that this item is coming from.</param>
	/// <param name="itemID">BaseItem ID of item instance you are attempting to create.</param>
	/// <param name="newItem">BaseItemInstance object that will get instantiated.</param>
	/// <returns>Success (item instance is not null and there were no warnings/errors) or failure (item == null or there were warnings/errors)</returns>
	public bool	ConstructBaseItemInstance( Actor owner, string itemID, out BaseItemInstance newItem, bool isVisibleOnInventory = true )
	{
		// Returns false with newItem null when the base item is missing, its type has no case, or
		// the typed record is missing.
		bool retVal = false;
		newItem = null;

		BaseItem baseData = GetBaseItem(itemID);

		if (null != baseData)
		{
			// Each branch calls one of the constructors below and succeeds when that constructor
			// returns an item.
			switch (baseData.ItemType)
			{
				case EItemType.Weapon:
					newItem = ConstructWeaponItemInstance(owner, baseData);
					retVal = (null != newItem);
					break;
				case EItemType.Collectible:
					newItem = ConstructCollectibleItemInstance(owner, baseData);
					retVal = (null != newItem);
					break;
				case EItemType.Consumable:
					newItem = ConstructConsumableItemInstance(owner, baseData);
					retVal = (null != newItem);
					break;
				case EItemType.Simple:
					newItem = ConstructSimpleItemInstance(owner, baseData);
					retVal = (null != newItem);
					break;
				case EItemType.Equippable:
					newItem = ConstructEquippableItemInstance(owner, baseData);
					retVal = (null != newItem);
					break;
				default:
					retVal = false;
					break;
			}

			// Visibility is set after construction, and only when an item was created.
			if(newItem != null){
				newItem.VisibleOnInventory = isVisibleOnInventory;
			}
		}

		return (retVal);
	}

	public	WeaponItem	ConstructWeaponItemInstance(Actor owner, BaseItem baseItem)
	{
		WeaponItem retVal;
		WeaponItem.ConstructData weaponData = GetWeaponData(baseItem.ID);

		if (null != weaponData)
		{
			retVal = new WeaponItem(owner, baseItem, weaponData, 0);
		}
		else
		{
			retVal = null;
			// A missing record is logged with the ID and gives null, which
			// ConstructBaseItemInstance turns into a false result.
			Debug.LogError("Could not construct Weapon item '" + baseItem.ID + "'. No weapon data found.");
		}

		return (retVal);
	}

	public	CollectibleItem		ConstructCollectibleItemInstance(Actor owner, BaseItem baseItem)
	{
		CollectibleItem	       retVal;
		CollectibleItem.ConstructData collectibleData = GetCollectibleData(baseItem.ID);

		if (null != collectibleData)
		{
			// Passing 0 makes the constructor use the default stack amount; passing 0 to the
			// consumable constructor below starts the stack at the record's stackAmount.
			retVal = new CollectibleItem(owner, baseItem, collectibleData, 0);	   
		}
		else
		{
			retVal = null;
			Debug.LogError("Could not construct Collectible item '" + baseItem.ID + "'. No collectible data found.");
		}

		return (retVal);
	}

	public	ConsumableItem		ConstructConsumableItemInstance(Actor owner, BaseItem baseItem)
	{
		ConsumableItem retVal;
		ConsumableItem.ConstructData consumableData = GetConsumableData(baseItem.ID);

		if (null != consumableData)
		{
			retVal = new ConsumableItem(owner, baseItem, consumableData, 0);	   
		}
		else
		{
			retVal = null;
			Debug.LogError("Could not construct Consumable item '" + baseItem.ID + "'. No consumable data found.");
		}

		return (retVal);
	}

	public	SimpleItem		ConstructSimpleItemInstance(Actor owner, BaseItem baseItem)
	{
		// No type-specific record is needed, so this and the equippable constructor below never
		// return null here.
		return ( new SimpleItem(owner, baseItem) );
	}	
	
	public	EquippableItem		ConstructEquippableItemInstance(Actor owner, BaseItem baseItem)
	{
		return ( new EquippableItem(owner, baseItem) );
	}	
	#endregion

	#region XML file loading and deserialization methods
	private void LoadBaseItems()
	{
		// Base items go through the localized loader, unlike the three record tables, which use
		// each type's own Load.
		BaseItem.ConstructDataContainer baseItems = LocalizationSerializationUtil.LoadLocalizedXMLSerializedObject<BaseItem.ConstructDataContainer>(_baseItemDatabaseXML);

		foreach (BaseItem.ConstructData item in baseItems.BaseItems)
		{
			BaseItem newItem = new BaseItem(item);
			// Dictionary.Add throws ArgumentException on a repeated ID, so each ID must appear
			// once per file. The same holds in the three loaders below.
			_items.Add(newItem.ID, newItem);
		}
	}

	private void LoadWeapons()
	{
		// Load returns null when deserialization fails.
		WeaponItem.ConstructDataContainer weapons = WeaponItem.ConstructDataContainer.Load(ItemDatabase._weaponDatabaseXML);

		foreach (WeaponItem.ConstructData weapon in weapons.Weapons)
		{
			_weapons.Add(weapon._id, weapon);
		}	
	}

	private void LoadCollectibles()
	{
		CollectibleItem.ConstructDataContainer collectibles = CollectibleItem.ConstructDataContainer.Load(ItemDatabase._collectibleDatabaseXML);
		
		foreach (CollectibleItem.ConstructData collectible in collectibles.Collectibles)
		{
			// Records are keyed by their id attribute, the same key
			// ConstructCollectibleItemInstance looks up through baseItem.ID.
			_collectibles.Add(collectible._id, collectible);
		}
	}

	private void LoadConsumables()
	{
		ConsumableItem.ConstructDataContainer consumables = ConsumableItem.ConstructDataContainer.Load(ItemDatabase._consumableDatabaseXML);
		
		foreach (ConsumableItem.ConstructData consumable in consumables.Consumables)
		{
			_consumables.Add(consumable._id, consumable);
		}
	}
	#endregion
}
