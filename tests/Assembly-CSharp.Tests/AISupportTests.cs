using System.Collections.Generic;
using AI;
using UnityEngine;
using Xunit;

public class AISupportTests
{
	public AISupportTests()
	{
		EngineLoop.Reset();
	}

	/// <summary>
	/// A single HIGH stimulus on a fresh gauge is expected to lift it straight to
	/// GLOBAL_THREAT_LEVEL_2; the clock runs first so the gauge has started before the stimulus
	/// arrives.
	/// </summary>
	[Fact]
	public void AStimulusRaisesTheGuardsSuspicionStage()
	{
		SuspicionGauge gauge = new GameObject("Guard").AddComponent<SuspicionGauge>();
		TestScene.Run(0.05f);

		gauge.AddStimuli(SuspicionGauge.SuspicionWeight.HIGH);

		Assert.Equal(SuspicionGauge.SuspicionStage.GLOBAL_THREAT_LEVEL_2, gauge.CurrentSuspicionStage);
	}

	[Fact]
	public void ALockedDoorSplitsTheWaypointMapAndIsReportedAsTheObstruction()
	{
		// Two rooms of two waypoints each, joined through one door: 0 - 1 | door | 2 - 3.
		GameObject doorObject = new GameObject("Door");
		// The door object is never activated in this test: it only serves as the Door on the 1-2
		// connections and as the GameObject that ExistPath reports as the obstruction.
		doorObject.SetActive(false);
		Door door = doorObject.AddComponent<Door>();
		Waypoint[] waypoints = new Waypoint[4];
		for (int i = 0; i < waypoints.Length; i++)
		{
			waypoints[i] = new GameObject("Waypoint" + i).AddComponent<Waypoint>();
			waypoints[i].transform.position = new Vector3(i, 0f, 0f);
			TestScene.SetField(waypoints[i], "index", i);
			TestScene.SetField(waypoints[i], "connections", new List<Connection>());
		}
		Connect(waypoints, 0, 1, null);
		// Only the link between waypoints 1 and 2 carries the door; Connect adds each link in both
		// directions.
		Connect(waypoints, 1, 2, door);
		Connect(waypoints, 2, 3, null);
		GameObject mapObject = new GameObject("InfluenceMap");
		// The map stays inactive until allWaypoints is set, so it has the list when it starts; the
		// run afterwards lets it sort the waypoints into areas.
		mapObject.SetActive(false);
		TestScene.SetField(mapObject.AddComponent<InfluenceMap>(), "allWaypoints", new List<Waypoint>(waypoints));
		mapObject.SetActive(true);
		TestScene.Run(0.05f);

		Assert.Equal(waypoints[0].AreaID, waypoints[1].AreaID);
		Assert.NotEqual(waypoints[1].AreaID, waypoints[2].AreaID);
		List<GameObject> obstructions = null;
		Assert.True(SceneAnalyzer.Instance.ExistPath(waypoints[0].AreaID, waypoints[3].AreaID, Door.NoDoors, null, ref obstructions));
		// With the door locked, nothing else joins the two rooms; obstructions starts out null and
		// is expected to come back as a list holding just the door's GameObject.
		Assert.False(SceneAnalyzer.Instance.ExistPath(waypoints[0].AreaID, waypoints[3].AreaID, new List<Door> { door }, null, ref obstructions));
		Assert.Equal(new List<GameObject> { doorObject }, obstructions);
		Assert.True(SceneAnalyzer.Instance.ExistPath(waypoints[0], waypoints[3]));
	}

	/// <summary>
	/// Example: Connect(w, 1, 2, door) gives w[1] a 1→2 connection and w[2] a 2→1 connection, each
	/// with doorBetween set to the same door, or to null for an open link.
	/// </summary>
	static void Connect(Waypoint[] waypoints, int a, int b, Door door)
	{
		foreach (int[] pair in new[] { new[] { a, b }, new[] { b, a } })
		{
			Connection connection = new Connection { fromNodeIndex = pair[0], endNodeIndex = pair[1] };
			TestScene.SetField(connection, "doorBetween", door);
			waypoints[pair[0]].Connections.Add(connection);
		}
	}

