// Stands in for Easy Save 2's ES2Writer: sets and deletes tagged values of one file, written out by Save.
using System;
using System.Collections.Generic;
using System.IO;
using ES2Internal;

public class ES2Writer : IDisposable
{
	readonly string m_FullPath;
	readonly Dictionary<string, byte[]> m_Records;

	ES2Writer(string fullPath, Dictionary<string, byte[]> records)
	{
		m_FullPath = fullPath;
		m_Records = records;
	}

	// Starts from the tags the file already holds.
	public static ES2Writer Create(string path, ES2Settings settings = null)
	{
		string fullPath = ES2File.GetFullPath(path, settings);
		return new ES2Writer(fullPath, File.Exists(fullPath) ? ES2File.ReadRecords(fullPath) : new Dictionary<string, byte[]>());
	}

	public void Write<T>(T data, string tag)
	{
		m_Records[tag] = ES2File.Encode(data);
	}

	public void Delete(string tag)
	{
		m_Records.Remove(tag);
	}

	public void Save()
	{
		ES2File.WriteRecords(m_FullPath, m_Records);
	}

	public void Dispose()
	{
	}
}
