/*
 * Tests how items reach the player actor from objects in the scene. Each test builds its actors
 * and components by hand, then drives them with trigger messages, runs of frames and direct calls.
 * The constructor runs before every test: it resets the engine loop and creates the progression
 * singleton and a pickup toast object, so each test starts in a fresh scene. The tests cover
 * crates, loot bags, searchable containers, a knocked-out guard and a weapon with limited shots,
 * and they check quantities, owners and the spent or emptied state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The player's items, from the shipped Resources/XML/Inventory database.
public class PlayerItemsTests
{
	public PlayerItemsTests()
	{
		// The reset comes first so that the singleton and the toast created below belong to the
		// fresh scene and not to a scene left by an earlier test.
		EngineLoop.Reset();
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		new GameObject("ItemPickUpToast").AddComponent<ItemPickUpToast>();
	}

	[Fact]
	public void WalkingOverACrateOfTwoBatteriesGivesBothAndSpendsTheCrate()
	{
		Actor hope = ActorTests.MakeActor("Hope", true);
		PickUpItem crate = new GameObject("Crate").AddComponent<PickUpItem>();
		// These private serialized fields are set through reflection, the way a saved scene would
		// fill them, before any frame runs.
		TestScene.SetField(crate, "_itemID", ItemDatabase.CellphoneBatteryId);
		TestScene.SetField(crate, "_initialQuantity", 2);
		// One short run of frames happens before the trigger, so the crate has been through its
		// start-up frames with the values set above.
		TestScene.Run(0.05f);
		BaseItem battery = ItemDatabase.Instance.GetBaseItem(ItemDatabase.CellphoneBatteryId);

		// Hope's hull enters the crate's trigger, as the physics engine reports it.
		crate.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());
		// A quantity of 2 shows that one trigger moved the whole stack of two.
		Assert.Equal(2, hope.GetInventory().GetItemQuantity(battery));
		Assert.True(crate.Spent);

		// After two more seconds a second entry still adds nothing, because a spent crate gives no
		// more and the count stays at 2.
		TestScene.Run(2f);
		crate.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());
		Assert.Equal(2, hope.GetInventory().GetItemQuantity(battery));
	}

	/// <summary>
	/// Wraps the database's out-parameter constructor so a test can build an item inline; the first
	/// argument is passed as null.
	/// </summary>
	static BaseItemInstance Item(string id)
	{
		BaseItemInstance item;
		ItemDatabase.Instance.ConstructBaseItemInstance(null, id, out item);
		return item;
	}

	[Fact]
	public void ALootBagWithAnItemThePlayerCannotTakeYetStaysAndStartsItsEmptiedEventOnlyOnceEmptied()
	{
		Actor hope = ActorTests.MakeActor("Hope", true);
		new GameObject("LootSpawner").AddComponent<LootSpawner>();
		CharacterSpawner spawner = new GameObject("Spawner").AddComponent<CharacterSpawner>();
		PickUpInventory bag = new GameObject("Bag").AddComponent<PickUpInventory>();
		GameplayTests.CountingEvent emptied = new GameObject("Emptied").AddComponent<GameplayTests.CountingEvent>();
		TestScene.SetField(bag, "_eventOnObjectRemoved", emptied);
		// The loot inventory is kept in a local so the test can watch its Items list shrink as the
		// bag hands items over.
		MasterInventory loot = new MasterInventory(null, null);
		loot.AddItem(Item(ItemDatabase.CellphoneBatteryId));
		loot.AddItem(Item(ItemDatabase.ScrewDriverId));
		bag.SetStateData(spawner, loot, Vector3.zero, Quaternion.identity);
		// The player already holds a screwdriver, and that is what makes the bag's screwdriver an
		// item the player cannot take yet, while the battery can be taken.
		hope.AddItem(Item(ItemDatabase.ScrewDriverId));
		TestScene.Run(0.05f);

		// Hope's hull enters the bag's trigger, as the physics engine reports it.
		bag.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());
		Assert.True(hope.GetInventory().HasItem(ItemDatabase.CellphoneBatteryId));
		// One item stays in the bag, the screwdriver, and the emptied event has not started.
		Assert.Single(loot.Items);
		Assert.Equal(0, emptied.Starts);

		// Discarding the player's screwdriver lifts the block, so the next trigger takes the last
		// item and the emptied event starts exactly once.
		hope.GetInventory().DiscardItem(ItemDatabase.ScrewDriverId);
		TestScene.Run(2f);
		bag.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());
		Assert.Empty(loot.Items);
		Assert.Equal(1, emptied.Starts);
	}

	[Fact]
	public void SearchingABoxTakesItsBatteriesAndRunsItsFullTwoSeconds()
	{
		Actor hope = ActorTests.MakeActor("Hope", true);
		TestScene.SetField(hope, "interactionAnimations", ScriptableObject.CreateInstance<InteractAnimCollectionSO>());
		PickUpItem crate = new GameObject("Crate").AddComponent<PickUpItem>();
		TestScene.SetField(crate, "_itemID", ItemDatabase.CellphoneBatteryId);
		TestScene.SetField(crate, "_initialQuantity", 2);
		GameObject box = new GameObject("Box");
		// The box is inactive while its components are added and its crate list is set, and only
		// then activated, so the container's activation code already sees the filled list.
		box.SetActive(false);
		ItemContainer container = box.AddComponent<ItemContainer>();
		TestScene.SetField(container, "pickupItemsInside", new List<PickUpItem> { crate });
		PointOfInterest poi = box.AddComponent<PointOfInterest>();
		box.SetActive(true);
		TestScene.Run(0.05f);

		hope.BeginUseItemContainer(poi);
		float searched = 0f;
		// Frames of 1/64 s run until the search reports it is done; the 5 s cap ends the loop if
		// it never does, and the range check below then fails.
		while (!hope.UpdateUseItemContainer(poi) && searched < 5f)
		{
			EngineLoop.RunFrame(1f / 64f);
			searched += 1f / 64f;
		}

		Assert.True(crate.Spent);
		// The full two seconds at 1/64 s a frame is 128 frames, and the upper bound of 2.1 allows
		// about 6 more.
		Assert.InRange(searched, 2f, 2.1f);
	}

	[Fact]
	public void LootingAKnockedOutGuardMakesHisItemsThePlayersOnce()
	{
		Actor hope = ActorTests.MakeActor("Hope", true);
		Actor guard = ActorTests.MakeActor("Guard", false);
		InventoryLoadoutMgr loadout = guard.gameObject.AddComponent<InventoryLoadoutMgr>();
		TestScene.SetField(loadout, "_inventoryItems", new List<string> { ItemDatabase.SupervisorKeyCardId, ItemDatabase.CellphoneBatteryId });
		loadout.SetupActorLoadout(guard);
		TestScene.Run(0.05f);
		// The sleep gas knocks the guard out before the player takes his inventory.
		guard.ReceiveDamage(CombatEffect.EffectType.SleepGas, 600f);

		// The transfer returns true and empties the guard's inventory, and each moved item then
		// names the player as its owner.
		Assert.True(hope.AddInventory(guard.GetInventory()));
		Assert.Empty(guard.GetInventory().Items);
		BaseItemInstance key = hope.GetInventory().GetItemInstanceIfExists(ItemDatabase.SupervisorKeyCardId);
		BaseItemInstance battery = hope.GetInventory().GetItemInstanceIfExists(ItemDatabase.CellphoneBatteryId);
		Assert.Same(hope, key.Owner);
		Assert.Same(hope, battery.Owner);
		// A second transfer from the now empty inventory returns false, which is what makes the
		// loot a one-time gain.
		Assert.False(hope.AddInventory(guard.GetInventory()));

		// Adjusting by minus the whole quantity brings the battery to zero, and an item at zero is
		// no longer found in the inventory.
		battery.AdjustQuantity(-battery.Quantity);
		Assert.Null(hope.GetInventory().GetItemInstanceIfExists(ItemDatabase.CellphoneBatteryId));
	}

	[Fact]
	public void APepperSprayWithTwoShotsFiresTwiceThenThePlayerHasNoWeapon()
	{
		GameObject sprayPrefab = EngineLoop.NewPrefab("PepperSpray");
		SprayWeapon spray = sprayPrefab.AddComponent<SprayWeapon>();
		TestScene.SetField(spray, "range", 3f);
		TestScene.SetField(spray, "model", sprayPrefab.AddComponent<MeshRenderer>());
		// The weapon prefab is registered as a resource at the weapon prefab directory joined with
		// the spray's item id.
		EngineLoop.AddResource(Weapon.PREFAB_DIRECTORY + ItemDatabase.PepperSprayId, sprayPrefab);
		Actor hope = ActorTests.MakeActor("Hope", true);
		Actor guard = ActorTests.MakeActor("Guard", false);
		guard.transform.position = new Vector3(1f, 0f, 0f);
		InventoryLoadoutMgr.SetupActorLoadout(guard, null);
		TestScene.Run(0.05f);
		BaseItemInstance sprayItem;
		ItemDatabase.Instance.ConstructBaseItemInstance(null, ItemDatabase.PepperSprayId, out sprayItem);
		// A quantity of 2 gives the spray its two shots.
		sprayItem.SetQuantity(2);
		Assert.True(hope.AddItem(sprayItem));
		hope.GetInventory().EquipItemByID(ItemDatabase.PepperSprayId);

		for (int shot = 0; shot < 2; shot++)
		{
			hope.BeginAttacking(guard.gameObject, true);
			// Each shot gets at most 60 frames of 1/64 s, about 0.94 s, and stops early once the
			// attack leaves the actively attacking state.
			for (int frame = 0; frame < 60 && hope.GetAttackingStatus() == AttackingStatus.ACTIVELY_ATTACKING; frame++)
			{
				TestScene.Run(1f / 64f);
				hope.UpdateAttacking();
			}
			Assert.Equal(AttackingStatus.COMPLETED_ATTACKING, hope.GetAttackingStatus());
			hope.EndAttacking();
		}

		// After two completed shots the spray is gone from the inventory, so the next attack
		// reports that the player has no weapon.
		Assert.False(hope.GetInventory().HasItem(ItemDatabase.PepperSprayId));
		hope.BeginAttacking(guard.gameObject, true);
		Assert.Equal(AttackingStatus.NO_WEAPON, hope.GetAttackingStatus());
	}
}
