using UnityEngine;
using Xunit;

public class ActorTests
{
	public ActorTests()
	{
		EngineLoop.Reset();
	}

	// A character as its prefab holds it: animator, hull and influence on the root, sensors below.
	static Actor MakeActor(string name, bool player)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<Animator>();
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Character.ColliderData>();
		go.AddComponent<Influencer>();
		GameObject eyes = new GameObject("Sensors");
		eyes.transform.parent = go.transform;
		eyes.AddComponent<Sensors>();
		Actor actor = go.AddComponent<Actor>();
		TestScene.SetField(actor, "isPlayer", player);
		go.SetActive(true);
		return actor;
	}

	[Fact]
	public void ActorsInTheSceneRegisterAndThePlayerIsFound()
	{
		Actor hope = MakeActor("Hope", true);
		Actor guard = MakeActor("Guard", false);
		TestScene.Run(0.05f);

		Assert.Same(hope, Actor.GetPlayer());
		Assert.Contains(guard, Actor.allActors);

		Object.Destroy(hope.gameObject);
		TestScene.Run(0.05f);
		Assert.Null(Actor.GetPlayer());
		Assert.DoesNotContain(hope, Actor.allActors);
	}

	[Fact]
	public void TheGuardsSightTuningReachesItsSensorsAndTheVisionConeHearsOfChanges()
	{
		Actor guard = MakeActor("Guard", false);
		TestScene.SetField(guard, "normalSightDistance", 9f);
		TestScene.Run(0.05f);
		Assert.Equal(9f, guard.CurrentSightDistance);

		float heardDistance = 0f;
		float heardFOV = 0f;
		guard.SightDistanceChanged += d => heardDistance = d;
		guard.HorizontalFOVChanged += f => heardFOV = f;
		guard.Sensors.SightDistance = 4f;
		guard.Sensors.SetFieldOfView(80f, 40f);

		Assert.Equal(4f, heardDistance);
		Assert.Equal(80f, heardFOV);
	}

	[Fact]
	public void AGuardWithoutALoadoutGetsAnEmptyInventoryOfItsOwn()
	{
		Actor guard = MakeActor("Guard", false);
		TestScene.Run(0.05f);

		InventoryLoadoutMgr.SetupActorLoadout(guard, null);

		Assert.NotNull(guard.GetInventory());
		Assert.Empty(guard.GetInventory().Items);
		Assert.Null(guard.GetEquippedWeaponItem());
	}

	[Fact]
	public void AnIdleLineEventSpacesHopesLineByItsWaits()
	{
		AbcController abc = new GameObject("Abc").AddComponent<AbcController>();
		Actor hope = MakeActor("Hope", true);
		HopeIdleVOEvent idleEvent = new GameObject("IdleEvent").AddComponent<HopeIdleVOEvent>();
		HopeIdleVOEvent.HopeIdleVO line = new HopeIdleVOEvent.HopeIdleVO();
		TestScene.SetField(line, "timesToPlay", new float[] { 5f, 12f });
		TestScene.SetField(idleEvent, "idleVO", line);
		TestScene.Run(0.05f);

		idleEvent.StartEvent();
		Assert.Equal(5f, abc.TimeToPlayHopeIdleVO);
		hope.RespondToPlayerIdle();
		Assert.Equal(12f, abc.TimeToPlayHopeIdleVO);
		hope.RespondToPlayerIdle();
		Assert.Equal(12f, abc.TimeToPlayHopeIdleVO);
	}

	[Fact]
	public void AKnockedOutGuardStopsInfluencingUntilItWakes()
	{
		Actor guard = MakeActor("Guard", false);
		Influencer influence = guard.GetComponent<Influencer>();
		TestScene.Run(0.05f);

		guard.BeginIncapacitation();
		Assert.False(influence.enabled);

		guard.EndIncapacitation();
		Assert.True(influence.enabled);
	}

	[Fact]
	public void AnAttackWaitsUntilInRangeThenReleasesTheWeaponAndCompletes()
	{
		Actor guard = MakeActor("Guard", false);
		Actor hope = MakeActor("Hope", true);
		hope.transform.position = new Vector3(10f, 0f, 0f);
		GameObject sprayObject = new GameObject("Spray");
		sprayObject.SetActive(false);
		SprayWeapon spray = sprayObject.AddComponent<SprayWeapon>();
		TestScene.SetField(spray, "range", 3f);
		TestScene.SetField(spray, "model", sprayObject.AddComponent<MeshRenderer>());
		sprayObject.SetActive(true);
		spray.SetOwner(guard);
		InventoryLoadoutMgr.SetupActorLoadout(guard, null);
		TestScene.Run(0.05f);
		TestScene.SetField(guard, "equippedWeapon", spray);

		guard.BeginAttacking(hope.gameObject, false);
		guard.UpdateAttacking();
		Assert.Equal(AttackingStatus.TOO_FAR, guard.GetAttackingStatus());

		hope.transform.position = new Vector3(1f, 0f, 0f);
		guard.UpdateAttacking();
		Assert.Equal(AttackingStatus.ACTIVELY_ATTACKING, guard.GetAttackingStatus());

		for (int frame = 0; frame < 30 && guard.GetAttackingStatus() == AttackingStatus.ACTIVELY_ATTACKING; frame++)
		{
			TestScene.Run(1f / 64f);
			guard.UpdateAttacking();
		}
		Assert.Equal(AttackingStatus.COMPLETED_ATTACKING, guard.GetAttackingStatus());

		guard.EndAttacking();
		Assert.Equal(AttackingStatus.NOT_ATTACKING, guard.GetAttackingStatus());
	}
}
