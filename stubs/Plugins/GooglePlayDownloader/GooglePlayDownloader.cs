// Stand-in for the Google Play OBB downloader: the app runs with no expansion file, so there is no path to one.
public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return null;
	}
}
