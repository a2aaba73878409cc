/*
 * Tests saving and loading across save slots: resuming a checkpoint into a reloaded room,
 * restoring the last slot and its options on a fresh boot, checkpoint triggers with a cool-down,
 * copying and deleting slots, scene exits that save at the next room's spawn link, and the
 * difficulty switch for autosaving. Static builders create the room pieces a test needs: the
 * battery script, Hope's colliders, the saving-toast UI and checkpoint links. The constructor
 * resets the engine loop, and Dispose clears the static player name. Tests that reload a scene
 * hook sceneLoaded to rebuild the room and unhook it in a finally block.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SaveLoadTests : System.IDisposable
{
	public SaveLoadTests()
	{
		EngineLoop.Reset();
	}

	// The selected slot lives in a static, as in a real run; the next test starts with none.
	public void Dispose()
	{
		LevelSerializer.PlayerName = string.Empty;
	}

	// What a gameplay room holds for this test: the network layer and one saved script.
	static BatteryChargeSource BuildRoom()
	{
		NetworkMode.CreateInstance();
		// The caller keeps the returned battery so it can set and read the charge.
		return new GameObject("Battery").AddComponent<BatteryChargeSource>();
	}

	[Fact]
	public void ResumingACheckpointBringsBackProgressionAndTheRoomsState()
	{
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		AbilityManager.CreateInstance();
		SaveLoadMgr saveLoad = SaveLoadMgr.Instance;
		ProgressionMgr progression = ProgressionMgr.Instance;
		saveLoad.CreateNewUserSaveData(1, Difficulty.Easy);
		// Every save below writes to the selected slot, so the selection must succeed.
		Assert.True(saveLoad.SelectUserSlot(1));
		Application.LoadLevel("m10_room");
		// One 1/64 s frame puts the game in m10_room before the battery is built, so the saved
		// state belongs to that room.
		EngineLoop.RunFrame(1f / 64f);
		BatteryChargeSource battery = BuildRoom();
		// A charge of 7, the triggered event and 50 currency are the state the checkpoint must
		// bring back.
		TestScene.SetField(battery, "_charge", 7);
		progression.SetEventIDToTriggered("Hope_Tased");
		progression.PlayerCurrency.AddCurrency(50, false);

		saveLoad.SaveGameData(true);
		// Flushing empties progression in memory, as the next line checks. Anything asserted after
		// resuming therefore comes from the save file.
		progression.FlushActiveData();
		Assert.False(progression.HasEventIDTriggered("Hope_Tased"));

		// The reload destroys the first battery. This handler builds a new one into the same
		// variable, so the final charge check reads the restored object.
		UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> sceneBuilder = (scene, mode) => battery = BuildRoom();
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += sceneBuilder;
		try
		{
			Assert.True(saveLoad.ResumeCheckpoint(true, false));
			// Four seconds of frames let the reload and the world-state restore finish. The last
			// assertion checks that no load is still waiting or in progress.
			TestScene.Run(4f);
		}
		finally
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= sceneBuilder;
		}

		Assert.Equal("m10_room", Application.loadedLevelName);
		Assert.True(progression.HasEventIDTriggered("Hope_Tased"));
		Assert.Equal(50u, progression.PlayerCurrency.Quantity);
		Assert.Equal(7, battery.Charge);
		Assert.False(WorldStateSaveData.LoadWaitingOrInProgress);
	}

	[Fact]
	public void TheNextBootReopensTheLastPlayedSlotWithTheSavedOptions()
	{
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		SaveLoadMgr.Instance.CreateNewUserSaveData(2, Difficulty.Easy);
		SaveLoadMgr.Instance.SelectUserSlot(2);
		GlobalAppController.Instance.LoadGameOptions().MusicVolume = 0.25f;
		// The options for slot 2 are saved, then the app data, which the next boot reads to find
		// the last played slot.
		GlobalAppController.Instance.SaveGameOptions(false);
		GlobalAppController.Instance.SaveAppSaveData();

		// A new run of the program: nothing is left in memory.
		EngineLoop.Reset();
		// This does what Dispose does, so no slot is selected when the intro spawns again.
		LevelSerializer.PlayerName = string.Empty;
		new GameObject("Intro").AddComponent<IntroSpawner>();
		Assert.False(SaveLoadMgr.Instance.IsUserSlotSelected());
		// The CriWare object is built inactive so its initializer does not start on its own here.
		// The audio object is activated only after its prefab field is set.
		GameObject criWarePrefab = new GameObject("CriWareLibraryInitializer");
		criWarePrefab.SetActive(false);
		criWarePrefab.AddComponent<CriWareInitializer>();
		GameObject audio = new GameObject("Audio");
		audio.SetActive(false);
		TestScene.SetField(audio.AddComponent<AudioInitializer>(), "_criWareInitializerPrefab", criWarePrefab);
		audio.SetActive(true);
		// A tenth of a second of frames runs the boot. After it, slot 2, its Easy difficulty and
		// the 0.25 music volume are expected back.
		TestScene.Run(0.1f);

		Assert.Equal(SaveLoadMgr.GetUserSlotLabel(2), SaveLoadMgr.Instance.GetCurrentUserSlotLabel());
		Assert.Equal(Difficulty.Easy, SaveLoadMgr.Instance.CachedPlayerSaveData.Difficulty);
		Assert.Equal(0.25f, GlobalAppController.Instance.CachedGameOptionsSaveData.MusicVolume);
	}

	// Hope as her prefab holds her: the hull on the root and the helper sphere below it that triggers see.
	static Collider BuildHope()
	{
		GameObject go = new GameObject("Hope");
		// The root stays inactive until every component, child and the isPlayer flag are in place,
		// so their startup sees the full hierarchy.
		go.SetActive(false);
		go.AddComponent<Animator>();
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Character.ColliderData>();
		go.AddComponent<Influencer>();
		GameObject eyes = new GameObject("Sensors");
		eyes.transform.parent = go.transform;
		eyes.AddComponent<Sensors>();
		GameObject helper = new GameObject("Helper");
		helper.transform.parent = go.transform;
		TestScene.SetField(go.AddComponent<Actor>(), "isPlayer", true);
		go.SetActive(true);
		// The returned collider sits on a child, so tests reach Hope's placement through
		// transform.root.
		return helper.AddComponent<SphereCollider>();
	}

	// The room's UI: the network bar with its camera label, and the world's saving-toast prefab.
	static void BuildSaveToastUI()
	{
		GameObject bar = new GameObject("NetworkBar");
		// Each object is built inactive and gets its private references before activation, so its
		// components find them on start.
		bar.SetActive(false);
		TestScene.SetField(bar.AddComponent<UINetworkBar>(), "cameraNameLabel", new GameObject("CameraName").AddComponent<UILabel>());
		bar.SetActive(true);
		// The toast comes from EngineLoop as a prefab and is only referenced by WorldProperties,
		// not placed in the scene.
		GameObject toast = EngineLoop.NewPrefab("SaveToast");
		SavingCircle circle = new GameObject("Circle").AddComponent<SavingCircle>();
		circle.transform.parent = toast.transform;
		TestScene.SetField(circle, "circleBody", new GameObject("Body").AddComponent<UISprite>());
		TestScene.SetField(circle, "savingText", new GameObject("Text").AddComponent<UILabel>());
		TestScene.SetField(toast.AddComponent<SavingRoot>(), "savingCircle", circle);
		GameObject world = new GameObject("WorldProperties");
		world.SetActive(false);
		TestScene.SetField(world.AddComponent<WorldProperties>(), "uiSaveTriggeredToast", toast);
		world.SetActive(true);
	}

	static PlayerSpawnLink BuildCheckpointLink(string id)
	{
		// Both the object name and linkID are set to the given id, and the object is activated
		// only after isCheckpointSave is set.
		GameObject go = new GameObject(id);
		go.SetActive(false);
		PlayerSpawnLink link = go.AddComponent<PlayerSpawnLink>();
		TestScene.SetField(link, "linkID", id);
		TestScene.SetField(link, "isCheckpointSave", true);
		go.SetActive(true);
		return link;
	}

	static string StoredSpawnLink(uint slot)
	{
		// This reads the slot's file, not memory, so the value changes only when a save was
		// actually written.
		return SaveLoadMgr.DeserializePlayerSaveData(slot).PlayerSpawnSaveData.PlayerSpawnLinkID;
	}

	[Fact]
	public void WalkingThroughACheckpointSavesThereButNotAgainWithinNineSecondsOfPlay()
	{
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		SaveLoadMgr.Instance.CreateNewUserSaveData(1, Difficulty.Easy);
		SaveLoadMgr.Instance.SelectUserSlot(1);
		AbilityManager.CreateInstance();
		NetworkMode.CreateInstance();
		BuildSaveToastUI();
		Collider hope = BuildHope();
		PlayerSpawnLink lobby = BuildCheckpointLink("Lobby");
		PlayerSpawnLink vault = BuildCheckpointLink("Vault");
		// A tenth of a second lets every built object start before the first trigger.
		TestScene.Run(0.1f);

		lobby.SendMessage("OnTriggerEnter", hope);
		Assert.Equal("Lobby", StoredSpawnLink(1));

		// The vault trigger at 5 s does not save, because it falls inside the nine-second window
		// after the lobby save.
		TestScene.Run(5f);
		vault.SendMessage("OnTriggerEnter", hope);
		Assert.Equal("Lobby", StoredSpawnLink(1));

		// The same trigger at about 10 s is past the window and saves.
		TestScene.Run(5f);
		vault.SendMessage("OnTriggerEnter", hope);
		Assert.Equal("Vault", StoredSpawnLink(1));
	}

	[Fact]
	public void ACopiedSlotKeepsItsCheckpointWhenTheSourceIsDeletedAndNeverOverwritesAProfile()
	{
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		AbilityManager.CreateInstance();
		NetworkMode.CreateInstance();
		// Slot 2 is a Hard profile. Copying slot 1 onto it must leave it Hard, while the copy into
		// empty slot 0 keeps the event after slot 1 is deleted.
		SaveLoadMgr.Instance.CreateNewUserSaveData(2, Difficulty.Hard);
		SaveLoadMgr.Instance.CreateNewUserSaveData(1);
		SaveLoadMgr.Instance.SelectUserSlot(1);
		ProgressionMgr.Instance.SetEventIDToTriggered("Hope_Tased");
		SaveLoadMgr.Instance.SaveGameData(true);

		SaveLoadMgr.CopyUserSlot(1, 0);
		SaveLoadMgr.CopyUserSlot(1, 2);
		SaveLoadMgr.DeleteUserSlotSaveData(1);

		Assert.False(SaveLoadMgr.HasExistingProfileData(1));
		Assert.Contains("Hope_Tased", SaveLoadMgr.DeserializePlayerSaveData(0).EventIDsTriggered);
		Assert.Equal(Difficulty.Hard, SaveLoadMgr.DeserializePlayerSaveData(2).Difficulty);
	}

	[Fact]
	public void ASceneExitPutsHopeAtItsSpawnLinkInTheNextRoomAndSavesThereAsSaveEventsDo()
	{
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		AbilityManager.CreateInstance();
		NetworkMode.CreateInstance();
		SaveLoadMgr.Instance.CreateNewUserSaveData(1);
		SaveLoadMgr.Instance.SelectUserSlot(1);
		GameObject exitObject = new GameObject("Exit");
		// The exit is set with its target level and spawn link before activation.
		exitObject.SetActive(false);
		SceneLoadEvent exit = exitObject.AddComponent<SceneLoadEvent>();
		TestScene.SetField(exit, "_levelToLoad", "m20_vault");
		TestScene.SetField(exit, "_spawnLink", "VaultEntrance");
		exitObject.SetActive(true);

		Collider hope = null;
		// The handler builds the next room when it loads. Hope is captured so the final position
		// check reads the new room's Hope.
		UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> roomBuilder = (scene, mode) =>
		{
			BuildSaveToastUI();
			hope = BuildHope();
			// The link is placed at (5, 0, 3), where Hope's root is expected after the load.
			BuildCheckpointLink("VaultEntrance").transform.position = new Vector3(5f, 0f, 3f);
		};
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += roomBuilder;
		try
		{
			exit.StartEvent();
			// Straight after the exit starts, slot 1 has no spawn data yet. The save happens only
			// once the next room has loaded.
			Assert.Null(SaveLoadMgr.DeserializePlayerSaveData(1).PlayerSpawnSaveData);
			TestScene.Run(4f);
		}
		finally
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= roomBuilder;
		}

		Assert.Equal("m20_vault", Application.loadedLevelName);
		Assert.Equal("VaultEntrance", StoredSpawnLink(1));
		Assert.Equal(new Vector3(5f, 0f, 3f), hope.transform.root.position);

		// A save event in the new room keeps what happened there.
		ProgressionMgr.Instance.SetEventIDToTriggered("Hope_Tased");
		new GameObject("SaveEvent").AddComponent<SaveEvent>().StartEvent();
		// The event was set after the room save, so finding it in the file shows that SaveEvent
		// wrote a new save.
		Assert.Contains("Hope_Tased", SaveLoadMgr.DeserializePlayerSaveData(1).EventIDsTriggered);
	}

	[Fact]
	public void SurvivalDifficultyTurnsAutosavingOff()
	{
		// Difficulty is a shared singleton setting, so the previous value is put back in finally.
		DifficultySetting before = InGameOptions.Instance.DifficultySetting;
		try
		{
			InGameOptions.Instance.SetDifficulty(DifficultySetting.Survival);
			Assert.False(SaveLoadMgr.AllowAutosaving());
			InGameOptions.Instance.SetDifficulty(DifficultySetting.Hard);
			Assert.True(SaveLoadMgr.AllowAutosaving());
		}
		finally
		{
			InGameOptions.Instance.SetDifficulty(before);
		}
	}
}
