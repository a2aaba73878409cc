/*
 * Central entry point for scene changes. LoadLevel asks SceneAssetBundleLoader for the target's
 * bundles, saves or restores cached player data, blocks sleep and raises OnLevelLoad.
 * InformOfLevelWasLoaded is the matching after-load step: it allows sleep again and tells the
 * bundle loader the level arrived. Fade variants hand off to SceneLoadTransition, and the episode
 * intro path picks a scene from the current chapter and loads it through the save system.
 */
using UnityEngine;
using System;

public class LevelLoadMgr
{
    public struct SceneNameConsts
    {
        public struct EpisodeIntros
        {
            public const string CH1     = "m20_living_quarters_introCinematic_master";
            public const string CH2     = "m10_library_master_serial";
            public const string CH3     = "m30_reception_master_serial";
            public const string CH4     = "m40_forest_master_serial";
            public const string CH5     = "m50_intro_cin_master";
        }

        public struct PrinterPuzzle
        {
            public const string BLUEPRINT_PRINTER = "Prototype";
        }
    }


    private static SleepBlocker sleepBlocker = null;
    /// <summary>
    /// Created on first access, so the load and after-load paths share one SleepBlocker.
    /// </summary>
    private static SleepBlocker SleepBlocker
    {
        get
        {
            if (sleepBlocker == null)
            {
                sleepBlocker = new SleepBlocker();
            }

            return sleepBlocker;
        }
    }

    public static event Action OnLevelLoad;


    public void InformOfLevelWasLoaded(int level)
    {
        // Releases the block taken in LoadLevel.
        SleepBlocker.AllowSleep();

        // Unsilence audio if the level has been loaded without BIOCAM.
        if (BioCamManager.Instance == null)
        {
            BusSnapshotLogic.SetSilent(false);
        }


        SceneAssetBundleLoader.Instance.OnLevelWasLoaded();
    }


    /// <summary>
    /// Returns false without touching save data, sleep or the scene when bundle loading for
    /// sceneName cannot start.
    /// </summary>
    public static bool LoadLevel(
        string sceneName,
        bool reset = false)
    {
        // Start getting the resources that we need to load.
        bool loadingRunTimeAssets = SceneAssetBundleLoader.Instance.LoadAssetsForSceneTransition(sceneName);

        // If we are getting the assets we can then go.
        if (loadingRunTimeAssets)
        {
            // Save our checkpoint data so that we can
            // save it into the file when the new level is loaded.
            if (!reset && GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
            {
                // This is skipped on reset, because the reset branch below restores the previously
                // cached data instead of caching the current state.
                GlobalSingletonWrapper<SaveLoadMgr>.Instance.CachePlayerSaveData();
            }

            // Block sleep for a little bit in case it takes a while to
            //  really load everything.
            SleepBlocker.BlockSleep();

            Debug.Log("[LevelLoadMgr] Loading level '" + sceneName + "'...");
            Application.LoadLevel(sceneName);

            if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null && reset)
            {
                // Runs right after the LoadLevel call and only on reset, so a reset loads the last
                // cached data.
                GlobalSingletonWrapper<SaveLoadMgr>.Instance.LoadCachedPlayerSaveData();
            }

            if (OnLevelLoad != null)
            {
                // Raised only on the successful path, after LoadLevel has been called.
                OnLevelLoad.Invoke();
            }


            return true;
        }
        else
        {
            Debug.LogError("[LevelLoadMgr] Cannot load " + sceneName + " because the required asset bundles could not be loaded.");
        }
        return false;
    }

    public static bool ReloadCurrentLevel_Debug()
    {
        // Debug path that reloads by name. It requests no bundles, touches no save data, blocks no
        // sleep and raises no OnLevelLoad.
        Application.LoadLevel(Application.loadedLevelName);
        return true;
    }


    public static void LoadDebugLevelLoaderScene_Debug()
    {
    }

    #region Fade functions

    public static void LoadLevel_StandardFade(
        string sceneName,
        Action onFadeoutComplete = null)
    {
        // Fades through black, and onFadeoutComplete is passed straight to SceneLoadTransition.
        SceneLoadTransition.LoadScene_FadeOutFadeIn(sceneName, Color.black, 1f, 1f, onFadeoutComplete, true);
    }

    public static void LoadLevel_OnlyFadeIn(
        string sceneName)
    {
        SceneLoadTransition.LoadScene_FadeIn(sceneName, Color.black, 1f);
    }

    public static void LoadLevel_EpisodeIntro()
    {
        ProgressionDatabase.EChapter currentChapter = GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter;
        string episodeToLaunch = GetInitialScene(currentChapter);

        // GetInitialScene returns null for chapters without an intro scene, so nothing loads for
        // them.
        if (!string.IsNullOrEmpty(episodeToLaunch))
        {
            // One save reader, disposed by the using block, feeds first the episode preparation
            // and then the room load, in that order.
            using (ES2Reader reader = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveReader())
            {
                GlobalSingletonWrapper<SaveLoadMgr>.Instance.PrepForNewEpisode(currentChapter, reader);
                WorldStateSaveData.LoadRoom(episodeToLaunch, reader);
            }
        }
    }

    /// <summary>
    /// Maps CH1 to CH5 to their intro scene names; any other chapter gives null.
    /// </summary>
    private static string GetInitialScene(ProgressionDatabase.EChapter episodeToLaunch)
    {
        switch (episodeToLaunch)
        {
            case ProgressionDatabase.EChapter.CH1:
                return SceneNameConsts.EpisodeIntros.CH1;

            case ProgressionDatabase.EChapter.CH2:
                return SceneNameConsts.EpisodeIntros.CH2;

            case ProgressionDatabase.EChapter.CH3:
                return SceneNameConsts.EpisodeIntros.CH3;

            case ProgressionDatabase.EChapter.CH4:
                return SceneNameConsts.EpisodeIntros.CH4;

            case ProgressionDatabase.EChapter.CH5:
                return SceneNameConsts.EpisodeIntros.CH5;

            default:
                return null;
        }
    }

    #endregion
}
