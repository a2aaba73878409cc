/// <summary>
/// Static relay that lets any code subscribe to, unsubscribe from, and raise a shared notification
/// that a GameObject has despawned; raising it with no subscribers does nothing.
/// </summary>
public static class Blackboard
{
	public delegate void OnGameObjectDespawnedDelegate(UnityEngine.GameObject g);

	private static event OnGameObjectDespawnedDelegate OnGameObjectDespawned;

	public static void RegisterForDespawnDelegate(OnGameObjectDespawnedDelegate function)
	{
		OnGameObjectDespawned += function;
	}

	public static void RemoveFromDespawnDelegate(OnGameObjectDespawnedDelegate function)
	{
		if (OnGameObjectDespawned != null)
		{
			OnGameObjectDespawned -= function;
		}
	}

	public static void GameObjectDespawned(UnityEngine.GameObject g)
	{
		if (OnGameObjectDespawned != null)
		{
			OnGameObjectDespawned(g);
		}
	}
}
