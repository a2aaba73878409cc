using System.Collections.Generic;
using AI;
using UnityEngine;
using Xunit;

public class ActorTests
{
	public ActorTests()
	{
		EngineLoop.Reset();
	}

	// A character as its prefab holds it: animator, hull and influence on the root, sensors below.
	internal static Actor MakeActor(string name, bool player, params System.Type[] parts)
	{
		GameObject go = new GameObject(name);
		// Kept inactive while its parts and the isPlayer field are put in place, and activated
		// only at the end, so the actor starts with everything set.
		go.SetActive(false);
		foreach (System.Type part in parts)
		{
			go.AddComponent(part);
		}
		go.AddComponent<Animator>();
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Character.ColliderData>();
		go.AddComponent<Influencer>();
		// Only a guard gets an AwarenessMgr here; the player is made without one.
		if (!player)
		{
			go.AddComponent<AwarenessMgr>();
		}
		// Sensors live on a child object, and the tests send trigger messages to it through
		// actor.Sensors.
		GameObject eyes = new GameObject("Sensors");
		eyes.transform.parent = go.transform;
		eyes.AddComponent<Sensors>();
		foreach (System.Type part in parts)
		{
			go.AddComponent(part);
		}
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
		// One short frame lets both actors start and register.
		TestScene.Run(0.05f);

		Assert.Same(hope, Actor.GetPlayer());
		Assert.Contains(guard, Actor.allActors);

		// Object.Destroy takes effect at the end of the frame, so a frame must run before the
		// player lookup and the actor list reflect it.
		Object.Destroy(hope.gameObject);
		TestScene.Run(0.05f);
		Assert.Null(Actor.GetPlayer());
		Assert.DoesNotContain(hope, Actor.allActors);
	}

	[Fact]
	public void AGuardGrowsAwareOfHopeInFrontOfItLevelByLevelButNotBehindIt()
	{
		Actor guard = MakeActor("Guard", false);
		Actor hope = MakeActor("Hope", true);
		// The guard stands at the origin facing +z by default, so Hope, 3 units along -z, is
		// directly behind him.
		hope.transform.position = new Vector3(0f, 0f, -3f);
		TestScene.Run(0.05f);
		// Hope's hull enters the guard's sensor sphere, as the physics engine reports it.
		guard.Sensors.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());

		// A full second behind him must leave awareness at None and give him no perceived target.
		TestScene.Run(1f);
		Assert.Equal(AwarenessLevel.None, guard.AwarenessMgr.GetObjectAwarenessLevel(hope.gameObject));
		Assert.Null(guard.GetCurrentPerception().target);

		// Moved to 3 units along his forward axis.
		hope.transform.position = new Vector3(0f, 0f, 3f);
		List<AwarenessLevel> levels = new List<AwarenessLevel> { AwarenessLevel.None };
		// 192 frames of 1/64 s is three seconds. A level is recorded only when it differs from the
		// last one, so the assertion checks the order of levels, not their timing.
		for (int frame = 0; frame < 192; frame++)
		{
			TestScene.Run(1f / 64f);
			AwarenessLevel level = guard.AwarenessMgr.GetObjectAwarenessLevel(hope.gameObject);
			if (level != levels[levels.Count - 1])
			{
				levels.Add(level);
			}
		}
		// Awareness must climb one level at a time, with none skipped.
		Assert.Equal(new[] { AwarenessLevel.None, AwarenessLevel.Low, AwarenessLevel.Med, AwarenessLevel.High }, levels);
		Assert.Same(hope.gameObject, guard.GetCurrentPerception().target);

