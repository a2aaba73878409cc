/*
 * Tests printer, search-terminal, newspaper and trivia puzzles end to end, building each prefab in
 * code. Wire fills serialized references with named child objects made by Child, and it recurses
 * into each new component and serializable class, so paths such as "imageBox/_openShelfButton"
 * resolve. Hack registers a puzzle prefab, puts a hack and a story event on a terminal in a fresh
 * level, and starts the event. Click sends a click to an object found by path and then runs half a
 * second of frames. Each test clicks or calls its way through a puzzle and checks progression
 * events, the UI objects left in the scene and whether the hack is still active.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PuzzleTests
{
	public PuzzleTests()
	{
		EngineLoop.Reset();
	}

	// What a prefab's saved references give a script: each [SerializeField] reference to an object or
	// a component is a child object holding it, wired the same way in turn; serialized classes and
	// lists are never null.
	static void Wire(object owner, Transform parent)
	{
		// The walk goes up the type and its base types only while they belong to the game's
		// assembly, so engine base classes are never touched; DeclaredOnly makes each level visit
		// only its own fields.
		for (Type t = owner.GetType(); t != null && t.Assembly == typeof(PuzzleHack).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = f.FieldType;
				object value = f.GetValue(owner);
				bool wired = f.GetCustomAttribute<SerializeField>() != null;
				// Private fields without SerializeField are skipped; public fields without it can
				// still reach the list, serializable-class and array branches, because the object
				// branches also need the attribute.
				if (!f.IsPublic && !wired)
					continue;
				// Only null references are filled, so a value a test set before calling Wire stays
				// in place; for example, the preselected hex in the printer test is kept.
				if (value == null && wired && type == typeof(GameObject))
					f.SetValue(owner, Child(parent, f.Name));
				else if (value == null && wired && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				{
					Component part = Child(parent, f.Name).AddComponent(type);
					f.SetValue(owner, part);
					// The new component is wired in turn under its own child, so nested references
					// become grandchildren named after their fields.
					Wire(part, part.transform);
				}
				else if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
					f.SetValue(owner, Activator.CreateInstance(type));
				else if (Attribute.IsDefined(type, typeof(SerializableAttribute)) && type.IsClass && type.Assembly == typeof(PuzzleHack).Assembly)
				{
					// An instance already in the field is kept and wired in place; when the field
					// is empty, a new one is built, and a non-public constructor may be used.
					value = value ?? Activator.CreateInstance(type, true);
					f.SetValue(owner, value);
					Wire(value, Child(parent, f.Name).transform);
				}
				else if (value is Array list && Attribute.IsDefined(type.GetElementType(), typeof(SerializableAttribute)) && type.GetElementType().Assembly == typeof(PuzzleHack).Assembly)
				{
					// Arrays are walked, never created, and each element gets a child named by the
					// field name and index, such as currentShelfItems0 and currentShelfItems1.
					for (int i = 0; i < list.Length; i++)
						Wire(list.GetValue(i), Child(parent, f.Name + i).transform);
				}
			}
		}
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject child = new GameObject(name);
		// With worldPositionStays false the child keeps its local defaults, so it sits at its
		// parent's origin.
		child.transform.SetParent(parent, false);
		return child;
	}

	[Fact]
	public void ThePrintersMaterialStageIsSolvedTileByTileAndOpensTheTemperatureStage()
	{
		ProgressionMgr progression = GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		progression.BlueprintConfig = new GameObject("BlueprintConfig").AddComponent<BlueprintConfig>();
		progression.BlueprintConfig.BlueprintSelected = true;
		GameObject level = EngineLoop.NewPrefab("Level");
		PrinterPuzzleMaterialGame game = level.AddComponent<PrinterPuzzleMaterialGame>();
		for (int i = 0; i < 3; i++)
			Child(level.transform, "Tile" + i).AddComponent<PrinterPuzzleMaterialHex>().transform.localPosition = new Vector3(i * 100f, 0f, 0f);
		// The tile at x 0 is preset as the selected hex, and Wire leaves it alone because the
		// field is no longer null.
		game.selectedHex = level.GetComponentInChildren<PrinterPuzzleMaterialHex>(true);
		Wire(game, level.transform);
		EngineLoop.AddResource("Printer/Level", level);
		GameObject screen = EngineLoop.NewPrefab("MaterialScreen");
		screen.AddComponent<UIRoot>();
		PrinterPuzzleMaterialManager manager = screen.AddComponent<PrinterPuzzleMaterialManager>();
		Wire(manager, screen.transform);
		foreach (Renderer model in screen.GetComponentsInChildren<Renderer>(true))
		{
			model.sharedMaterial = new Material((Shader)null);
			model.gameObject.AddComponent<KvantGenericDeformer>();
		}
		PrinterPuzzleController printer = new GameObject("Printer").AddComponent<PrinterPuzzleController>();
		TestScene.SetField(printer, "selectMaterialUIPrefab", screen);
		TestScene.SetField(printer, "materialPuzzlePrefabs", new[] { "Printer/Level" });

		printer.LaunchSelectMaterialUI();
		TestScene.Run(1.5f);
		// The tiles are found in the scene, not on the prefab, and sorting by world x puts the
		// preselected tile at index 0.
		PrinterPuzzleMaterialHex[] tiles = Object.FindObjectsOfType<PrinterPuzzleMaterialHex>().OrderBy(h => h.transform.position.x).ToArray();
		// Clicking the far tile first leaves it Normal and tile 0 still Selected, so tile 2 cannot
		// be taken straight from tile 0.
		tiles[2].SendMessage("OnClick");
		TestScene.Run(1f);
		Assert.Equal(PrinterPuzzleMaterialHex.State.Selected, tiles[0].state);
		Assert.Equal(PrinterPuzzleMaterialHex.State.Normal, tiles[2].state);

		// Going through tile 1 and then tile 2 solves the stage; once the game is closed, the
		// printer allows the temperature stage.
		tiles[1].SendMessage("OnClick");
		TestScene.Run(1f);
		tiles[2].SendMessage("OnClick");
		TestScene.Run(5f);
		Object.FindObjectOfType<PrinterPuzzleMaterialManager>().CloseGame();

		Assert.True(printer.CanSelectTemperature());
	}

	[Fact]
	public void TheScanningSearchNeedsEveryRequiredFieldFilledAndOnlyASolvedExitRunsTheCompletionEvents()
	{
		new GameObject("Subtitles").AddComponent<UISubtitlesSettings>();
		GameObject fieldPrefab = EngineLoop.NewPrefab("InputField");
		Wire(fieldPrefab.AddComponent<MireillePathUI.InputFieldObject>(), fieldPrefab.transform);
		foreach (UnityEngine.UI.Text text in fieldPrefab.GetComponentsInChildren<UnityEngine.UI.Text>(true))
			text.gameObject.AddComponent<ZappingUguiText>();
		GameObject ui = EngineLoop.NewPrefab("MireillePathUI");
		MireillePathUI.Manager manager = ui.AddComponent<MireillePathUI.Manager>();
		MireillePathUI.Manager.InputField[] fields = new MireillePathUI.Manager.InputField[3];
		for (int i = 0; i < fields.Length; i++)
		{
			// Only the first two of the three fields are required to scan, and the player has the
			// data for all three.
			fields[i] = new MireillePathUI.Manager.InputField { requiredToScan = i < 2 };
			TestScene.SetField(fields[i], "playerHasData", true);
		}
		TestScene.SetField(manager, "inputFields", fields);
		TestScene.SetField(manager, "filledAtFirst", 0);
		TestScene.SetField(manager, "inputFieldObject", fieldPrefab.GetComponent<MireillePathUI.InputFieldObject>());
		GameObject profile = Child(ui.transform, "profile");
		TestScene.SetField(manager, "profile", profile.AddComponent<RectTransform>());
		Wire(profile.AddComponent<MireillePathUI.Profile>(), profile.transform);
		// Wire runs after inputFields is set, so its array branch wires the three entries under
		// inputFields0 to inputFields2.
		Wire(manager, ui.transform);
		foreach (CanvasGroup group in ui.GetComponentsInChildren<CanvasGroup>(true))
			group.gameObject.AddComponent<MireillePathUI.UguiFadeAnimation>();
		EngineLoop.AddResource("UI/MireillePath", ui);
		GameplayTests.CountingEvent solved = new GameObject("Solved").AddComponent<GameplayTests.CountingEvent>();
		GameplayTests.CountingEvent unsolved = new GameObject("Unsolved").AddComponent<GameplayTests.CountingEvent>();
		MireillePathUI.MireillePathUILauncher launcher = new GameObject("Launcher").AddComponent<MireillePathUI.MireillePathUILauncher>();
		TestScene.SetField(launcher, "_prefabPath", "UI/MireillePath");
		TestScene.SetField(launcher, "_activateEventOnComplete", solved);
		TestScene.SetField(launcher, "_activateEventOnExitIncomplete", unsolved);
		MireillePathUI.MireillePathUILaunchEvent open = launcher.gameObject.AddComponent<MireillePathUI.MireillePathUILaunchEvent>();
		TestScene.SetField(open, "_launcher", launcher);
		System.Collections.Generic.List<bool> searches = new System.Collections.Generic.List<bool>();

		for (int scans = 1; scans <= 2; scans++)
		{
			open.StartEvent();
			TestScene.Run(1f);
			// The manager is looked up again on each pass, and the search listener is added to the
			// instance found.
			manager = Object.FindObjectOfType<MireillePathUI.Manager>();
			manager.OnClickedSearch += searches.Add;
			manager.OnLogin();
			// Sorting by local x gives a fixed order; the first pass scans one field and the
			// second pass scans two.
			MireillePathUI.InputFieldObject[] scanned = Object.FindObjectsOfType<MireillePathUI.InputFieldObject>().OrderBy(f => f.transform.localPosition.x).ToArray();
			for (int i = 0; i < scans; i++)
			{
				scanned[i].OnClickField();
				TestScene.Run(3f);
			}
			manager.OnClickSearch();
			// Pass one has one required field filled, the search reports false, and quitting runs
			// the incomplete event; pass two has both filled, reports true, and viewing the
			// profile and then deleting the record runs the completion event.
			if (scans == 1)
				manager.OnQuit();
			else
			{
				manager.OnClickView();
				Object.FindObjectOfType<MireillePathUI.Profile>().OnDeleteCriminalRecord();
			}
			TestScene.Run(1f);
		}

		Assert.Equal(new[] { false, true }, searches);
		Assert.Equal(1, unsolved.Starts);
		Assert.Equal(1, solved.Starts);
		// No manager is left in the scene after the solved exit.
		Assert.Null(Object.FindObjectOfType<MireillePathUI.Manager>());

		// Quitting with the exit chained to the launch event opens the UI again.
		TestScene.SetField(launcher, "_activateEventOnExitIncomplete", open);
		open.StartEvent();
		TestScene.Run(1f);
		Object.FindObjectOfType<MireillePathUI.Manager>().OnQuit();
		TestScene.Run(1f);
		Assert.NotNull(Object.FindObjectOfType<MireillePathUI.Manager>());
	}

	// A puzzle hack as a level holds it, opened by a story event.
	static T Hack<T>(GameObject prefab, string resource, string xmlFileName, string completionEventID) where T : PuzzleHack
	{
		// Each hack gets a new level, and its prefab is registered under the caller's resource
		// path before the XML name and the completion id are set on the hack.
		GameplayTests.NewLevel();
		EngineLoop.AddResource(resource, prefab);
		GameObject terminal = new GameObject("Terminal");
		terminal.AddComponent<BioObject>();
		T hack = terminal.AddComponent<T>();
		TestScene.SetField(hack, "xmlFileName", xmlFileName);
		TestScene.SetField(hack, "completionEventID", completionEventID);
		PuzzleEvent open = terminal.AddComponent<PuzzleEvent>();
		TestScene.SetField(open, "_puzzleHack", hack);
		// The event starts here, so callers get a hack that is already opening its UI and only
		// need to run frames.
		open.StartEvent();
		return hack;
	}

	static void Click(string path)
	{
		// A name with slashes is matched as a path through the hierarchy, so the child names made
		// by Wire and Child find their buttons; half a second then runs for the click to take
		// effect.
		GameObject.Find(path).SendMessage("OnClick");
		TestScene.Run(0.5f);
	}

	[Fact]
	public void OnlyTheRightPictureAndQuoteInTheNewspaperCompleteTheJournalismPuzzle()
	{
		GlobalSingletonWrapper<GlobalAppController>.CreateInstance();
		GameObject ui = EngineLoop.NewPrefab("JournalismPuzzle");
		JournalismPuzzle puzzle = ui.AddComponent<JournalismPuzzle>();
		// Two empty shelf icons are supplied so that Wire's array branch makes currentShelfItems0
		// and currentShelfItems1.
		TestScene.SetField(puzzle, "currentShelfItems", new[] { new JournalismPuzzle.JournalismPuzzleShelfIcon(), new JournalismPuzzle.JournalismPuzzleShelfIcon() });
		Wire(puzzle, ui.transform);
		foreach (Transform slot in ui.transform)
		{
			if (slot.name.StartsWith("currentShelfItems"))
			{
				// Each shelf slot's download button and item image get the button and sprite
				// components found on them later.
				slot.Find("_downloadButton").gameObject.AddComponent<UIButton>();
				slot.Find("_itemImage").gameObject.AddComponent<UISprite>();
			}
		}
		JournalismPuzzleHack hack = Hack<JournalismPuzzleHack>(ui, "Prefabs/UI/JournalismPuzzle", "Sample", string.Empty);
		ProgressionMgr progression = GlobalSingletonWrapper<ProgressionMgr>.Instance;
		TestScene.Run(1f);

		// Taking the picture from item 0 and the quote from item 1 is the wrong pairing, so no
		// publish button appears and neither event fires.
		Click("imageBox/_openShelfButton");
		Click("currentShelfItems0/_downloadButton");
		Click("textBox/_openShelfButton");
		Click("currentShelfItems1/_downloadButton");
		Assert.Null(GameObject.Find("publishButton"));
		Assert.False(progression.HasEventIDTriggered("JournalismPuzzle_Sample_Completed"));
		Assert.False(progression.HasEventIDTriggered("CH3_OBJ_JournalismPuzzle_HasCompleted"));

		// With the pair swapped, the publish button exists; publishing fires both events,
		// deactivates the hack and removes the puzzle UI.
		Click("imageBox/_openShelfButton");
		Click("currentShelfItems1/_downloadButton");
		Click("textBox/_openShelfButton");
		Click("currentShelfItems0/_downloadButton");
		Click("publishButton");

		Assert.True(progression.HasEventIDTriggered("JournalismPuzzle_Sample_Completed"));
		Assert.True(progression.HasEventIDTriggered("CH3_OBJ_JournalismPuzzle_HasCompleted"));
		Assert.False(hack.gameObject.activeSelf);
		Assert.Null(Object.FindObjectOfType<JournalismPuzzle>());
	}

	[Fact]
	public void EnoughRightTriviaAnswersCompleteTheHackAndEnoughWrongOnesLoseIt()
	{
		GameObject ui = EngineLoop.NewPrefab("TriviaPuzzle");
		TriviaPuzzleManager trivia = ui.AddComponent<TriviaPuzzleManager>();
		// The four answer buttons are named answer0 to answer3 so that Click can find them by
		// name.
		TestScene.SetField(trivia, "answersButtons", Enumerable.Range(0, 4).Select(i => Child(ui.transform, "answer" + i).AddComponent<GenericUIClickButtonCallback>()).ToArray());
		TestScene.SetField(trivia, "answersDisplay", Enumerable.Range(0, 4).Select(i => Child(ui.transform, "answerLabel" + i).AddComponent<UILabel>()).ToArray());
		TestScene.SetField(trivia, "correctBoxes", Enumerable.Range(0, 3).Select(i => Child(ui.transform, "correctBox" + i).AddComponent<UISprite>()).ToArray());
		Wire(trivia, ui.transform);
		TriviaHack hack = Hack<TriviaHack>(ui, "Prefabs/UI/TriviaPuzzle", "Sample", "TriviaPuzzle_Sample_Completed");
		TestScene.Run(2f);
		// Three wrong answers lose the hack: the UI closes, no completion event fires, and the
		// hack stays active so it can be opened again.
		Click("introductionContinueButton");
		for (int i = 0; i < 3; i++)
			Answer(false);
		Assert.Null(Object.FindObjectOfType<TriviaPuzzleManager>());
		Assert.False(GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("TriviaPuzzle_Sample_Completed"));
		Assert.True(hack.gameObject.activeSelf);

		// The hack's own event reopens the lost puzzle for the second try.
		hack.GetComponent<PuzzleEvent>().StartEvent();
		TestScene.Run(0.5f);
		for (int i = 0; i < 3; i++)
			Answer(true);

		Assert.Null(Object.FindObjectOfType<TriviaPuzzleManager>());
		Assert.True(GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("TriviaPuzzle_Sample_Completed"));
		Assert.False(hack.gameObject.activeSelf);

		void Answer(bool right)
		{
			// CurrentQuestion is non-public, so it is read through reflection to learn the right
			// index.
			object shown = typeof(TriviaPuzzleManager).GetProperty("CurrentQuestion", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<TriviaPuzzleManager>());
			int correct = ((TriviaPuzzleManager.TriviaPuzzleQuestion)shown).correctIndex;
			// A wrong answer is the next index around the four buttons; for example, a correct
			// index of 3 gives answer0.
			Click("answer" + (right ? correct : (correct + 1) % 4));
			TestScene.Run(3f);
		}
	}

	[Fact]
	public void ClosingTheTriviaDuringTheLossPopupStillSoundsTheAlarm()
	{
		GameObject ui = EngineLoop.NewPrefab("TriviaPuzzle");
		TriviaPuzzleManager trivia = ui.AddComponent<TriviaPuzzleManager>();
		TestScene.SetField(trivia, "answersButtons", Enumerable.Range(0, 4).Select(i => Child(ui.transform, "answer" + i).AddComponent<GenericUIClickButtonCallback>()).ToArray());
		TestScene.SetField(trivia, "answersDisplay", Enumerable.Range(0, 4).Select(i => Child(ui.transform, "answerLabel" + i).AddComponent<UILabel>()).ToArray());
		TestScene.SetField(trivia, "correctBoxes", Enumerable.Range(0, 3).Select(i => Child(ui.transform, "correctBox" + i).AddComponent<UISprite>()).ToArray());
		Wire(trivia, ui.transform);
		Hack<TriviaHack>(ui, "Prefabs/UI/TriviaPuzzle", "Sample", "TriviaPuzzle_Sample_Completed");
		GlobalThreatLevelManager threat = new GameObject("Threat").AddComponent<GlobalThreatLevelManager>();
		TestScene.Run(2f);
		Click("introductionContinueButton");
		// Each question gets a wrong answer, with 2.5 s run after the first two but none after the
		// third, so the close click lands while the loss popup is still up.
		for (int i = 0; i < 3; i++)
		{
			object shown = typeof(TriviaPuzzleManager).GetProperty("CurrentQuestion", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<TriviaPuzzleManager>());
			Click("answer" + (((TriviaPuzzleManager.TriviaPuzzleQuestion)shown).correctIndex + 1) % 4);
			if (i < 2)
				TestScene.Run(2.5f);
		}
		Click("closeButton");
		TestScene.Run(1f);

		Assert.Null(Object.FindObjectOfType<TriviaPuzzleManager>());
		// The threat level ends one step above GUARDED even though the UI was closed during the
		// popup.
		Assert.Equal(GlobalThreatLevel.GUARDED + 1, threat.CurrentThreatLevel);
	}
}
