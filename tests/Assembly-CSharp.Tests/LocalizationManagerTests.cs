/*
 * Checks that the overriding language is stored in the data path. German is set under one fresh
 * path, a second fresh path has no override, and pointing UNITY_PERSISTENT_DATA_PATH back at the
 * first path brings German back.
 */
using Xunit;

public class LocalizationManagerTests
{
	[Fact]
	public void ChosenLanguageIsSavedAndReadBackFromPlayerPrefs()
	{
		string saved = TestScene.FreshDataPath();
		LocalizationManager.SetCurrentLanguage(LocalizationManager.Languages.English);

		LocalizationManager.SetOverridingLanguage(LocalizationManager.Languages.German);

		TestScene.FreshDataPath();
		Assert.False(LocalizationManager.IsOverridingLanguage);
		System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saved);
		Assert.True(LocalizationManager.IsOverridingLanguage);
		Assert.Equal(LocalizationManager.Languages.German, LocalizationManager.OverridingLanguage);
	}
}
