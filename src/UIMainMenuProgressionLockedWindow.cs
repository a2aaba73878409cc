/*
 * Shows a localized confirmation window for a locked progression chapter. Start caches the input
 * player, registers the window's own handlers on both buttons and fills the labels. Initialize
 * registers a caller-supplied close callback on both buttons and records the chapter. Okay
 * restores an archived save chosen by chapter, clears the first-time-app flag, saves app data,
 * refreshes the main-menu save state and hides the window. Cancel, or a gamepad Cancel press, only
 * hides the window.
 */
using UnityEngine;

public class UIMainMenuProgressionLockedWindow : MonoBehaviour
{
	// buttons
	[SerializeField] GenericUIClickButtonCallback okayButton;
	[SerializeField] GenericUIClickButtonCallback cancelButton;
	
	// input
	Rewired.Player input;
	
	// UI lables
	[SerializeField] UILabel titleText;
	[SerializeField] UILabel bodyText;
	[SerializeField] UILabel okayButtonText;
	[SerializeField] UILabel cancelButtonText;
	
	#region Private Variables
	ProgressionDatabase.EChapter progressionDbEpisodeID = ProgressionDatabase.EChapter.Unknown;
	#endregion
	
	// callback functions
	void Start()
	{
		//cache inputs
		input = RewiredWrapper.Hope;
		
		okayButton.RegisterCallback(HandleOkayButtonClick);
		cancelButton.RegisterCallback(HandleCancelButtonClicked);
		
		titleText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreDataManager56359740");
		bodyText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuProgressionLockedWindow2162933");
		okayButtonText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisode4BacktrackingWarning65801412");
		cancelButtonText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions64366992");
	}

	
	public void Initialize(System.Action windowCloseCallback, ProgressionDatabase.EChapter chapterID)
	{
		okayButton.RegisterCallback(windowCloseCallback);
		cancelButton.RegisterCallback(windowCloseCallback);
		
		progressionDbEpisodeID = chapterID;
	}
	
	#region Update Notes
	// TT 3391 - Gamepad control for Episode Confirmation Menu.
	void Update()
	{
		// pressing back on the selected controller closes the confirmation window
		if( GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls() && input != null && input.GetButtonDown("Cancel"))
		{
			// Sends OnClick to the cancel button's object so its click handling runs just as it
			// does for a pointer click.
			cancelButton.SendMessage("OnClick");
		}
	}
	#endregion
	
	void HandleOkayButtonClick()
	{ 
	
		// Each chapter maps to the archive of the episode before it; for example, CH3 restores the
		// EP2 archive. Unknown and any unlisted chapter skip the restore and go straight to the
		// flag and save steps.
		switch (progressionDbEpisodeID)
		{
		case ProgressionDatabase.EChapter.CH2: 
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.RestoreArchivedSave_EP1GoldenPathMinimal(); 
			break;
		case ProgressionDatabase.EChapter.CH3: 
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.RestoreArchivedSave_EP2GoldenPathMinimal(); 
			break;
		case ProgressionDatabase.EChapter.CH4: 
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.RestoreArchivedSave_EP3GoldenPathMinimal(); 
			break;
		case ProgressionDatabase.EChapter.CH5: 
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.RestoreArchivedSave_EP4GoldenPathMinimal(); 
			break;
		default: break;
		}
		
		GlobalSingletonWrapper<GlobalAppController>.Instance.CachedAppSaveData.IsFirstTimeUsingApp = false;
		GlobalSingletonWrapper<GlobalAppController>.Instance.SaveAppSaveData();
		
		GlobalSingletonWrapper<SaveLoadMgr>.Instance.RefreshSaveStateForMainMenu();
		IntroSpawner.Instance.SetUserSaveData(true);
		
		// close window.
		this.gameObject.SetActive(false);
	}
	
	void HandleCancelButtonClicked()
	{
		// close window.
		this.gameObject.SetActive(false);
	}
}
