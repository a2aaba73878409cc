// Stands in for Easy Save 2's ES2Reader: reads tagged values from one file.
using System;
using System.Collections.Generic;
using System.IO;
using ES2Internal;

public class ES2Reader : IDisposable
{
	readonly string m_Path;
	readonly Dictionary<string, byte[]> m_Records;

	ES2Reader(string path, Dictionary<string, byte[]> records)
	{
		m_Path = path;
		m_Records = records;
	}

	// A missing file reads as one without tags.
	public static ES2Reader Create(string path, ES2Settings settings = null)
	{
		string fullPath = ES2File.GetFullPath(path, settings);
		return new ES2Reader(path, File.Exists(fullPath) ? ES2File.ReadRecords(fullPath) : new Dictionary<string, byte[]>());
	}

	public bool TagExists(string tag)
	{
		return m_Records.ContainsKey(tag);
	}

	public T Read<T>(string tag)
	{
		return ES2File.Decode<T>(ES2File.GetRecord(m_Records, tag, m_Path));
	}

	public T[] ReadArray<T>(string tag)
	{
		return ES2File.DecodeArray<T>(ES2File.GetRecord(m_Records, tag, m_Path));
	}

	public List<T> ReadList<T>(string tag)
	{
		return ES2File.DecodeList<T>(ES2File.GetRecord(m_Records, tag, m_Path));
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
	{
		return ES2File.Decode<Dictionary<TKey, TValue>>(ES2File.GetRecord(m_Records, tag, m_Path));
	}

	/// <summary>
	/// Empty here because Create reads the whole file and closes it at once. Easy Save 2's reader
	/// keeps its stream open until it is disposed.
	/// </summary>
	public void Dispose()
	{
	}
}
