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
		Assert.True(saveLoad.SelectUserSlot(1));
		Application.LoadLevel("m10_room");
		EngineLoop.RunFrame(1f / 64f);
		BatteryChargeSource battery = BuildRoom();
		TestScene.SetField(battery, "_charge", 7);
		progression.SetEventIDToTriggered("Hope_Tased");
		progression.PlayerCurrency.AddCurrency(50, false);

		saveLoad.SaveGameData(true);
		progression.FlushActiveData();
		Assert.False(progression.HasEventIDTriggered("Hope_Tased"));

		UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> sceneBuilder = (scene, mode) => battery = BuildRoom();
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += sceneBuilder;
		try
		{
			Assert.True(saveLoad.ResumeCheckpoint(true, false));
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
		GlobalAppController.Instance.SaveGameOptions(false);
		GlobalAppController.Instance.SaveAppSaveData();

		// A new run of the program: nothing is left in memory.
		EngineLoop.Reset();
		LevelSerializer.PlayerName = string.Empty;
		new GameObject("Intro").AddComponent<IntroSpawner>();
		Assert.False(SaveLoadMgr.Instance.IsUserSlotSelected());
		GameObject criWarePrefab = new GameObject("CriWareLibraryInitializer");
		criWarePrefab.SetActive(false);
		criWarePrefab.AddComponent<CriWareInitializer>();
		GameObject audio = new GameObject("Audio");
		audio.SetActive(false);
		TestScene.SetField(audio.AddComponent<AudioInitializer>(), "_criWareInitializerPrefab", criWarePrefab);
		audio.SetActive(true);
		TestScene.Run(0.1f);

		Assert.Equal(SaveLoadMgr.GetUserSlotLabel(2), SaveLoadMgr.Instance.GetCurrentUserSlotLabel());
		Assert.Equal(Difficulty.Easy, SaveLoadMgr.Instance.CachedPlayerSaveData.Difficulty);
		Assert.Equal(0.25f, GlobalAppController.Instance.CachedGameOptionsSaveData.MusicVolume);
	}

	[Fact]
	public void SurvivalDifficultyTurnsAutosavingOff()
	{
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
