using UnityEngine;
using Xunit;

// The start (Example/): the MainMenu scene boots through the intro logos to the main menu, where a new game is
// started in a save slot.
public class StartTests : System.IDisposable
{
	public StartTests()
	{
		EngineLoop.Reset();
		TestScene.FreshDataPath();
	}

	// The selected slot lives in a static, as in a real run; the next test starts with none.
	public void Dispose()
	{
		LevelSerializer.PlayerName = string.Empty;
	}

	[Fact]
	public void TheStartReachesTheMainMenuAndANewGameTakesASaveSlot()
	{
		MainMenuScene.Build();

		Assert.False(MainMenuScene.MainMenuShown);
		Assert.True(MainMenuScene.RunUntil(() => MainMenuScene.MainMenuShown, 60f));
		Assert.True(Time.time > 10f, "the intro logos come first");

		UIMainMenu menu = UIMainMenu.Instance;
		MainMenuScene.Click(menu.GetComponentInChildren<UIMainMenuPlayButton>());
		Assert.Equal(UIMainMenu.Content.ProfileSelect, menu.currentContent);
		UIMainMenuLoadButton slot = menu.GetComponentInChildren<UIMainMenuSaveDataList>().MainButtons[1];
		MainMenuScene.Click(slot);
		MainMenuScene.RunUntil(() => false, 1f);

		Assert.True(menu.SaveDataManager.saveDatas[1].exists);
		Assert.False(menu.SaveDataManager.saveDatas[0].exists);
		Assert.True(SaveLoadMgr.HasExistingProfileData(1));
		Assert.False(SaveLoadMgr.HasExistingProfileData(0));
	}
}
