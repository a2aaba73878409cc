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

	// A guard as its prefab holds it: hull, animator and a sensors child.
	static Actor NewGuard()
	{
		GameObject go = new GameObject("Guard");
		go.AddComponent<CharacterController>();
		go.AddComponent<Animator>();
		go.AddComponent<Character.ColliderData>();
		GameObject sensors = new GameObject("Sensors");
		sensors.transform.parent = go.transform;
		sensors.AddComponent<SphereCollider>();
		sensors.AddComponent<Sensors>();
		return go.AddComponent<Actor>();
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
		map.BuildEffectActionsTable(actions.AvailableActions);
		InvestigateCameraGoal goal = new InvestigateCameraGoal();
		goal.Initialize(guard);
		goal.CalculateRelevance(false);

		List<PlanStep> plan = new AStarMachine(map).Plan(guard, goal);

		// Looking around needs the guard at the camera; with no waypoint to walk by, the path is
		// not clear and the walk needs an idle first.
		Assert.Equal(new[] { typeof(IdleAction), typeof(GotoTargetAction), typeof(LookAroundAction) },
			plan.ConvertAll(step => step.action.GetType()));
		Assert.Same(camera, plan[1].worldState.GetProperty(PROPERTY_KEY.AtTargetPosition).contextualData);
		Assert.Same(camera, plan[2].worldState.GetProperty(PROPERTY_KEY.DisturbanceCleared).contextualData);
	}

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
}
