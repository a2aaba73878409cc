/*
 * Spawns and despawns one NPC according to a SpawnPointPlan, checking despawn before spawn on each
 * LateUpdate. A spawned NPC is placed far away on every axis and given a SpawnPointTraverser that
 * holds the plan. It is despawned once the traverser reports Outside and the plan wants it gone. A
 * debug kill flag blocks respawning until it is revived.
 */
using UnityEngine;

public sealed class NemesisSpawner : BaseNPCSpawner
{
    private SpawnPointPlan      plan;
    
    private bool killed;

    public SpawnPointPlan Plan
    {
        get { return plan; }
    }

    protected override void Awake()
    {
        base.Awake();

        plan = new SpawnPointPlan();
    }

    private void LateUpdate()
    {
        CheckForDespawn();
        CheckForSpawn();
    }

    private void CheckForSpawn()
    {
        if (spawnee == null)
        {
            if (!killed)
            {
                if (plan.WantsToBeSpawned())
                {
                    float hopefullyOutOfThePlayableArea = 99999.0f;
                    Spawn(new Vector3(hopefullyOutOfThePlayableArea, hopefullyOutOfThePlayableArea, hopefullyOutOfThePlayableArea), Quaternion.identity);

                    if (spawnee != null)
                    {
                        // Reuses a traverser already on the spawned object, otherwise adds one,
                        // and points it at this spawner's plan.
                        SpawnPointTraverser traverser = spawnee.GetComponent<SpawnPointTraverser>() ?? spawnee.gameObject.AddComponent<SpawnPointTraverser>();
                        traverser.Plan = plan;

                        _spawnedActor = spawnee.GetComponent<Actor>();
                        _spawnedActor.EnableHullCollision(false);
                        // A loadout on the spawner takes priority over one on the spawned actor.
                        InventoryLoadoutMgr inventoryLoadout = GetComponent<InventoryLoadoutMgr>() ?? _spawnedActor.GetComponent<InventoryLoadoutMgr>();
                        InventoryLoadoutMgr.SetupActorLoadout(_spawnedActor, inventoryLoadout);

                        _spawnedActor.LoadUniqueCharacterData();
                        _spawnedActor.PostSpawn();
                        // workScheduler must be set last!
                        _spawnedActor.WorkScheduler = _workScheduler;
                    }
                }
            }            
        }
    }

    private void CheckForDespawn()
    {
        if (spawnee != null)
        {
            SpawnPointTraverser traverser = spawnee.GetComponent<SpawnPointTraverser>();
            // Despawns only once the traverser is back outside. Its plan is cleared first so it no
            // longer follows it.
            if (traverser.Status == SpawnPointTraverser.State.Outside)
            {
                if (plan.WantsToDespawn())
                {
                    traverser.Plan = null;
                    
                    _spawnedActor = null;
                    Despawn(spawnee.transform);
                }
            }
        }
    }

    /// <summary>
    /// Grants the item to the live actor if there is one, and also to the spawner's own loadout,
    /// which later spawns are set up from.
    /// </summary>
    public override void GrantItem(string itemID)
    {
        if(_spawnedActor != null)
        {
            ItemGranter.GrantItem(_spawnedActor, itemID);
        }

        InventoryLoadoutMgr inventoryLoadout = GetComponent<InventoryLoadoutMgr>();
        if (inventoryLoadout != null)
        {
            ItemGranter.GrantItem(inventoryLoadout, itemID);
        } 
    }

    protected override void Debug_KillDespawned()
    {
        // Only blocks new spawns; an NPC that is already spawned is left alone.
        killed = true;
    }

    protected override void Debug_ReviveDespawned()
    {
        killed = false;
    }
}
