/*
 * One save slot button on the profile select screen. A slot shows either its progress, as an
 * average percentage with the origami graph and a delete button, or a new game label. isNewgame
 * decides what a click does: an existing slot opens chapter select for its id. A new slot gets a
 * difficulty, picked in a selection window on mobile or set to Normal on desktop and console, and
 * its save data is created.
 */
using UnityEngine;

public class UIMainMenuLoadButton : MonoBehaviour
{
    #region Public Fields
    #endregion

    #region Public Methods
    #endregion

    #region Private Fields
    /// <summary>
    /// Save slot index set through SetInit; it indexes saveDatas, identifies the slot to
    /// SaveLoadMgr and SetUserSlot, and is read by the delete button.
    /// </summary>
    [HideInInspector]
    public int id;
    [SerializeField]
    private UIMainMenuOrigamiGraph origamiGraph = null;
    [SerializeField]
    private UIMainMenuProfileSelectStoryModeButton storyModeIcon = null;
    [SerializeField]
    private UISprite _selectionSprite = null;

    /// <summary>
    /// Starts true and is switched by the two SetSaveSlot methods; OnClick branches on it.
    /// </summary>
    private bool isNewgame = true;
    #endregion

    #region Private Methods
    #endregion

    #region Public Methods
    public void SetInit(int id)
    {
        this.id = id;
    }

    /// <summary>
    /// Clears the console hover highlight so a slot does not reappear highlighted.
    /// </summary>
    private void OnDisable()
    {
        if(_selectionSprite != null)
        {
            _selectionSprite.alpha = 0.0f;
        }
    }

    /// <summary>
    /// The highlight is used only on console platforms; elsewhere hovering has no visible effect.
    /// </summary>
    private void OnHover(bool isHovering)
    {
        if(PlatformVersioningSystem.BuildPlatformUtil.IsConsolePlatform() == true)
        {
            if(_selectionSprite != null)
            {
                _selectionSprite.alpha = (isHovering == true) ? 0.05f : 0.0f;
            }
        }
    }

    /// <summary>
    /// The label shows the mean of the five values times 100; for example, 1, 0.5, 0, 0, 0 gives
    /// 1.5 × 100 / 5 = 30, shown as 30.0%. The child paths under Normal must exist, since FindChild
    /// results are used without null checks.
    /// </summary>
    public void SetSaveSlotProgressData(float progress1, float progress2, float progress3, float progress4, float progress5)
    {
        isNewgame = false;

        transform.FindChild("Normal").gameObject.SetActive(true);
        transform.FindChild("Normal/Label Percent").gameObject.SetActive(true);
        float f = ((((progress1 + progress2) + progress3) + progress4) + progress5) * 100f / 5f;
        transform.FindChild("Normal/Label Percent").gameObject.GetComponent<UIMainMenuZappingText>().mainText = string.Format("{0:f1}%", (object)f);
        transform.FindChild("Normal/Label Percent").gameObject.GetComponent<UIMainMenuZappingText>().StartZappingEffect();
        transform.FindChild("Normal/Label NewGame").gameObject.SetActive(false);
        transform.FindChild("Normal/Button Delete").gameObject.SetActive(true);
        transform.FindChild("Normal/Button Delete").GetComponent<UIMainMenuSpriteTurnOn>().Show();

        origamiGraph.gameObject.SetActive(true);
        this.origamiGraph.SetLoadGame(progress1, progress2, progress3, progress4, progress5);
    }

    /// <summary>
    /// Restores the new game look: the graph is activated, zeroed and hidden again, and the story
    /// mode icon is turned off.
    /// </summary>
    public void SetSaveSlotAsNewGame()
    {
        isNewgame = true;

        transform.FindChild("Normal").gameObject.SetActive(true);
        transform.FindChild("Normal/Label Percent").gameObject.SetActive(false);
        transform.FindChild("Normal/Label NewGame").gameObject.SetActive(true);
        transform.FindChild("Normal/Label NewGame").gameObject.GetComponent<UIMainMenuZappingText>().StartZappingEffect();
        transform.FindChild("Normal/Button Delete").gameObject.SetActive(false);
        transform.FindChild("Normal/Label NewGame").GetComponent<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuLoadButton76174032"), true);
        origamiGraph.gameObject.SetActive(true);
        origamiGraph.SetLoadGame(0, 0, 0, 0, 0);
        origamiGraph.gameObject.SetActive(false);
        SetStoryModeIconState(false);
    }

