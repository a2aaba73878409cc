using System;

/// <summary>
/// Array helpers.
/// </summary>
public static class CamoArrayUtil
{
	/// <summary>
	/// False for a null array.
	/// </summary>
	public static bool Contains<T>(T[] array, T item)
	{
		return array != null && Array.IndexOf(array, item) >= 0;
	}

	/// <summary>
	/// A copy of the array without the entries whose flag in remove is set.
	/// </summary>
	public static T[] Remove<T>(T[] array, bool[] remove)
	{
		int kept = 0;
		for (int i = 0; i < array.Length; i++)
		{
			if (i >= remove.Length || !remove[i])
			{
				kept++;
			}
		}
		T[] result = new T[kept];
		int next = 0;
		for (int i = 0; i < array.Length; i++)
		{
			if (i >= remove.Length || !remove[i])
			{
				result[next++] = array[i];
			}
		}
		return result;
	}
}
