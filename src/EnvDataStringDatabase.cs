using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The texts and images of the environment data points, read once from the Resources file
/// xml/EnvDataStrings. Instance is null while that file is missing.
/// </summary>
public class EnvDataStringDatabase
{
	public const string EnvDataStringsPath = "xml/EnvDataStrings";

	[Serializable]
	public class EnvDataString
	{
		[XmlAttribute]
		public string ID;
		[XmlAttribute]
		public string Image;
		[XmlAttribute]
		public string Image2;
		[XmlAttribute]
		public string ResourceAssetBundle;
		public string Title;
		public string Body;
	}

	[XmlRoot("EnvDataStrings")]
	public class EnvDataStringList
	{
		[XmlElement("EnvDataString")]
		public List<EnvDataString> Strings = new List<EnvDataString>();
	}

	private static EnvDataStringDatabase instance;

	/// <summary>
	/// Raised by PopulateEnvDataString, for the data point panel that has just opened to show the
	/// strings.
	/// </summary>
	public static event Action<EnvDataString> OnPopulateEnvDataString;

	private readonly Dictionary<string, EnvDataString> strings = new Dictionary<string, EnvDataString>();

	public static EnvDataStringDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				TextAsset asset = Resources.Load(EnvDataStringsPath) as TextAsset;
				if (asset != null)
				{
					instance = new EnvDataStringDatabase(asset.text);
				}
			}
			return instance;
		}
	}

	private EnvDataStringDatabase(string xml)
	{
		var serializer = new XmlSerializer(typeof(EnvDataStringList));
		using (var reader = new StringReader(xml))
		{
			var list = (EnvDataStringList)serializer.Deserialize(reader);
			for (int i = 0; i < list.Strings.Count; i++)
			{
				strings[list.Strings[i].ID] = list.Strings[i];
			}
		}
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public EnvDataString GetEnvDataString(string id)
	{
		EnvDataString envDataString;
		strings.TryGetValue(id, out envDataString);
		return envDataString;
	}

	public void PopulateEnvDataString(EnvDataString envDataString)
	{
		if (OnPopulateEnvDataString != null)
		{
			OnPopulateEnvDataString(envDataString);
		}
	}
}
