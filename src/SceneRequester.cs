using System.Collections.Generic;

/// <summary>
/// Asks the SceneMaster for exactly a set of scenes to be loaded and tells when they are. A null
/// set asks for no change; an empty set unloads what is loaded.
/// </summary>
public class SceneRequester
{
	private string[] requestedScenes;
	private bool waitingForSceneMaster;

	/// <summary>
	/// True when a load or unload was requested and has to be waited for.
	/// </summary>
	public bool RequestScenes(string[] scenes)
	{
		if (!RequiresLoadOrUnload(scenes))
		{
			return false;
		}
		requestedScenes = scenes;
		waitingForSceneMaster = true;
		SceneMaster.Instance.RequestOnlyTheseScenesLoaded(scenes, OnScenesLoaded);
		return true;
	}

	private void OnScenesLoaded()
	{
		waitingForSceneMaster = false;
	}

	/// <summary>
	/// Whether the set differs from the loaded scenes. Chapter scenes stay loaded whatever the set.
	/// </summary>
	public bool RequiresLoadOrUnload(string[] scenes)
	{
		if (scenes == null || SceneMaster.Instance == null)
		{
			return false;
		}
		SceneMaster sceneMaster = SceneMaster.Instance;
		for (int i = 0; i < scenes.Length; i++)
		{
			if (!sceneMaster.IsSceneInChaptersList(scenes[i]) && !sceneMaster.IsSceneRootLoaded(scenes[i]))
			{
				return true;
			}
		}
		List<string> loaded = sceneMaster.ListOfLoadedScenes();
		for (int i = 0; i < loaded.Count; i++)
		{
			if (!sceneMaster.IsSceneInChaptersList(loaded[i]) && !CamoArrayUtil.Contains(scenes, loaded[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True once the SceneMaster has finished the last request, or every requested scene is loaded.
	/// </summary>
	public bool DoneLoading()
	{
		if (!waitingForSceneMaster)
		{
			return true;
		}
		if (SceneMaster.Instance == null)
		{
			waitingForSceneMaster = false;
			return true;
		}
		for (int i = 0; i < requestedScenes.Length; i++)
		{
			if (!SceneMaster.Instance.IsSceneRootLoaded(requestedScenes[i]))
			{
				return false;
			}
		}
		return !SceneMaster.Instance.IsUnloading();
	}

	public static string[] ConvertToEmptyIfNull(string[] scenes)
	{
		return scenes ?? new string[0];
	}

	public static string[] ConvertToNullIfEmpty(string[] scenes)
	{
		return (scenes != null && scenes.Length == 0) ? null : scenes;
	}
}
