using UnityEngine;

/// <summary>
/// Drops a loot bag where a guard who is down for good lies, holding that guard's inventory, and
/// removes bags once they are emptied.
/// </summary>
public class LootSpawner : MonoBehaviour
{
    private static LootSpawner instance;

    public static LootSpawner Instance { get { return instance; } }

    [SerializeField]
    private PickUpInventory lootDropPrefab;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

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
