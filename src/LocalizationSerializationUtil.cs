using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Loads Resources text in the current language: the localized file when there is one, otherwise
/// the original.
/// </summary>
public static class LocalizationSerializationUtil
{
	public static TextAsset LoadLocalizedTextAsset(string path)
	{
		TextAsset asset = Resources.Load(LocalizationManager.GetLocalizedVersionOfFileDirectory(path)) as TextAsset;
		if (asset == null)
		{
			asset = Resources.Load(path) as TextAsset;
		}
		return asset;
	}

	/// <summary>
	/// The object the XML file holds, or the default when there is no such file.
	/// </summary>
	public static T LoadLocalizedXMLSerializedObject<T>(string path)
	{
		TextAsset asset = LoadLocalizedTextAsset(path);
		if (asset == null)
		{
			return default(T);
		}
		var serializer = new XmlSerializer(typeof(T));
		using (var reader = new StringReader(asset.text))
		{
			return (T)serializer.Deserialize(reader);
		}
	}
}