    public void SetSaveSlotAsDisabled()
    {
        origamiGraph.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void SetSaveSlotAsStoryMode()
    {
        SetStoryModeIconState(true);
        SetSaveSlotDifficultyHelper(Difficulty.Easy);
    }

    private void SetSaveSlotAsNormalMode()
    {
        SetStoryModeIconState(false);
        SetSaveSlotDifficultyHelper(Difficulty.Normal);
    }

    /// <summary>
    /// Creates fresh save data for this slot with the chosen difficulty and records it on the
    /// slot's entry. The cast to DifficultySetting relies on the two enums sharing numeric values.
    /// </summary>
    private void SetSaveSlotDifficultyHelper(Difficulty difficulty)
    {
        GlobalSingletonWrapper<SaveLoadMgr>.Instance.CreateNewUserSaveData((uint)id, difficulty);
        InGameOptions.Instance.SetDifficulty(((DifficultySetting)difficulty));
        UIMainMenu.Instance.SaveDataManager.saveDatas[id].currentDifficulty = difficulty;
    }

    public void SetStoryModeIconState(bool newState)
    {
        if (storyModeIcon != null)
        {
            storyModeIcon.gameObject.SetActive(newState);

            if (storyModeIcon.StoryModeLabelText != null)
            {
                storyModeIcon.StoryModeLabelText.gameObject.SetActive(newState);
            }
        }
    }

    /// <summary>
    /// A new game slot does nothing on a platform that is neither mobile, desktop nor console.
    /// </summary>
    private void OnClick()
    {
        if (isNewgame)
        {
            if (PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform() == true)
            {
                SpawnDifficultySelectionUI();
            }
            else if
                (
                    (PlatformVersioningSystem.BuildPlatformUtil.IsDesktopPlatform() == true) ||
                    (PlatformVersioningSystem.BuildPlatformUtil.IsConsolePlatform() == true)
                )
            {
                SetSaveSlotAsNormalMode();
                CreateNewGame();
            }
        }
        else
        {
            UIMainMenu.Instance.ChangeContent(UIMainMenu.Content.ChapterSelect);
            UIMainMenu.Instance.SetUserSlot((uint)id);
        }
    }

    public void SpawnDifficultySelectionUI()
    {
        UIMainMenu.Instance.LaunchUI_DifficultySelect(HandleDifficultySelectButtonClick);
    }

    /// <summary>
    /// Close restores the new game look and stops there. On a first app run, the user slot is set,
    /// and the menu goes to chapter select if the season pass is owned, otherwise to the upsell
    /// with chapter select as its close target. Other runs go straight to chapter select.
    /// </summary>
    public void HandleDifficultySelectButtonClick(UIMainMenuDifficultySelectWindow.ButtonType buttonType)
    {
        switch (buttonType)
        {
            case UIMainMenuDifficultySelectWindow.ButtonType.Close:
                {
                    // Set the save slot back to new game state because the player
                    // chose to go back.
                    SetSaveSlotAsNewGame();
                }
                break;
            case UIMainMenuDifficultySelectWindow.ButtonType.NormalMode:
                {
                    SetSaveSlotAsNormalMode();
                }
                break;
            case UIMainMenuDifficultySelectWindow.ButtonType.StoryMode:
                {
                    SetSaveSlotAsStoryMode();
                }
                break;
        }

        if (buttonType != UIMainMenuDifficultySelectWindow.ButtonType.Close)
        {
            if
                (
                    (GlobalSingletonWrapper<GlobalAppController>.Instance.HasCachedAppSaveData == true) &&
                    (GlobalSingletonWrapper<GlobalAppController>.Instance.CachedAppSaveData.IsFirstTimeUsingApp == true)
                )
            {
                // Activate slot when direct purchase will send the player back here.
                UIMainMenu.Instance.SetUserSlot((uint)id);

                if (PlatformIndependentStoreManager.SeasonPassIsPurchased == true)
                {
                    UIMainMenu.Instance.ChangeContent(UIMainMenu.Content.ChapterSelect);
                }
                else
                {
                    UIMainMenuBundle.closeButtonContent = UIMainMenu.Content.ChapterSelect;
                    string upsellScreenAnalyticsHierarchy = AnalyticsManager.GetAnalyticsStringFromHierarchy
                    (
                        "Upsell",
                        "FirstTimePlaying"
                    );
                    UIMainMenu.Instance.ChangeContentToSeasonPassUpsell(upsellScreenAnalyticsHierarchy);
                }
            }
            else
            {
                UIMainMenu.Instance.ChangeContent(UIMainMenu.Content.ChapterSelect);
            }
        }
        return;
    }

    /// <summary>
    /// A UIMainMenuSaveDataList must be in the scene; the lookup result is used without a null
    /// check.
    /// </summary>
    private void CreateNewGame()
    {
        UIMainMenuSaveDataList saveList = FindObjectOfType(typeof(UIMainMenuSaveDataList)) as UIMainMenuSaveDataList;
        saveList.CreateNewGameData(id);
        UIMainMenu.Instance.PlaySoundEffect("UI_MAINMENU_CREDITS_ENTER");
    }
    #endregion
}