		// Out of his sight behind him, she is remembered where he last saw her while his awareness fades.
		hope.transform.position = new Vector3(0f, 0f, -3f);
		// Half a second behind him, then the rating's last-increase position is read.
		TestScene.Run(0.5f);
		TargetAwarenessRating rating = guard.AwarenessMgr.GetTargetAwarenessRating(hope.gameObject);
		Vector3 lastSeen = rating.LastIncreasePosition;
		// She moves two units sideways while still behind him, and the remembered position must
		// not follow her.
		hope.transform.position = new Vector3(2f, 0f, -3f);
		TestScene.Run(0.25f);
		Assert.Equal(lastSeen, rating.LastIncreasePosition);
	}

	[Fact]
	public void AGuardWithinAnOverloadsNoiseRadiusPerceivesItButOneFarOffDoesNot()
	{
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		Actor near = MakeActor("Near", false);
		Actor far = MakeActor("Far", false);
		// Near stays at the origin, 3 units from the television at z 3; Far is about 30 units from
		// it. Only Near is within the 6-unit noise radius.
		far.transform.position = new Vector3(30f, 0f, 0f);
		List<Actor> heard = new List<Actor>();
		// Each handler appends its own guard, so the list shows who heard the distraction and how
		// many times.
		near.OnNewDistractionPerceived += d => heard.Add(near);
		far.OnNewDistractionPerceived += d => heard.Add(far);
		// Built inactive so the overload level can be filled in before OverloadHack starts.
		GameObject television = new GameObject("Television");
		television.SetActive(false);
		television.transform.position = new Vector3(0f, 0f, 3f);
		SphereCollider screen = television.AddComponent<SphereCollider>();
		OverloadHack overload = television.AddComponent<OverloadHack>();
		OverloadHack.OverloadLevel loud = new OverloadHack.OverloadLevel();
		TestScene.SetField(loud, "noiseRadius", 6f);
		TestScene.SetField(loud, "Objects", new GameObject[0]);
		TestScene.SetField(loud, "triggers", new List<CharacterDetectionTrigger>());
		TestScene.SetField(overload, "levels", new List<OverloadHack.OverloadLevel> { loud });
		television.SetActive(true);
		TestScene.Run(0.05f);
		// The television is in both guards' sensor spheres, as the physics engine reports it.
		near.Sensors.SendMessage("OnTriggerEnter", screen);
		far.Sensors.SendMessage("OnTriggerEnter", screen);

		// The level is played directly, and half a second of frames lets the guards' sensors take
		// in the distraction it spawns.
		overload.PlayOverloadEffect(loud);
		TestScene.Run(0.5f);

		// Exactly one entry: Near heard it once and Far never did.
		Assert.Equal(new List<Actor> { near }, heard);
		Assert.Contains(overload.GetSpawnedDistraction(), near.GetCurrentPerception().distractions);
	}

	[Fact]
	public void TheGuardsSightTuningReachesItsSensorsAndTheVisionConeHearsOfChanges()
	{
		Actor guard = MakeActor("Guard", false);
		// Set before the first frame, so the actor's start-up must carry the tuned distance
		// through to CurrentSightDistance.
		TestScene.SetField(guard, "normalSightDistance", 9f);
		TestScene.Run(0.05f);
		Assert.Equal(9f, guard.CurrentSightDistance);

		float heardDistance = 0f;
		float heardFOV = 0f;
		guard.SightDistanceChanged += d => heardDistance = d;
		guard.HorizontalFOVChanged += f => heardFOV = f;
		// Changes made on the sensors themselves must come back through the actor's events. The
		// vertical field of view, 40, is not checked.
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

		// With a null loadout the guard must still get an inventory of its own, with no items and
		// no equipped weapon.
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
		// Two waits: 5 seconds, then 12.
		TestScene.SetField(line, "timesToPlay", new float[] { 5f, 12f });
		TestScene.SetField(idleEvent, "idleVO", line);
		TestScene.Run(0.05f);

		// Starting the event sets the first wait, 5. The first idle response moves to 12, and a
		// second response keeps 12, since there is no later wait to move to.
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

		// Knocking him out disables the Influencer on his root, and waking him enables it again.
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
		// 10 units off, well beyond the spray's 3-unit range.
		hope.transform.position = new Vector3(10f, 0f, 0f);
		GameObject sprayObject = new GameObject("Spray");
		// Inactive until its range and model are set.
		sprayObject.SetActive(false);
		SprayWeapon spray = sprayObject.AddComponent<SprayWeapon>();
		TestScene.SetField(spray, "range", 3f);
		TestScene.SetField(spray, "model", sprayObject.AddComponent<MeshRenderer>());
		sprayObject.SetActive(true);
		spray.SetOwner(guard);
		InventoryLoadoutMgr.SetupActorLoadout(guard, null);
		TestScene.Run(0.05f);
		// Assigned only after the loadout is set up and the first frame has run.
		TestScene.SetField(guard, "equippedWeapon", spray);

		guard.BeginAttacking(hope.gameObject, false);
		// At 10 units the status must be TOO_FAR.
		guard.UpdateAttacking();
		Assert.Equal(AttackingStatus.TOO_FAR, guard.GetAttackingStatus());

		// At 1 unit she is within the 3-unit range, and the attack goes live.
		hope.transform.position = new Vector3(1f, 0f, 0f);
		guard.UpdateAttacking();
		Assert.Equal(AttackingStatus.ACTIVELY_ATTACKING, guard.GetAttackingStatus());

		// The attack gets at most 30 frames of 1/64 s, about half a second, to complete; the loop
		// stops as soon as the status leaves ACTIVELY_ATTACKING.
		for (int frame = 0; frame < 30 && guard.GetAttackingStatus() == AttackingStatus.ACTIVELY_ATTACKING; frame++)
		{
			TestScene.Run(1f / 64f);
			guard.UpdateAttacking();
		}
		Assert.Equal(AttackingStatus.COMPLETED_ATTACKING, guard.GetAttackingStatus());

		// Ending the attack returns the status to NOT_ATTACKING.
		guard.EndAttacking();
		Assert.Equal(AttackingStatus.NOT_ATTACKING, guard.GetAttackingStatus());
	}

	[Fact]
	public void AKnockedOutGuardDespawnedWithHisZoneComesBackDownWhereHeFell()
	{
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		new GameObject("GlobalThreatLevelManager").AddComponent<GlobalThreatLevelManager>();
		Actor prefab = MakeActor("GuardPrefab", false);
		// The prefab actor is moved 500 units along +z, far from Hope and the zones.
		prefab.transform.position = new Vector3(0f, 0f, 500f);
		Actor hope = MakeActor("Hope", true);
		GameObject helper = new GameObject("Helper");
		// The zones are told that this sphere on Hope's child object entered them; Hope herself
		// stands 100 units off.
		helper.transform.parent = hope.transform;
		SphereCollider hopesHelper = helper.AddComponent<SphereCollider>();
		hope.transform.position = new Vector3(100f, 0f, 0f);
		GameObject spawnerObject = new GameObject("Spawner");
		spawnerObject.SetActive(false);
		CharacterSpawner spawner = spawnerObject.AddComponent<CharacterSpawner>();
		TestScene.SetField(spawner, "prefab", prefab.gameObject);
		// An empty item list for the InventoryLoadoutMgr that the spawner's object carries.
		TestScene.SetField(spawner.GetComponent<InventoryLoadoutMgr>(), "_inventoryItems", new List<string>());
		spawnerObject.SetActive(true);
		// The guard's zone lists this spawner as prioritized; the empty zone lists none.
		GuardPriorityTrigger guardsZone = Zone("GuardsZone", spawner);
		GuardPriorityTrigger emptyZone = Zone("EmptyZone");
		TestScene.Run(0.05f);

		// Hope walks into the guard's zone, out to another, and back.
		guardsZone.SendMessage("OnTriggerEnter", hopesHelper);
		TestScene.Run(0.05f);
		Actor guard = spawner.SpawnedActor;
		Assert.NotNull(guard);
		// 600 of sleep gas knocks him out, as the final assertion on the restored guard confirms.
		// He is then placed where he must reappear.
		guard.ReceiveDamage(CombatEffect.EffectType.SleepGas, 600f);
		guard.transform.position = new Vector3(3f, 0f, 4f);

		// Entering the other zone despawns him. The spawner then holds no actor, and the old
		// reference compares equal to null, as a destroyed Unity object does.
		emptyZone.SendMessage("OnTriggerEnter", hopesHelper);
		TestScene.Run(0.05f);
		Assert.Null(spawner.SpawnedActor);
		Assert.True(guard == null);

		// Back in his zone, a new actor is spawned. It must still be unconscious and at (3, 0, 4),
		// not at the prefab's position.
		guardsZone.SendMessage("OnTriggerEnter", hopesHelper);
		TestScene.Run(0.05f);
		Actor restored = spawner.SpawnedActor;
		Assert.NotNull(restored);
		Assert.True(restored.IsUnconscious());
		Assert.Equal(new Vector3(3f, 0f, 4f), restored.transform.position);
	}

	/// <summary>
	/// PathfindAStar from Assembly-CSharp, looked up by name and passed to MakeActor as an extra
	/// part.
	/// </summary>
	static readonly System.Type pathfinder = System.Type.GetType("PathfindAStar, Assembly-CSharp");

	/// <summary>
	/// Adds an AICharacter and names, as strings, the goals and actions it may choose from.
	/// </summary>
	static AICharacter Drive(Actor actor, string[] goals, string[] actions)
	{
		AICharacter ai = actor.gameObject.AddComponent<AICharacter>();
		TestScene.SetField(ai, "goalNames", goals);
		TestScene.SetField(ai, "actionNames", actions);
		return ai;
	}

	[Fact]
	public void AGuardLeadsHisCaptiveIntoTheCellAndLocksHerIn()
	{
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		// Taken at the start so the queued save can be checked at the end.
		SaveLoadMgr saveLoad = SaveLoadMgr.Instance;
		List<Waypoint> corridor = PlannerTests.Corridor(4);
		// The cell at the corridor's far end, in a room that holds the whole corridor.
		GameObject cellObject = new GameObject("Cell");
		cellObject.SetActive(false);
		cellObject.transform.position = corridor[3].transform.position;
		BoxCollider cellVolume = cellObject.AddComponent<BoxCollider>();
		cellVolume.size = new Vector3(2f, 3f, 2f);
		BoxCollider roomVolume = new GameObject("Room").AddComponent<BoxCollider>();
		// Centred at z 3 and 12 long, the room spans z -3 to 9, which holds Hope's starting place
		// at z -2.
		roomVolume.transform.position = new Vector3(0f, 0f, 3f);
		roomVolume.size = new Vector3(4f, 3f, 12f);
		ConfinementCell cell = cellObject.AddComponent<ConfinementCell>();
		TestScene.SetField(cell, "cellVolume", cellVolume);
		TestScene.SetField(cell, "roomVolume", roomVolume);
		cellObject.SetActive(true);
		Actor guard = MakeActor("Guard", false, pathfinder);
		Drive(guard, new[] { "EscortPrisonerGoal" }, new[] { "GotoTargetAction", "LookAtAction", "ConfineAction" });
		Actor hope = MakeActor("Hope", true, pathfinder);
		Drive(hope, new[] { "GoToConfinementGoal" }, new[] { "FollowTargetAction" });
		hope.transform.position = new Vector3(0f, 0f, -2f);
		// One frame lets both characters and their AI start before the capture is set up.
		TestScene.Run(1f / 64f);
		// The guard has just won the struggle with Hope.
		TestScene.SetField(guard, "captive", hope);
		TestScene.SetField(hope, "captor", guard);
		int lockUps = 0;
		// Lock-ups are counted through the static event. The handler is removed in finally, so a
		// failing assertion does not leave it attached for later tests.
		ConfinementCell.LockedUpHandler counter = c => lockUps++;
		ConfinementCell.OnLockedUp += counter;
		try
		{
			TestScene.Run(4f);
			// Both walk the corridor, moved by hand, and he leads her into the cell.
			foreach (Waypoint waypoint in corridor)
			{
				// At each waypoint Hope trails two units behind him along -z.
				guard.transform.position = waypoint.transform.position;
				hope.transform.position = waypoint.transform.position - new Vector3(0f, 0f, 2f);
				TestScene.Run(0.25f);
			}
			hope.transform.position = new Vector3(0f, 0f, 5.2f);
			TestScene.Run(0.25f);
			// His radio animation plays and ends, as the animator reports it.
			TestScene.SetField(guard, "currentAnimationStateInfo", new[] { new Actor.AnimationStateInfo { TagHash = AnimHashes.useRadio } });
			TestScene.Run(0.25f);
			TestScene.SetField(guard, "currentAnimationStateInfo", new[] { new Actor.AnimationStateInfo() });
			TestScene.Run(0.25f);
		}
		finally
		{
			ConfinementCell.OnLockedUp -= counter;
		}

		// Exactly one lock-up, with Hope locked in and a save queued.
		Assert.Equal(1, lockUps);
		Assert.True(hope.IsLockedInConfinement());
		Assert.True(saveLoad.SaveQueued);
	}

	[Fact]
	public void UnlockingTheCellDoorFreesHopeLockedInside()
	{
		GameObject cellObject = new GameObject("Cell");
		cellObject.SetActive(false);
		BoxCollider cellVolume = cellObject.AddComponent<BoxCollider>();
		BoxCollider roomVolume = new GameObject("Room").AddComponent<BoxCollider>();
		roomVolume.size = new Vector3(6f, 3f, 6f);
		Door door = new GameObject("CellDoor").AddComponent<Door>();
		ConfinementCell cell = cellObject.AddComponent<ConfinementCell>();
		TestScene.SetField(cell, "cellVolume", cellVolume);
		TestScene.SetField(cell, "roomVolume", roomVolume);
		TestScene.SetField(cell, "cellDoors", new List<Door> { door });
		cellObject.SetActive(true);
		Actor guard = MakeActor("Guard", false);
		guard.transform.position = new Vector3(0f, 0f, 20f);
		Actor hope = MakeActor("Hope", true);
		TestScene.Run(0.05f);
		TestScene.SetField(guard, "captive", hope);
		TestScene.SetField(hope, "captor", guard);
		guard.ConfinedCell = cell;
		hope.ConfinedCell = cell;
		// SkipEscort puts Hope in the cell without the walk, and the assertion confirms she is
		// locked in.
		hope.SkipEscort();
		Assert.True(hope.IsLockedInConfinement());

		// Unlocking the only cell door must free her after one frame.
		door.TrySetLock(false);
		TestScene.Run(0.05f);

		Assert.False(door.IsLocked);
		Assert.False(hope.IsConfined());
	}

	// A searching guard who has glimpsed Hope until he is moderately aware of her; she is out of his sight from then on.
	static AICharacter GuardWhoGlimpsedHope(out Actor hope)
	{
		Actor guard = MakeActor("Guard", false, pathfinder);
		// Two goals, idle and low-priority investigation, with the four actions they can use.
		AICharacter ai = Drive(guard, new[] { "IdleGoal", "InvestigateTargetLowPriGoal" }, new[] { "IdleAction", "GotoTargetAction", "LookAroundAction", "LookAtAction" });
		hope = MakeActor("Hope", true);
		// Ahead of the guard and about 6.2 units away: the square root of 1.5² + 6².
		hope.transform.position = new Vector3(1.5f, 0f, 6f);
		TestScene.Run(1f / 16f);
		guard.Sensors.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());
		// At most 192 frames of 1/64 s, three seconds, stopping once awareness reaches Med.
		for (int frame = 0; frame < 192 && guard.AwarenessMgr.GetObjectAwarenessLevel(hope.gameObject) < AwarenessLevel.Med; frame++)
		{
			TestScene.Run(1f / 64f);
		}

		// A sight distance of 1 puts Hope, over 6 units away, out of sight, so only his memory of
		// her remains.
		guard.Sensors.SightDistance = 1f;
		TestScene.Run(1f / 64f);
		return ai;
	}

	[Fact]
	public void AGuardWhoGlimpsesHopeLooksAroundWhereSheWasLastSeenUntilSheTurnsUpFarOff()
	{
		// The waypoints are built before the guard, and he must head to the last of them.
		List<Waypoint> corridor = PlannerTests.Corridor(4);
		Actor hope;
		AICharacter ai = GuardWhoGlimpsedHope(out hope);
		Actor guard = ai.GetComponent<Actor>();
		Assert.IsType<InvestigateTargetLowPriGoal>(ai.CurrentGoal);
		Assert.True(guard.IsHeadedToDestinationPoint(corridor[3].transform.position, true));

		// Walked there by hand, he looks around.
		guard.transform.position = corridor[3].transform.position;
		TestScene.Run(3f);
		Assert.IsType<InvestigateTargetLowPriGoal>(ai.CurrentGoal);
		Assert.True(guard.GetAnimator().GetBool(AnimHashes.startled));

		// Sight is set back to 15 and Hope is placed 14 units ahead, in sight but far off; half a
		// second later he must have given up and gone idle.
		guard.Sensors.SightDistance = 15f;
		hope.transform.position = new Vector3(0f, 0f, 14f);
		TestScene.Run(0.5f);
		Assert.IsType<IdleGoal>(ai.CurrentGoal);
	}

	[Fact]
	public void AGuardSearchingWhereHeGlimpsedHopeIsSentToACameraOnceSheHasFadedFromHisMind()
	{
		PlannerTests.Corridor(4);
		AICharacter ai = GuardWhoGlimpsedHope(out _);
		Actor guard = ai.GetComponent<Actor>();
		GameObject camera = new GameObject("Camera");
		// A new investigation target, given while he is still searching for Hope.
		guard.SetInvestigationTarget(camera);
		List<string> errors = new List<string>();
		// Only exception logs are collected, with their stack traces, and the handler is removed
		// before the assertions.
		Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text + stack); };
		Application.logMessageReceived += log;
		// At most 256 frames, four seconds, for the camera to become his perceived target.
		for (int frame = 0; frame < 256 && guard.GetCurrentPerception().target != camera; frame++)
		{
			TestScene.Run(1f / 64f);
		}
		Application.logMessageReceived -= log;

		Assert.Same(camera, guard.GetCurrentPerception().target);
		Assert.IsType<InvestigateTargetLowPriGoal>(ai.CurrentGoal);
		Assert.Empty(errors);
	}

	/// <summary>
	/// A GuardPriorityTrigger listing the given spawners, filled in while inactive so the list is
	/// in place when it starts.
	/// </summary>
	static GuardPriorityTrigger Zone(string name, params CharacterSpawner[] guards)
	{
		GameObject zoneObject = new GameObject(name);
		zoneObject.SetActive(false);
		GuardPriorityTrigger zone = zoneObject.AddComponent<GuardPriorityTrigger>();
		TestScene.SetField(zone, "prioritizedGuards", new List<CharacterSpawner>(guards));
		zoneObject.SetActive(true);
		return zone;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HopeSeenSteppingIntoALockerIsCapturedThereButUnseenIsLost(bool seen)
	{
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		// Waypoints: the guard's, Hope's ahead on his left, and one at his left side, out of his sight.
		Vector3[] points = { Vector3.zero, new Vector3(-2f, 0f, 2f), new Vector3(-3f, 0f, 0f) };
		PlannerTests.Corridor(points);

		// A locker where Hope stands or one out of the guard's sight, stepped into from the spot before it.
		Vector3 front = seen ? points[1] : points[2];
		GameObject locker = new GameObject("Locker");
		locker.SetActive(false);
		// The locker stands one unit forward of its front spot.
		locker.transform.position = front + Vector3.forward;
		AlignmentNode spot = new GameObject("LockerFront").AddComponent<AlignmentNode>();
		spot.transform.position = front;
		TestScene.SetField(locker.AddComponent<AINode>(), "alignments", new List<AlignmentNode> { spot });
		PointOfInterest hidingSpot = locker.AddComponent<PointOfInterest>();
		// A 0.5-second use, typed as a locker hiding spot with the Hiding_Locker animation.
		TestScene.SetField(hidingSpot, "duration", 0.5f);
		TestScene.SetField(hidingSpot, "hidingSpotType", PointOfInterest.HidingSpot.Locker);
		TestScene.SetField(hidingSpot, "animationType", AnimHashes.AnimationType.Hiding_Locker);
		locker.SetActive(true);
		// Hiding in a locker and searching one play the same animator state.
		InteractAnimSO useLocker = ScriptableObject.CreateInstance<InteractAnimSO>();
		useLocker.name = "Hiding_Locker";
		AnimationPlaybackData playback = new AnimationPlaybackData();
		TestScene.SetField(playback, "playType", AnimParameterType.Crossfade);
		TestScene.SetField(playback, "stateName", "Hiding_Locker");
		TestScene.SetField(useLocker, "playbackData", playback);
		InteractAnimCollectionSO animations = ScriptableObject.CreateInstance<InteractAnimCollectionSO>();
		TestScene.SetField(animations, "animations", new[] { useLocker });
		// Both characters are given the copy that Object.Instantiate makes.
		animations = Object.Instantiate(animations);

		// The same lookup as the class's static field, which this local hides.
		System.Type pathfinder = System.Type.GetType("PathfindAStar, Assembly-CSharp");
		Actor guard = MakeActor("Guard", false, typeof(AwarenessMgr), pathfinder, typeof(AICharacter));
		TestScene.SetField(guard, "interactionAnimations", animations);
		TestScene.SetField(guard.GetComponent<AICharacter>(), "goalNames", new[] { "IdleGoal", "CaptureTargetGoal", "ExplicitWorkGoal" });
		TestScene.SetField(guard.GetComponent<AICharacter>(), "actionNames", new[] { "IdleAction", "GotoTargetAction", "PursuitAction", "CaptureAction", "UsePointOfInterestAction" });
		Actor hope = MakeActor("Hope", true, typeof(AINode), pathfinder, typeof(AICharacter));
		// Hope starts on the seen case's spot, ahead on the guard's left.
		hope.transform.position = points[1];
		TestScene.SetField(hope, "interactionAnimations", animations);
		TestScene.SetField(hope.GetComponent<AICharacter>(), "goalNames", new[] { "IdleGoal", "HideGoal" });
		TestScene.SetField(hope.GetComponent<AICharacter>(), "actionNames", new[] { "IdleAction", "GotoTargetAction", "UseHidingSpotAction" });
		TestScene.Run(1f / 16f);
		// Hope's hull is in the guard's sensor sphere, as the physics engine reports it.
		guard.Sensors.SendMessage("OnTriggerEnter", hope.GetComponent<CapsuleCollider>());

		// A click on the locker at its own position, as the player would make it.
		hope.ProcessClick(new ClickInformation { gameObject = locker, point = locker.transform.position }, false, false);
		bool noticed = false;
		// 320 frames of 1/64 s is five seconds.
		for (int frame = 0; frame < 320; frame++)
		{
			TestScene.Run(1f / 64f);
			// Once he has targeted Hope in any frame, noticed stays true.
			noticed |= guard.GetCurrentPerception().target == hope.gameObject;
			foreach (Actor actor in new[] { hope, guard })
			{
				// Without root motion the walking is done here; the clips end at four seconds.
				if (actor.GetTraversalStatus() == TraversalStatus.TRAVERSING)
					actor.transform.position = Vector3.MoveTowards(actor.transform.position, front, 2f / 64f);
				// Frame 256 is 256/64 = 4 seconds in.
				if (frame == 256)
					actor.GetAnimator().Play(AnimHashes.standingIdle);
			}
		}

		// In both cases he noticed her and she ends up inside. Only when she was seen does his
		// awareness stay High and the captor and captive links form; otherwise awareness is None
		// and both links are null.
		Assert.True(noticed);
		Assert.Equal(Actor.HidingSpotState.INSIDE, hope.GetHidingSpotState());
		Assert.Equal(seen ? AwarenessLevel.High : AwarenessLevel.None, guard.AwarenessMgr.GetObjectAwarenessLevel(hope.gameObject));
		Assert.Same(seen ? hope : null, guard.Captive);
		Assert.Same(seen ? guard : null, hope.Captor);
	}
}
