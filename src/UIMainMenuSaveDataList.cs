/*
 * Drives the list of save-slot buttons on the main menu. Each button mirrors the slot with the
 * same index in the menu's save data manager. Showing the page redraws the buttons, and the save
 * manager's post-reconcile event also triggers a redraw. A delete goes through a confirmation that
 * depends on the platform, and the slot index is kept in deleteNum until Delete runs.
 */
using UnityEngine;
using PlatformVersioningSystem;
public class UIMainMenuSaveDataList : UIMainMenuContentManager
{
	[SerializeField] private UIMainMenuLoadButton[] mainButtons;
	public UIMainMenuLoadButton[] MainButtons { get { return mainButtons; } }
	/// <summary>
	/// This field is static, so one value is shared by every instance of this page.
	/// </summary>
	public static int selectedSaveData = 0;


	private UIMainMenuSaveDataManager mainMenuSaveData;

	/// <summary>
	/// Holds the slot picked for deletion. It stays -1 until OpenDeleteConfirmationWindow sets it,
	/// and Delete reads it when the confirmation returns.
	/// </summary>
	public int deleteNum = -1;

	void Awake()
	{
		// This is cached in Awake, so the UIMainMenu singleton and its save data manager must
		// already exist when this object wakes.
		mainMenuSaveData = Singleton<UIMainMenu>.Instance.SaveDataManager;
	}

	void Start()
	{
		// The handler is added in Start and removed only in OnDestroy, so reconcile events reach
		// this list even while the page is hidden.
		SaveLoadMgr.OnPostReconcile += UpdateSaveScreen;
	}

	protected override void OnShow ()
	{
		UpdateSaveScreen(true);
		ShowAllButtons();
		SaveLoadMgr.CallPostReconcile();
	}

	protected override void OnHide ()
	{
		this.gameObject.SetActive (false);
	}

	public void CreateNewGameData(int num)
	{
		mainMenuSaveData.saveDatas[num].CreateNew();
		UpdateSaveScreen(true);
	}

	public void Delete()
	{
		Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_STORE_SELECT");

		// The slot is cleared in the platform save store first and then in the in-memory slot
		// data. Only after both steps are the buttons re-enabled and redrawn.
		SaveLoadMgr.DeleteUserSlotSaveData((uint)deleteNum);

		mainMenuSaveData.saveDatas[deleteNum].Delete();
		ShowAllButtons();
		UpdateSaveScreen(true);
	}

	public void ShowAllButtons()
	{
		for(int i = 0; i < mainButtons.Length; i++) 
		{
			mainButtons[i].GetComponent<Collider>().enabled = true;
		}
	}

	public void HideAllButtons()
	{
		for(int i = 0; i < mainButtons.Length; i++) 
		{
			mainButtons[i].GetComponent<Collider>().enabled = false;
		}
	}

	public void OpenDeleteConfirmationWindow(int num)
	{
		// The index is stored before any prompt opens, because the desktop, iOS and Android
		// confirmations call Delete later, and Delete reads it.
		deleteNum = num;

		Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_STORE_SELECT");

		// Desktop shows an in-game confirmation panel and iOS and Android show native alerts. Any
		// other platform deletes at once with no prompt.
		if (BuildPlatformUtil.IsDesktopPlatform())
		{
			Singleton<UIMainMenu>.Instance.DeleteSaveSlotConfirmationUI.gameObject.SetActive(true);
			Singleton<UIMainMenu>.Instance.DeleteSaveSlotConfirmationUI.RegisterCallback(Delete);
		}
		else if (BuildPlatformUtil.GetPlatform() == BuildPlatform.IOS)
		{
			// Yes goes through HandleDelete, which ignores the button text. No passes a null
			// handler, so no code in this class runs for it.
			EtceteraBridge.CallAppleAlert(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay58027012"), // Are you sure?
			                              HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuSaveDataList47032444"), // Delete the data in this slot?
			                              new AppleAlertButtonData[]{
											new AppleAlertButtonData(HardcodedLocalizedTextManager.getLocalizedString("iCloudPlayerPrefs47749156"), HandleDelete), // Yes
											new AppleAlertButtonData(HardcodedLocalizedTextManager.getLocalizedString("iCloudPlayerPrefs37300792"), null)}); // No
		}
		else if (BuildPlatformUtil.IsAndroidBasedPlatform())
		{
			DWAlertWrapper.ShowAlert	(
				obj =>	{
							// Only the positive answer deletes. Any other result leaves the slot
							// as it is.
							if(obj == DWAlertWrapper.ReturnValue.Positive)
								Delete();
						},
										 HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay58027012"), // Are you sure?
				 						 HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuSaveDataList47032444"), // Delete the data in this slot?
										 HardcodedLocalizedTextManager.getLocalizedString("iCloudPlayerPrefs47749156"), // Yes
										 HardcodedLocalizedTextManager.getLocalizedString("iCloudPlayerPrefs37300792"), // No
										 DWAlertWrapper.ALERT_BEHAVIOR.YES_NO);
		}
		else
		{
			Delete();
		}
	}


	private void HandleDelete(string buttonString)
	{
		Delete();
	}

	void OnDestroy()
	{
		SaveLoadMgr.OnPostReconcile -= UpdateSaveScreen;
	}

	/// <summary>
	/// Updates the save screen. This function is called everytime the save file order changes.
	/// </summary>
	private void UpdateSaveScreen(bool localFilesChanged=true)
	{
		if(localFilesChanged)
		{
			// Buttons map one to one onto user slots, so a wrong array length logs an error and
			// returns with every button left unchanged.
			if(mainMenuSaveData.saveDatas.Length != SaveLoadUtils.MaxUserSlots)
			{
				Debug.LogError(string.Format("[UIMainMenuSaveDataList] UpdateSaveScreen - save data array's length needs {0}.", SaveLoadUtils.MaxUserSlots));
				return;
			}

			for(int i = 0; i < mainButtons.Length; i++) 
		    {
				// Each button is first reset to its index and then given one state: progress for
				// an existing save, new game for an empty slot, or disabled when there are more
				// buttons than slots.
				mainButtons[i].SetInit(i);

				// Check slot data, and make sure it's not null.
				if(i < mainMenuSaveData.saveDatas.Length)
				{
					// If the save exists
					if(mainMenuSaveData.saveDatas[i].exists)
					{
						// Get data from save slot
						mainButtons[i].SetSaveSlotProgressData(mainMenuSaveData.saveDatas[i].progressEpisode1, mainMenuSaveData.saveDatas[i].progressEpisode2, mainMenuSaveData.saveDatas[i].progressEpisode3, mainMenuSaveData.saveDatas[i].progressEpisode4, mainMenuSaveData.saveDatas[i].progressEpisode5);
						// Only Easy difficulty counts as story mode. Every other difficulty passes
						// false to the icon.
						bool StoryMode = (mainMenuSaveData.saveDatas[i].currentDifficulty == Difficulty.Easy);
						mainButtons[i].SetStoryModeIconState(StoryMode);
					}
					else
					{
						// Put it into a new game mode
						mainButtons[i].SetSaveSlotAsNewGame();
					}
				}
				else
				{
					mainButtons[i].SetSaveSlotAsDisabled();
				}
		    }

		}

	}

}
