using System;
using UnityEngine;

/// <summary>
/// Spawns one character from a prefab and despawns it again. Spawners that share a pool name are
/// updated together by the SpawnerManager through the updaters they register.
/// </summary>
public abstract class Spawner : MonoBehaviour
{
    [SerializeField] private GameObject prefab = null;
    [SerializeField] private string poolName = "Characters";

    protected Spawnee spawnee;

    public Spawnee Spawnee
    {
        get { return spawnee; }
    }

    public string PoolName
    {
        get { return poolName; }
    }

    protected virtual bool CanSpawn()
    {
        return spawnee == null;
    }

    /// <summary>
    /// Makes the character at the pose and tells its components OnSpawned. Null when there is no
    /// prefab.
    /// </summary>
    public Transform Spawn(Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
        {
            return null;
        }

        GameObject spawned = (GameObject)Instantiate(prefab, position, rotation);
        spawnee = spawned.GetComponent<Spawnee>() ?? spawned.AddComponent<Spawnee>();
        spawnee.Spawner = this;
        spawned.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
        return spawned.transform;
    }

    /// <summary>
    /// Tells the character's components OnDespawned and removes it.
    /// </summary>
    public void Despawn(Transform spawned)
    {
        if (spawned != null)
        {
            spawned.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            Destroy(spawned.gameObject);
        }

        spawnee = null;
    }

    /// <summary>
    /// Joins this spawner's pool; the updater is called with the pool name once a frame.
    /// </summary>
    protected void RegisterUpdater(Action<string> updater)
    {
        SpawnerManager.Instance.Register(this, updater);
    }
}