	/// <summary>
	/// Jamming the guard's radio is expected to interrupt his escort of Hope, and after one update
	/// each Hope sees an escape window; after Fix, two GoToTargetUpdate calls and one FollowUpdate
	/// clear the interruption on both sides.
	/// </summary>
	[Fact]
	public void AJammedRadioInterruptsTheEscortUntilTheCaptorFixesIt()
	{
		PersonalRadio radio;
		Actor guard = MakeActor("Guard", false, out radio);
		Actor hope = MakeActor("Hope", true, out _);
		TestScene.Run(0.05f);
		TestScene.SetField(guard, "captive", hope);
		TestScene.SetField(hope, "captor", guard);

		radio.Jam();
		TestScene.Run(0.05f);
		Assert.True(guard.IsEscortInterrupted());
		guard.GoToTargetUpdate();
		hope.FollowUpdate(guard.gameObject);
		Assert.True(hope.IsInEscortEscapeWindow());

		radio.Fix();
		guard.GoToTargetUpdate();
		guard.GoToTargetUpdate();
		hope.FollowUpdate(guard.gameObject);
		Assert.False(guard.IsEscortInterrupted());
		Assert.False(hope.IsEscortInterrupted());
	}

	/// <summary>
	/// One StruggleAnimationSO serves both sides: its winner entry is among the guard's winning
	/// animations and its loser entry among Hope's losing ones. GrappleInfo(hope, guard) makes Hope
	/// the initiator, so with the guard winning the initiator hash is HopeLoses.
	/// </summary>
	[Fact]
	public void TheStrugglePlaysTheWinnersWinningAndTheLosersLosingAnimation()
	{
		PersonalRadio radio;
		Actor guard = MakeActor("Guard", false, out radio);
		Actor hope = MakeActor("Hope", true, out _);
		StruggleAnimationSO takedown = ScriptableObject.CreateInstance<StruggleAnimationSO>();
		TestScene.SetField(takedown, "winner", Partner("GuardWins"));
		TestScene.SetField(takedown, "loser", Partner("HopeLoses"));
		StruggleAnimationCollectionSO guardSet = ScriptableObject.CreateInstance<StruggleAnimationCollectionSO>();
		TestScene.SetField(guardSet, "winningAnimations", new[] { takedown });
		TestScene.SetField(guardSet, "losingAnimations", new StruggleAnimationSO[0]);
		StruggleAnimationCollectionSO hopeSet = ScriptableObject.CreateInstance<StruggleAnimationCollectionSO>();
		TestScene.SetField(hopeSet, "winningAnimations", new StruggleAnimationSO[0]);
		TestScene.SetField(hopeSet, "losingAnimations", new[] { takedown });
		TestScene.SetField(guard, "struggleAnimations", guardSet);
		TestScene.SetField(hope, "struggleAnimations", hopeSet);

		GrappleInfo grapple = new GrappleInfo(hope, guard);
		grapple.SetWinner(guard);
		int initiatorHash, defenderHash;
		Assert.True(grapple.GetAnimationHashes(out initiatorHash, out defenderHash));
		Assert.Equal(Animator.StringToHash("HopeLoses"), initiatorHash);
		Assert.Equal(Animator.StringToHash("GuardWins"), defenderHash);

		// With Hope winning no pair matches, since Hope has no winning animations and the guard no
		// losing ones, so the call returns false and the initiator hash is AnimHashes.noAnimation.
		grapple.SetWinner(hope);
		Assert.False(grapple.GetAnimationHashes(out initiatorHash, out defenderHash));
		Assert.Equal(AnimHashes.noAnimation, initiatorHash);
	}

