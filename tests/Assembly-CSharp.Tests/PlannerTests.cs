/*
 * Tests the goal-based planner that drives guards. Some tests run it by hand: they register
 * actions by name, build the table of action effects and ask AStarMachine for a plan toward a
 * goal. Others give an AICharacter goal and action names and watch which goal it picks as the
 * clock runs. NewGuard builds a guard or Hope with the listed parts, and Corridor lays linked
 * waypoints on a new influence map.
 */
using System.Collections.Generic;
using AI;
using UnityEngine;
using Xunit;

public class PlannerTests
{
	public PlannerTests()
	{
		EngineLoop.Reset();
	}

	// A guard (or Hope) as its prefab holds it: hull, animator, a sensors child and the given parts.
	static Actor NewGuard(bool player = false, params System.Type[] parts)
	{
		GameObject go = new GameObject(player ? "Hope" : "Guard");
		go.SetActive(false);
		go.AddComponent<CharacterController>();
		go.AddComponent<Animator>();
		go.AddComponent<Character.ColliderData>();
		GameObject sensors = new GameObject("Sensors");
		sensors.transform.parent = go.transform;
		// The sensor sphere has a radius of 15; the capture test puts Hope 4 units ahead, inside
		// it.
		sensors.AddComponent<SphereCollider>().radius = 15f;
		sensors.AddComponent<Sensors>();
		foreach (System.Type part in parts)
		{
			// The radio hangs on the belt: a child of its own.
			GameObject holder = go;
			if (typeof(Radio).IsAssignableFrom(part))
			{
				holder = new GameObject(part.Name);
				holder.transform.parent = go.transform;
			}
			holder.AddComponent(part);
		}
		// isPlayer is set while the object is inactive, so the Actor starts with that value.
		Actor actor = go.AddComponent<Actor>();
		TestScene.SetField(actor, "isPlayer", player);
		go.SetActive(true);
		return actor;
	}

	static GameObject NewCamera()
	{
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<BioCamSystem.BioCamAI>();
		return camera;
	}

	[Fact]
	public void ACameraToInvestigateIsPlannedBackwardsThroughEachActionsPreconditions()
	{
		Actor guard = NewGuard();
		GameObject camera = NewCamera();
		TestScene.Run(1f / 64f);
		guard.SetInvestigationTarget(camera);
		TestScene.Run(1f / 64f);

		ActionManager actions = new ActionManager(guard);
		foreach (string name in new[] { "IdleAction", "GotoTargetAction", "LookAroundAction" })
			Assert.True(actions.RegisterAction(name));
		AStarMapPlanner map = new AStarMapPlanner();
		// The effects table is built from the registered actions, and AStarMachine searches
		// backwards from the goal through it.
		map.BuildEffectActionsTable(actions.AvailableActions);
		InvestigateCameraGoal goal = new InvestigateCameraGoal();
		goal.Initialize(guard);
		goal.CalculateRelevance(false);

		List<PlanStep> plan = new AStarMachine(map).Plan(guard, goal);

		// Looking around needs the guard at the camera; with no waypoint to walk by, the path is
		// not clear and the walk needs an idle first.
		Assert.Equal(new[] { typeof(IdleAction), typeof(GotoTargetAction), typeof(LookAroundAction) },
			plan.ConvertAll(step => step.action.GetType()));
		// Each step's world state carries the camera as context on the property that step
		// satisfies: being at the target for the walk, the disturbance cleared for looking around.
		Assert.Same(camera, plan[1].worldState.GetProperty(PROPERTY_KEY.AtTargetPosition).contextualData);
		Assert.Same(camera, plan[2].worldState.GetProperty(PROPERTY_KEY.DisturbanceCleared).contextualData);
	}

	/// <summary>
	/// While only the idle goal is relevant, the guard idles; once an investigation target is set,
	/// one frame of 1/64 s is expected to switch the AICharacter to InvestigateCameraGoal.
	/// </summary>
	[Fact]
	public void AGuardIdlesUntilItIsToldOfACameraThenReplansToInvestigateIt()
	{
		Actor guard = NewGuard();
		AICharacter ai = guard.gameObject.AddComponent<AICharacter>();
		TestScene.SetField(ai, "goalNames", new[] { "IdleGoal", "InvestigateCameraGoal" });
		TestScene.SetField(ai, "actionNames", new[] { "IdleAction", "GotoTargetAction", "LookAroundAction" });

		TestScene.Run(0.5f);
		Assert.IsType<IdleGoal>(ai.CurrentGoal);
		Assert.True(guard.Idle);

		guard.SetInvestigationTarget(NewCamera());
		TestScene.Run(1f / 64f);
		Assert.IsType<InvestigateCameraGoal>(ai.CurrentGoal);
	}

