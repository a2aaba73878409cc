/*
 * Finds each page's manager in the inspector list by its Content value, drives it with "Hide" and
 * "Show" messages, and keeps the shown page in currentContent. backContents records where each
 * page was opened from, and the back button reads it through GetBackContent. The remaining methods
 * activate the popups, loading card and input blocker held here, create the save-data manager on
 * first read and play cues from the main menu's cue sheet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu: it switches between its pages, one shown at a time, remembers where each page
/// was opened from for its back button, and opens the menu's popups.
/// </summary>
public class UIMainMenu : Singleton<UIMainMenu>
{
    private const string MainMenuAudioCueSheet = "UI_MAIN_MENU";

    public enum Content
    {
        Index,
        ProfileSelect,
        ChapterSelect,
        SoundtrackStore,
        SocialMenu,
        GooglePlaySubMenu,
        Options,
        SeasonPassUpsell
    }

    [Serializable]
    public class ContentPage
    {
        public Content content;
        public UIMainMenuContentManager manager;
    }

    [SerializeField]
    private ContentPage[] pages = new ContentPage[0];
    [SerializeField]
    private UIIntroScreens introScreens = null;
    [SerializeField]
    private UIMainMenuDifficultySelectWindow difficultySelectWindow = null;
    [SerializeField]
    private UIMainMenuPopupSettingsRestartPrompt settingsRestartPrompt = null;
    [SerializeField]
    private UIPopupConfirmation restoreConfirmation = null;
    [SerializeField]
    private GameObject loadingCard = null;
    [SerializeField]
    private GameObject inputBlocker3D = null;
    [SerializeField]
    private GenericUIClickButtonCallback deleteSaveSlotConfirmationUI = null;
    [SerializeField]
    private UIMainMenuSaveDataWarningWindow episode4WarningUI = null;

    /// <summary>
    /// ChangeContent reads this to find the page to hide, so it must name the page actually shown.
    /// </summary>
    public Content currentContent = Content.Index;

    public event Action ContentChanged;

    /// <summary>
    /// Key is the page opened, value the page it was opened from; a page opened from several places
    /// keeps the latest one.
    /// </summary>
    private readonly Dictionary<Content, Content> backContents = new Dictionary<Content, Content>();
    private UIMainMenuSaveDataManager saveDataManager;

    public UIMainMenuSaveDataManager SaveDataManager
    {
        get
        {
            // Created on first read, so OnDestroyCustom detaches Refresh only when a manager
            // exists.
            if (saveDataManager == null)
            {
                saveDataManager = new UIMainMenuSaveDataManager();
            }
            return saveDataManager;
        }
    }

    public GenericUIClickButtonCallback DeleteSaveSlotConfirmationUI
    {
        get { return deleteSaveSlotConfirmationUI; }
    }

    public UIMainMenuSaveDataWarningWindow Episode4WarningUI
    {
        get { return episode4WarningUI; }
    }

    protected override void OnDestroyCustom()
    {
        if (saveDataManager != null)
        {
            SaveLoadMgr.OnPostReconcile -= saveDataManager.Refresh;
        }
    }

    /// <summary>
    /// Hides the page shown and shows the new one. Going back to the page this one was opened from
    /// keeps that page's own way back.
    /// </summary>
    public void ChangeContent(Content content)
    {
        UIMainMenuContentManager current = GetPage(currentContent);
        // A page whose object is inactive is not sent Hide.
        if (current != null && current.gameObject.activeSelf)
        {
            current.SendMessage("Hide");
        }

        // Example: Index opens Options, so Options maps back to Index; Options opens
        // SoundtrackStore, which maps back to Options. Going back to Options stores nothing,
        // because SoundtrackStore's back is Options, so Options still leads to Index. Reopening
        // the shown page stores nothing either.
        if (content != currentContent && GetBackContent(currentContent) != content)
        {
            backContents[content] = currentContent;
        }
        // Updated before Show is sent and ContentChanged is raised, so both already see the new
        // page.
        currentContent = content;

        UIMainMenuContentManager next = GetPage(content);
        // A page missing from the list is still recorded as current.
        if (next != null)
        {
            next.gameObject.SetActive(true);
            next.SendMessage("Show");
        }

        if (ContentChanged != null)
        {
            ContentChanged();
        }
    }

    /// <summary>
    /// The page the given page was opened from; the index page when it was never opened.
    /// </summary>
    public Content GetBackContent(Content content)
    {
        Content back;
        // Pages never opened, Index included, lead back to Index.
        return backContents.TryGetValue(content, out back) ? back : Content.Index;
    }

    public void ChangeContentToSeasonPassUpsell(string reasonSentToUpsellScreen)
    {
        // The reason is stored only when the upsell page's manager is a UIMainMenuBundle.
        UIMainMenuBundle bundle = GetPage(Content.SeasonPassUpsell) as UIMainMenuBundle;
        if (bundle != null)
        {
            bundle.ReasonSentToBundleScreen = reasonSentToUpsellScreen;
        }
        ChangeContent(Content.SeasonPassUpsell);
    }

    public void SetUserSlot(uint slotIndex)
    {
        // The slot is stored as an int in UIMainMenuSaveDataList and also selected in the save
        // manager.
        UIMainMenuSaveDataList.selectedSaveData = (int)slotIndex;
        GlobalSingletonWrapper<SaveLoadMgr>.Instance.SelectUserSlot(slotIndex);
    }

    /// <summary>
    /// Play on Android: the saved games are brought in line with the cloud before the slots show.
    /// </summary>
    public void SnapshotPlay()
    {
        SaveLoadMgr.CallPostReconcile();
        ChangeContent(Content.ProfileSelect);
        PlaySoundEffect("UI_MAINMENU_CHECKMARK");
    }

    public AudioCuePlayer PlaySoundEffect(string audioCue)
    {
        // Every cue comes from the main menu's cue sheet and plays at the origin with the
        // AlwaysContinue speed match.
        return AudioCuePlayer.PlayAudioCue(MainMenuAudioCueSheet, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    public void LaunchUI_IntroSplashLogos()
    {
        if (introScreens != null)
        {
            introScreens.gameObject.SetActive(true);
            introScreens.LaunchLogoScreens();
        }
    }

    public void LaunchUI_DifficultySelect(Action<UIMainMenuDifficultySelectWindow.ButtonType> onButtonClick)
    {
        if (difficultySelectWindow != null)
        {
            difficultySelectWindow.Show(onButtonClick);
        }
    }

    public void LaunchUI_SettingsRestartRequiredPrompt(Action<bool> saveFunction)
    {
        if (settingsRestartPrompt != null)
        {
            settingsRestartPrompt.gameObject.SetActive(true);
            settingsRestartPrompt.Initialize(saveFunction);
        }
    }

    /// <summary>
    /// Asks before the options go back to their defaults; the options page then shows them again.
    /// </summary>
    public void LaunchUI_RestoreConfirmation()
    {
        if (restoreConfirmation == null)
        {
            return;
        }

        restoreConfirmation.gameObject.SetActive(true);
        // Callbacks are set again on each opening.
        restoreConfirmation.SetButtonCallbacks(HandleRestoreDefaults, HandleCloseRestoreConfirmation);
    }

    private void HandleRestoreDefaults()
    {
        UIMainMenuOptionsManager.RestoreDefaults();
        // The popup hides first; ChangeContent(Options) then hides and re-shows the options page
        // when it is already current, so the restored values are shown.
        HandleCloseRestoreConfirmation();
        ChangeContent(Content.Options);
    }

    private void HandleCloseRestoreConfirmation()
    {
        restoreConfirmation.gameObject.SetActive(false);
    }

    public void LaunchUI_LoadingCard(bool show)
    {
        if (loadingCard != null)
        {
            loadingCard.SetActive(show);
        }
    }

    public void ActivateInputBlocker3D(bool activate)
    {
        if (inputBlocker3D != null)
        {
            inputBlocker3D.SetActive(activate);
        }
    }

    private UIMainMenuContentManager GetPage(Content content)
    {
        // The first entry with this content wins; null when none matches.
        for (int i = 0; i < pages.Length; ++i)
        {
            if (pages[i].content == content)
            {
                return pages[i].manager;
            }
        }
        return null;
    }
}
