using UnityEngine;

/// <summary>
/// The first scene's boot. Awake brings up the global managers and moves old saves to the
/// current format; once AudioInitializer has the audio up, ContinueStart spawns the main menu
/// and plays the intro logos, whose end calls InitializeMainMenu.
/// </summary>
public class IntroSpawner : MonoBehaviour
{
	private static IntroSpawner instance;

	[SerializeField] private GameObject _mainMenuPrefab = null;

	private UIMainMenu _mainMenu;

	public static IntroSpawner Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;

		if (GlobalSingletonWrapper<GlobalAppController>.Instance == null)
		{
			GlobalSingletonWrapper<GlobalAppController>.CreateInstance();
		}

		// ProgressionMgr's Init creates the ProgressionDatabase and the SaveLoadMgr.
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance == null)
		{
			GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
		}

		SaveLoadMgr.AttemptToConvertAllSaveDatas_V1_to_V2();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Called by AudioInitializer once the audio is initialized: the saved volumes, dropped while
	/// the audio was down, are applied now.
	/// </summary>
	public void ContinueStart()
	{
		UserVolumeControl.SyncAll();

		if (Singleton<UIMainMenu>.Instance == null && _mainMenuPrefab != null)
		{
			Instantiate(_mainMenuPrefab);
		}
		_mainMenu = Singleton<UIMainMenu>.Instance;

		SetUserSaveData(false);

		if (_mainMenu != null)
		{
			_mainMenu.LaunchUI_IntroSplashLogos();
		}
	}

	/// <summary>
	/// The intro logos are over: the main menu opens on its index page.
	/// </summary>
	public void InitializeMainMenu()
	{
		if (_mainMenu != null)
		{
			_mainMenu.ChangeContent(UIMainMenu.Content.Index);
		}
	}

	/// <summary>
	/// Selects the slot played last, when none is selected yet, and loads its profile data; the
	/// main menu reads the slots again when the files on disk have changed.
	/// </summary>
	public void SetUserSaveData(bool localFilesChanged)
	{
		SaveLoadMgr saveLoadMgr = GlobalSingletonWrapper<SaveLoadMgr>.Instance;
		AppSaveData appSaveData = GlobalSingletonWrapper<GlobalAppController>.Instance.CachedAppSaveData;
		if (!saveLoadMgr.IsUserSlotSelected()
			&& appSaveData.LastPlayedUserSlot >= 0
			&& SaveLoadMgr.IsUserSlotIndexValid((uint)appSaveData.LastPlayedUserSlot))
		{
			saveLoadMgr.SelectUserSlot((uint)appSaveData.LastPlayedUserSlot, false);
			saveLoadMgr.RefreshSaveStateForMainMenu();
		}

		if (_mainMenu != null)
		{
			_mainMenu.SaveDataManager.Refresh(localFilesChanged);
		}
	}
}
