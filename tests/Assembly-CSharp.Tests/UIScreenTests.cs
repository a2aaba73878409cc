using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UIScreenTests
{
	public UIScreenTests()
	{
		EngineLoop.Reset();
	}

	static UIMainMenuContentManager AddPage(GameObject menu, string name)
	{
		GameObject page = new GameObject(name);
		page.transform.parent = menu.transform;
		page.SetActive(false);
		return page.AddComponent<UIMainMenuContentManager>();
	}

	[Fact]
	public void MainMenuPlayOpensTheSlotsAndBackReturnsToTheTitle()
	{
		GameObject menuObject = new GameObject("MainMenu");
		menuObject.SetActive(false);
		UIMainMenu menu = menuObject.AddComponent<UIMainMenu>();
		UIMainMenuContentManager index = AddPage(menuObject, "Index");
		UIMainMenuContentManager slots = AddPage(menuObject, "ProfileSelect");
		TestScene.SetField(menu, "pages", new[]
		{
			new UIMainMenu.ContentPage { content = UIMainMenu.Content.Index, manager = index },
			new UIMainMenu.ContentPage { content = UIMainMenu.Content.ProfileSelect, manager = slots },
		});
		menuObject.SetActive(true);
		int changes = 0;
		menu.ContentChanged += () => changes++;
		menu.ChangeContent(UIMainMenu.Content.Index);
		UIMainMenuPlayButton play = new GameObject("Play").AddComponent<UIMainMenuPlayButton>();
		UIMainMenuBackButton back = new GameObject("Back").AddComponent<UIMainMenuBackButton>();

		play.SendMessage("OnClick");
		Assert.Equal(UIMainMenu.Content.ProfileSelect, menu.currentContent);
		Assert.True(slots.gameObject.activeSelf);
		Assert.False(index.gameObject.activeSelf);

		back.SendMessage("OnClick");
		Assert.Equal(UIMainMenu.Content.Index, menu.currentContent);
		Assert.True(index.gameObject.activeSelf);
		Assert.False(slots.gameObject.activeSelf);
		Assert.Equal(3, changes);
	}

	[Fact]
	public void NetworkBarHoldsTheScreensOneDocumentAtATimeAndTheVideo()
	{
		GameObject barObject = new GameObject("NetworkBar");
		barObject.SetActive(false);
		UINetworkBar bar = barObject.AddComponent<UINetworkBar>();
		GameObject panelObject = new GameObject("Panel");
		panelObject.transform.parent = barObject.transform;
		bar.uiPanel = panelObject.AddComponent<UIPanel>();
		GameObject emailPrefab = new GameObject("Email");
		GameObject fmvRoot = new GameObject("Fmv");
		fmvRoot.transform.parent = barObject.transform;
		CriManaPlayer player = fmvRoot.AddComponent<CriManaPlayer>();
		UINetworkBar.EnvDataUI[] kinds = (UINetworkBar.EnvDataUI[])System.Enum.GetValues(typeof(UINetworkBar.EnvDataUI));
		GameObject[] prefabs = new GameObject[kinds.Length];
		prefabs[(int)UINetworkBar.EnvDataUI.EMAIL] = emailPrefab;
		TestScene.SetField(bar, "envDataUIPrefabs", prefabs);
		TestScene.SetField(bar, "fmvRoot", fmvRoot);
		TestScene.SetField(bar, "fmvPlayer", player);
		barObject.SetActive(true);

		GameObject screen = new GameObject("Status");
		screen.transform.localPosition = new Vector3(10f, 20f, 0f);
		UINetworkBar.Instance.ParentToUI(screen.transform);
		Assert.Same(panelObject.transform, screen.transform.parent);
		Assert.Equal(new Vector3(10f, 20f, 0f), screen.transform.localPosition);

		GameObject first = bar.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.EMAIL);
		GameObject second = bar.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.EMAIL);
		TestScene.Run(1f / 64f);
		Assert.True(first == null);
		Assert.Same(panelObject.transform, second.transform.parent);
		Assert.Null(bar.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS));

		int ended = 0;
		bar.PlayFmv("levelup.usm", () => ended++);
		Assert.True(fmvRoot.activeSelf);
		TestScene.Run(1f / 64f);
		Assert.Equal(1, ended);
		Assert.False(fmvRoot.activeSelf);
		bar.PlayFmv("levelup.usm", () => ended++);
		bar.StopFmv();
		TestScene.Run(1f / 64f);
		Assert.Equal(1, ended);
	}

	[Fact]
	public void NewItemNoticeShowsUntilTheItemIsLookedAt()
	{
		UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.Expand);
		GameObject button = new GameObject("InventoryButton");
		button.SetActive(false);
		UINetworkNotify notify = button.AddComponent<UINetworkNotify>();
		UISprite icon = new GameObject("Notice").AddComponent<UISprite>();
		TestScene.SetField(notify, "notifyIcon", icon);
		button.SetActive(true);
		Assert.False(icon.enabled);

		UINetworkNotifyList.NotifyItem("Key");
		Assert.True(icon.enabled);
		Assert.True(UINetworkNotifyList.IsNotificationNeededForItem("Key"));

		UINetworkNotifyList.ClearNotificationForItem("Key");
		Assert.False(UINetworkNotifyList.IsNotificationNeededForItem("Key"));
		UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.Expand);
		Assert.False(icon.enabled);
	}

	[Fact]
	public void TerminalPaysForTheItemsItListsAndTellsItsScreenWhenClosed()
	{
		GameObject terminalObject = new GameObject("UITerminals");
		terminalObject.SetActive(false);
		terminalObject.AddComponent<TerminalsAbilityManager>();
		TerminalsStateController terminal = terminalObject.AddComponent<TerminalsStateController>();
		ScannedItemsList list = terminalObject.AddComponent<ScannedItemsList>();
		UILabel listLabel = new GameObject("List").AddComponent<UILabel>();
		TestScene.SetField(list, "listLabel", listLabel);
		terminalObject.SetActive(true);
		int money = 10;
		List<bool> opened = new List<bool>();
		int closed = 0;
		terminal.Closed += () => closed++;
		terminal.SetDelegates(() => money, amount => { if (money + amount < 0) return false; money += amount; return true; }, () => 1, () => Time.unscaledDeltaTime, (go, created) => opened.Add(created));
		list.items = new[] { new ScannedItemsList.Item("Watch", 25, 2, "watch"), new ScannedItemsList.Item("Ring", 40, 1, "ring") };

		list.StartScannedListAnimation();
		list.StartScannedListAnimation();
		TestScene.Run(1.5f);
		Assert.Equal(10 + 50 + 40, money);
		Assert.Contains("Ring", listLabel.text);

		Object.Destroy(terminalObject);
		TestScene.Run(1f / 64f);
		Assert.Equal(new[] { true, false }, opened);
		Assert.Equal(1, closed);
	}

	[Fact]
	public void MapShowsTheFloorsOfTheSceneAndSwitchesBetweenThem()
	{
		GameObject info = new GameObject("SceneMapInformation");
		info.SetActive(false);
		MapMode.SceneMapInformation sceneMap = info.AddComponent<MapMode.SceneMapInformation>();
		TestScene.SetField(sceneMap, "sceneMaps", new[]
		{
			new MapMode.SceneMapInformation.SceneMap { sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, mapID = "Level1" },
		});
		info.SetActive(true);
		GameObject levelObject = new GameObject("Level1Map");
		levelObject.SetActive(false);
		MapMode.WorldMapLevel level = levelObject.AddComponent<MapMode.WorldMapLevel>();
		MapMode.WorldMapFloor[] floors = new MapMode.WorldMapFloor[2];
		for (int i = 0; i < floors.Length; i++)
		{
			GameObject floorObject = new GameObject("Floor" + i);
			floorObject.transform.parent = levelObject.transform;
			GameObject outline = new GameObject("Outline");
			outline.transform.parent = floorObject.transform;
			floors[i] = floorObject.AddComponent<MapMode.WorldMapFloor>();
			TestScene.SetField(floors[i], "floorOutlineGeometry", outline);
		}
		TestScene.SetField(level, "allFloors", floors);
		TestScene.SetField(level, "levelID", "Level1");
		TestScene.SetField(level, "boundaries", new Rect(0f, 0f, 10f, 10f));
		levelObject.SetActive(true);
		WorldMapManager manager = new GameObject("WorldMapManager").AddComponent<WorldMapManager>();
		int floorChanges = 0;
		manager.OnFloorChanged += () => floorChanges++;
		WorldMapManager.FloorInformation[] floorInfo = null;
		Assert.False(manager.GetCurrentMapFloorInfo(ref floorInfo));

		manager.EnterMapMode(NetworkMode.UserControlState.Network);
		Assert.True(manager.IsEnteringOrExiting);
		Assert.True(manager.GetCurrentMapFloorInfo(ref floorInfo));
		Assert.Equal(2, floorInfo.Length);
		Assert.Equal(2, floorInfo[1].displayNumber);
		int shown = floorInfo[0].currentDisplayed ? 0 : 1;
		Assert.True(floors[shown].gameObject.activeSelf);
		TestScene.Run(1f);
		Assert.False(manager.IsEnteringOrExiting);

		manager.ChangeCurrentlyDisplayedFloor(1 - shown);
		manager.GetCurrentMapFloorInfo(ref floorInfo);
		Assert.True(floorInfo[1 - shown].currentDisplayed);
		Assert.False(floors[shown].gameObject.activeSelf);
		Assert.Equal(1, floorChanges);
	}

	[Fact]
	public void GamepadButtonsGoToTheMostCentredWidgetsFromLeftToRight()
	{
		Transform camera = new GameObject("Camera").transform;
		WidgetAssignmentCategory category = new WidgetAssignmentCategory();
		category.Reset(new List<string> { "HackCamera1", "HackCamera2" });
		float[] sides = { -1f, 0f, 1f };
		float[] distances = { 4f, 0f, 1f };
		List<WidgetButtonAssignment> assignments = new List<WidgetButtonAssignment>();
		for (int i = 0; i < sides.Length; i++)
		{
			GameObject widgetObject = new GameObject("Widget" + i);
			widgetObject.SetActive(false);
			UIHackWidget widget = widgetObject.AddComponent<UIHackWidget>();
			widget.Target = new GameObject("Target" + i).transform;
			widget.Target.position = new Vector3(sides[i], 0f, 5f);
			WidgetButtonAssignment assignment = new WidgetButtonAssignment { widget = widget, buttonIndex = -1, orderedIndex = i, sqrDistance = distances[i] };
			assignments.Add(assignment);
			category.orderedWidgets.Add(assignment);
		}

		category.Clear();
		for (int i = assignments.Count - 1; i >= 0; i--)
		{
			category.InsertIntoMostCentered(assignments[i]);
		}
		category.Assign(camera);

		Assert.Equal(-1, assignments[0].buttonIndex);
		Assert.Equal(0, assignments[1].buttonIndex);
		Assert.Equal(1, assignments[2].buttonIndex);
		Assert.Same(assignments[1], category.lastMostCentered);
	}
}
