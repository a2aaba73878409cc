/*
 * Tests three platform-facing services on the test engine: orb text lookup through localization,
 * zip download progress and unzipping against a remote given by file path or file URI, and a
 * slot-zero save mirrored into a cloud snapshot that restores into another slot. The constructor
 * resets the engine loop before each test, and Dispose clears the static player name so no slot
 * stays selected for the next test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlatformServicesTests : System.IDisposable
{
	public PlatformServicesTests()
	{
		EngineLoop.Reset();
	}

	// The selected slot lives in a static, as in a real run; the next test starts with none.
	public void Dispose()
	{
		LevelSerializer.PlayerName = string.Empty;
	}

	[Fact]
	public void OrbTextMarkedWithLocIdsIsLocalized()
	{
		LocalizationManager.SetCurrentLanguage(LocalizationManager.Languages.English);
		// The three phase data objects and the dialog name are private fields. They are set by
		// reflection before Init runs, and the getters below read the result.
		TorbeRen.HaystackSettingsOrbData orb = new GameObject("Orb").AddComponent<TorbeRen.HaystackSettingsOrbData>();
		TestScene.SetField(orb, "_phaseOneData", new TorbeRen.HaystackSettingsOrbAudioData());
		TestScene.SetField(orb, "_phaseTwoData", new TorbeRen.HaystackSettingsOrbAudioDataPhaseTwo());
		TestScene.SetField(orb, "_phaseThreeData", new TorbeRen.HaystackSettingsOrbAudioDataPhaseThree());
		TestScene.SetField(orb, "_name", "TestDialog1");

		orb.Init();

		// Entry 1 of TestDialog1 is checked field by field. The name keeps its embedded newline
		// and quotes, the location comes back as the not-found text, and the IP is returned as
		// written.
		Assert.Equal("First line\nsecond \"line\"", orb.GetName(1));
		Assert.Equal("LOCALIZED NOT FOUND", orb.GetLocation(1));
		Assert.Equal("127.0.0.1", orb.GetIP(1));
	}

	[Fact]
	public void ZipDownloadProgressCountsTheLocalCopyAgainstTheRemoteFile()
	{
		string dir = TestScene.FreshDataPath();
		string remote = Path.Combine(dir, "remote.zip");
		// The remote is 100 bytes and the local copy is 50 bytes, so exactly half has been copied.
		File.WriteAllBytes(remote, new byte[100]);
		string local = Path.Combine(dir, "local", "content.zip");
		Directory.CreateDirectory(Path.GetDirectoryName(local));
		File.WriteAllBytes(local, new byte[50]);

		// Half the bytes gives 0.475, which is half of the 0.95 asserted below for a complete
		// copy. Here the remote is passed as a file URI; the second downloader gets a plain path.
		Assert.Equal(0.475f, new ZipFileDownloader(local, new System.Uri(remote).AbsoluteUri).DownloadProgress, 3);

		File.WriteAllBytes(local, new byte[100]);
		ZipFileDownloader complete = new ZipFileDownloader(local, remote);
		// Unzipping the full-size local copy sets IsUnzipping and writes content.txt next to the
		// archive. Progress stays at 0.95 rather than 1.
		complete.UnzipFile();
		Assert.True(complete.IsUnzipping);
		Assert.True(File.Exists(Path.Combine(dir, "local", "content.txt")));
		Assert.Equal(0.95f, complete.DownloadProgress, 3);
	}

	[Fact]
	public void ASaveInSlotZeroIsMirroredToTheCloudSnapshotWhichRestoresIntoAnotherSlot()
	{
		TestScene.FreshDataPath();
		new GameObject("Intro").AddComponent<IntroSpawner>();
		AbilityManager.CreateInstance();
		NetworkMode.CreateInstance();
		SaveLoadMgr saveLoad = SaveLoadMgr.Instance;
		saveLoad.CreateNewUserSaveData(0);
		saveLoad.SelectUserSlot(0);
		saveLoad.SetSnapshotName("Hope's escape");
		ProgressionMgr.Instance.SetEventIDToTriggered("Hope_Tased");
		// The intermediate snapshot is deleted first, so the restore below can only succeed on
		// what this save writes.
		File.Delete(SnapshotsUtils.SNAPSHOT_INTERMEDIATE_FILE);

		saveLoad.SaveGameData(true);

		// The snapshot name set above is the first line of the metadata file.
		Assert.Equal("Hope's escape", File.ReadAllLines(SnapshotsUtils.METADATA_INTERMEDIATE_FILE)[0]);
		// Slot 2 starts empty, so the event found after restoring must come from the snapshot.
		Assert.False(SaveLoadMgr.HasExistingProfileData(2));
		Assert.True(saveLoad.SaveSnapshotAsSlot(2, SnapshotsUtils.SNAPSHOT_INTERMEDIATE_FILE));
		Assert.Contains("Hope_Tased", SaveLoadMgr.DeserializePlayerSaveData(2).EventIDsTriggered);
	}
}
