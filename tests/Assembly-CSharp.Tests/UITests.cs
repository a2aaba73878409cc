using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UITests
{
	public UITests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void ADisplayEventFadesOutOnlyItsNamedGroupOfTheNetworkBar()
	{
		GameObject barObject = new GameObject("NetworkBar");
		barObject.SetActive(false);
		UINetworkBar bar = barObject.AddComponent<UINetworkBar>();
		UIGroupToggle toggle = barObject.AddComponent<UIGroupToggle>();
		UIPanel buttons = new GameObject("Buttons").AddComponent<UIPanel>();
		UIPanel other = new GameObject("Other").AddComponent<UIPanel>();
		TestScene.SetField(toggle, "groups", new[]
		{
			new UIGroupToggle.Group { name = "NetworkModeButtonGroup", members = new[] { buttons.gameObject } },
			new UIGroupToggle.Group { name = "Other", members = new[] { other.gameObject } },
		});
		TestScene.SetField(bar, "uiGroupToggle", toggle);
		barObject.SetActive(true);
		UIDisplayEvent display = new GameObject("Display").AddComponent<UIDisplayEvent>();
		TestScene.SetField(display, "uiGroupName", "NetworkModeButtonGroup");
		TestScene.SetField(display, "fadeOutTime", 0.5f);

		display.StopEvent();
		TestScene.Run(0.25f);
		Assert.InRange(buttons.alpha, 0.1f, 0.9f);
		TestScene.Run(0.5f);

		Assert.Equal(0f, buttons.alpha, 3);
		Assert.Equal(1f, other.alpha, 3);
	}

	[Fact]
	public void TimeStampEventStartsTheRecordingClockAtItsTimeAndStopsIt()
	{
		GameObject recordingObject = new GameObject("Recording");
		recordingObject.SetActive(false);
		UIRecording recording = recordingObject.AddComponent<UIRecording>();
		GameObject stamp = new GameObject("TimeStamp");
		UILabel label = stamp.AddComponent<UILabel>();
		UITimeStampUpdater updater = stamp.AddComponent<UITimeStampUpdater>();
		TestScene.SetField(recording, "timeStampUpdater", updater);
		recordingObject.SetActive(true);
		UITimeStampEvent timeStampEvent = new GameObject("Event").AddComponent<UITimeStampEvent>();
		UITimeStampEvent.SerializableTime startTime = new UITimeStampEvent.SerializableTime();
		TestScene.SetField(startTime, "hour", 8);
		TestScene.SetField(startTime, "min", 30);
		TestScene.SetField(timeStampEvent, "startTime", startTime);

		timeStampEvent.StartEvent();
		Assert.Equal("08:30:00", label.text);
		TestScene.Run(2f);
		Assert.Equal("08:30:02", label.text);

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
		buttonObject.transform.parent = root.transform;
		UICinematicSkipButton button = buttonObject.AddComponent<UICinematicSkipButton>();
		TestScene.SetField(skipRoot, "skipButton", button);
		root.SetActive(true);
		bool canSkip = false;
		int skips = 0;

		skipRoot.Subscribe(SkipButtonClientFactory.Create(() => canSkip, () => skips++));
		TestScene.Run(0.5f);
		Assert.True(buttonObject.activeSelf);
		button.SendMessage("OnClick");
		Assert.Equal(0, skips);
		canSkip = true;
		button.SendMessage("OnClick");
		Assert.Equal(1, skips);

		TestScene.Run(3f);
		Assert.False(buttonObject.activeSelf);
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
}
