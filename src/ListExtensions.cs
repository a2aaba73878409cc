using System.Collections.Generic;

/// <summary>
/// List helpers that keep each entry once.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// Adds the item unless the list holds it already.
	/// </summary>
	public static void AddUnique<T>(this List<T> list, T item)
	{
		if (!list.Contains(item))
		{
			list.Add(item);
		}
	}

	public static void AddUniqueRange<T>(this List<T> list, IEnumerable<T> items)
	{
		if (items == null)
		{
			return;
		}
		foreach (T item in items)
		{
			list.AddUnique(item);
		}
	}
}
