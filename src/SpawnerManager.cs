using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the spawners of each pool and calls each pool's updaters once a frame with its name.
/// Made on first use when the scene holds none.
/// </summary>
public class SpawnerManager : MonoBehaviour
{
    private static SpawnerManager instance;

    private readonly Dictionary<string, List<Spawner>> pools = new Dictionary<string, List<Spawner>>();
    private readonly Dictionary<string, List<Action<string>>> updaters = new Dictionary<string, List<Action<string>>>();
    private readonly List<string> poolNames = new List<string>();

    public static SpawnerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SpawnerManager>();
                if (instance == null)
                {
                    instance = new GameObject("SpawnerManager").AddComponent<SpawnerManager>();
                }
            }
            return instance;
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Adds the spawner to its pool and the updater to the pool's updaters, each once.
    /// </summary>
    public void Register(Spawner spawner, Action<string> updater)
    {
        string poolName = spawner.PoolName;
        List<Spawner> spawners;
        if (!pools.TryGetValue(poolName, out spawners))
        {
            spawners = new List<Spawner>();
            pools.Add(poolName, spawners);
            updaters.Add(poolName, new List<Action<string>>());
            poolNames.Add(poolName);
        }

        if (!spawners.Contains(spawner))
        {
            spawners.Add(spawner);
        }

        if (updater != null && !updaters[poolName].Contains(updater))
        {
            updaters[poolName].Add(updater);
        }
    }

    /// <summary>
    /// Null for a pool nobody joined. Destroyed spawners are dropped first.
    /// </summary>
    public List<Spawner> GetSpawnersInPool(string poolName)
    {
        List<Spawner> spawners;
        if (pools.TryGetValue(poolName, out spawners))
        {
            spawners.RemoveAll(spawner => spawner == null);
            return spawners;
        }
        return null;
    }

    void Update()
    {
        for (int i = 0; i < poolNames.Count; ++i)
        {
            List<Action<string>> poolUpdaters = updaters[poolNames[i]];
            for (int j = 0; j < poolUpdaters.Count; ++j)
            {
                poolUpdaters[j](poolNames[i]);
            }
        }
    }
}
