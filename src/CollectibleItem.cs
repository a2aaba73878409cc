/*
 * Defines a collectible inventory item whose type, chapter, linked item ID, quest flag and one-use
 * flag come from XML definition records. ConstructDataContainer reads the record list from a Unity
 * Resources text asset with XmlSerializer, or writes it to a file path. Each ConstructData record
 * is then handed to the public constructor, which runs base initialization and copies the record's
 * fields into read-only properties.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

/// <summary>
/// A resource class used for simple inventory items. 
/// </summary>
public class CollectibleItem : BaseItemInstance
{
	#region Enumerations

	public enum ECollectibleType
	{
		Invalid,
		Tool,
		Gear,
		Gadget,
		ZagerArtifact,
		Contraband,
		Data,
		AudioTape,
		Key,
		PinCode,
		ThumbPrint,
		VoiceCode,
		BannedBook,
		BannedGame,
		Blueprint,
		PetriDish
	}
	#endregion

	#region Fields

    /// <summary>
    /// The XmlRoot, XmlArray and XmlArrayItem names fix the file layout: a CollectibleCollection
    /// root holding a Collectibles element with one Collectible element per record. Renaming them
    /// stops existing files from being read.
    /// </summary>
    [XmlRoot("CollectibleCollection")]
    public class ConstructDataContainer
    {
        [XmlArray("Collectibles")]
        [XmlArrayItem("Collectible")]
        public List<ConstructData> Collectibles = new List<ConstructData>();

		public void	Save(string path)
        {
            // FileMode.Create truncates an existing file, so a save replaces the whole collection
            // rather than appending to it.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                using (XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;

                    XmlSerializer serializer = new XmlSerializer(typeof(CollectibleItem.ConstructDataContainer));
                    serializer.Serialize(writer, this);
                }
            }
        }
		
		/// <summary>
		/// Load takes a Resources path without extension, while Save writes to a file system path
		/// through FileStream.
		/// </summary>
		public	static ConstructDataContainer Load(string path)
		{
			//Instantiate a TextAsset object to store serialized collection
			TextAsset targetFile = (TextAsset) Resources.Load(path);
			
			//Open stream and read it to end
			using (MemoryStream memoryStream = new MemoryStream(targetFile.bytes))
			{
				using (XmlTextReader reader = new XmlTextReader(memoryStream))
				{
					// Setting XmlResolver to null keeps the reader from fetching external DTDs or
					// entities referenced by the text.
					reader.XmlResolver = null;

					//Retrieve XML text
					XmlSerializer serializer = new XmlSerializer(typeof(CollectibleItem.ConstructDataContainer));
					
					// Only deserialization errors are caught here. They are logged with the path
					// and turned into a null return, so callers receive null instead of an
					// exception.
					try
					{
						//Deserialize text
						return serializer.Deserialize(reader) as CollectibleItem.ConstructDataContainer;
					}
					catch (System.Exception exception)
					{
						Debug.LogError("[CRASH] Object definition " + path + " threw the following exception:");
						Debug.LogException(exception);
						return null;
					}
				}
			}
		}
    }

    public class ConstructData
	{
		[XmlAttribute("id")]			public string					_id					= "CollectibleID";
		[XmlAttribute("collectibleType")]	public ECollectibleType			_collectibleType;
		[XmlAttribute("chapter")]			public ProgressionDatabase.EChapter _chapter;
		[XmlAttribute("linkedItemID")]	public string					_linkedItemID		= string.Empty;
		[XmlAttribute("isQuestItem")]	public bool						_isQuestItem;
		[XmlAttribute("isOneUse")]		public bool						_isOneUse;
	}

	#endregion

	#region Properties

	public ECollectibleType CollectibleType		{ get { return (_collectibleType); } }
	public ProgressionDatabase.EChapter	AssociatedChapter	{ get { return (_associatedChapter); } }
	public string		    LinkedItemID		{ get { return (_linkedItemID); } }
	public bool             IsQuestItem			{ get { return (_isQuestItem); } }
	public bool				IsOneUse			{ get { return (_isOneUse); } }
	#endregion

	#region Private variables

	private	ECollectibleType _collectibleType;
	private ProgressionDatabase.EChapter _associatedChapter;
	private string _linkedItemID;
	private bool _isQuestItem;
	private bool _isOneUse;

	#endregion

	#region Constructors

	/// <summary>
	/// Default constructor for an inventory item.
	/// </summary>
	private CollectibleItem() {}

	public CollectibleItem(Actor owner, BaseItem baseItem, ConstructData constructData, int quantity = 0)
	{
		// A quantity below 1, including the default 0, falls back to GetDefaultStackAmount. For
		// example, quantity 0 gives the default stack and quantity 3 gives 3.
		int initQty = ( quantity < 1 ? GetDefaultStackAmount() : quantity );
		
		Initialize(owner, baseItem, initQty);
		
		_collectibleType     = constructData._collectibleType;    
		_associatedChapter   = constructData._chapter;
		_linkedItemID        = constructData._linkedItemID;
		_isQuestItem		 = constructData._isQuestItem;
		_isOneUse			 = constructData._isOneUse;
	}
	#endregion
}
