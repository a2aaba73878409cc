using System;
using System.IO;
using Serialization;
using UnityEngine;
using PlatformVersioningSystem;

/// <summary>
/// The app-wide controller that outlives every scene: it loads and saves the app save data and
/// the game options, sets the quality up on start, tells the level loader when a level is in, and
/// takes the game back to the main menu.
/// </summary>
public class GlobalAppController : GlobalSingletonWrapper<GlobalAppController>
{
    public const string MAIN_MENU_SCENE = "MainMenu";
    private const string APP_SAVE_FILENAME = "App.save";
    private const string GAME_OPTIONS_FILENAME = "GameOptions.save";

    private static bool isShuttingDown;

    private AppSaveData _cachedAppSaveData;
    private GameOptionsSaveData _cachedGameOptionsSaveData;
    private LevelLoadMgr _levelLoadMgr;

    public static bool IsShuttingDown
    {
        get { return isShuttingDown; }
    }

    public bool HasCachedAppSaveData
    {
        get { return _cachedAppSaveData != null; }
    }

    public AppSaveData CachedAppSaveData
    {
        get { return _cachedAppSaveData; }
    }

    public bool HasCachedGameOptionsSaveData
    {
        get { return _cachedGameOptionsSaveData != null; }
    }

    public GameOptionsSaveData CachedGameOptionsSaveData
    {
        get { return _cachedGameOptionsSaveData; }
    }

    protected override string GetInstantiatedObjectName() { return "Global App Controller"; }

    protected override void Init()
    {
        isShuttingDown = false;
        _levelLoadMgr = new LevelLoadMgr();
        gameObject.AddComponent<ApplicationFocus>();
        if (GlobalSingletonWrapper<ActiveControlsManager>.Instance == null)
        {
            GlobalSingletonWrapper<ActiveControlsManager>.CreateInstance();
        }

        _cachedAppSaveData = Load<AppSaveData>(APP_SAVE_FILENAME) ?? new AppSaveData();
        LoadGameOptions();
        InitQuality();
    }

    /// <summary>
    /// The options saved on disk, or the defaults when there are none; cached for later reads.
    /// </summary>
    public GameOptionsSaveData LoadGameOptions()
    {
        if (_cachedGameOptionsSaveData == null)
        {
            _cachedGameOptionsSaveData = Load<GameOptionsSaveData>(GAME_OPTIONS_FILENAME) ?? new GameOptionsSaveData();
        }
        return _cachedGameOptionsSaveData;
    }

    /// <summary>
    /// Writes the cached options; with saveQualitySettings the quality categories are written too.
    /// </summary>
    public void SaveGameOptions(bool saveQualitySettings)
    {
        if (_cachedGameOptionsSaveData != null)
        {
            Save(_cachedGameOptionsSaveData, GAME_OPTIONS_FILENAME);
        }
        if (saveQualitySettings)
        {
            Quality.Categories.SaveToDisk();
        }
    }

    public void SaveAppSaveData()
    {
        if (_cachedAppSaveData != null)
        {
            Save(_cachedAppSaveData, APP_SAVE_FILENAME);
        }
    }

    public static void LaunchMainMenu()
    {
        LevelLoadMgr.LoadLevel_StandardFade(MAIN_MENU_SCENE);
    }

    /// <summary>
    /// Only desktop builds choose and keep a language of their own.
    /// </summary>
    public static bool SupportsSavingLanguage()
    {
        return BuildPlatformUtil.IsDesktopPlatform();
    }

    /// <summary>
    /// A saved choice wins; otherwise the defaults are detected for the platform.
    /// </summary>
    private void InitQuality()
    {
        if (Quality.Categories.FileCreated())
        {
            Quality.Categories.LoadSaved();
        }
        else if (BuildPlatformUtil.IsDesktopPlatform())
        {
            Quality.AutoDetection.LoadPCDefaults();
        }
        else if (BuildPlatformUtil.IsConsolePlatform())
        {
            Quality.AutoDetection.LoadConsoleDefaults();
        }
        else
        {
            GraphicsQuality graphicsQuality;
            Quality.EMemory memory;
            Quality.AutoDetection.DetectLegacyQuality(out graphicsQuality, out memory);
            GraphicsQualityUtil.ApplyToSettings(graphicsQuality,
                memory > Quality.EMemory._512MB ? Quality.ETextureSize.High : Quality.ETextureSize.Low,
                memory);
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        _levelLoadMgr.InformOfLevelWasLoaded(level);
    }

    private void OnApplicationQuit()
    {
        isShuttingDown = true;
        SaveAppSaveData();
    }

    private static string GetFilePath(string fileName)
    {
        return Path.Combine(SaveLoadUtils.SaveRootDir, fileName);
    }

    private static T Load<T>(string fileName) where T : class
    {
        string path = GetFilePath(fileName);
        if (ES2.Exists(path))
        {
            try
            {
                return UnitySerializer.Deserialize<T>(Convert.FromBase64String(ES2.Load<string>(path)));
            }
            catch (Exception ex)
            {
                Debug.LogError("[GlobalAppController] Failed to load " + path + ": " + ex.Message);
            }
        }
        return null;
    }

    private static void Save(object data, string fileName)
    {
        ES2.Save(Convert.ToBase64String(UnitySerializer.Serialize(data)), GetFilePath(fileName));
    }
}
