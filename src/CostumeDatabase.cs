/*
 * Builds, on first access to Instance, one shared catalogue of costumes from a localized XML file:
 * each Costume entry becomes a Costume object, or an instance of the subclass its type attribute
 * names, and its unlock event ID is kept in a map keyed by costume ID. The default costume lives
 * apart from that list, so Get and GetUnlockedCostumes add it themselves. A listed costume counts
 * as unlocked when its recorded event has triggered in ProgressionMgr.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The costumes, read once from the item database's costume file. A costume is unlocked once its
/// unlock progression event has triggered; the default costume is always available.
/// </summary>
public class CostumeDatabase
{
	public const string DefaultCostumeID = "Default";

	public class CostumeData
	{
		[XmlAttribute("id")]
		public string ID;
		[XmlAttribute("type")]
		public string Type;
		[XmlAttribute("title")]
		public string TitleLOCID;
		[XmlAttribute("description")]
		public string DescriptionLOCID;
		[XmlAttribute("cue")]
		public string Cue;
		[XmlAttribute("unlockEventID")]
		public string UnlockEventID;
	}

	[XmlRoot("Costumes")]
	public class CostumeDataList
	{
		[XmlElement("Costume")]
		public List<CostumeData> Costumes = new List<CostumeData>();
	}

	private static readonly ICostume defaultCostume = new Costume { ID = DefaultCostumeID, TitleLOCID = "Costume_Default_Title", DescriptionLOCID = "Costume_Default_Description" };
	private static CostumeDatabase instance;

	private readonly List<ICostume> costumes = new List<ICostume>();
	private readonly Dictionary<string, string> unlockEvents = new Dictionary<string, string>();

	public static ICostume Default { get { return defaultCostume; } }

	public static CostumeDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CostumeDatabase();
			}
			return instance;
		}
	}

	private CostumeDatabase()
	{
		// When the load returns null the catalogue stays empty, leaving Get able to find only the
		// default costume.
		CostumeDataList list = LocalizationSerializationUtil.LoadLocalizedXMLSerializedObject<CostumeDataList>(ItemDatabase._costumeDatabaseXML);
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Costumes.Count; i++)
		{
			CostumeData data = list.Costumes[i];
			// The type names a Costume subclass; a missing type gives a plain costume.
			Type type = string.IsNullOrEmpty(data.Type) ? null : Type.GetType(data.Type);
			// A type attribute that resolves to a class not derived from Costume, such as
			// System.String, also falls back to a plain Costume.
			Costume costume = (type != null && typeof(Costume).IsAssignableFrom(type)) ? (Costume)Activator.CreateInstance(type) : new Costume();
			costume.ID = data.ID;
			costume.TitleLOCID = data.TitleLOCID;
			costume.DescriptionLOCID = data.DescriptionLOCID;
			costume.Cue = data.Cue ?? string.Empty;
			costumes.Add(costume);
			// With a duplicate ID both costumes stay listed and Get returns the first, but the
			// later entry's unlock event replaces the earlier one.
			unlockEvents[data.ID] = data.UnlockEventID;
		}
	}

	/// <summary>
	/// The IDs of the unlocked costumes, the default one not included.
	/// </summary>
	public List<string> UnlockedCostumeIDs
	{
		get
		{
			var ids = new List<string>();
			for (int i = 0; i < costumes.Count; i++)
			{
				if (IsUnlocked(costumes[i]))
				{
					ids.Add(costumes[i].ID);
				}
			}
			return ids;
		}
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public ICostume Get(string id)
	{
		if (id == DefaultCostumeID)
		{
			return defaultCostume;
		}
		for (int i = 0; i < costumes.Count; i++)
		{
			if (costumes[i].ID == id)
			{
				return costumes[i];
			}
		}
		return null;
	}

	public bool IsUnlocked(ICostume costume)
	{
		if (costume == null)
		{
			return false;
		}
		if (costume == defaultCostume)
		{
			return true;
		}
		string unlockEvent;
		// A costume with no recorded or an empty unlock event stays locked, as does every listed
		// costume while ProgressionMgr.Instance is null.
		return unlockEvents.TryGetValue(costume.ID, out unlockEvent) && !string.IsNullOrEmpty(unlockEvent)
			&& ProgressionMgr.Instance != null && ProgressionMgr.Instance.HasEventIDTriggered(unlockEvent);
	}

	public List<ICostume> GetUnlockedCostumes(bool includeDefault)
	{
		var unlocked = new List<ICostume>();
		if (includeDefault)
		{
			unlocked.Add(defaultCostume);
		}
		for (int i = 0; i < costumes.Count; i++)
		{
			if (IsUnlocked(costumes[i]))
			{
				unlocked.Add(costumes[i]);
			}
		}
		return unlocked;
	}
}
