using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A saved link to a scene object through the GUID it carries, resolved through GUID's global
/// table once that object is loaded.
/// </summary>
[Serializable]
public class SerializableGUID
{
	[SerializeField]
	private int[] guid;

	public int[] GuidAsIntArray
	{
		get { return guid; }
	}

	public static bool IsValid(SerializableGUID serializableGuid)
	{
		return serializableGuid != null && GUID.IsValid(serializableGuid.guid);
	}

	public static bool Exists(List<SerializableGUID> guids, int[] guid, out int index)
	{
		if (guids != null)
		{
			for (index = 0; index < guids.Count; index++)
			{
				if (guids[index] != null && Matches(guids[index].guid, guid))
				{
					return true;
				}
			}
		}
		index = -1;
		return false;
	}

	public static bool Exists(IList<int[]> guids, int[] guid)
	{
		for (int i = 0; i < guids.Count; i++)
		{
			if (Matches(guids[i], guid))
			{
				return true;
			}
		}
		return false;
	}

	private static bool Matches(int[] a, int[] b)
	{
		if (a == null || b == null || a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}

	public GameObject GetLinkedGameObject()
	{
		GUID linked = GUID.Find(guid);
		return linked != null ? linked.gameObject : null;
	}

	public T GetLinkedComponent<T>()
	{
		GameObject linked = GetLinkedGameObject();
		return linked != null ? linked.GetComponent<T>() : default(T);
	}

	public Component GetLinkedComponent(Type type)
	{
		GameObject linked = GetLinkedGameObject();
		return linked != null ? linked.GetComponent(type) : null;
	}

	/// <summary>
	/// The T of each linked object that is loaded and has one, in the list's order.
	/// </summary>
	public static List<T> GetComponentsFromGUIDs<T>(List<SerializableGUID> guids) where T : Component
	{
		var components = new List<T>();
		if (guids != null)
		{
			for (int i = 0; i < guids.Count; i++)
			{
				if (IsValid(guids[i]))
				{
					T component = guids[i].GetLinkedComponent<T>();
					if (component != null)
					{
						components.Add(component);
					}
				}
			}
		}
		return components;
	}
}
