using UnityEngine;

/// <summary>
/// Drops a loot bag where a guard who is down for good lies, holding that guard's inventory, and
/// removes bags once they are emptied.
/// </summary>
public class LootSpawner : Singleton<LootSpawner>
{
    [SerializeField]
    private PickUpInventory lootDropPrefab;

    public void SpawnLootDrop(CharacterSpawner spawner)
    {
        if (lootDropPrefab == null)
        {
            return;
        }
        PickUpInventory lootDrop = (PickUpInventory)Instantiate(lootDropPrefab);
        lootDrop.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
        spawner.InitPickUpInventory(lootDrop);
        spawner.SetLootDrop(lootDrop);
    }

    public void Despawn(PickUpInventory lootDrop)
    {
        if (lootDrop != null)
        {
            Poolable.DespawnOrDeactivate(lootDrop.gameObject);
        }
    }
}
