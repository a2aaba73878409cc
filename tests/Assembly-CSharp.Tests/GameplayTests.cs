using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	public GameplayTests()
	{
		EngineLoop.Reset();
	}

	class CountingEvent : DynamicEvent
	{
		public int Starts;
		public int Stops;

		public override void StartEvent()
		{
			Starts++;
		}

		public override void StopEvent()
		{
			Stops++;
		}
	}

	class Switch : MonoBehaviour, ISatisfiable
	{
		public bool On;

		public bool IsSatisfied()
		{
			return On;
		}
	}

	static DynamicEventFunctionSpecifier Specifier(DynamicEvent target, DynamicEventFunctionSpecifier.Function function)
	{
		DynamicEventFunctionSpecifier specifier = new DynamicEventFunctionSpecifier();
		TestScene.SetField(specifier, "dynamicEvent", target);
		TestScene.SetField(specifier, "functionToCall", function);
		return specifier;
	}

	[Fact]
	public void ToggleEventAlternatesEachTargetBetweenStartAndStop()
	{
		CountingEvent target = new GameObject("Lights").AddComponent<CountingEvent>();
		ToggleEvent toggle = new GameObject("Toggle").AddComponent<ToggleEvent>();
		TestScene.SetField(toggle, "events", new[] { Specifier(target, DynamicEventFunctionSpecifier.Function.Start), new DynamicEventFunctionSpecifier() });

		toggle.StartEvent();
		toggle.StartEvent();
		toggle.StopEvent();

		Assert.Equal(2, target.Starts);
		Assert.Equal(1, target.Stops);
	}

	[Fact]
	public void AOneUseInteractableRunsItsEventListsOnlyOnTheFirstUse()
	{
		CountingEvent opened = new GameObject("Opened").AddComponent<CountingEvent>();
		CountingEvent closed = new GameObject("Closed").AddComponent<CountingEvent>();
		DynamicEvents events = new DynamicEvents();
		TestScene.SetField(events, "activateOnActivate", new DynamicEvent[] { opened, null });
		TestScene.SetField(events, "deactivateOnActivate", new DynamicEvent[] { closed });
		InteractableWorldObject lever = new GameObject("Lever").AddComponent<InteractableWorldObject>();
		TestScene.SetField(lever, "_dynamicEvents", events);
		TestScene.SetField(lever, "_isOneUse", true);

		lever.Interact();
		lever.Interact();

		Assert.True(lever.IsSatisfied());
		Assert.Equal(1, opened.Starts);
		Assert.Equal(1, closed.Stops);
	}

	[Fact]
	public void AbilitiesTakeTheirNamesFromTheXmlAndReportTheirUnlockOnce()
	{
		AbilityManager manager = AbilityManager.CreateInstance();
		manager.LockAllAbilities();
		Ability scan = manager.GetAbility(AbilityType.Scan);
		int unlocks = 0;
		scan.OnUnlock += ability => unlocks++;

		Assert.Null(manager.GetAbility(AbilityType.None));
		Assert.Equal("Patrol Viz", manager.GetAbility(AbilityType.PatrolViz).FriendlyName);
		Assert.False(AbilityManager.IsAbilityUnlocked(AbilityType.Scan));

		manager.UnlockAbility(AbilityType.Scan);
		manager.UnlockAbility(AbilityType.Scan);

		Assert.True(AbilityManager.IsAbilityUnlocked(AbilityType.Scan));
		Assert.False(AbilityManager.IsAbilityUnlocked(AbilityType.Silence));
		Assert.Equal(1, unlocks);
		manager.LockAllAbilities();
	}

	[Fact]
	public void ItemsAreBuiltFromTheShippedDatabaseAndAnEmptyToolStillJoinsTheInventory()
	{
		if (ItemDatabase.Instance == null)
			ItemDatabase.CreateInstance();
		MasterInventory inventory = new MasterInventory(null, null);
		List<string> added = new List<string>();
		inventory.OnItemAdded += (owner, item, isNew) => added.Add(item.BaseItem.ID);
		BaseItemInstance keyCard;
		BaseItemInstance boltCutters;
		BaseItemInstance battery;

		Assert.True(ItemDatabase.Instance.ConstructBaseItemInstance(null, ItemDatabase.SupervisorKeyCardId, out keyCard));
		Assert.True(ItemDatabase.Instance.ConstructBaseItemInstance(null, ItemDatabase.BoltCuttersId, out boltCutters));
		Assert.True(ItemDatabase.Instance.ConstructBaseItemInstance(null, ItemDatabase.CellphoneBatteryId, out battery));
		Assert.IsType<CollectibleItem>(keyCard);
		Assert.IsType<ConsumableItem>(battery);
		boltCutters.SetQuantity(0);
		battery.SetQuantity(0);

		Assert.True(inventory.AddItem(keyCard));
		Assert.True(inventory.AddItem(boltCutters));
		Assert.False(inventory.AddItem(battery));
		Assert.Equal(new[] { ItemDatabase.SupervisorKeyCardId, ItemDatabase.BoltCuttersId }, added);
		Assert.Same(boltCutters, inventory.GetItemInstanceIfExists(boltCutters.BaseItem));
		Assert.False(inventory.HasItem(ItemDatabase.BoltCuttersId));
	}

	[Fact]
	public void MoveEventFindsItsObjectThroughTheGlobalGuidTable()
	{
		GameObject crate = new GameObject("Crate");
		GUID crateGuid = crate.AddComponent<GUID>();
		GameObject mark = new GameObject("Mark");
		mark.transform.position = new Vector3(1f, 2f, 3f);
		SerializableGUID link = new SerializableGUID();
		TestScene.SetField(link, "guid", crateGuid.GuidAsIntArray);
		TransformersTheMovieEvent.TransformPair pair = new TransformersTheMovieEvent.TransformPair();
		TestScene.SetField(pair, "_sourceObjectGUID", link);
		TestScene.SetField(pair, "_destinationTransform", mark.transform);
		TransformersTheMovieEvent move = new GameObject("Move").AddComponent<TransformersTheMovieEvent>();
		TestScene.SetField(move, "_sourceTransformPairs", new List<TransformersTheMovieEvent.TransformPair> { pair });

		move.StartEvent();
		Assert.Equal(new Vector3(1f, 2f, 3f), crate.transform.position);

		Object.Destroy(crate);
		EngineLoop.RunFrame(0.1f);
		Assert.Null(link.GetLinkedGameObject());
	}

	[Fact]
	public void PincodePanelFiresTheSuccessFailureOrTimeoutEvent()
	{
		CountingEvent success = new GameObject("Success").AddComponent<CountingEvent>();
		CountingEvent failure = new GameObject("Failure").AddComponent<CountingEvent>();
		CountingEvent timeout = new GameObject("Timeout").AddComponent<CountingEvent>();
		PincodePanel panel = new GameObject("Keypad").AddComponent<PincodePanel>();
		foreach (string settings in new[] { "_mobileSettings", "_pcSettings", "_consoleSettings" })
			TestScene.SetField(panel, settings, new PincodePanelSettings());
		TestScene.SetField(panel, "_code", "1234");
		PincodePanelEvent panelEvent = panel.gameObject.AddComponent<PincodePanelEvent>();
		TestScene.SetField(panelEvent, "panel", panel);
		TestScene.SetField(panelEvent, "successEvent", success);
		TestScene.SetField(panelEvent, "failureEvent", failure);
		TestScene.SetField(panelEvent, "timeoutEvent", timeout);

		panelEvent.StartEvent();
		foreach (int key in new[] { 1, 2, 3, 4 })
			Object.FindObjectOfType<UIPincodePanel>().PressKey(key);
		EngineLoop.RunFrame(0.1f);
		panelEvent.StartEvent();
		foreach (int key in new[] { 1, 2, 4, 3 })
			Object.FindObjectOfType<UIPincodePanel>().PressKey(key);
		EngineLoop.RunFrame(0.1f);
		panelEvent.StartEvent();
		TestScene.Run(16f);

		Assert.Equal(1, success.Starts);
		Assert.Equal(1, failure.Starts);
		Assert.Equal(1, timeout.Starts);
		Assert.Null(Object.FindObjectOfType<UIPincodePanel>());
	}

	[Fact]
	public void CollectionPuzzleFiresEachCompletionEventAsItsStepCountIsReached()
	{
		ProgressionMgr progression = GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		CountingEvent firstStep = new GameObject("FirstStep").AddComponent<CountingEvent>();
		CountingEvent allSteps = new GameObject("AllSteps").AddComponent<CountingEvent>();
		GameObject puzzleObject = new GameObject("Puzzle");
		Switch[] switches = new Switch[2];
		System.Array steps = System.Array.CreateInstance(typeof(UnorderedCollectionPuzzle).GetNestedType("RequirementStep", System.Reflection.BindingFlags.NonPublic), 2);
		for (int i = 0; i < 2; i++)
		{
			switches[i] = puzzleObject.AddComponent<Switch>();
			ProgressionRestrictions restriction = new GameObject("Step" + i).AddComponent<ProgressionRestrictions>();
			TestScene.SetField(restriction, "_currentChapterRequired", ProgressionDatabase.EChapter.Global);
			TestScene.SetField(restriction, "_satisfiable", switches[i]);
			object step = System.Activator.CreateInstance(steps.GetType().GetElementType(), true);
			TestScene.SetField(step, "_restriction", restriction);
			steps.SetValue(step, i);
		}
		System.Type completionType = typeof(UnorderedCollectionPuzzle).GetNestedType("CompletionEvent", System.Reflection.BindingFlags.NonPublic);
		System.Array completions = System.Array.CreateInstance(completionType, 2);
		CountingEvent[] targets = { firstStep, allSteps };
		for (int i = 0; i < 2; i++)
		{
			object completion = System.Activator.CreateInstance(completionType, true);
			TestScene.SetField(completion, "_dynamicEvent", Specifier(targets[i], DynamicEventFunctionSpecifier.Function.Start));
			TestScene.SetField(completion, "_numberStepsCompleted", i + 1);
			completions.SetValue(completion, i);
		}
		UnorderedCollectionPuzzle puzzle = puzzleObject.AddComponent<UnorderedCollectionPuzzle>();
		TestScene.SetField(puzzle, "_requirementSteps", steps);
		TestScene.SetField(puzzle, "_completionEvents", completions);
		EngineLoop.RunFrame(0.1f);

		switches[1].On = true;
		progression.SetEventIDToTriggered("CH1_STARTED");
		Assert.Equal(0, firstStep.Starts);
		EngineLoop.RunFrame(0.1f);
		Assert.Equal(1, firstStep.Starts);
		Assert.Equal(0, allSteps.Starts);

		switches[0].On = true;
		progression.SetEventIDToTriggered("CH1_COMPLETED");
		EngineLoop.RunFrame(0.1f);
		Assert.Equal(1, firstStep.Starts);
		Assert.Equal(1, allSteps.Starts);
	}
}
