using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Writes objects out as XML files.
/// </summary>
public static class SerializationUtil
{
	/// <summary>
	/// Writes the object to the file at path as indented UTF-8 XML, replacing the file if it exists.
	/// </summary>
	public static void SerializeObjectToXML<T>(T obj, string path)
	{
		using (var stream = new FileStream(path, FileMode.Create))
		{
			using (var writer = new XmlTextWriter(stream, Encoding.UTF8))
			{
				writer.Formatting = Formatting.Indented;
				new XmlSerializer(typeof(T)).Serialize(writer, obj);
			}
		}
	}
}