	/// <summary>
	/// The spawner holds an elevated route and a severe one; with the threat level manager still at
	/// GUARDED, the guard is expected to take the elevated one.
	/// </summary>
	[Fact]
	public void AGuardTakesItsSpawnersRouteForTheThreatLevelFallingBackToElevated()
	{
		new GameObject("GlobalThreatLevelManager").AddComponent<GlobalThreatLevelManager>();
		PatrolRoute elevated = new GameObject("Elevated").AddComponent<PatrolRoute>();
		PatrolRoute severe = new GameObject("Severe").AddComponent<PatrolRoute>();
		GameObject spawnerObject = new GameObject("Spawner");
		spawnerObject.SetActive(false);
		BaseNPCSpawner spawner = spawnerObject.AddComponent<BaseNPCSpawner>();
		TestScene.SetField(spawner, "_patrolRoute", elevated);
		TestScene.SetField(spawner, "_patrolRouteOnSevere", severe);
		spawnerObject.SetActive(true);
		PersonalRadio radio;
		Actor guard = MakeActor("Guard", false, out radio);
		TestScene.Run(0.05f);

		guard.SetPatrolRoutesForGlobalThreatLevels(spawner);

		Assert.Equal(GlobalThreatLevel.GUARDED, GlobalThreatLevelManager.Instance.CurrentThreatLevel);
		Assert.Same(elevated, guard.GetCurrentPatrolRoute());
	}

	/// <summary>
	/// Spot 0 is expected to be passed over. Reserving again for the same observer returns the spot
	/// it already holds, and a second observer gets the next one; clearing the first observer frees
	/// only spot 1.
	/// </summary>
	[Fact]
	public void ObserversEachReserveTheirOwnSpotAroundANodeAndReleaseIt()
	{
		GameObject nodeObject = new GameObject("Node");
		nodeObject.SetActive(false);
		AINode node = nodeObject.AddComponent<AINode>();
		List<AlignmentNode> spots = new List<AlignmentNode>();
		for (int i = 0; i < 3; i++)
		{
			spots.Add(new GameObject("Spot" + i).AddComponent<AlignmentNode>());
		}
		TestScene.SetField(node, "alignments", spots);
		nodeObject.SetActive(true);
		PersonalRadio radio;
		Actor first = MakeActor("First", false, out radio);
		Actor second = MakeActor("Second", false, out radio);

		Assert.Same(spots[1], node.ReserveObservationAlignment(first));
		Assert.Same(spots[1], node.ReserveObservationAlignment(first));
		Assert.Same(spots[2], node.ReserveObservationAlignment(second));
		Assert.Same(second, spots[2].GetReservedActor());

		node.ClearReservation(first);
		Assert.False(spots[1].IsReserved());
		Assert.Same(spots[2], node.GetReservationBy(second));
	}

	/// <summary>
	/// A null entry lies between the front spot and the last one; the observer gets the last spot,
	/// and ClearEngagementReservation is expected to release it despite the null slot before it.
	/// </summary>
	[Fact]
	public void AnObserverReleasesItsSpotAroundANodeWithAnEmptySlotBeforeIt()
	{
		GameObject nodeObject = new GameObject("Node");
		nodeObject.SetActive(false);
		AINode node = nodeObject.AddComponent<AINode>();
		AlignmentNode spot = new GameObject("Spot").AddComponent<AlignmentNode>();
		TestScene.SetField(node, "alignments", new List<AlignmentNode> { new GameObject("Front").AddComponent<AlignmentNode>(), null, spot });
		nodeObject.SetActive(true);
		Actor observer = MakeActor("Observer", false, out _);
		Assert.Same(spot, node.ReserveObservationAlignment(observer));

		node.ClearEngagementReservation(observer);

		Assert.False(spot.IsReserved());
		Assert.True(node.IsThereAlignmentAvailable());
	}

	/// <summary>
	/// A tap on the floor, with both flags false, is expected to be accepted and kept as Hope's
	/// click command, with the floor as its target.
	/// </summary>
	[Fact]
	public void APlayersTapBecomesItsClickCommand()
	{
		Actor hope = MakeActor("Hope", true, out _);
		GameObject floor = new GameObject("Floor");
		TestScene.Run(0.05f);

		Assert.True(hope.ProcessClick(new ClickInformation { gameObject = floor, point = new Vector3(2f, 0f, 1f), normal = Vector3.up }, false, false));
		Assert.True(hope.ReceivedCommand());
		Assert.True(hope.InputInformation.ReceivedClick);
		Assert.Same(floor, hope.InputInformation.ClickCommand.gameObject);
	}

