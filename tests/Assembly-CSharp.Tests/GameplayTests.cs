/*
 * Exercises gameplay components by building scenes in code and driving them with EngineLoop and
 * TestScene. Each test builds its objects and sets private serialized fields by name through
 * TestScene.SetField. It then runs frames with TestScene.Run or EngineLoop.RunFrame and asserts on
 * counters or public state. The static helpers NewLevel, NewHope, NewBioCam, Hackable and Link
 * assemble the recurring pieces: level HUD prefabs and progression, the player, and cameras
 * addressed by scene GUID. Objects are often kept inactive while their fields are set, so their
 * components wake with those fields already in place.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so EngineLoop.Reset runs before each test.
	/// </summary>
	public GameplayTests()
	{
		EngineLoop.Reset();
	}

	/// <summary>
	/// Dynamic event target that only counts how often it is started and stopped, so tests can
	/// check which events fired and how many times.
	/// </summary>
	internal class CountingEvent : DynamicEvent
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

	/// <summary>
	/// Satisfiable whose answer the test sets directly through On.
	/// </summary>
	class Switch : MonoBehaviour, ISatisfiable
	{
		public bool On;

		public bool IsSatisfied()
		{
			return On;
		}
	}

	/// <summary>
	/// Builds a DynamicEventFunctionSpecifier aimed at target with the given function, filling its
	/// private fields by name.
	/// </summary>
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
		// The second specifier has no target; the calls below are expected to go through with it
		// in the list.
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
		// The null entry in the activate list is expected to be passed over when the lever is
		// used.
		TestScene.SetField(events, "activateOnActivate", new DynamicEvent[] { opened, null });
		TestScene.SetField(events, "deactivateOnActivate", new DynamicEvent[] { closed });
		InteractableWorldObject lever = new GameObject("Lever").AddComponent<InteractableWorldObject>();
		TestScene.SetField(lever, "_dynamicEvents", events);
		// With _isOneUse set, the second Interact must not rerun the lists: opened is started and
		// closed is stopped exactly once, and the lever stays satisfied.
		TestScene.SetField(lever, "_isOneUse", true);

		lever.Interact();
		lever.Interact();

		Assert.True(lever.IsSatisfied());
		Assert.Equal(1, opened.Starts);
		Assert.Equal(1, closed.Stops);
	}

	[Fact]
	public void UsingTheLastLeverAgainAfterTheSequenceIsDoneStartsItOver()
	{
		InteractableWorldObject first = new GameObject("First").AddComponent<InteractableWorldObject>();
		InteractableWorldObject last = new GameObject("Last").AddComponent<InteractableWorldObject>();
		GameObject go = new GameObject("Sequencer");
		// The sequencer's object stays inactive until its list is set, so it wakes with both
		// interactables already assigned.
		go.SetActive(false);
		TestScene.SetField(go.AddComponent<SatisfiableInteractableSequencer>(), "_satisfiableInteractables", new SatisfiableInteractable[] { first, last });
		go.SetActive(true);

		// First and then last complete the sequence; a further use of last is expected to reset
		// both to unsatisfied.
		first.Interact();
		last.Interact();
		last.Interact();

		Assert.False(first.IsSatisfied());
		Assert.False(last.IsSatisfied());
	}

	[Fact]
	public void AbilitiesTakeTheirNamesFromTheXmlAndReportTheirUnlockOnce()
	{
		// Unlock state is read through the static IsAbilityUnlocked, so the test locks every
		// ability at the start and again at the end, which keeps this state from carrying into
		// other tests.
		AbilityManager manager = AbilityManager.CreateInstance();
		manager.LockAllAbilities();
		Ability scan = manager.GetAbility(AbilityType.Scan);
		int unlocks = 0;
		scan.OnUnlock += ability => unlocks++;

		Assert.Null(manager.GetAbility(AbilityType.None));
		Assert.Equal("Patrol Viz", manager.GetAbility(AbilityType.PatrolViz).FriendlyName);
		Assert.False(AbilityManager.IsAbilityUnlocked(AbilityType.Scan));

		// The second unlock of an already unlocked ability must not raise OnUnlock again, so
		// unlocks ends at 1, and Silence stays locked.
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
		// The database is created only when no instance exists, so one left by an earlier test is
		// reused.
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
		// At quantity 0, AddItem still accepts the bolt cutters but refuses the consumable
		// battery; OnItemAdded fires for the key card and the cutters only, in that order.
		boltCutters.SetQuantity(0);
		battery.SetQuantity(0);

		Assert.True(inventory.AddItem(keyCard));
		Assert.True(inventory.AddItem(boltCutters));
		Assert.False(inventory.AddItem(battery));
		Assert.Equal(new[] { ItemDatabase.SupervisorKeyCardId, ItemDatabase.BoltCuttersId }, added);
		// The empty cutters are stored and can be looked up by their base item, yet HasItem is
		// expected to report them absent.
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
		// The link carries the crate's GUID values, so the move event has to find the crate by
		// GUID rather than by reference.
		SerializableGUID link = new SerializableGUID();
		TestScene.SetField(link, "guid", crateGuid.GuidAsIntArray);
		TransformersTheMovieEvent.TransformPair pair = new TransformersTheMovieEvent.TransformPair();
		TestScene.SetField(pair, "_sourceObjectGUID", link);
		TestScene.SetField(pair, "_destinationTransform", mark.transform);
		TransformersTheMovieEvent move = new GameObject("Move").AddComponent<TransformersTheMovieEvent>();
		TestScene.SetField(move, "_sourceTransformPairs", new List<TransformersTheMovieEvent.TransformPair> { pair });

		move.StartEvent();
		Assert.Equal(new Vector3(1f, 2f, 3f), crate.transform.position);

		// Object.Destroy takes effect at the end of a frame, so a frame is run before checking
		// that the link no longer resolves.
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
		// Separate settings are kept for mobile, PC and console; all three are filled, so
		// whichever one the panel picks is present.
		foreach (string settings in new[] { "_mobileSettings", "_pcSettings", "_consoleSettings" })
			TestScene.SetField(panel, settings, new PincodePanelSettings());
		TestScene.SetField(panel, "_code", "1234");
		PincodePanelEvent panelEvent = panel.gameObject.AddComponent<PincodePanelEvent>();
		TestScene.SetField(panelEvent, "panel", panel);
		TestScene.SetField(panelEvent, "successEvent", success);
		TestScene.SetField(panelEvent, "failureEvent", failure);
		TestScene.SetField(panelEvent, "timeoutEvent", timeout);

		// Each StartEvent opens a UIPincodePanel that receives the key presses: 1234 matches _code
		// and fires success, 1243 fires failure, with one frame after each entry.
		panelEvent.StartEvent();
		foreach (int key in new[] { 1, 2, 3, 4 })
			Object.FindObjectOfType<UIPincodePanel>().PressKey(key);
		EngineLoop.RunFrame(0.1f);
		panelEvent.StartEvent();
		foreach (int key in new[] { 1, 2, 4, 3 })
			Object.FindObjectOfType<UIPincodePanel>().PressKey(key);
		EngineLoop.RunFrame(0.1f);
		// The third opening gets no keys; the long run is expected to end it with the timeout
		// event and to leave no UIPincodePanel open.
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
		// RequirementStep and CompletionEvent are private nested types of the puzzle, so their
		// arrays and instances are made by reflection; Activator is allowed to use their
		// non-public constructors.
		System.Array steps = System.Array.CreateInstance(typeof(UnorderedCollectionPuzzle).GetNestedType("RequirementStep", System.Reflection.BindingFlags.NonPublic), 2);
		for (int i = 0; i < 2; i++)
		{
			switches[i] = puzzleObject.AddComponent<Switch>();
			ProgressionRestrictions restriction = new GameObject("Step" + i).AddComponent<ProgressionRestrictions>();
			// Each step is gated by a ProgressionRestrictions set to the Global chapter and
			// satisfied by its own Switch.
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
			// Completion i fires when i + 1 steps are done: the first after one switch is on, the
			// second after both.
			TestScene.SetField(completion, "_numberStepsCompleted", i + 1);
			completions.SetValue(completion, i);
		}
		UnorderedCollectionPuzzle puzzle = puzzleObject.AddComponent<UnorderedCollectionPuzzle>();
		TestScene.SetField(puzzle, "_requirementSteps", steps);
		TestScene.SetField(puzzle, "_completionEvents", completions);
		// One frame lets the puzzle start up before any switch is on.
		EngineLoop.RunFrame(0.1f);

		// The second switch alone counts as one step, whatever the order. The puzzle does not
		// react at the trigger call itself; the event starts only on the next frame.
		switches[1].On = true;
		progression.SetEventIDToTriggered("CH1_STARTED");
		Assert.Equal(0, firstStep.Starts);
		EngineLoop.RunFrame(0.1f);
		Assert.Equal(1, firstStep.Starts);
		Assert.Equal(0, allSteps.Starts);

		// With both switches on, only the two-step completion fires, and the one-step event stays
		// at 1.
		switches[0].On = true;
		progression.SetEventIDToTriggered("CH1_COMPLETED");
		EngineLoop.RunFrame(0.1f);
		Assert.Equal(1, firstStep.Starts);
		Assert.Equal(1, allSteps.Starts);
	}

	// What every level scene holds: the audio library and the world properties with the HUD prefabs.
	internal static void NewLevel()
	{
		new GameObject("CRIWARE").AddComponent<CriWareInitializer>();
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		GameObject world = new GameObject("WorldProperties");
		// WorldProperties stays inactive until every prefab field is set, so it wakes with all of
		// them filled.
		world.SetActive(false);
		WorldProperties properties = world.AddComponent<WorldProperties>();
		GameObject bar = EngineLoop.NewPrefab("UINetworkBar");
		bar.AddComponent<UINetworkBar>().uiCamera = bar.AddComponent<Camera>();
		// The hack widget prefab gets a child component for each sprite, label, button and popup
		// field named here.
		GameObject widget = Prefab<UIHackWidget>();
		foreach (string sprite in new[] { "progressSprite", "iconSprite", "iconBatteryCost", "iconBatteryFrame", "iconReticle" })
			Wire<UISprite>(widget.GetComponent<UIHackWidget>(), sprite);
		foreach (string label in new[] { "progressLabel", "upperLabel", "lowerLabel", "levelLabel" })
			Wire<UILabel>(widget.GetComponent<UIHackWidget>(), label);
		Wire<UIWidget>(widget.GetComponent<UIHackWidget>(), "widgetButton");
		Wire<UIHackRestrictionPopup>(widget.GetComponent<UIHackWidget>(), "failedHackPopup");
		TestScene.SetField(bar.GetComponent<UINetworkBar>(), "hackWidgetPrefab", widget);
		TestScene.SetField(properties, "uiNetworkBar", bar);
		TestScene.SetField(properties, "uiPhoneCall", Prefab<UIPhoneCall>());
		TestScene.SetField(properties, "uiNetworkMode", Prefab<UINetwork>());
		TestScene.SetField(properties, "uiStatus", EngineLoop.NewPrefab("Status"));
		TestScene.SetField(properties, "uiPCPauseMenu", EngineLoop.NewPrefab("PauseMenu"));
		world.SetActive(true);
	}

	/// <summary>
	/// Makes a prefab named after T that holds a single T component.
	/// </summary>
	static GameObject Prefab<T>() where T : Component
	{
		GameObject prefab = EngineLoop.NewPrefab(typeof(T).Name);
		prefab.AddComponent<T>();
		return prefab;
	}

	/// <summary>
	/// Creates a child named after the field under owner, adds a new T to it, and stores that T in
	/// owner's field.
	/// </summary>
	static void Wire<T>(Component owner, string field) where T : Component
	{
		GameObject child = new GameObject(field);
		child.transform.SetParent(owner.transform, false);
		TestScene.SetField(owner, field, child.AddComponent<T>());
	}

	// The player character as its prefab holds it: hull and animator on the root, sensors below.
	static Actor NewHope()
	{
		GameObject hope = new GameObject("Hope");
		// The object is kept inactive while the parts are added, so Actor wakes with the animator,
		// colliders and Sensors child already present.
		hope.SetActive(false);
		hope.AddComponent<Animator>();
		hope.AddComponent<CapsuleCollider>();
		hope.AddComponent<Character.ColliderData>();
		GameObject sensors = new GameObject("Sensors");
		sensors.transform.parent = hope.transform;
		sensors.AddComponent<SphereCollider>();
		sensors.AddComponent<Sensors>();
		Actor actor = hope.AddComponent<Actor>();
		TestScene.SetField(actor, "isPlayer", true);
		hope.SetActive(true);
		return actor;
	}

	// What makes a camera one the player can jump to: its hack, and the scene GUID that other
	// cameras list it by.
	static CameraHack Hackable(GameObject camera, int id)
	{
		CameraHack hack = camera.AddComponent<CameraHack>();
		TestScene.SetField(hack, "batteryRate", BioHack.BatteryRate.FREE);
		// The GUID values are {id, 0, 0, 1}; Link builds the matching SerializableGUID, so Link(7)
		// refers to the camera made by Hackable(camera, 7).
		TestScene.SetField(camera.AddComponent<GUID>(), "guid", new[] { id, 0, 0, 1 });
		return hack;
	}

	static SerializableGUID Link(int id)
	{
		SerializableGUID link = new SerializableGUID();
		TestScene.SetField(link, "guid", new[] { id, 0, 0, 1 });
		return link;
	}

	// A security camera as a level holds it: the BioCam with its pivot, waking once its fields are set.
	static BioCam NewBioCam(string name, Vector3 position, System.Action<GameObject> fit = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		GameObject pivot = new GameObject(name + " Pivot");
		pivot.transform.SetParent(go.transform, false);
		BioCam cam = go.AddComponent<BioCam>();
		TestScene.SetField(cam, "pivot", pivot.transform);
		TestScene.SetField(cam, "assignedCamera", pivot.AddComponent<Camera>());
		// fit lets a test add components such as a hack or an AI while the object is still
		// inactive, so they wake alongside the BioCam.
		if (fit != null)
			fit(go);
		go.SetActive(true);
		return cam;
	}

	[Fact]
	public void TheLevelStartsOnTheSelectorsCameraAndFadesIn()
	{
		NewLevel();
		NewBioCam("First", new Vector3(0f, 3f, 0f));
		BioCam chosen = NewBioCam("Chosen", new Vector3(10f, 3f, 5f));
		// Two cameras exist and the selector names the second. One second is expected to make it
		// active with a single switch event, put the main camera at its position and finish the
		// fade.
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", chosen);
		List<BioCam> switches = new List<BioCam>();
		BioCamManager.OnCameraSwitchEventHandler onSwitch = (previous, active) => switches.Add(active);
		BioCamManager.OnCameraSwitch += onSwitch;
		try
		{
			TestScene.Run(1f);
		}
		finally
		{
			// OnCameraSwitch is static, so the handler is removed in finally to keep it from
			// outliving the test.
			BioCamManager.OnCameraSwitch -= onSwitch;
		}

		Assert.Same(chosen, BioCamManager.Instance.ActiveBioCam);
		Assert.Equal(new List<BioCam> { chosen }, switches);
		Assert.Equal(chosen.transform.position, BioCamManager.Instance.MainCamera.transform.position);
		Assert.False(BioCamManager.Instance.IsSwitching);
		Assert.False(GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeActive);
	}

	[Fact]
	public void HackingACameraSeenFromTheActiveOneJumpsToIt()
	{
		NewLevel();
		BioCam hall = NewBioCam("Hall", new Vector3(0f, 3f, 0f));
		CameraHack officeHack = null;
		CameraHack vaultHack = null;
		// Office gets id 7 and vault gets id 8; the hall lists only 7 as visible.
		BioCam office = NewBioCam("Office", new Vector3(8f, 3f, 0f), go => officeHack = Hackable(go, 7));
		NewBioCam("Vault", new Vector3(-8f, 3f, 0f), go => vaultHack = Hackable(go, 8));
		TestScene.SetField(hall, "_visibleBioObjectGuids", new List<SerializableGUID> { Link(7) });
		TestScene.Run(1f);
		Assert.Same(hall, BioCamManager.Instance.ActiveBioCam);
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
		TestScene.Run(0.1f);
		List<BioCam> switches = new List<BioCam>();
		BioCamManager.OnCameraSwitchEventHandler onSwitch = (previous, active) => switches.Add(previous);
		BioCamManager.OnCameraSwitch += onSwitch;
		try
		{
			// The vault is not visible from the hall, so its click leaves the hall active. The
			// office is visible, so its click switches once, with the hall reported as the
			// previous camera.
			vaultHack.Clicked();
			TestScene.Run(1f);
			Assert.Same(hall, BioCamManager.Instance.ActiveBioCam);
			officeHack.Clicked();
			TestScene.Run(1f);
		}
		finally
		{
			BioCamManager.OnCameraSwitch -= onSwitch;
		}

		Assert.Same(office, BioCamManager.Instance.ActiveBioCam);
		Assert.Equal(new List<BioCam> { hall }, switches);
		Assert.Equal(office.transform.position, BioCamManager.Instance.MainCamera.transform.position);
	}

	[Fact]
	public void HackingALockedDoorAtTheRightHackerLevelUnlocksItForGood()
	{
		NewLevel();
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", NewBioCam("Hall", new Vector3(0f, 3f, 0f)));
		NewHope();
		GameObject doorObject = new GameObject("Door");
		doorObject.SetActive(false);
		// The door requires hacker level 1. The first click fails at the starting level; after
		// HackerLevelUp the same click unlocks the door and sets PermanentUnlocked.
		TestScene.SetField(doorObject.AddComponent<UsageRestrictions>(), "_hackerLevelRequired", 1);
		Door door = doorObject.AddComponent<Door>();
		Animation slide = doorObject.AddComponent<Animation>();
		AnimationClip clip = new AnimationClip();
		clip.name = "Slide";
		slide.clip = clip;
		TestScene.SetField(door, "_doorModelAnimation", slide);
		GameObject panel = new GameObject("DoorHack");
		panel.transform.SetParent(doorObject.transform, false);
		panel.AddComponent<BioObject>();
		DoorHack hack = panel.AddComponent<DoorHack>();
		doorObject.SetActive(true);
		TestScene.Run(1f);
		Assert.True(door.IsLocked);
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);

		hack.Clicked();
		TestScene.Run(1f);
		Assert.True(door.IsLocked);

		NetworkMode.Instance.HackerLevelUp();
		hack.Clicked();
		TestScene.Run(1f);
		Assert.False(door.IsLocked);
		Assert.True(door.PermanentUnlocked);
	}

	[Fact]
	public void AnEventThatLocksADoorKeepsItBarredToEscortsUntilThePlayerGetsThrough()
	{
		NewLevel();
		NewHope();
		GameObject doorObject = new GameObject("Door");
		doorObject.SetActive(false);
		TestScene.SetField(doorObject.AddComponent<UsageRestrictions>(), "_hackerLevelRequired", 1);
		Door door = doorObject.AddComponent<Door>();
		TestScene.SetField(door, "_onEventIDTriggeredLockDoor", "CH2_STARTED");
		TestScene.SetField(door, "_doNotUseForEscort", true);
		doorObject.SetActive(true);
		TestScene.Run(1f);
		Assert.True(door.DoNotUseForEscort);

		// The lock event fires after the door has started. The door locks, is not marked as
		// satisfied by the player, and stays barred to escorts.
		ProgressionMgr.Instance.SetEventIDToTriggered("CH2_STARTED");
		TestScene.Run(0.1f);
		Assert.True(door.IsLocked);
		Assert.False(door.WasEverSatisfiedByPlayer);
		Assert.True(door.DoNotUseForEscort);
	}

	[Fact]
	public void ANewDoorWhoseUnlockEventHasAlreadyFiredStartsUnlockedForGood()
	{
		NewLevel();
		NewHope();
		// The event is triggered before the door exists; with recheckEventsOnInit the door picks
		// it up on waking and starts unlocked for good.
		ProgressionMgr.Instance.SetEventIDToTriggered("CH2_STARTED");
		GameObject doorObject = new GameObject("Door");
		doorObject.SetActive(false);
		TestScene.SetField(doorObject.AddComponent<UsageRestrictions>(), "_hackerLevelRequired", 1);
		Door door = doorObject.AddComponent<Door>();
		TestScene.SetField(door, "_onEventIDTriggeredUnlockDoor", "CH2_STARTED");
		TestScene.SetField(door, "recheckEventsOnInit", true);
		Animation slide = doorObject.AddComponent<Animation>();
		AnimationClip clip = new AnimationClip();
		clip.name = "Slide";
		slide.clip = clip;
		TestScene.SetField(door, "_doorModelAnimation", slide);
		doorObject.SetActive(true);
		TestScene.Run(0.1f);

		Assert.False(door.IsLocked);
		Assert.True(door.PermanentUnlocked);
	}

	[Fact]
	public void AnIdleFuseBoxTurnedOffAndOnAgainLeavesItsLightAsItWas()
	{
		NewLevel();
		FuseBoxLinkedObject light = new GameObject("Light").AddComponent<FuseBoxLinkedObject>();
		GameObject fuseBoxObject = new GameObject("FuseBox");
		fuseBoxObject.SetActive(false);
		FuseBox fuseBox = fuseBoxObject.AddComponent<FuseBox>();
		TestScene.SetField(fuseBox, "startActive", false);
		fuseBox.linkedObjects = new[] { new FuseBox.LinkedObject { link = light } };
		fuseBoxObject.SetActive(true);
		TestScene.Run(0.1f);
		// Even with startActive false, the light reads active after a frame; disabling and
		// re-enabling the box must leave it active.
		Assert.True(light.IsCurrentlyActive());

		fuseBoxObject.SetActive(false);
		fuseBoxObject.SetActive(true);
		TestScene.Run(0.1f);
		Assert.True(light.IsCurrentlyActive());
	}

	[Fact]
	public void HopeAtTheRightHackerLevelUnlocksALockedDoorHerself()
	{
		NewLevel();
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", NewBioCam("Hall", new Vector3(0f, 3f, 0f)));
		Actor hope = NewHope();
		GameObject doorObject = new GameObject("Door");
		doorObject.SetActive(false);
		UsageRestrictions restrictions = doorObject.AddComponent<UsageRestrictions>();
		TestScene.SetField(restrictions, "_hackerLevelRequired", 1);
		// An empty item list leaves hacker level as the only requirement checked by TryToUnlockBy.
		TestScene.SetField(restrictions, "_itemsRequired", new List<string>());
		Door door = doorObject.AddComponent<Door>();
		doorObject.SetActive(true);
		TestScene.Run(1f);

		Assert.False(door.TryToUnlockBy(hope));
		Assert.True(door.IsLocked);
		NetworkMode.Instance.HackerLevelUp();
		Assert.True(door.TryToUnlockBy(hope));
		Assert.False(door.IsLocked);
	}

	[Fact]
	public void ThePlayerWalkingIntoACamerasVolumeSwitchesToItWithoutAClick()
	{
		NewLevel();
		BioCam hall = NewBioCam("Hall", new Vector3(0f, 3f, 0f));
		BioCam office = NewBioCam("Office", new Vector3(8f, 3f, 0f));
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", hall);
		Actor hope = NewHope();
		BioCamAutoSwitch volume = new GameObject("OfficeVolume").AddComponent<BioCamAutoSwitch>();
		TestScene.SetField(volume, "biocams", new[] { office });
		InGameOptions.Instance.AutoswitchEnabled = true;
		try
		{
			TestScene.Run(1f);
			Assert.Same(hall, BioCamManager.Instance.ActiveBioCam);

			// SendMessage calls the volume's OnTriggerEnter directly with Hope's sensor sphere, as
			// if she had walked in.
			volume.SendMessage("OnTriggerEnter", hope.GetComponentInChildren<SphereCollider>());
			TestScene.Run(1f);
		}
		finally
		{
			// AutoswitchEnabled is reset in finally so the option does not carry into later tests.
			InGameOptions.Instance.AutoswitchEnabled = false;
		}

		Assert.Same(office, BioCamManager.Instance.ActiveBioCam);
	}

	[Fact]
	public void AnEvilCameraThatKeepsThePlayerInViewRaisesTheThreatAndLocksItself()
	{
		NewLevel();
		GlobalThreatLevelManager threat = new GameObject("Threat").AddComponent<GlobalThreatLevelManager>();
		BioCamSystem.BioCamAI ai = null;
		CameraHack evilHack = null;
		// The evil camera sits at (0, 1.5, 0) and Hope at (0, 1, 5), ahead of its unrotated pivot.
		// The detector uses the pivot's camera, found with includeInactive because the object is
		// still inactive at this point.
		BioCam evil = NewBioCam("Evil", new Vector3(0f, 1.5f, 0f), go =>
		{
			evilHack = Hackable(go, 9);
			ai = go.AddComponent<BioCamSystem.BioCamAI>();
			BioCamSystem.BioCamThreatDetector detector = new BioCamSystem.BioCamThreatDetector();
			TestScene.SetField(detector, "viewport", go.GetComponentInChildren<Camera>(true));
			TestScene.SetField(ai, "detector", detector);
			BioCamSystem.AutoSearchConfig search = new BioCamSystem.AutoSearchConfig();
			TestScene.SetField(search, "searchTargets", new[] { new GameObject("Watch").transform });
			TestScene.SetField(ai, "autoSearchConfig", search);
			TestScene.SetField(ai, "uiPrefab", Prefab<BioCamSystem.EvilCameraUI>().GetComponent<BioCamSystem.EvilCameraUI>());
		});
		BioCam hall = NewBioCam("Hall", new Vector3(0f, 3f, 20f));
		TestScene.SetField(hall, "_visibleBioObjectGuids", new List<SerializableGUID> { Link(9) });
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", hall);
		Actor hope = NewHope();
		hope.transform.position = new Vector3(0f, 1f, 5f);
		TestScene.SetField(hope, "headTransform", hope.transform);
		TestScene.Run(0.5f);
		// The AI stays off until EnableCounter.Request. After four seconds with Hope in view, the
		// threat level compares above default and the camera is locked.
		ai.EnableCounter.Request();

		TestScene.Run(4f);

		Assert.Equal(1, threat.CompareCurrentThreatLevelToDefault());
		Assert.True(ai.Locked);
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
		// The hall lists the evil camera's id 9 as visible, yet clicking the locked camera's hack
		// leaves the hall active.
		evilHack.Clicked();
		TestScene.Run(1f);
		Assert.Same(hall, BioCamManager.Instance.ActiveBioCam);
	}

	[Fact]
	public void AHackThatCostsBatteryRunsOnlyWhileHeldThenLapsesIntoCooldown()
	{
		NewLevel();
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", NewBioCam("Hall", new Vector3(0f, 3f, 0f)));
		CountingEvent lights = new GameObject("Lights").AddComponent<CountingEvent>();
		GameObject terminal = new GameObject("Terminal");
		terminal.SetActive(false);
		terminal.AddComponent<BioObject>();
		DynamicEventHack hack = terminal.AddComponent<DynamicEventHack>();
		TestScene.SetField(hack, "dynamicEvent", lights);
		TestScene.SetField(hack, "hackLifetime", 2f);
		// Lights is also in activateOnDeactivateHack, so the hack lapsing starts it a second time.
		TestScene.SetField(hack, "activateOnDeactivateHack", new DynamicEvent[] { lights });
		terminal.SetActive(true);
		TestScene.Run(1f);
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
		TestScene.Run(0.1f);
		float battery = NetworkMode.Instance.Battery;

		// A 0.25 second hold starts nothing and spends no battery. The 0.75 second hold that
		// follows activates the hack, starts the lights once and takes StartupBatteryCost,
		// compared to three decimal places.
		hack.Pressed(true);
		TestScene.Run(0.25f);
		hack.Pressed(false);
		TestScene.Run(0.5f);
		Assert.Equal(0, lights.Starts);
		Assert.Equal(battery, NetworkMode.Instance.Battery);

		hack.Pressed(true);
		TestScene.Run(0.75f);
		hack.Pressed(false);
		Assert.True(hack.IsActivated());
		Assert.Equal(1, lights.Starts);
		Assert.Equal(battery - hack.StartupBatteryCost, NetworkMode.Instance.Battery, 3);

		// With hackLifetime 2, the hack is still active 1.5 seconds after the return to gameplay
		// and has lapsed by 2.5, which brings the lights' starts to 2.
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
		TestScene.Run(1.5f);
		Assert.True(hack.IsActivated());
		TestScene.Run(1f);
		Assert.False(hack.IsActivated());
		Assert.Equal(2, lights.Starts);
	}

	[Fact]
	public void ACinematicTurnSwingsTheCameraOntoItsTargetWithinItsLimits()
	{
		NewLevel();
		BioCam hall = NewBioCam("Hall", Vector3.zero);
		TestScene.Run(1f);
		Transform pivot = hall.pivot;

		// Target (3, 0, 5) from the origin is atan(3/5), about 31 degrees off forward. After 0.1
		// seconds the pivot is part way, between 1 and 25 degrees; two seconds later it is on
		// target to the nearest degree.
		hall.BeginCinematicRotation(new Vector3(3f, 0f, 5f));
		TestScene.Run(0.1f);
		float partWay = Vector3.Angle(pivot.forward, Vector3.forward);
		TestScene.Run(2f);
		Assert.InRange(partWay, 1f, 25f);
		Assert.Equal(31f, Vector3.Angle(pivot.forward, Vector3.forward), 0);

		// Target (-10, 0, 1) lies about 84 degrees to the left, but forward.x of -0.707 means the
		// pivot is expected to stop at 45 degrees.
		hall.BeginCinematicRotation(new Vector3(-10f, 0f, 1f));
		TestScene.Run(3f);
		Assert.Equal(-0.707f, pivot.forward.x, 2);
	}

	[Fact]
	public void TheDroneSelectsTheNearestCentredDataPointInRangeAndDropsItWhenItLeavesView()
	{
		Transform mainCamera = MainCameraInstantiator.Instantiate().Camera.transform;
		// The points sit at 30 straight ahead, at 10 straight ahead, and at (4, 0, 10) off to the
		// side; the one at 10 is expected to be picked.
		new GameObject("FarPoster").AddComponent<Drone.DroneDataPoint>().transform.position = new Vector3(0f, 0f, 30f);
		Drone.DroneDataPoint poster = new GameObject("Poster").AddComponent<Drone.DroneDataPoint>();
		poster.transform.position = new Vector3(0f, 0f, 10f);
		new GameObject("SidePoster").AddComponent<Drone.DroneDataPoint>().transform.position = new Vector3(4f, 0f, 10f);
		Drone.DroneDataPointSelector selector = new GameObject("Drone").AddComponent<Drone.DroneDataPointSelector>();
		List<Drone.IDroneDataPoint> selections = new List<Drone.IDroneDataPoint>();
		selector.OnNewFaceSelected += face => selections.Add(face);

		TestScene.Run(0.1f);
		// Turning the camera 90 degrees about y takes the poster out of view, and the selector
		// reports null.
		mainCamera.rotation = Quaternion.Euler(0f, 90f, 0f);
		TestScene.Run(0.1f);

		Assert.Equal(new List<Drone.IDroneDataPoint> { poster, null }, selections);
	}

	[Fact]
	public void AScriptedNetworkEventTurnsItsHacksOffAndBackOnAndOpensTheNetworkView()
	{
		NewLevel();
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", NewBioCam("Hall", new Vector3(0f, 3f, 0f)));
		CountingEvent lights = new GameObject("Lights").AddComponent<CountingEvent>();
		GameObject terminal = new GameObject("Terminal");
		terminal.SetActive(false);
		terminal.AddComponent<BioObject>();
		DynamicEventHack hack = terminal.AddComponent<DynamicEventHack>();
		TestScene.SetField(hack, "dynamicEvent", lights);
		TestScene.SetField(hack, "batteryRate", BioHack.BatteryRate.FREE);
		terminal.SetActive(true);
		NetworkModeEvent script = new GameObject("Script").AddComponent<NetworkModeEvent>();
		// With _isPermaShutdown false, StopEvent turns the listed hack off only until StartEvent;
		// _affectNetworkMode lets StartEvent switch control to Network.
		TestScene.SetField(script, "_affectNetworkMode", true);
		TestScene.SetField(script, "_isPermaShutdown", false);
		TestScene.SetField(script, "_bioHacks", new BioHack[] { hack });
		TestScene.Run(1f);

		script.StopEvent();
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
		hack.Clicked();
		TestScene.Run(1f);
		Assert.Equal(0, lights.Starts);

		// Control goes back to Gameplay first, so the assertion shows that StartEvent itself
		// opened Network mode.
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
		script.StartEvent();
		Assert.Equal(NetworkMode.UserControlState.Network, NetworkMode.Instance.ControlState);
		hack.Clicked();
		TestScene.Run(1f);
		Assert.Equal(1, lights.Starts);
	}

	[Fact]
	public void ATerminalSellsTheAbilityZoomedOnForMoneyAndRefusesItWhenShort()
	{
		NewLevel();
		TestScene.SetField(new GameObject("Selector").AddComponent<InitialCameraSelector>(), "_initialCamera", NewBioCam("Hall", new Vector3(0f, 3f, 0f)));
		NewHope();
		GameObject prefab = EngineLoop.NewPrefab("UITerminals");
		prefab.AddComponent<ScannedItemsList>();
		// The terminal UI is loaded from resources at this path, so the prefab is registered there
		// first.
		EngineLoop.AddResource("Prefabs/UI/UITerminals", prefab);
		GameObject terminal = new GameObject("Terminal");
		terminal.SetActive(false);
		terminal.AddComponent<BioObject>();
		SecurityScreens screens = terminal.AddComponent<SecurityScreens>();
		TestScene.SetField(screens, "_abilities", new[] { AbilityType.Scan, AbilityType.Silence });
		// Each ability costs 100 and is available from unlock level 0.
		TestScene.SetField(screens, "_abilityCosts", new[] { 100, 100 });
		TestScene.SetField(screens, "_abilityUnlockLevels", new[] { 0, 0 });
		TerminalHack hack = terminal.AddComponent<TerminalHack>();
		TestScene.SetField(hack, "batteryRate", BioHack.BatteryRate.FREE);
		terminal.SetActive(true);
		TestScene.Run(1f);
		AbilityManager.Instance.LockAllAbilities();
		// 150 pays for one ability: buying zoom view 0 leaves 50, then zoom view 1 is refused, so
		// Scan unlocks and Silence stays locked.
		ProgressionMgr.Instance.PlayerCurrency.AddCurrency(150, false);
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
		hack.Clicked();
		TestScene.Run(1f);
		TerminalsStateController shop = TerminalsStateController.Instance;

		shop.ChangeToZoomView(0);
		Assert.True(shop.TryBuyCurrentAbility());
		shop.ChangeToZoomView(1);
		Assert.False(shop.TryBuyCurrentAbility());

		Assert.Equal(50, ProgressionMgr.Instance.PlayerCurrency.GetQuantitySigned());
		Assert.True(AbilityManager.IsAbilityUnlocked(AbilityType.Scan));
		Assert.False(AbilityManager.IsAbilityUnlocked(AbilityType.Silence));
		// Locked again so later tests do not start with Scan unlocked.
		AbilityManager.Instance.LockAllAbilities();
	}

	[Fact]
	public void AChangingRoomDressesThePlayerInACostumeOnlyOnceItsEventHasUnlockedIt()
	{
		NewLevel();
		new GameObject("Input").AddComponent<AbcController>();
		Actor hope = NewHope();
		ChangingRoom room = new GameObject("ChangingRoom").AddComponent<ChangingRoom>();
		TestScene.Run(0.1f);
		ICostume athlete = CostumeDatabase.Instance.Get("Athlete");
		Assert.DoesNotContain(athlete, CostumeDatabase.Instance.GetUnlockedCostumes(true));

		// Triggering CH5_COMPLETED unlocks the Athlete costume at once, with no frame run in
		// between.
		ProgressionMgr.Instance.SetEventIDToTriggered("CH5_COMPLETED");
		Assert.Contains(athlete, CostumeDatabase.Instance.GetUnlockedCostumes(true));
		room.EnterRoom(hope);
		room.BeginCostumeChange(athlete);
		// Three seconds are expected to finish the change, dressing Hope, setting MoveSpeedModMod
		// and ending ChangingInProgress.
		TestScene.Run(3f);

		Assert.Same(athlete, ProgressionMgr.Instance.CostumeWearer.CurrentCostume);
		Assert.True(hope.MoveSpeedModMod);
		Assert.False(room.ChangingInProgress);
	}
}
