/*
 * Holds an item type's fixed data. ConstructData holds the fields read from the XML attributes of
 * one item. ConstructDataContainer wraps a list of them under a BaseItemCollection root and can
 * save itself to XML. BaseItem copies one ConstructData into private fields and exposes them as
 * read-only properties. During that copy, a negative hard-mode maximum falls back to the normal
 * maximum, and empty inventory dialog sheet or cue values are filled from the tutorial ones.
 * MaxQuantity reads the current difficulty setting on every call, so the same item can report
 * different caps as that setting changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;

public class BaseItem
{
    // Constructor Data
    public class ConstructData
    {
        /// <summary>
        /// Each field maps to one XML attribute of a BaseItem element. XmlSerializer sets only the
        /// attributes that are present, so an element that omits one keeps the initializer value
        /// shown here.
        /// </summary>
        [XmlAttribute("id")]
        public string _id = "ItemID";
        [XmlAttribute("image")]
        public string _image = string.Empty;
        [XmlAttribute("type")]
        public EItemType _itemType = EItemType.Simple;
        [XmlAttribute("displayName")]
        public string _displayName = "ItemDisplayName";
        [XmlAttribute("description")]
        public string _description = "ItemDescription";
        [XmlAttribute("maxQuantity")]
        public int _maxQuantity = 1;
        /// <summary>
        /// -1 means there is no separate hard-mode cap. The BaseItem constructor replaces any
        /// negative value with _maxQuantity.
        /// </summary>
        [XmlAttribute("hardMaxQuantity")]
        public int _hardMaxQuantity = -1;
        [XmlAttribute("isStackable")]
        public bool _isStackable = false;
        [XmlAttribute("isSwappable")]
        public bool _isSwappable = false;
        [XmlAttribute("isConfiscatable")]
        public bool _isConfiscatable = true;
        /// <summary>
        /// A negative price marks the item as not sellable; see BaseItem.IsSellable.
        /// </summary>
        [XmlAttribute("sellPrice")]
        public int _sellPrice = -1;
        [XmlAttribute("inventoryDialogSheet")]
        public string _inventoryDialogSheet = string.Empty;
        [XmlAttribute("inventoryDialogCue")]
        public string _inventoryDialogCue = string.Empty;
        [XmlAttribute("tutorialDialogSheet")]
        public string _tutorialDialogSheet = string.Empty;
        [XmlAttribute("tutorialDialogCue")]
        public string _tutorialDialogCue = string.Empty;
        [XmlAttribute("sellIcon")]
        public string _sellIcon = string.Empty;
        [XmlAttribute("acquiredIcon")]
        public string _acquiredIcon = string.Empty;
        [XmlAttribute("itunesURL")]
        public string _itunesURL = string.Empty;
        [XmlAttribute("forceTutorial")]
        public bool _forceTutorial = false;
        
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to build each element before it fills in
        /// the attributes.
        /// </summary>
        public ConstructData()
        {}

        public ConstructData(string id, string image, 
            EItemType itemType, string displayName, string description, 
            bool isStackable, int maxQuantity, 
            bool isSwappable, bool isConfiscatable, int sellPrice,
            string tutorialDialogSheet, string tutorialDialogCue,
            string inventoryDialogSheet, string inventoryDialogCue, 
            string sellIcon, string acquiredIcon,
            string itunesURL,
            bool forceTutorial)
        {
            _id = id;
            _image = image;
            _itemType = itemType;
            _displayName = displayName;
            _description = description;
            _isStackable = isStackable;
            _maxQuantity = maxQuantity;
            // This constructor takes no hard-mode cap, so it copies maxQuantity and the item has
            // the same cap at every difficulty.
            _hardMaxQuantity = maxQuantity;
            _isSwappable = isSwappable;
            _isConfiscatable = isConfiscatable;
            _sellPrice = sellPrice;
            _tutorialDialogSheet = tutorialDialogSheet;
            _tutorialDialogCue = tutorialDialogCue;
            _inventoryDialogSheet = inventoryDialogSheet;
            _inventoryDialogCue = inventoryDialogCue;
            _sellIcon = sellIcon;
            _acquiredIcon = acquiredIcon;
            _itunesURL = itunesURL;
            _forceTutorial = forceTutorial;
        }
    }
    
    /// <summary>
    /// Root object of the item XML. The BaseItems element holds one BaseItem child per
    /// ConstructData in the list.
    /// </summary>
    [XmlRoot("BaseItemCollection")]
    public class ConstructDataContainer : ICSVTranslatable
    {
        [XmlArray("BaseItems")]
        [XmlArrayItem("BaseItem")]
        public List<ConstructData> BaseItems = new List<ConstructData>();

        public ConstructDataContainer() {}

        /// <summary>
        /// Writes the whole collection to path through SerializationUtil, using the element and
        /// attribute names set by the Xml attributes on these types.
        /// </summary>
        public void Save(string path)
        {
            SerializationUtil.SerializeObjectToXML<ConstructDataContainer>(this, path);
        }

        public string Name
        {
            get { return "BaseItems"; }
        }
    }

    // Parameters
    private bool _isStackable = false;
    private bool _isSwappable = false;
    private bool _forceTutorial = false;

    private string _id = "ItemID";
    private string _image = string.Empty;
    /// <summary>
    /// Starts as Invalid rather than the Simple default of ConstructData, so an item made with the
    /// parameterless constructor reports Invalid.
    /// </summary>
    private EItemType _itemType = EItemType.Invalid;
    private string _displayName = "ItemDisplayName";
    private string _description = "ItemDescription";
    private int _maxQuantity = 1;
    private int _hardMaxQuantity = -1;
    private bool _isConfiscatable = true;
    private int _sellPrice = -1;
    private string _inventoryDialogSheet = string.Empty;
    private string _inventoryDialogCue = string.Empty;
    private string _tutorialDialogSheet = string.Empty;
    private string _tutorialDialogCue = string.Empty;
    private string _sellIcon = string.Empty;
    private string _acquiredIcon = string.Empty;
    private string _itunesURL = string.Empty;

    // Properties
    public string ID { get { return _id; } }
    public string Image { get { return _image; } }
    public EItemType ItemType { get { return _itemType; } }
    /// <summary>
    /// The data stores line breaks as the two characters backslash and n. These getters turn them
    /// into real newlines on every read, so "Old\nKey" written that way becomes two lines.
    /// </summary>
    public string DisplayName { get { return _displayName.Replace("\\n", "\n"); } }
    public string Description { get { return _description.Replace("\\n", "\n"); } }
    public bool IsSwappable { get { return _isSwappable; } }
    /// <summary>
    /// Hard or any higher difficulty uses _hardMaxQuantity, and lower ones use _maxQuantity. The
    /// choice is made on each access, so a cached value goes stale when the difficulty changes.
    /// </summary>
    public int MaxQuantity { get { return ((Difficulty)InGameOptions.Instance.DifficultySetting >= Difficulty.Hard) ? _hardMaxQuantity : _maxQuantity; } }
    public bool IsStackable { get { return _isStackable; } }
    public bool IsConfiscatable { get { return _isConfiscatable; } }
    /// <summary>
    /// Zero counts as sellable. Only negative prices, such as the -1 default, make this false.
    /// </summary>
    public bool IsSellable { get { return _sellPrice >= 0; } }
    public int SellPrice { get { return _sellPrice; } }
    public bool ForceTutorial { get { return _forceTutorial; } }

    public string InventoryDialogSheet { get { return _inventoryDialogSheet; } }
    public string InventoryDialogCue { get { return _inventoryDialogCue; } }
    public string TutorialDialogSheet { get { return _tutorialDialogSheet; } }
    public string TutorialDialogCue { get { return _tutorialDialogCue; } }
    public string SellIcon { get { return _sellIcon; } }
    public string AcquiredIcon { get { return _acquiredIcon; } }
    public string ITunesURL { get { return _itunesURL; } }

    public BaseItem() {}

    public BaseItem(ConstructData constructData)
    {
        _id = constructData._id;
        _image = constructData._image;
        _itemType = constructData._itemType;
        _displayName = constructData._displayName;
        _description = constructData._description;
        _isStackable = constructData._isStackable;
        _maxQuantity = constructData._maxQuantity;
        // Depends on _maxQuantity being set on the previous line. Example: maxQuantity 5 with
        // hardMaxQuantity -1 gives a hard-mode cap of 5; with hardMaxQuantity 3 the cap is 3 on
        // Hard and above.
        _hardMaxQuantity = constructData._hardMaxQuantity >= 0 ? constructData._hardMaxQuantity : _maxQuantity;
        _isSwappable = constructData._isSwappable;
        _isConfiscatable = constructData._isConfiscatable;
        _sellPrice = constructData._sellPrice;
        _forceTutorial = constructData._forceTutorial;
        _tutorialDialogSheet = constructData._tutorialDialogSheet;
        _tutorialDialogCue = constructData._tutorialDialogCue;
        _inventoryDialogSheet = constructData._inventoryDialogSheet;
        _inventoryDialogCue = constructData._inventoryDialogCue;
        _sellIcon = constructData._sellIcon;
        _acquiredIcon = constructData._acquiredIcon;
        _itunesURL = constructData._itunesURL;

        // An item with only tutorial dialog configured reuses it for its inventory dialog. Sheet
        // and cue fall back separately, so an inventory sheet that is set can end up paired with
        // the tutorial cue.
        if (string.IsNullOrEmpty(_inventoryDialogSheet) && !string.IsNullOrEmpty(_tutorialDialogSheet))
            _inventoryDialogSheet = _tutorialDialogSheet;
        if (string.IsNullOrEmpty(_inventoryDialogCue) && !string.IsNullOrEmpty(_tutorialDialogCue))
            _inventoryDialogCue = _tutorialDialogCue;
    }
}