	[Fact]
	public void AGuardKeepsIdlingUntilHeIsHighlyAwareOfHopeThenGoesToCaptureHer()
	{
		new GameObject("GlobalThreatLevelManager").AddComponent<GlobalThreatLevelManager>();
		// A corridor of waypoints ahead of the guard; Hope stands at its far end.
		List<Waypoint> corridor = Corridor(3);
		// The guard gets an awareness manager and the A* pathfinder; Hope gets an AINode.
		Actor guard = NewGuard(false, typeof(AwarenessMgr), System.Type.GetType("PathfindAStar, Assembly-CSharp"));
		AICharacter ai = guard.gameObject.AddComponent<AICharacter>();
		TestScene.SetField(ai, "goalNames", new[] { "IdleGoal", "CaptureTargetGoal" });
		TestScene.SetField(ai, "actionNames", new[] { "IdleAction", "GotoTargetAction", "PursuitAction", "CaptureAction" });
		Actor hope = NewGuard(true, typeof(AINode));
		hope.transform.position = corridor[2].transform.position;
		TestScene.Run(1f / 16f);
		// Hope's hull enters the guard's sensor sphere, as the physics engine reports it.
		guard.Sensors.SendMessage("OnTriggerEnter", hope.GetComponent<CharacterController>());

		AwarenessLevel awareness = AwarenessLevel.None;
		// At most 192 frames of 1/64 s, 3 s in all, during which the goal must stay IdleGoal on
		// every frame until it turns to CaptureTargetGoal. awareness is read after each frame, so
		// at least one frame must run for the check on High to pass.
		for (int frame = 0; frame < 192 && !(ai.CurrentGoal is CaptureTargetGoal); frame++)
		{
			Assert.IsType<IdleGoal>(ai.CurrentGoal);
			TestScene.Run(1f / 64f);
			awareness = guard.AwarenessMgr.GetObjectAwarenessLevel(hope.gameObject);
		}
		Assert.IsType<CaptureTargetGoal>(ai.CurrentGoal);
		Assert.Equal(AwarenessLevel.High, awareness);
		// A further 1/16 s is expected to set the guard walking toward Hope.
		TestScene.Run(1f / 16f);
		Assert.Equal(TraversalStatus.TRAVERSING, guard.GetTraversalStatus());
	}

	// A corridor of waypoints 2 apart along z from the origin, on the scene's influence map.
	internal static List<Waypoint> Corridor(int count)
	{
		Vector3[] points = new Vector3[count];
		for (int i = 0; i < count; i++)
		{
			// Example: a count of 3 gives points at z = 0, 2 and 4.
			points[i] = new Vector3(0f, 0f, 2f * i);
		}
		return Corridor(points);
	}

	// Waypoints joined one to the next, on the scene's influence map.
	internal static List<Waypoint> Corridor(Vector3[] points)
	{
		List<Waypoint> corridor = new List<Waypoint>();
		for (int i = 0; i < points.Length; i++)
		{
			Waypoint waypoint = new GameObject("Waypoint" + i).AddComponent<Waypoint>();
			waypoint.transform.position = points[i];
			TestScene.SetField(waypoint, "index", i);
			TestScene.SetField(waypoint, "connections", new List<Connection>());
			corridor.Add(waypoint);
			if (i > 0)
			{
				// Neighbours are linked both ways, with node indexes equal to their positions in
				// the list.
				corridor[i - 1].Connections.Add(new Connection { fromNodeIndex = i - 1, endNodeIndex = i });
				waypoint.Connections.Add(new Connection { fromNodeIndex = i, endNodeIndex = i - 1 });
			}
		}
		GameObject mapObject = new GameObject("InfluenceMap");
		// Each call makes its own InfluenceMap, kept inactive until allWaypoints is set.
		mapObject.SetActive(false);
		TestScene.SetField(mapObject.AddComponent<InfluenceMap>(), "allWaypoints", corridor);
		mapObject.SetActive(true);
		return corridor;
	}

	/// <summary>
	/// Jamming is expected to bring FixRadioGoal within 1/16 s and set the radioIdle animator flag;
	/// after Fix the guard returns to IdleGoal and the flag clears.
	/// </summary>
	[Fact]
	public void AGuardWhoseRadioIsJammedStopsToFixItAndIdlesAgainOnceItWorks()
	{
		Actor guard = NewGuard(false, typeof(PersonalRadio));
		AICharacter ai = guard.gameObject.AddComponent<AICharacter>();
		TestScene.SetField(ai, "goalNames", new[] { "IdleGoal", "FixRadioGoal" });
		TestScene.SetField(ai, "actionNames", new[] { "IdleAction", "FixRadioAction" });
		// The radio is looked up among the children, because NewGuard hangs it on a child object
		// of its own.
		PersonalRadio radio = guard.GetComponentInChildren<PersonalRadio>();
		TestScene.Run(0.25f);
		Assert.IsType<IdleGoal>(ai.CurrentGoal);

		radio.Jam();
		TestScene.Run(1f / 16f);
		Assert.IsType<FixRadioGoal>(ai.CurrentGoal);
		Assert.True(guard.GetAnimator().GetBool(AnimHashes.radioIdle));

		radio.Fix();
		TestScene.Run(1f / 16f);
		Assert.IsType<IdleGoal>(ai.CurrentGoal);
		Assert.False(guard.GetAnimator().GetBool(AnimHashes.radioIdle));
	}

	/// <summary>
	/// RadioForHelpAction is driven by hand with no GlobalThreatLevelManager in the scene; the goal
	/// state names the door as the variable behind PathClear. After Activate and Execute the guard
	/// is on a radio call and the action is not yet complete.
	/// </summary>
	[Fact]
	public void AGuardRadiosForHelpWithTheDoorBlockingHisPathAlsoWithoutAThreatLevelManager()
	{
		Actor guard = NewGuard(false, typeof(PersonalRadio));
		GameObject door = new GameObject("Door");
		door.AddComponent<Door>();
		TestScene.Run(0.05f);
		RadioForHelpAction radioForHelp = new RadioForHelpAction();
		radioForHelp.Initialize();
		WorldState goal = new WorldState();
		goal.SetProperty(PROPERTY_KEY.PathClear, PROPERTY_TYPE.Variable, door);

		radioForHelp.Activate(guard, goal);
		radioForHelp.Execute(guard, goal);

		Assert.True(guard.IsMakingRadioCall(1));
		Assert.False(radioForHelp.IsComplete(guard, goal));
	}
}
