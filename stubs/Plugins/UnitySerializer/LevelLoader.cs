// Stands in for Unity Serializer's LevelLoader (not the game's Pellelor.LevelLoader): the event sent when a saved level has loaded.
using System;

public static class LevelLoader
{
	public static event Action OnLoadComplete;

	internal static void RaiseLoadComplete()
	{
		if (OnLoadComplete != null)
		{
			OnLoadComplete();
		}
	}
}
