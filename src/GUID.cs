using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object's lasting identity: four ints that stay the same across loads. Every GUID in the
/// loaded scenes is kept in one global table, so that SerializableGUID links can find their object.
/// </summary>
public class GUID : MonoBehaviour
{
	[SerializeField]
	private int[] guid;

	private static readonly Dictionary<string, GUID> globalTable = new Dictionary<string, GUID>();

	public int[] GuidAsIntArray
	{
		get { return guid; }
	}

	public static bool GlobalGUIDTableIsInitializedAndHasEntries
	{
		get { return globalTable.Count > 0; }
	}

	public bool IsValid()
	{
		return IsValid(guid);
	}

	/// <summary>
	/// Four ints, not all zero.
	/// </summary>
	public static bool IsValid(int[] guid)
	{
		return guid != null && guid.Length == 4 && (guid[0] | guid[1] | guid[2] | guid[3]) != 0;
	}

	public static string StringRepresentation(int[] guid)
	{
		if (guid == null)
		{
			return string.Empty;
		}
		var builder = new System.Text.StringBuilder(guid.Length * 8);
		for (int i = 0; i < guid.Length; i++)
		{
			builder.Append(guid[i].ToString("x8"));
		}
		return builder.ToString();
	}

	/// <summary>
	/// The loaded object that carries this GUID, or null.
	/// </summary>
	public static GUID Find(int[] guid)
	{
		GUID found;
		if (IsValid(guid) && globalTable.TryGetValue(StringRepresentation(guid), out found) && found != null)
		{
			return found;
		}
		return null;
	}

	private void Awake()
	{
		// An object made at run time gets a new identity.
		if (!IsValid(guid))
		{
			byte[] bytes = Guid.NewGuid().ToByteArray();
			guid = new int[4];
			for (int i = 0; i < 4; i++)
			{
				guid[i] = BitConverter.ToInt32(bytes, i * 4);
			}
		}
		globalTable[StringRepresentation(guid)] = this;
	}

	private void OnDestroy()
	{
		string key = StringRepresentation(guid);
		GUID registered;
		if (globalTable.TryGetValue(key, out registered) && registered == this)
		{
			globalTable.Remove(key);
		}
	}
}
