// Part of the Easy Save 2 stand-in: the file format, a list of tag -> value records, each value in Unity Serializer bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Serialization;
using UnityEngine;

namespace ES2Internal
{
	public static class ES2File
	{
		// The tag of the single value that ES2.Save and ES2.Load use.
		public const string DefaultTag = "";

		public static string GetFullPath(string path, ES2Settings settings)
		{
			if (settings != null && settings.saveLocation == ES2Settings.SaveLocation.Resources)
			{
				return Path.Combine(AppContext.BaseDirectory, "Resources", path.TrimStart('/', '\\'));
			}
			return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
		}

		/// <summary>
		/// This layout is not Easy Save 2's file format, so neither can read the other's files. It
		/// is an Int32 record count, then for each record a tag string, an Int32 byte length and
		/// the bytes.
		/// </summary>
		public static Dictionary<string, byte[]> ReadRecords(string fullPath)
		{
			Dictionary<string, byte[]> records = new Dictionary<string, byte[]>();
			using (BinaryReader reader = new BinaryReader(File.OpenRead(fullPath)))
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string tag = reader.ReadString();
					records[tag] = reader.ReadBytes(reader.ReadInt32());
				}
			}
			return records;
		}

		public static void WriteRecords(string fullPath, Dictionary<string, byte[]> records)
		{
			string folder = Path.GetDirectoryName(fullPath);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			using (BinaryWriter writer = new BinaryWriter(File.Create(fullPath)))
			{
				writer.Write(records.Count);
				foreach (KeyValuePair<string, byte[]> record in records)
				{
					writer.Write(record.Key);
					writer.Write(record.Value.Length);
					writer.Write(record.Value);
				}
			}
		}

		public static byte[] GetRecord(Dictionary<string, byte[]> records, string tag, string path)
		{
			byte[] data;
			if (!records.TryGetValue(tag, out data))
			{
				throw new IOException("ES2: no data tagged '" + tag + "' in " + path);
			}
			return data;
		}

		public static byte[] Encode(object value)
		{
			return UnitySerializer.Serialize(value);
		}

		public static T Decode<T>(byte[] data)
		{
			return (T)UnitySerializer.Deserialize(data);
		}

		// A saved array or list loads as either.
		public static T[] DecodeArray<T>(byte[] data)
		{
			object value = UnitySerializer.Deserialize(data);
			return value == null ? null : value as T[] ?? ((IEnumerable<T>)value).ToArray();
		}

		public static List<T> DecodeList<T>(byte[] data)
		{
			object value = UnitySerializer.Deserialize(data);
			return value == null ? null : value as List<T> ?? new List<T>((IEnumerable<T>)value);
		}
	}
}
