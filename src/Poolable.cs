using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object that came from a pool. Despawned, it is kept inactive and handed out again by the next
/// SpawnFromPool of the same prefab; the first spawn makes it from the Resources prefab
/// poolName/prefabName.
/// </summary>
public class Poolable : MonoBehaviour
{
    private static readonly Dictionary<string, Stack<Poolable>> despawned = new Dictionary<string, Stack<Poolable>>();

    private string poolKey;

    /// <summary>
    /// Null when the pool has no such prefab. With sendSpawnMessage the object's components get
    /// OnSpawned.
    /// </summary>
    public static GameObject SpawnFromPool(string poolName, string prefabName, Vector3 position, Quaternion rotation, bool sendSpawnMessage)
    {
        string key = poolName + "/" + prefabName;
        GameObject spawned = null;
        Stack<Poolable> stack;
        while (spawned == null && despawned.TryGetValue(key, out stack) && stack.Count > 0)
        {
            Poolable pooled = stack.Pop();
            if (pooled != null)
            {
                spawned = pooled.gameObject;
                spawned.transform.position = position;
                spawned.transform.rotation = rotation;
                spawned.SetActive(true);
            }
        }
        if (spawned == null)
        {
            GameObject prefab = Resources.Load(key) as GameObject;
            if (prefab == null)
            {
                return null;
            }
            spawned = (GameObject)Instantiate(prefab, position, rotation);
            Poolable poolable = spawned.GetComponent<Poolable>();
            if (poolable == null)
            {
                poolable = spawned.AddComponent<Poolable>();
            }
            poolable.poolKey = key;
        }
        if (sendSpawnMessage)
        {
            spawned.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
        }
        return spawned;
    }

    /// <summary>
    /// A pooled object goes back to its pool; any other object is only deactivated.
    /// </summary>
    public static void DespawnOrDeactivate(GameObject obj)
    {
        Poolable poolable = obj.GetComponent<Poolable>();
        if (poolable != null && poolable.poolKey != null)
        {
            obj.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            Stack<Poolable> stack;
            if (!despawned.TryGetValue(poolable.poolKey, out stack))
            {
                stack = new Stack<Poolable>();
                despawned[poolable.poolKey] = stack;
            }
            if (!stack.Contains(poolable))
            {
                stack.Push(poolable);
            }
        }
        obj.SetActive(false);
    }
}
