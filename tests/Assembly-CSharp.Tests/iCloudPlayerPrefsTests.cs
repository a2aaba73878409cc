/*
 * Checks that iCloudPlayerPrefs keeps values under the persistent data path, apart from
 * PlayerPrefs, and that DeleteAll removes them.
 */
using UnityEngine;
using Xunit;

public class iCloudPlayerPrefsTests
{
	[Fact]
	public void KeepsSettingsOnDiskUnderItsOwnKeysUntilDeleteAll()
	{
		string first = TestScene.FreshDataPath();
		iCloudPlayerPrefs.SetInt("Chapter", 3);
		iCloudPlayerPrefs.SetString("Slot", "autosave");
		iCloudPlayerPrefs.Save();
		Assert.False(PlayerPrefs.HasKey("Chapter"));

		// Switching to a fresh path hides the values; pointing the variable back at the first
		// folder brings them back.
		TestScene.FreshDataPath();
		Assert.False(iCloudPlayerPrefs.HasKey("Chapter"));
		System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", first);
		Assert.Equal(3, iCloudPlayerPrefs.GetInt("Chapter"));
		Assert.Equal("autosave", iCloudPlayerPrefs.GetString("Slot"));

		iCloudPlayerPrefs.DeleteAll();
		Assert.False(iCloudPlayerPrefs.HasKey("Chapter"));
		Assert.False(iCloudPlayerPrefs.HasKey("Slot"));
	}
}
