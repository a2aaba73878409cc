// Stand-in for Amazon GameCircle's Whispersync client: the game data is kept on the device only, with no cloud to sync with.
using System;

public static class AGSWhispersyncClient
{
	static readonly AGSGameDataMap s_GameData = new AGSGameDataMap();

	public static event Action OnFirstSynchronizeEvent;
	public static event Action OnNewCloudDataEvent;
	public static event Action OnDataUploadedToCloudEvent;

	public static AGSGameDataMap GetGameData()
	{
		return s_GameData;
	}

	public static void Synchronize()
	{
	}
}
