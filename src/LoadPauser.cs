public static class LoadPauser
{
	/// <summary>
	/// Pause network mode until the loading completes.
	/// </summary>
	public static void PauseUntilLoadingCompletes()
	{
		// Pauses only when both singletons exist, so the callback is never registered without a
		// pause to release, and no pause is left with nothing to release it.
		if (SceneMaster.Instance != null && NetworkMode.Instance != null)
		{
			NetworkMode.Instance.RequestExternalPause(true);
			SceneMaster.Instance.RegisterSceneLoadFinishedCallback(OnSceneLoadFinish);
		}
	}

	/// <summary>
	/// Called when a scene load completes.
	/// </summary>
	/// <param name="dgaf"></param>
	public static void OnSceneLoadFinish(string dgaf)
	{
		if (SceneMaster.Instance != null)
		{
			// Unregisters itself so later scene loads don't lift a pause that is requested
			// afterwards.
			SceneMaster.Instance.RemoveSceneLoadFinishedCallback(OnSceneLoadFinish);
		}
		if (NetworkMode.Instance != null)
		{
			NetworkMode.Instance.RequestExternalPause(false);
		}
	}
}
