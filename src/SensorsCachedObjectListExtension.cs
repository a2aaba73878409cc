/*
 * Lets the struct list be searched and pruned by GameObject, comparing each entry's gameObject
 * with Unity's equality. Remove drops only the first matching entry and reports whether one was
 * found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <remarks>Helps to determine if cached game objects are the same or not.</remarks>
public static class SensorsCachedObjectListExtension
{
	public static bool Remove(this List<Sensors.CachedObjectComponents> list, UnityEngine.GameObject obj)
	{
		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].gameObject == obj)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Contains(this List<Sensors.CachedObjectComponents> list, UnityEngine.GameObject obj)
	{
		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].gameObject == obj)
			{
				return true;
			}
		}
		return false;
	}
}
