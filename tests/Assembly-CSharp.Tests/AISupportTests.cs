using AI;
using UnityEngine;
using Xunit;

public class AISupportTests
{
	public AISupportTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void SuspicionDebugLabelShowsTheGuardsStage()
	{
		GameObject guard = new GameObject("Guard");
		SuspicionGauge gauge = guard.AddComponent<SuspicionGauge>();
		GameObject label = new GameObject("DebugSuspicionGauge");
		label.transform.parent = guard.transform;
		TextMesh text = label.AddComponent<TextMesh>();
		label.AddComponent<DebugSuspicionGauge>().Init();
		TestScene.Run(0.05f);

		gauge.AddStimuli(SuspicionGauge.SuspicionWeight.HIGH);
		TestScene.Run(0.05f);

		Assert.StartsWith("GLOBAL_THREAT_LEVEL_2", text.text);
	}

	[Fact]
	public void AKnockOutWearsOffButDeathDoesNot()
	{
		CombatEffect sleep = new CombatEffect(CombatEffect.EffectType.SleepGas, false, 0.5f, Facing.FORWARD);
		CombatEffect death = new CombatEffect(CombatEffect.EffectType.Death, false, float.PositiveInfinity, Facing.FORWARD);
		TestScene.Run(1f / 64f);

		CombatEffect.Status sleepStatus = CombatEffect.Status.ACTIVE;
		for (int frame = 0; frame < 40; frame++)
		{
			sleepStatus = sleep.Update();
			death.Update();
		}

		Assert.Equal(CombatEffect.Status.FINISHED, sleepStatus);
		Assert.Equal(CombatEffect.Status.ACTIVE, death.Update());
		Assert.True(death.IsUnconsciousEffect());
		Assert.False(CombatEffect.IsUnconsciousEffect(CombatEffect.EffectType.Blind));
	}

	[Fact]
	public void ATapIsACommandUntilConsumedAndACommandRestartsTheIdleClock()
	{
		InputInformation input = new InputInformation();
		input.Clear();
		input.TimeSinceLastInput = 5f;

		input.ClickCommand = new ClickInformation { point = Vector3.one };
		Assert.True(input.ReceivedClick);
		Assert.Equal(0f, input.TimeSinceLastInput);

		input.WorldStateCommand = new WorldStateCommand { propertyKey = PROPERTY_KEY.OutOfHidingSpot };
		Assert.False(input.ReceivedClick);
		Assert.True(input.HasReceivedSpecialCommand(PROPERTY_KEY.OutOfHidingSpot));

		input.ConsumeInput();
		Assert.False(input.ReceivedAnyCommand);
		Assert.False(input.HasReceivedSpecialCommand(PROPERTY_KEY.OutOfHidingSpot));
	}

	[Fact]
	public void ACommuterIsWantedInUntilItEntersThenWantedOutAfterAnExitTarget()
	{
		SpawnPoint door = new GameObject("Door").AddComponent<SpawnPoint>();
		SpawnPointPlan plan = new SpawnPointPlan();
		Assert.False(plan.WantsToBeSpawned());

		plan.SetEnterTarget(door);
		Assert.True(plan.TargetChangedFlag);
		Assert.True(plan.WantsToBeSpawned());
		Assert.Same(door, plan.SelectRandomEnterPoint());

		plan.EnteredLevel(door);
		Assert.False(plan.WantsToBeSpawned());
		Assert.False(plan.WantsToDespawn());

		plan.SetExitTarget(door);
		Assert.True(plan.WantsToDespawn());
		Assert.Same(door, plan.TargetExitPoints[0]);
	}
}