	/// <summary>
	/// An enter target on the spawner's plan is expected to spawn an actor within the next frames,
	/// with a Spawnee pointing back at the spawner and a SpawnPointTraverser sharing the plan; an
	/// exit target then despawns it.
	/// </summary>
	[Fact]
	public void ANemesisIsSpawnedWhenWantedInAndDespawnedOnceWantedOutWhileOutside()
	{
		PersonalRadio radio;
		Actor prefab = MakeActor("NemesisPrefab", false, out radio);
		SpawnPoint door = new GameObject("Door").AddComponent<SpawnPoint>();
		GameObject spawnerObject = new GameObject("NemesisSpawner");
		spawnerObject.SetActive(false);
		NemesisSpawner spawner = spawnerObject.AddComponent<NemesisSpawner>();
		TestScene.SetField(spawner, "prefab", prefab.gameObject);
		spawnerObject.SetActive(true);
		TestScene.Run(0.05f);
		Assert.Null(spawner.Spawnee);

		spawner.Plan.SetEnterTarget(door);
		TestScene.Run(0.05f);
		Actor nemesis = spawner.SpawnedActor;
		Assert.NotNull(nemesis);
		Assert.Same(spawner, nemesis.GetComponent<Spawnee>().Spawner);
		Assert.Same(spawner.Plan, nemesis.GetComponent<SpawnPointTraverser>().Plan);

		spawner.Plan.SetExitTarget(door);
		TestScene.Run(0.05f);
		Assert.Null(spawner.SpawnedActor);
		Assert.Null(spawner.Spawnee);
		// Compared with == rather than Assert.Null, so that the engine's Object equality, which
		// counts a destroyed object as null, decides the result.
		Assert.True(nemesis == null);
	}

	/// <summary>
	/// The mine sits at the origin, owned by Hope, with the near guard beside it and the far guard
	/// and Hope 20 units off on either side; after 4 s the fuze has fired, the mine is gone and
	/// only the near guard is unconscious.
	/// </summary>
	[Fact]
	public void ATimedMineGasesTheGuardsWithinItsBlast()
	{
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		PersonalRadio radio;
		Actor near = MakeActor("Near", false, out radio);
		Actor far = MakeActor("Far", false, out radio);
		Actor hope = MakeActor("Hope", true, out _);
		far.transform.position = new Vector3(20f, 0f, 0f);
		hope.transform.position = new Vector3(-20f, 0f, 0f);
		TestScene.Run(0.05f);

		GameObject mine = new GameObject("SleepGasMine");
		mine.AddComponent<Explosive>().Owner = hope;
		mine.AddComponent<Weapons.TimedFuze>();
		TestScene.Run(4f);

		Assert.True(mine == null);
		Assert.True(near.IsUnconscious());
		Assert.False(far.IsUnconscious());
	}

	static StruggleAnimationSO.PartnerAnimation Partner(string stateName)
	{
		StruggleAnimationSO.PartnerAnimation partner = new StruggleAnimationSO.PartnerAnimation();
		TestScene.SetField(partner, "stateName", stateName);
		TestScene.SetField(partner, "animType", Weapon.AnimationType.NONE);
		TestScene.SetField(partner, "versusEffect", CombatEffect.EffectType.NoEffect);
		return partner;
	}

	/// <summary>
	/// A guard gets a PersonalRadio on a child named Radio, handed back through radio; a player
	/// gets none and radio is null. isPlayer is set while the object is inactive, so the Actor
	/// starts with the right value.
	/// </summary>
	static Actor MakeActor(string name, bool player, out PersonalRadio radio)
	{
		GameObject actorObject = new GameObject(name);
		actorObject.SetActive(false);
		radio = null;
		if (!player)
		{
			GameObject radioObject = new GameObject("Radio");
			radioObject.transform.parent = actorObject.transform;
			radio = radioObject.AddComponent<PersonalRadio>();
		}
		Actor actor = actorObject.AddComponent<Actor>();
		TestScene.SetField(actor, "isPlayer", player);
		actorObject.SetActive(true);
		return actor;
	}
}
