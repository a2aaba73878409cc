using System.Collections.Generic;

/// <summary>
/// Remembers which scene objects have changed state since the world state was last saved.
/// </summary>
public static class ModificationTracker
{
	private static readonly HashSet<object> modified = new HashSet<object>();

	public static void NotifyChange(object changed)
	{
		if (changed != null)
		{
			modified.Add(changed);
		}
	}

	public static bool IsModified(object obj)
	{
		return obj != null && modified.Contains(obj);
	}

	/// <summary>
	/// Called once the changes are saved.
	/// </summary>
	public static void Clear()
	{
		modified.Clear();
	}
}
