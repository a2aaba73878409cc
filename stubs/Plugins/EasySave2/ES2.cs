// Stands in for Easy Save 2's ES2: saves and loads single values, collections and raw bytes in files.
using System.Collections.Generic;
using System.IO;
using ES2Internal;

public static class ES2
{
	/// <summary>
	/// Unlike Easy Save 2, this stub does not read a "?tag=" suffix in the path as the tag. The
	/// suffix stays part of the file name, and the value is stored under the empty tag.
	/// </summary>
	public static void Save<T>(T data, string path, ES2Settings settings = null)
	{
		Dictionary<string, byte[]> records = new Dictionary<string, byte[]>();
		records[ES2File.DefaultTag] = ES2File.Encode(data);
		ES2File.WriteRecords(ES2File.GetFullPath(path, settings), records);
	}

	public static void Save<TKey, TValue>(Dictionary<TKey, TValue> data, string path, ES2Settings settings = null)
	{
		Save<Dictionary<TKey, TValue>>(data, path, settings);
	}

	public static T Load<T>(string path, ES2Settings settings = null)
	{
		return ES2File.Decode<T>(LoadRecord(path, settings));
	}

	public static T[] LoadArray<T>(string path, ES2Settings settings = null)
	{
		return ES2File.DecodeArray<T>(LoadRecord(path, settings));
	}

	public static List<T> LoadList<T>(string path, ES2Settings settings = null)
	{
		return ES2File.DecodeList<T>(LoadRecord(path, settings));
	}

	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path, ES2Settings settings = null)
	{
		return ES2File.Decode<Dictionary<TKey, TValue>>(LoadRecord(path, settings));
	}

	public static void SaveRaw(byte[] bytes, string path, ES2Settings settings = null)
	{
		string fullPath = ES2File.GetFullPath(path, settings);
		string folder = Path.GetDirectoryName(fullPath);
		if (!string.IsNullOrEmpty(folder))
		{
			Directory.CreateDirectory(folder);
		}
		File.WriteAllBytes(fullPath, bytes);
	}

	public static byte[] LoadRaw(string path, ES2Settings settings = null)
	{
		return File.ReadAllBytes(ES2File.GetFullPath(path, settings));
	}

	public static bool Exists(string path, ES2Settings settings = null)
	{
		return File.Exists(ES2File.GetFullPath(path, settings));
	}

	public static void Delete(string path, ES2Settings settings = null)
	{
		string fullPath = ES2File.GetFullPath(path, settings);
		if (File.Exists(fullPath))
		{
			File.Delete(fullPath);
		}
	}

	static byte[] LoadRecord(string path, ES2Settings settings)
	{
		return ES2File.GetRecord(ES2File.ReadRecords(ES2File.GetFullPath(path, settings)), ES2File.DefaultTag, path);
	}
}
