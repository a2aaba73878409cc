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
}
