/*
 * Builds small pieces of the game's UI out of bare GameObjects, fills their serialized fields
 * through TestScene.SetField the way a scene file would, then drives frames with TestScene.Run or
 * MainMenuScene and checks what the player would see. Most setups create an object inactive, add
 * its components, inject the fields and only then activate it, so Awake and OnEnable already see
 * the injected values. Shared builders make the recurring setups: BuildHud for the HUD prefabs
 * held by WorldProperties, BuildMap for a two-floor level, MakePlayer for the player actor,
 * BuildVideoCall and BuildRoomWithACamera. Each test begins with EngineLoop.Reset, and Dispose
 * clears the selected save slot held in a static.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Implements IDisposable so that xUnit calls Dispose after each test on the instance it made for
/// that test.
/// </summary>
public class UITests : System.IDisposable
{
	public UITests()
	{
		// Runs before every test, since xUnit builds a fresh instance of the class for each test
		// method.
		EngineLoop.Reset();
	}

	// The selected slot lives in a static, as in a real run; the next test starts with none.
	public void Dispose()
	{
		LevelSerializer.PlayerName = string.Empty;
	}

	[Fact]
	public void ADisplayEventFadesOutOnlyItsNamedGroupOfTheNetworkBar()
	{
		// Inactive until the groups and the toggle reference are injected, so UINetworkBar and
		// UIGroupToggle start up with their inspector values already in place.
		GameObject barObject = new GameObject("NetworkBar");
		barObject.SetActive(false);
		UINetworkBar bar = barObject.AddComponent<UINetworkBar>();
		UIGroupToggle toggle = barObject.AddComponent<UIGroupToggle>();
		UIPanel buttons = new GameObject("Buttons").AddComponent<UIPanel>();
		UIPanel other = new GameObject("Other").AddComponent<UIPanel>();
		// Two groups, so the test can show that only the group named by the display event fades
		// while the other keeps alpha 1.
		TestScene.SetField(toggle, "groups", new[]
		{
			new UIGroupToggle.Group { name = "NetworkModeButtonGroup", members = new[] { buttons.gameObject } },
			new UIGroupToggle.Group { name = "Other", members = new[] { other.gameObject } },
		});
		TestScene.SetField(bar, "uiGroupToggle", toggle);
		barObject.SetActive(true);
		UIDisplayEvent display = new GameObject("Display").AddComponent<UIDisplayEvent>();
		// The test relies on this name matching the first group's name exactly.
		TestScene.SetField(display, "uiGroupName", "NetworkModeButtonGroup");
		TestScene.SetField(display, "fadeOutTime", 0.5f);

		// StopEvent starts the fade-out. With fadeOutTime 0.5 and Run stepping 1/64 s, Run(0.25f)
		// is 16 frames, about halfway through the fade, so alpha is expected strictly between 0.1
		// and 0.9.
		display.StopEvent();
		TestScene.Run(0.25f);
		Assert.InRange(buttons.alpha, 0.1f, 0.9f);
		// A further 32 frames brings the total to 0.75 s, past the 0.5 s fade, so alpha should be
		// 0 to three decimals.
		TestScene.Run(0.5f);

		Assert.Equal(0f, buttons.alpha, 3);
		Assert.Equal(1f, other.alpha, 3);
	}

	[Fact]
	public void AGlobeLocationsPanelPlaysTheScrollSoundWhileItsTextsSpellOut()
	{
		// The audio initializer and the cue pool come first, so the panel can start a cue and the
		// final assert can list the active cue players.
		new GameObject("CriWare").AddComponent<CriWareInitializer>();
		AudioCuePlayer.InitializePool(true);
		// Tagged MainCamera so that Camera.main can find it.
		Camera main = new GameObject("Main Camera").AddComponent<Camera>();
		main.tag = "MainCamera";
		new GameObject("UIManager").AddComponent<TorbeRen.UIManager>();
		TorbeRen.LocationOnGlobe location = new GameObject("Location").AddComponent<TorbeRen.LocationOnGlobe>();
		// The location only serves as the panel's anchor; disabling the component keeps its Update
		// out of the frames that follow.
		location.enabled = false;
		GameObject prefab = EngineLoop.NewPrefab("LocationUI");
		TorbeRen.LocationUI panel = prefab.AddComponent<TorbeRen.LocationUI>();
		foreach (string part in new[] { "uiMain", "uiTarget" })
			TestScene.SetField(panel, part, new GameObject(part).AddComponent<RectTransform>());
		// Each text part is parented to the prefab, so it is cloned along with it, and carries
		// ZappingUguiText, the component that spells the text out.
		foreach (string part in new[] { "titleText", "cityText", "coordinatesText" })
		{
			GameObject text = new GameObject(part);
			text.transform.SetParent(prefab.transform, false);
			TestScene.SetField(panel, part, text.AddComponent<UnityEngine.UI.Text>());
			text.AddComponent<ZappingUguiText>();
		}
		TestScene.SetField(panel, "photoImage", new GameObject("photo").AddComponent<UnityEngine.UI.Image>());

		// Clones the template panel for the location with three display strings and null as the
		// last argument.
		TorbeRen.LocationUI.Instantiate(panel, location, "Observatory", "Santiago", "33.4 S 70.6 W", null);
		// Run(0.1f) is 6 frames (0.1 × 64 = 6.4, rounded), enough for the texts to start spelling
		// out.
		TestScene.Run(0.1f);

		// Matches on the cue name among the pool's active players, so the scroll cue must still be
		// playing at this point.
		Assert.Contains(AudioCuePlayer.Debug_GetActiveCuePlayers, cue => cue.CueName == "UI_GlobeUI_TextScroll");
	}

	[Fact]
	public void TimeStampEventStartsTheRecordingClockAtItsTimeAndStopsIt()
	{
		GameObject recordingObject = new GameObject("Recording");
		// Inactive until timeStampUpdater is set, so UIRecording starts with the updater already
		// wired.
		recordingObject.SetActive(false);
		UIRecording recording = recordingObject.AddComponent<UIRecording>();
		GameObject stamp = new GameObject("TimeStamp");
		UILabel label = stamp.AddComponent<UILabel>();
		UITimeStampUpdater updater = stamp.AddComponent<UITimeStampUpdater>();
		TestScene.SetField(recording, "timeStampUpdater", updater);
		recordingObject.SetActive(true);
		UITimeStampEvent timeStampEvent = new GameObject("Event").AddComponent<UITimeStampEvent>();
		// The seconds are left at their default, which the first assert shows to be zero.
		UITimeStampEvent.SerializableTime startTime = new UITimeStampEvent.SerializableTime();
		TestScene.SetField(startTime, "hour", 8);
		TestScene.SetField(startTime, "min", 30);
		TestScene.SetField(timeStampEvent, "startTime", startTime);

		// StartEvent writes the start time at once, before any frame has run.
		timeStampEvent.StartEvent();
		Assert.Equal("08:30:00", label.text);
		// Run(2f) is 128 frames of 1/64 s, and the label advances by exactly two seconds, so the
		// clock follows game time.
		TestScene.Run(2f);
		Assert.Equal("08:30:02", label.text);

		// Two more seconds pass after StopEvent with the label unchanged, so stopping freezes the
		// clock at its last value.
		timeStampEvent.StopEvent();
		TestScene.Run(2f);
		Assert.Equal("08:30:02", label.text);
	}

	[Fact]
	public void CinematicSkipButtonShowsForAWhileAndSkipsWhenAllowed()
	{
		GameObject root = new GameObject("SkipRoot");
		root.SetActive(false);
		UICinematicSkipRoot skipRoot = root.AddComponent<UICinematicSkipRoot>();
		GameObject buttonObject = new GameObject("Skip");
		// Parented to the root so that activating the root also brings the button up.
		buttonObject.transform.parent = root.transform;
		UICinematicSkipButton button = buttonObject.AddComponent<UICinematicSkipButton>();
		TestScene.SetField(skipRoot, "skipButton", button);
		root.SetActive(true);
		// Captured by the lambdas below: canSkip is read at each click, and skips counts how many
		// skips actually went through.
		bool canSkip = false;
		int skips = 0;

		// The first delegate reports whether skipping is allowed right now; the second performs
		// the skip.
		skipRoot.Subscribe(SkipButtonClientFactory.Create(() => canSkip, () => skips++));
		TestScene.Run(0.5f);
		Assert.True(buttonObject.activeSelf);
		// With canSkip false, the click must not reach the skip delegate.
		button.SendMessage("OnClick");
		Assert.Equal(0, skips);
		canSkip = true;
		// The same click, once canSkip is true, produces exactly one skip.
		button.SendMessage("OnClick");
		Assert.Equal(1, skips);

		// After 3.5 s in total the button has hidden itself again.
		TestScene.Run(3f);
		Assert.False(buttonObject.activeSelf);
	}

	// A scene's map data: the scene's map ID and a level of two floors.
	static MapMode.WorldMapFloor[] BuildMap()
	{
		GameObject info = new GameObject("SceneMapInformation");
		// Inactive until sceneMaps is set, so the component starts with the scene entry already
		// present.
		info.SetActive(false);
		MapMode.SceneMapInformation sceneMap = info.AddComponent<MapMode.SceneMapInformation>();
		// Maps the active scene's name to map ID Level1; this must equal the levelID given to the
		// WorldMapLevel below, or the level won't match the scene.
		TestScene.SetField(sceneMap, "sceneMaps", new[]
		{
			new MapMode.SceneMapInformation.SceneMap { sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, mapID = "Level1" },
		});
		info.SetActive(true);
		GameObject levelObject = new GameObject("Level1Map");
		levelObject.SetActive(false);
		MapMode.WorldMapLevel level = levelObject.AddComponent<MapMode.WorldMapLevel>();
		// Two floors, each with an Outline child that serves as its floorOutlineGeometry.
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
		// A 10 by 10 rectangle at the origin as the level's bounds.
		TestScene.SetField(level, "boundaries", new Rect(0f, 0f, 10f, 10f));
		levelObject.SetActive(true);
		// The floors are returned so that callers can check which one is active.
		return floors;
	}

	[Fact]
	public void MapShowsTheFloorsOfTheSceneAndSwitchesBetweenThem()
	{
		MapMode.WorldMapFloor[] floors = BuildMap();
		WorldMapManager manager = new GameObject("WorldMapManager").AddComponent<WorldMapManager>();
		int floorChanges = 0;
		// Counts OnFloorChanged, so the test can show that one switch raises exactly one event.
		manager.OnFloorChanged += () => floorChanges++;
		WorldMapManager.FloorInformation[] floorInfo = null;
		// Before map mode is entered there is no current map, so the lookup is expected to return
		// false.
		Assert.False(manager.GetCurrentMapFloorInfo(ref floorInfo));

		// Entering map mode uses the scene-to-map entry and the level that BuildMap made.
		manager.EnterMapMode(NetworkMode.UserControlState.Network);
		Assert.True(manager.IsEnteringOrExiting);
		Assert.True(manager.GetCurrentMapFloorInfo(ref floorInfo));
		Assert.Equal(2, floorInfo.Length);
		// displayNumber is one-based: the floor at index 1 is shown as 2.
		Assert.Equal(2, floorInfo[1].displayNumber);
		// The test doesn't fix which floor shows first; it reads that from currentDisplayed and
		// then uses shown and 1 - shown for the two floors.
		int shown = floorInfo[0].currentDisplayed ? 0 : 1;
		Assert.True(floors[shown].gameObject.activeSelf);
		// One second of frames is enough for the enter transition to finish.
		TestScene.Run(1f);
		Assert.False(manager.IsEnteringOrExiting);

		// Switching to the other floor must hide the first floor's object and fire OnFloorChanged
		// once.
		manager.ChangeCurrentlyDisplayedFloor(1 - shown);
		manager.GetCurrentMapFloorInfo(ref floorInfo);
		Assert.True(floorInfo[1 - shown].currentDisplayed);
		Assert.False(floors[shown].gameObject.activeSelf);
		Assert.Equal(1, floorChanges);
	}

	static GameObject Child(GameObject parent, string name)
	{
		// SetParent with worldPositionStays false leaves the child's local transform as is,
		// without compensating for the parent's world transform.
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static GenericUIClickButtonCallback Button(GameObject parent, string name)
	{
		// A child carrying only the click callback, used for every button field that a prefab
		// needs.
		return Child(parent, name).AddComponent<GenericUIClickButtonCallback>();
	}

	// Hope as her prefab holds her.
	static Actor MakePlayer()
	{
		GameObject go = new GameObject("Hope");
		// Kept inactive until isPlayer is set, so the Actor starts up already marked as the
		// player.
		go.SetActive(false);
		// The Animator, collider, ColliderData, Influencer and a Sensors child are added before
		// Actor, so they are present when Actor is added.
		go.AddComponent<Animator>();
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Character.ColliderData>();
		go.AddComponent<Influencer>();
		Child(go, "Sensors").AddComponent<Sensors>();
		Actor actor = go.AddComponent<Actor>();
		TestScene.SetField(actor, "isPlayer", true);
		go.SetActive(true);
		return actor;
	}

	// The in-game HUD prefabs that a gameplay scene's WorldProperties holds: the network bar, the network view, the
	// phone call, the status and the pause menu.
	static GameObject BuildHud()
	{
		// A fresh data path, since the tests built on the HUD save options or checkpoints.
		TestScene.FreshDataPath();
		// Each HUD part is a prefab made with NewPrefab. WorldProperties receives them all, and
		// the tests later find the spawned copies under UINetworkBar.Instance.
		GameObject bar = EngineLoop.NewPrefab("UINetworkBar");
		UINetworkBar networkBar = bar.AddComponent<UINetworkBar>();
		networkBar.uiPanel = bar.AddComponent<UIPanel>();
		GameObject topBar = Child(bar, "TopBar");
		TestScene.SetField(networkBar, "topBar", topBar);
		TestScene.SetField(networkBar, "cameraNameLabel", Child(topBar, "CameraName").AddComponent<UILabel>());
		TestScene.SetField(networkBar, "hopeIndicator", Child(bar, "HopeIndicator"));

		GameObject network = EngineLoop.NewPrefab("UINetwork");
		UINetwork uiNetwork = network.AddComponent<UINetwork>();
		// The two panels the network view shows; data, exit and home are its three pages.
		uiNetwork.mainContents = new[] { Child(network, "Stats"), Child(network, "HackerAbility") };
		TestScene.SetField(uiNetwork, "data", Child(network, "Data").transform);
		TestScene.SetField(uiNetwork, "exit", Child(network, "Exit").transform);
		TestScene.SetField(uiNetwork, "home", Child(network, "Home").transform);
		// The data button sits under Home and leads from Home to Data. The close button sits under
		// Data and leads back, so a test can walk Home to Data and back again.
		UINetworkDataButton dataButton = Child(network.transform.Find("Home").gameObject, "Button Data").AddComponent<UINetworkDataButton>();
		TestScene.SetField(dataButton, "home", network.transform.Find("Home"));
		TestScene.SetField(dataButton, "next", network.transform.Find("Data"));
		UINetworkCloseButton closeData = Child(network.transform.Find("Data").gameObject, "Button Close").AddComponent<UINetworkCloseButton>();
		TestScene.SetField(closeData, "home", network.transform.Find("Home"));
		TestScene.SetField(closeData, "current", network.transform.Find("Data"));
		TestScene.SetField(uiNetwork, "closeButtons", new[] { closeData });

		GameObject phone = EngineLoop.NewPrefab("UIPhoneCall");
		UIPhoneCall phoneCall = phone.AddComponent<UIPhoneCall>();
		// The caller screen and the conversation screen, each with the labels and buttons that
		// UIPhoneCall's fields expect. Next and Previous both use UISkipNextDialogButton.
		TestScene.SetField(phoneCall, "callPlayer", Child(phone, "CallPlayer").transform);
		TestScene.SetField(phoneCall, "conversationScreen", Child(phone, "Conversation").transform);
		TestScene.SetField(phoneCall, "gamepadGroup", Child(phone, "Gamepad"));
		GameObject callPlayer = phone.transform.Find("CallPlayer").gameObject;
		TestScene.SetField(phoneCall, "callerSprite", Child(callPlayer, "Caller").AddComponent<UISprite>());
		TestScene.SetField(phoneCall, "callerLabel", Child(callPlayer, "CallerName").AddComponent<UILabel>());
		TestScene.SetField(phoneCall, "answerCallButton", Child(callPlayer, "Answer").AddComponent<UIConnectCallButton>());
		GameObject conversation = phone.transform.Find("Conversation").gameObject;
		GameObject lines = Child(conversation, "Panel");
		TestScene.SetField(phoneCall, "conversationPanel", lines.transform);
		TestScene.SetField(phoneCall, "emoticonDialogSprite", Child(lines, "Emoticon").AddComponent<UISprite>());
		TestScene.SetField(phoneCall, "dialogTextLabel", Child(lines, "Text").AddComponent<UILabel>());
		TestScene.SetField(phoneCall, "hangUpConversationButton", Child(lines, "HangUp").AddComponent<UIHangUpConversationButton>());
		TestScene.SetField(phoneCall, "skipToNextDialogButton", Child(lines, "Next").AddComponent<UISkipNextDialogButton>());
		TestScene.SetField(phoneCall, "goToPreviousDialogButton", Child(lines, "Previous").AddComponent<UISkipNextDialogButton>());

		GameObject pause = EngineLoop.NewPrefab("UIPCPauseMenu");
		UIPCPauseMenu pauseMenu = pause.AddComponent<UIPCPauseMenu>();
		// Every pause menu child is named exactly after its field, which lets tests find them with
		// transform.Find.
		foreach (string button in new[] { "_buttonControlsOpen", "_buttonControlsClose", "_buttonOptionsOpen", "_buttonOptionsClose",
			"_buttonResumeGame", "_buttonExitToMainMenu", "_buttonQuitToDesktop", "_buttonSwapInput" })
		{
			TestScene.SetField(pauseMenu, button, Button(pause, button));
		}
		foreach (string panel in new[] { "_panelControls", "_panelOptions", "_pcControls", "_ps4Controls" })
		{
			TestScene.SetField(pauseMenu, panel, Child(pause, panel));
		}
		foreach (string label in new[] { "_resumeConnectionLabel", "_viewControlsLabel", "_optionsLabel", "_exitToMainMenuLabel", "_quitToDesktopLabel" })
		{
			TestScene.SetField(pauseMenu, label, Child(pause, label).AddComponent<UILabel>());
		}
		// The quit confirmation is a prefab of its own, with Yes as the left button and No as the
		// right.
		GameObject confirmation = EngineLoop.NewPrefab("UIPopupConfirmation");
		UIPopupConfirmation popup = confirmation.AddComponent<UIPopupConfirmation>();
		TestScene.SetField(popup, "leftButton", Button(confirmation, "Yes"));
		TestScene.SetField(popup, "rightButton", Button(confirmation, "No"));
		TestScene.SetField(popup, "messageLabel", Child(confirmation, "Message").AddComponent<UILabel>());
		TestScene.SetField(pauseMenu, "_quitConfirmationPrefab", confirmation);
		GameObject title = Child(pause, "Title");
		// A UILabel is added to the title object before ZappingText.
		title.AddComponent<UILabel>();
		TestScene.SetField(pauseMenu, "_titleTextLabel", title.AddComponent<ZappingText>());

		GameObject worldObject = new GameObject("WorldProperties");
		// Inactive until all five HUD prefabs are assigned, so WorldProperties starts up with the
		// whole HUD.
		worldObject.SetActive(false);
		WorldProperties world = worldObject.AddComponent<WorldProperties>();
		TestScene.SetField(world, "uiNetworkBar", bar);
		TestScene.SetField(world, "uiNetworkMode", network);
		TestScene.SetField(world, "uiPhoneCall", phone);
		TestScene.SetField(world, "uiStatus", EngineLoop.NewPrefab("UIStatus"));
		TestScene.SetField(world, "uiPCPauseMenu", pause);
		worldObject.SetActive(true);

		new GameObject("BioCamManager").AddComponent<BioCamManager>();
		// Six frames let the HUD spawn.
		TestScene.Run(0.1f);
		// Returns the spawned bar rather than the prefab, so callers search the live copies.
		return UINetworkBar.Instance.gameObject;
	}

	[Fact]
	public void ThePauseMenuPausesTheGameAndHidesTheTopBarUntilResumed()
	{
		GameObject bar = BuildHud();
		GameObject topBar = bar.transform.Find("TopBar").gameObject;
		// includeInactive is true because the pause menu starts hidden.
		UIPCPauseMenu pauseMenu = bar.GetComponentInChildren<UIPCPauseMenu>(true);
		Assert.False(pauseMenu.gameObject.activeSelf);
		Assert.False(TimeManager.IsGamePaused());

		// The call is expected to report that the menu was shown.
		Assert.True(NetworkMode.Instance.DisplayPCPauseMenuUI(true));
		TestScene.Run(0.1f);
		Assert.True(pauseMenu.gameObject.activeSelf);
		Assert.True(UIPCPauseMenu.Paused);
		Assert.True(TimeManager.IsGamePaused());
		// The top bar is hidden while the game is paused.
		Assert.False(topBar.activeSelf);

		// Found by name, which BuildHud made equal to the field name.
		pauseMenu.transform.Find("_buttonResumeGame").SendMessage("OnClick");
		TestScene.Run(0.1f);
		Assert.False(pauseMenu.gameObject.activeSelf);
		Assert.False(UIPCPauseMenu.Paused);
		Assert.False(TimeManager.IsGamePaused());
		// Resuming undoes every step of the pause: the menu, the paused flag, the time manager and
		// the top bar.
		Assert.True(topBar.activeSelf);
	}

	// The start's boot to the profile page, where a new game is made in slot 1.
	static UIMainMenuLoadButton BootToASavedSlot()
	{
		// A fresh data path, so slot 1 starts empty and the new game is the only save.
		TestScene.FreshDataPath();
		MainMenuScene.Build();
		Assert.True(MainMenuScene.RunUntil(() => MainMenuScene.MainMenuShown, 60f));
		MainMenuScene.Click(UIMainMenu.Instance.GetComponentInChildren<UIMainMenuPlayButton>());
		UIMainMenuLoadButton slot = UIMainMenu.Instance.GetComponentInChildren<UIMainMenuSaveDataList>().MainButtons[1];
		MainMenuScene.Click(slot);
		// A condition that never holds makes RunUntil run for the full second, giving the new save
		// time to be written.
		MainMenuScene.RunUntil(() => false, 1f);
		Assert.True(SaveLoadMgr.HasExistingProfileData(1));
		// Returns the slot button so that the caller can click it again.
		return slot;
	}

	[Fact]
	public void TheSocialPageVisitedTwiceOpensALinkOncePerClickAndFadesOutWhenLeft()
	{
		MainMenuScene.Build();
		Assert.True(MainMenuScene.RunUntil(() => MainMenuScene.MainMenuShown, 60f));
		UIMainMenu menu = UIMainMenu.Instance;
		// The social page is built by hand and kept inactive; the test expects the menu to
		// activate it when the content changes.
		GameObject page = new GameObject("Social");
		page.transform.parent = menu.transform;
		page.SetActive(false);
		page.AddComponent<UIPanel>();
		UIMainMenuSocialRoot social = page.AddComponent<UIMainMenuSocialRoot>();
		// Each sprite and button field gets a separate object, none of them parented to the page.
		foreach (string sprite in new[] { "gameCenterButtonSprite", "amazonGameCircleSprite", "googlePlayGamesSprite", "steamCommunitySprite" })
			TestScene.SetField(social, sprite, new GameObject(sprite).AddComponent<UI2DSprite>());
		foreach (string button in new[] { "twitterButton", "facebookButton", "instagramButton", "gameCenterButton" })
			TestScene.SetField(social, button, new GameObject(button).AddComponent<UIGenericClickButton>());
		TestScene.SetField(social, "podcastButton", new GameObject("podcast").AddComponent<GenericUIClickButtonCallback>());
		UIMainMenu.ContentPage socialPage = new UIMainMenu.ContentPage();
		socialPage.content = UIMainMenu.Content.SocialMenu;
		socialPage.manager = social;
		// Reads the menu's private pages array through reflection and replaces it with a copy that
		// has the social page appended, so ChangeContent can find SocialMenu.
		UIMainMenu.ContentPage[] pages = (UIMainMenu.ContentPage[])typeof(UIMainMenu).GetField("pages", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(menu);
		TestScene.SetField(menu, "pages", new List<UIMainMenu.ContentPage>(pages) { socialPage }.ToArray());
		GameObject back = new GameObject("Button Back");
		back.AddComponent<UIMainMenuBackButton>();

		// Going in and then back sets currentContent to Index at once, while the page stays active
		// during its fade.
		menu.ChangeContent(UIMainMenu.Content.SocialMenu);
		MainMenuScene.Click(back.GetComponent<UIMainMenuBackButton>());
		Assert.Equal(UIMainMenu.Content.Index, menu.currentContent);
		Assert.True(page.activeSelf, "the page fades out");
		// 1.5 s of frames for the fade to finish.
		MainMenuScene.RunUntil(() => false, 1.5f);
		Assert.False(page.activeSelf);
		// A second visit, so the check covers a page that was already entered once: a click must
		// still open exactly one link.
		menu.ChangeContent(UIMainMenu.Content.SocialMenu);

		List<string> opened = new List<string>();
		// Collects log messages that begin with OpenURL. The handler is removed right after the
		// click, so no later message is counted.
		Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("OpenURL")) opened.Add(text); };
		Application.logMessageReceived += log;
		MainMenuScene.Click(social.twitterButton);
		Application.logMessageReceived -= log;
		Assert.Single(opened);
	}

	[Fact]
	public void ASavedSlotOpensTheChapterSelectForThatSlot()
	{
		// After the boot the menu is still on profile select, and slot 1 holds the new save.
		UIMainMenuLoadButton slot = BootToASavedSlot();
		Assert.Equal(UIMainMenu.Content.ProfileSelect, UIMainMenu.Instance.currentContent);
		// As on a later run, where the menu starts with no slot selected.
		LevelSerializer.PlayerName = string.Empty;

		// Clicking a slot that has a save goes to chapter select and selects that slot.
		MainMenuScene.Click(slot);

		Assert.Equal(UIMainMenu.Content.ChapterSelect, UIMainMenu.Instance.currentContent);
		Assert.True(SaveLoadMgr.Instance.IsUserSlotSelected());
		Assert.Equal(SaveLoadMgr.GetUserSlotLabel(1), SaveLoadMgr.Instance.GetCurrentUserSlotLabel());
	}

	[Fact]
	public void DeletingASlotAsksFirstThenErasesItsSave()
	{
		UIMainMenuLoadButton slot = BootToASavedSlot();
		// The confirmation dialog is an inactive child of the menu, injected as
		// deleteSaveSlotConfirmationUI.
		GameObject confirmation = new GameObject("DeleteConfirmation");
		confirmation.transform.parent = UIMainMenu.Instance.transform;
		confirmation.SetActive(false);
		TestScene.SetField(UIMainMenu.Instance, "deleteSaveSlotConfirmationUI", confirmation.AddComponent<GenericUIClickButtonCallback>());
		// The slot's delete button is looked up by path under the slot and given the delete
		// component.
		GameObject deleteButton = slot.transform.Find("Normal/Button Delete").gameObject;
		deleteButton.AddComponent<UIMainMenuSaveDataDeleteButton>();

		// The first click only opens the confirmation; the save stays in place until the
		// confirmation itself is clicked.
		deleteButton.SendMessage("OnClick");
		Assert.True(confirmation.activeSelf);
		Assert.True(SaveLoadMgr.HasExistingProfileData(1));
		confirmation.SendMessage("OnClick");

		Assert.False(SaveLoadMgr.HasExistingProfileData(1));
		Assert.False(UIMainMenu.Instance.SaveDataManager.saveDatas[1].exists);
	}

	[Fact]
	public void ACheckpointSaveShowsTheSavingSpinnerThenFadesItOut()
	{
		BuildHud();
		// The toast prefab holds a SavingCircle; WorldProperties, already spawned by BuildHud, is
		// given the prefab through its Instance.
		GameObject toast = EngineLoop.NewPrefab("UISaveTriggeredToast");
		GameObject circleObject = Child(toast, "Circle");
		SavingCircle circle = circleObject.AddComponent<SavingCircle>();
		TestScene.SetField(circle, "circleBody", Child(circleObject, "Body").AddComponent<UISprite>());
		TestScene.SetField(circle, "savingText", Child(circleObject, "Text").AddComponent<UILabel>());
		TestScene.SetField(toast.AddComponent<SavingRoot>(), "savingCircle", circle);
		TestScene.SetField(WorldProperties.Instance, "uiSaveTriggeredToast", toast);
		new GameObject("Intro").AddComponent<IntroSpawner>();
		MakePlayer();
		// Slot 1 is created and selected, so the checkpoint save has a slot to write to.
		SaveLoadMgr.Instance.CreateNewUserSaveData(1);
		SaveLoadMgr.Instance.SelectUserSlot(1);

		SaveLoadMgr.Instance.DelayedNoCooldownCheckpointSave();
		TestScene.Run(0.1f);
		// The spinner's copy is expected under the network bar.
		SavingCircle shown = UINetworkBar.Instance.GetComponentInChildren<SavingCircle>();
		UILabel text = shown.transform.Find("Text").GetComponent<UILabel>();
		Assert.True(text.gameObject.activeSelf);
		Assert.False(string.IsNullOrEmpty(text.text));
		// Alpha is 1 at 0.1 s and still 1 at 2.1 s after the save; by 5.1 s it is 0 and the text
		// object is hidden.
		Assert.Equal(1f, shown.GetComponent<UIPanel>().alpha);
		TestScene.Run(2f);
		Assert.Equal(1f, shown.GetComponent<UIPanel>().alpha);

		TestScene.Run(3f);
		Assert.Equal(0f, shown.GetComponent<UIPanel>().alpha);
		Assert.False(text.gameObject.activeSelf);
	}

	[Fact]
	public void WalkingIntoATutorialTriggerPausesOnItsPopupAndArmsTheNextOne()
	{
		BuildHud();
		GameObject popupPrefab = EngineLoop.NewPrefab("Tutorial");
		popupPrefab.AddComponent<UIPanel>();
		TutorialPopup popup = popupPrefab.AddComponent<TutorialPopup>();
		TestScene.SetField(popup, "textContent", Child(popupPrefab, "Text").AddComponent<UILabel>());
		// An empty array of button graphics.
		TestScene.SetField(popup, "buttonGraphics", new UIGamepadButton[0]);
		TestScene.SetField(popup, "dpad", Child(popupPrefab, "DPad"));
		TestScene.SetField(popup, "lStick", Child(popupPrefab, "LStick"));
		// Registered at the resource path UI/Tutorial/Tutorial, where the test expects the trigger
		// to load the popup.
		EngineLoop.AddResource("UI/Tutorial/Tutorial", popupPrefab);
		GameObject group = new GameObject("Tutorials");
		group.SetActive(false);
		TutorialTrigger[] triggers = new TutorialTrigger[2];
		// Built in reverse order, because trigger 0's next field needs trigger 1 to exist already.
		for (int i = 1; i >= 0; i--)
		{
			triggers[i] = Child(group, "Trigger" + i).AddComponent<TutorialTrigger>();
			TestScene.SetField(triggers[i], "tutorial", i == 0 ? TutorialPopup.Tutorials.COVER : TutorialPopup.Tutorials.GUARDS);
			TestScene.SetField(triggers[i], "fallback", i == 0 ? "Take cover" : "Avoid the guards");
			// Only trigger 0 is first; trigger 1 is reached as trigger 0's next.
			TestScene.SetField(triggers[i], "first", i == 0);
			TestScene.SetField(triggers[i], "next", i == 0 ? triggers[1] : null);
		}
		group.SetActive(true);
		Collider hope = MakePlayer().GetComponent<Collider>();
		TestScene.Run(0.1f);
		// Entering the second trigger before the first shows nothing, since it isn't armed yet.
		triggers[1].SendMessage("OnTriggerEnter", hope);
		Assert.Null(Object.FindObjectOfType<TutorialPopup>());

		// The first trigger shows its fallback text and pauses the game.
		triggers[0].SendMessage("OnTriggerEnter", hope);
		TestScene.Run(0.1f);
		TutorialPopup shown = UINetworkBar.Instance.GetComponentInChildren<TutorialPopup>();
		Assert.Equal("Take cover", shown.GetComponentInChildren<UILabel>().text);
		Assert.True(TimeManager.IsGamePaused());
		// Unity's == makes a destroyed object equal to null, which Assert.Null could not check, so
		// this confirms trigger 0 destroyed itself.
		Assert.True(triggers[0] == null);

		// Now armed, the second trigger sets its own text on the same popup.
		triggers[1].SendMessage("OnTriggerEnter", hope);
		TestScene.Run(0.1f);
		Assert.Equal("Avoid the guards", shown.GetComponentInChildren<UILabel>().text);
		// Once the last trigger is used, the whole group object has been destroyed.
		Assert.True(group == null);
	}

	[Fact]
	public void ACallRingsIsAnsweredStepsThroughItsLinesAndHangsUp()
	{
		GameObject bar = BuildHud();
		GameObject callObject = new GameObject("Cooper_Call");
		callObject.SetActive(false);
		PhoneCall call = callObject.AddComponent<PhoneCall>();
		TestScene.SetField(call, "callerName", "Cooper");
		// Two lines of dialog.
		TestScene.SetField(call, "callData", new[]
		{
			new PhoneCall.CallData { text = "Hope, can you hear me?" },
			new PhoneCall.CallData { text = "Stay out of sight." },
		});
		callObject.SetActive(true);
		PhoneCallEvent phoneEvent = new GameObject("Event").AddComponent<PhoneCallEvent>();
		TestScene.SetField(phoneEvent, "_phoneCall", call);

		// Starting the event brings up the caller screen with the caller's name.
		phoneEvent.StartEvent();
		TestScene.Run(0.1f);
		UIPhoneCall ui = bar.GetComponentInChildren<UIPhoneCall>();
		Assert.True(ui.transform.Find("CallPlayer").gameObject.activeSelf);
		Assert.Equal("Cooper", ui.transform.Find("CallPlayer/CallerName").GetComponent<UILabel>().text);

		// Answering swaps the caller screen for the conversation and shows the first line.
		ui.transform.Find("CallPlayer/Answer").SendMessage("OnClick");
		Transform conversation = ui.transform.Find("Conversation");
		Assert.False(ui.transform.Find("CallPlayer").gameObject.activeSelf);
		Assert.True(conversation.gameObject.activeSelf);
		Assert.Equal("Hope, can you hear me?", ui.DialogTextLabel.text);
		// Next moves to the second line, and Previous becomes visible.
		conversation.Find("Panel/Next").SendMessage("OnClick");
		Assert.Equal("Stay out of sight.", ui.DialogTextLabel.text);
		Assert.True(conversation.Find("Panel/Previous").gameObject.activeSelf);

		// Next on the last line closes the conversation, and the call reports IsOff.
		conversation.Find("Panel/Next").SendMessage("OnClick");
		Assert.False(conversation.gameObject.activeSelf);
		Assert.True(call.IsOff);
	}

	[Fact]
	public void TheInventoryScreenShowsThePlayersPassportFromTheCharactersFile()
	{
		// The ProgressionMgr singleton is created first.
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		GameObject inventory = EngineLoop.NewPrefab("Inventory");
		GameObject passport = Child(inventory, "Passport");
		UIPassportPanel panel = passport.AddComponent<UIPassportPanel>();
		foreach (string label in new[] { "nameField", "profileHeightLabel", "profileHeightValueLabel", "profileWeightLabel",
			"profileWeightValueLabel", "profileEyeLabel", "profileEyeValueLabel", "profileIDLabel", "profileIDValueLabel",
			"profileAliasesLabel", "profileAliasesValueLabel", "profileMedicalLabel", "profileMedicalValueLabel",
			"profileChargesLabel", "profileChargesValueLabel" })
		{
			TestScene.SetField(panel, label, Child(passport, label).AddComponent<UILabel>());
		}
		foreach (string texture in new[] { "photo", "flag", "specialstamp", "recalibration", "guardtype" })
		{
			TestScene.SetField(panel, texture, Child(passport, texture).AddComponent<UITexture>());
		}
		// UIInventory and UILoadPassportXML share the same passport panel.
		TestScene.SetField(inventory.AddComponent<UIInventory>(), "passportPanel", panel);
		TestScene.SetField(inventory.AddComponent<UILoadPassportXML>(), "passportPanel", panel);
		// The inventory prefab is registered under Prefabs/UI/Inventory, and WorldProperties names
		// it by the string Inventory.
		EngineLoop.AddResource("Prefabs/UI/Inventory", inventory);
		TestScene.SetField(new GameObject("WorldProperties").AddComponent<WorldProperties>(), "uiInventory", "Inventory");
		// The player must exist, since the passport shown is the player's.
		MakePlayer();

		new GameObject("Inventory Button").AddComponent<UINetworkOpenInventoryButton>().SendMessage("OnClick");
		UIPassportPanel shown = UIInventory.Instance.GetComponentInChildren<UIPassportPanel>(true);
		// The name is expected wrapped in bold markup tags.
		Assert.Equal("[b]Hope[/b]", shown.transform.Find("nameField").GetComponent<UILabel>().text);
		// Every label, inactive ones included, must be free of the word ERROR.
		foreach (UILabel label in shown.GetComponentsInChildren<UILabel>(true))
		{
			Assert.DoesNotContain("ERROR", label.text);
		}
	}

	[Fact]
	public void AVideoCallConnectsAndHangingUpWhileItWaitsToPlayGivesThePhoneBackToHope()
	{
		GameObject phone = BuildVideoCall();
		// The phone's first parent is the root object that BuildVideoCall made.
		GameObject hope = phone.transform.parent.gameObject;
		int ends = 0;
		// Counts OnEnd, so the test can show that the call ends exactly once.
		VideoCallManager.Instance.OnEnd += () => ends++;
		// At most 400 frames of 1/64 s, that is 6.25 s, waiting for the call to go active; the
		// loop stops at the first frame where it is.
		for (int frame = 0; frame < 400 && !VideoCallManager.CallActive; frame++)
			TestScene.Run(1f / 64f);
		Assert.True(VideoCallManager.CallActive);
		// A camera jump holds the call before it plays.
		NetworkMode.Instance.state = NetworkMode.State.CAMERA_JUMP;
		TestScene.Run(0.1f);
		// While the call is held, the phone is expected under the caller prefab's hand node.
		Assert.Equal("HopeBioPhoneHand", phone.transform.parent.name);

		Object.FindObjectOfType<UIAmazonMaydayVideoCall>().transform.Find("Close").SendMessage("OnClick");
		TestScene.Run(0.1f);
		// After the close: one OnEnd, the screen destroyed, the phone back under its first parent
		// and no caller copy left.
		Assert.Equal(1, ends);
		Assert.Null(Object.FindObjectOfType<UIAmazonMaydayVideoCall>());
		Assert.Same(hope.transform, phone.transform.parent);
		Assert.Null(GameObject.Find("Caller(Clone)"));
	}

	[Fact]
	public void ClosingTheVideoCallWhileItConnectsEndsTheScreenAndLaunchesNoCall()
	{
		BuildVideoCall();
		// One second in, the call is still connecting.
		TestScene.Run(1f);

		Object.FindObjectOfType<UIAmazonMaydayVideoCall>().transform.Find("Close").SendMessage("OnClick");
		// Three more seconds show that no call is launched later on.
		TestScene.Run(3f);
		Assert.Null(Object.FindObjectOfType<UIAmazonMaydayVideoCall>());
		Assert.False(VideoCallManager.CallActive);
	}

	// Hope with her phone, the level's video call manager and its call, and the call screen; returns the phone.
	static GameObject BuildVideoCall()
	{
		// The phone is tagged Phone and sits under a new root object.
		GameObject phone = Child(new GameObject("Hope"), "Phone");
		phone.tag = "Phone";
		phone.AddComponent<BioPhone>();
		new GameObject("BioCamManager").AddComponent<BioCamManager>();
		// The caller prefab has a NodeFinder and two named children; the hand child is where the
		// phone is expected to move.
		GameObject caller = EngineLoop.NewPrefab("Caller");
		caller.AddComponent<NodeFinder>();
		Child(caller, "HopeBioPhoneHand");
		Child(caller, "Head1_M");
		VideoCall call = EngineLoop.NewPrefab("VideoCall").AddComponent<VideoCall>();
		TestScene.SetField(call, "_characterPrefab", caller);
		TestScene.SetField(call, "_audioData", new AnimationClipAudioData[0]);
		TestScene.SetField(new GameObject("VideoCallManager").AddComponent<VideoCallManager>(), "videoCallPrefab", call);

		GameObject screenObject = new GameObject("UIAmazonMaydayVideoCall");
		// Inactive until every field is injected, so the screen starts up fully wired.
		screenObject.SetActive(false);
		UIAmazonMaydayVideoCall screen = screenObject.AddComponent<UIAmazonMaydayVideoCall>();
		GameObject label = Child(screenObject, "Connecting");
		label.AddComponent<UILabel>();
		TestScene.SetField(screen, "_connectingLabel", label.AddComponent<UIMainMenuZappingText>());
		TestScene.SetField(screen, "_connectingAnimation", Child(screenObject, "Animation"));
		GenericUIClickButtonCallback close = Button(screenObject, "Close");
		TestScene.SetField(screen, "_closeButton", close);
		TestScene.SetField(screen, "_closeButtonLabel", close.gameObject.AddComponent<UILabel>());
		TestScene.SetField(screen, "_gamepadGroup", Child(screenObject, "Gamepad"));
		screenObject.SetActive(true);
		return phone;
	}

	[Fact]
	public void TheMapScreenLabelsAFloorButtonPerFloorAndAClickShowsThatFloor()
	{
		MapMode.WorldMapFloor[] floors = BuildMap();
		WorldMapManager manager = new GameObject("WorldMapManager").AddComponent<WorldMapManager>();
		GameObject screen = new GameObject("UIMapMode");
		screen.SetActive(false);
		UIMapMode mapMode = screen.AddComponent<UIMapMode>();
		// Three buttons for a two-floor map, so the third is expected hidden.
		GenericUIClickButtonCallback[] buttons = new GenericUIClickButtonCallback[3];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = Button(screen, "Floor" + (i + 1));
			buttons[i].gameObject.AddComponent<UISprite>();
			Child(buttons[i].gameObject, "Label").AddComponent<UILabel>();
		}
		TestScene.SetField(mapMode, "floorNavigationButtons", buttons);

		// Map mode is entered before the screen is activated, and a second of frames lets the
		// screen label its buttons.
		manager.EnterMapMode(NetworkMode.UserControlState.Network);
		screen.SetActive(true);
		TestScene.Run(1f);
		// The labels are one-based, 1F and 2F.
		Assert.Equal("1F", buttons[0].GetComponentInChildren<UILabel>().text);
		Assert.Equal("2F", buttons[1].GetComponentInChildren<UILabel>().text);
		Assert.False(buttons[2].gameObject.activeSelf);
		// The floor shown first is read from which floor object is active.
		int shown = floors[0].gameObject.activeSelf ? 0 : 1;
		Assert.Equal("mapMode_floorButton_full", buttons[shown].GetComponent<UISprite>().spriteName);
		Assert.Equal("mapMode_floorButton_empty", buttons[1 - shown].GetComponent<UISprite>().spriteName);

		// Clicking the other floor's button shows that floor, hides the first and marks its button
		// full.
		buttons[1 - shown].SendMessage("OnClick");
		TestScene.Run(0.1f);
		Assert.True(floors[1 - shown].gameObject.activeSelf);
		Assert.False(floors[shown].gameObject.activeSelf);
		Assert.Equal("mapMode_floorButton_full", buttons[1 - shown].GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void ThePauseMenusMainMenuButtonAsksThenReturnsToTheMainMenu()
	{
		GameObject bar = BuildHud();
		UIPCPauseMenu pauseMenu = bar.GetComponentInChildren<UIPCPauseMenu>(true);
		NetworkMode.Instance.DisplayPCPauseMenuUI(true);
		TestScene.Run(0.1f);

		pauseMenu.transform.Find("_buttonExitToMainMenu").SendMessage("OnClick");
		// The confirmation popup is spawned under the pause menu with a non-empty message.
		UIPopupConfirmation popup = pauseMenu.GetComponentInChildren<UIPopupConfirmation>();
		Assert.False(string.IsNullOrEmpty(popup.transform.Find("Message").GetComponent<UILabel>().text));
		// No closes the popup and the current level stays loaded.
		popup.transform.Find("No").SendMessage("OnClick");
		TestScene.Run(0.1f);
		Assert.Null(pauseMenu.GetComponentInChildren<UIPopupConfirmation>());
		Assert.NotEqual("MainMenu", Application.loadedLevelName);

		pauseMenu.transform.Find("_buttonExitToMainMenu").SendMessage("OnClick");
		// Yes, then 3 s of frames, and MainMenu has been loaded.
		pauseMenu.GetComponentInChildren<UIPopupConfirmation>().transform.Find("Yes").SendMessage("OnClick");
		TestScene.Run(3f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheEpisodeTitleCardFadesTheLogoThenTicksTheClockAndGoes()
	{
		GameObject card = new GameObject("MainTitle");
		card.SetActive(false);
		UIMainTitleManager title = card.AddComponent<UIMainTitleManager>();
		// The second entry holds the settings: the logo is shown for 3 s and the timer for 4 s,
		// with currentEpisode set to EP2.
		title.episodes = new[]
		{
			new UIMainTitleManager.Episode(),
			new UIMainTitleManager.Episode { title = "Ep2", localisationString = "Ep2", isShowRepubliqueLogo = true, logoVisibleDuration = 3f, timerVisibleDuration = 4f },
		};
		title.currentEpisode = UIMainTitleManager.CurrentEpisode.EP2;
		UITexture logo = Child(card, "Logo").AddComponent<UITexture>();
		UILabel episode = Child(card, "Episode").AddComponent<UILabel>();
		UILabel clock = Child(card, "Clock").AddComponent<UILabel>();
		TestScene.SetField(title, "titleLogo", logo);
		TestScene.SetField(title, "episode", episode);
		TestScene.SetField(title, "timer", clock);

		card.SetActive(true);
		// At 1.5 s the logo is fully opaque and the episode label is still hidden.
		TestScene.Run(1.5f);
		Assert.Equal(1f, logo.color.a, 2);
		Assert.False(episode.gameObject.activeSelf);
		// By 3.5 s the logo is gone, the episode label is shown and the clock reads four seconds
		// before the hour.
		TestScene.Run(2f);
		Assert.False(logo.gameObject.activeSelf);
		Assert.True(episode.gameObject.activeSelf);
		// The expected texts are made with ToLongTimeString, so they follow the current culture's
		// time format.
		Assert.Equal(new System.DateTime(2014, 1, 1, 1, 59, 56).ToLongTimeString(), clock.text);
		TestScene.Run(2.5f);
		Assert.Equal(new System.DateTime(2014, 1, 1, 1, 59, 58).ToLongTimeString(), clock.text);

		// After 11 s in all, the card has destroyed itself, leaving the clock on the hour.
		TestScene.Run(5f);
		Assert.True(card == null);
		Assert.Equal(new System.DateTime(2014, 1, 1, 2, 0, 0).ToLongTimeString(), clock.text);
	}

	// A row of the options page: its element, with the toggle on the same object or the slider below it.
	static T OptionRow<T>(GameObject page, string name) where T : UIMainMenuOptionsElement
	{
		GameObject row = Child(page, name);
		T element = row.AddComponent<T>();
		// Toggle rows get a UIMainMenuToggle with handle and background sprites on the same
		// object, slider rows get a UISlider on a Slider child, and any other element type gets
		// nothing more.
		if (typeof(T) == typeof(UIMainMenuOptionsToggleElement))
		{
			UIMainMenuToggle toggle = row.AddComponent<UIMainMenuToggle>();
			TestScene.SetField(toggle, "handle", Child(row, "Handle").AddComponent<UISprite>());
			TestScene.SetField(toggle, "whiteBg", Child(row, "Background").AddComponent<UISprite>());
		}
		else if (typeof(T) == typeof(UIMainMenuOptionsSliderElement))
		{
			Child(row, "Slider").AddComponent<UISlider>();
		}
		return element;
	}

	[Fact]
	public void TheOptionsPageSavesTheChangedSettingsForTheNextRun()
	{
		// A fresh data path, since the test writes the options to disk.
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		new GameObject("MenuCamera").AddComponent<UIMainMenuCameraMotion>();
		GameObject menuObject = new GameObject("UIMainMenu");
		menuObject.SetActive(false);
		UIMainMenu menu = menuObject.AddComponent<UIMainMenu>();
		GameObject page = Child(menuObject, "Options");
		page.SetActive(false);
		UIMainMenuOptionPC options = page.AddComponent<UIMainMenuOptionPC>();
		List<UIMainMenuOptionPC.SubMenu> subMenus = new List<UIMainMenuOptionPC.SubMenu>();
		foreach (UIMainMenuOptionPC.Category category in new[] { UIMainMenuOptionPC.Category.Gameplay, UIMainMenuOptionPC.Category.AudioVideo, UIMainMenuOptionPC.Category.Control })
		{
			// Three sub-menus with empty labels and item lists.
			subMenus.Add(new UIMainMenuOptionPC.SubMenu { category = category, categoryUI = Child(page, category.ToString()), categoryLabels = new UILabel[0], items = new UIMainMenuOptionPC.SubMenuItem[0] });
		}
		TestScene.SetField(options, "_subMenus", subMenus);
		foreach (string tab in new[] { "_buttonGameplayTab", "_buttonAudioVideoTab", "_buttonControlsTab" })
		{
			GenericUIClickButtonCallback button = Button(page, tab);
			button.gameObject.AddComponent<UIButton>();
			TestScene.SetField(options, tab, button);
		}
		foreach (string toggle in new[] { "_objectiveMarkerToggle", "_developerCommentaryToggle", "_cameraYAxisToggle", "_cameraXAxisToggle", "_subtitlesToggle" })
		{
			TestScene.SetField(options, toggle, OptionRow<UIMainMenuOptionsToggleElement>(page, toggle));
		}
		foreach (string slider in new[] { "_cameraZoomSpeedSlider", "_cameraPanSpeedSlider", "_gammaSlider", "_musicVolumeSlider", "_soundVolumeSlider" })
		{
			TestScene.SetField(options, slider, OptionRow<UIMainMenuOptionsSliderElement>(page, slider));
		}
		TestScene.SetField(options, "_safeAreaButton", OptionRow<UIMainMenuOptionsButtonElement>(page, "_safeAreaButton"));
		foreach (string label in new[] { "_devComDisclaimer", "_categoryLabel_GamePlay", "_categoryLabel_Audio", "_categoryLabel_Video", "_categoryLabel_Controls", "_resetToDefaultsLabel" })
		{
			TestScene.SetField(options, label, Child(page, label).AddComponent<UILabel>());
		}
		TestScene.SetField(options, "_controlsSprite", Child(page, "ControlsIcon").AddComponent<UISprite>());
		// The save button calls PrepareToSaveOutChanges on the page.
		UIMainMenuSimpleButton save = Child(page, "Button Save").AddComponent<UIMainMenuSimpleButton>();
		save.target = page.transform;
		save.function = "PrepareToSaveOutChanges";
		UIMainMenu.ContentPage optionsPage = new UIMainMenu.ContentPage { content = UIMainMenu.Content.Options, manager = options };
		// The menu's only page is the options page.
		TestScene.SetField(menu, "pages", new[] { optionsPage });
		menuObject.SetActive(true);
		// Reads the stored invert-Y setting first, so the expected value is its opposite whatever
		// the default is.
		bool invertY = GlobalAppController.Instance.LoadGameOptions().IsYAxisInvertOn;

		menu.ChangeContent(UIMainMenu.Content.Options);
		TestScene.Run(0.5f);
		// Music volume is set directly on the slider value; invert-Y is flipped by clicking its
		// toggle.
		page.transform.Find("_musicVolumeSlider").GetComponentInChildren<UISlider>().value = 0.3f;
		page.transform.Find("_cameraYAxisToggle").GetComponentInChildren<UIMainMenuToggle>().SendMessage("OnClick");
		save.SendMessage("OnClick");

		// A new run of the program reads the options back from disk.
		EngineLoop.Reset();
		// The checks run after the reset with a new IntroSpawner, so the values must come from
		// what the save wrote.
		new GameObject("Intro").AddComponent<IntroSpawner>();
		Assert.Equal(0.3f, GlobalAppController.Instance.CachedGameOptionsSaveData.MusicVolume, 3);
		Assert.Equal(!invertY, GlobalAppController.Instance.CachedGameOptionsSaveData.IsYAxisInvertOn);
	}

	[Fact]
	public void ThePauseMenusOptionsPanelAppliesAChangedSettingAndSavesIt()
	{
		GameObject bar = BuildHud();
		UIPCPauseMenu pauseMenu = bar.GetComponentInChildren<UIPCPauseMenu>(true);
		GameObject panel = pauseMenu.transform.Find("_panelOptions").gameObject;
		UILabel[] labels = new UILabel[9];
		UISprite[] rows = new UISprite[9];
		for (int i = 0; i < 9; i++)
		{
			// Rows 2, 3 and 6 to 8 are plain children that get slider elements below; the rest are
			// toggle rows. Each row gets a sprite and a Label child, kept in parallel arrays by
			// index.
			GameObject row = i == 2 || i == 3 || i >= 6 ? Child(panel, "Option" + i) : OptionRow<UIMainMenuOptionsToggleElement>(panel, "Option" + i).gameObject;
			if (row.GetComponent<UIMainMenuOptionsElement>() == null)
			{
				row.AddComponent<UIMainMenuOptionsSliderElement>();
				row.AddComponent<UISlider>();
			}
			rows[i] = row.AddComponent<UISprite>();
			labels[i] = Child(row, "Label").AddComponent<UILabel>();
		}
		UIInGameOptionsMenu options = panel.AddComponent<UIInGameOptionsMenu>();
		TestScene.SetField(options, "allLabels", labels);
		TestScene.SetField(options, "allOptions", rows);
		NetworkMode.Instance.DisplayPCPauseMenuUI(true);
		TestScene.Run(0.1f);

		pauseMenu.transform.Find("_buttonOptionsOpen").SendMessage("OnClick");
		TestScene.Run(0.1f);
		// The test expects row 6 to be the music volume.
		rows[6].GetComponent<UISlider>().value = 0.3f;
		pauseMenu.transform.Find("_buttonOptionsClose").SendMessage("OnClick");
		// HandleOptionsChanges is called directly after the panel is closed.
		options.HandleOptionsChanges();
		Assert.Equal(0.3f, GlobalAppController.Instance.CachedGameOptionsSaveData.MusicVolume, 3);

		// A new run of the program reads the options back from disk.
		EngineLoop.Reset();
		// Read back through the reset, so the value must have been saved.
		new GameObject("Intro").AddComponent<IntroSpawner>();
		Assert.Equal(0.3f, GlobalAppController.Instance.CachedGameOptionsSaveData.MusicVolume, 3);
	}

	// A gameplay room seen through one security camera, with an event that switches to the network view.
	static NetworkModeEvent BuildRoomWithACamera()
	{
		// The ProgressionMgr singleton is created before the HUD.
		GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		BuildHud();
		GameObject cam = new GameObject("Camera");
		// The camera stays inactive until its pivot and assigned Camera are set.
		cam.SetActive(false);
		BioCam bioCam = cam.AddComponent<BioCam>();
		GameObject pivot = Child(cam, "Pivot");
		TestScene.SetField(bioCam, "pivot", pivot.transform);
		TestScene.SetField(bioCam, "assignedCamera", pivot.AddComponent<Camera>());
		cam.SetActive(true);
		NetworkModeEvent modeEvent = new GameObject("Event").AddComponent<NetworkModeEvent>();
		// Set so that the event switches to the network view.
		TestScene.SetField(modeEvent, "_affectNetworkMode", true);
		// After a second of frames this camera is expected to be the active one.
		TestScene.Run(1f);
		Assert.Same(bioCam, BioCamManager.Instance.ActiveBioCam);
		return modeEvent;
	}

	[Fact]
	public void ANetworkModeEventOpensTheNetworkViewAndPausesUntilItStops()
	{
		NetworkModeEvent modeEvent = BuildRoomWithACamera();
		UINetwork network = UINetworkBar.Instance.GetComponentInChildren<UINetwork>(true);
		Assert.False(network.gameObject.activeSelf);

		// Starting the event shows the network view and pauses the game.
		modeEvent.StartEvent();
		TestScene.Run(0.1f);
		Assert.True(network.gameObject.activeSelf);
		Assert.True(TimeManager.IsGamePaused());

		// Stopping it gives control back to gameplay, hides the view and unpauses.
		modeEvent.StopEvent();
		TestScene.Run(0.1f);
		Assert.Equal(NetworkMode.UserControlState.Gameplay, NetworkMode.Instance.ControlState);
		Assert.False(network.gameObject.activeSelf);
		Assert.False(TimeManager.IsGamePaused());
	}

	[Fact]
	public void TheNetworkViewsDataPageHoldsTheMenuStateUntilClosedBackHome()
	{
		BuildRoomWithACamera().StartEvent();
		TestScene.Run(0.1f);
		Transform network = UINetworkBar.Instance.GetComponentInChildren<UINetwork>().transform;
		Assert.Equal(NetworkMode.State.IDLE, NetworkMode.Instance.state);

		// The data button hides Home, shows Data and puts NetworkMode into MENU; the close button
		// reverses all three.
		network.Find("Home/Button Data").SendMessage("OnClick");
		Assert.False(network.Find("Home").gameObject.activeSelf);
		Assert.True(network.Find("Data").gameObject.activeSelf);
		Assert.Equal(NetworkMode.State.MENU, NetworkMode.Instance.state);

		network.Find("Data/Button Close").SendMessage("OnClick");
		Assert.True(network.Find("Home").gameObject.activeSelf);
		Assert.False(network.Find("Data").gameObject.activeSelf);
		Assert.Equal(NetworkMode.State.IDLE, NetworkMode.Instance.state);
	}

	[Fact]
	public void SkippingTheStandaloneCreditsFadesThemOutAndReturnsToTheMainMenu()
	{
		TestScene.FreshDataPath();
		// The credit root prefab has a camera motion wired to a UIRoot and a Panel.
		GameObject creditsPrefab = EngineLoop.NewPrefab("CreditRoot");
		CreditRoot creditRoot = creditsPrefab.AddComponent<CreditRoot>();
		GameObject cameraObject = Child(creditsPrefab, "Camera");
		UIMainMenuCreditCameraMotion motion = cameraObject.AddComponent<UIMainMenuCreditCameraMotion>();
		TestScene.SetField(motion, "uiRoot", creditsPrefab.AddComponent<UIRoot>());
		UIPanel panel = Child(creditsPrefab, "Panel").AddComponent<UIPanel>();
		TestScene.SetField(motion, "uiPanel", panel);
		TestScene.SetField(creditRoot, "cameraMotion", motion);
		GameObject skipPrefab = EngineLoop.NewPrefab("SkipRoot");
		UICinematicSkipRoot skipRoot = skipPrefab.AddComponent<UICinematicSkipRoot>();
		TestScene.SetField(skipRoot, "skipButton", Child(skipPrefab, "Skip").AddComponent<UICinematicSkipButton>());
		GameObject scene = new GameObject("CreditsStandalone");
		// Inactive until both prefabs are assigned.
		scene.SetActive(false);
		CreditsStandalone credits = scene.AddComponent<CreditsStandalone>();
		TestScene.SetField(credits, "creditRootPrefab", creditRoot);
		TestScene.SetField(credits, "skipRootPrefab", skipPrefab);
		scene.SetActive(true);
		TestScene.Run(0.5f);
		UICinematicSkipButton skip = Object.FindObjectOfType<UICinematicSkipButton>();
		UIPanel shownPanel = Object.FindObjectOfType<CreditRoot>().transform.Find("Panel").GetComponent<UIPanel>();
		Assert.Equal(1f, shownPanel.alpha);

		// One second after the skip the panel is mid-fade, between 0.2 and 0.8, and the level
		// hasn't changed yet; 1.5 s later MainMenu has been loaded.
		skip.SendMessage("OnClick");
		TestScene.Run(1f);
		Assert.InRange(shownPanel.alpha, 0.2f, 0.8f);
		Assert.NotEqual("MainMenu", Application.loadedLevelName);
		TestScene.Run(1.5f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
