using UnityEngine;

/// <summary>
/// Handles PickUpInventory-specific conditions.
/// </summary>
public class PickUpInventory : PickUpItem
{
	private CharacterSpawner originalOwner = null;
	public CharacterSpawner OriginalOwner
	{
		get { return originalOwner; }
	}

	private MasterInventory inventory = null;
	public MasterInventory Inventory
	{
		get { return inventory; }
	}

	public Collider Collider
	{
		get; private set;
	}

	/// <summary>
	/// Clears _spent so that a pooled bag can be picked up again after it is reused.
	/// </summary>
	public void SetStateData(CharacterSpawner spawner, MasterInventory inventory, Vector3 position, Quaternion rotation)
	{
		originalOwner = spawner;
		this.inventory = inventory;

		transform.position = position;
		transform.rotation = rotation;

		_spent = false;
	}

	public override int PickUp(Actor actor)
	{
		// The whole bag is handed over, and the bag stays in the world until it has been emptied.
		bool addAttempt = actor.AddInventory(Inventory);
		// Add the inventory to the new owner
		if (addAttempt)
		{
			// Play dialog for goodie bag pick up succcess
			actor.PlayItemPickupDialog("GoodieBag");

			// Leftover items keep the bag in the world, and the result reports a partial pickup.
			if (inventory.Items.Count == 0)
			{
				// Success, pickup will always succeed in the case of a player, which is the only user of this class.
				if (_eventOnObjectRemoved != null)
				{
					_eventOnObjectRemoved.StartEvent();
				}

				originalOwner.UpdateStateDataFromPickUp(this);
				// Fortunately, PickUpInventory is not currently used for corpses, which do not use LootSpawner.
				LootSpawner.Instance.Despawn(this);
				_spent = true;

				return PickUpItem.PickUpSuccessObjectRemoved;
			}
			else
			{
				return PickUpItem.pickUpSuccessObjectPartiallyRemoved;
			}
		}
		else
		{
			// Play dialog for goodie bag pick up failed
			actor.PlayItemPickupDialog("PickUpItem_Failure_Generic");

			// An empty bag is despawned even when the add failed, so no empty bag lingers in the
			// world.
			if (inventory.Items.Count == 0)
			{
				originalOwner.UpdateStateDataFromPickUp(this);
				// Fortunately, PickUpInventory is not currently used for corpses, which do not use LootSpawner.
				LootSpawner.Instance.Despawn(this);
				_spent = true;
			}

			return PickUpItem.PickUpFailed;
		}
	}

	/// <summary>
	/// Runs on every pool spawn, so the Spawnee is added at most once and the collider is cached
	/// again each time.
	/// </summary>
	private void OnSpawned()
	{
		// Hack to add a Spawnee for RESTART_ALL to work.
		Spawnee foundSpawnee = GetComponent<Spawnee>();
		if(foundSpawnee == null)
		{
			gameObject.AddComponent<Spawnee>();
		}

		// Re-cache collider
		Collider = GetComponent<Collider>();
	}
}
