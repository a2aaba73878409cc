/*
 * Runs the options menu screen with Gameplay, Audio/Video and Controls tabs, and lets a gamepad
 * move through it as well as the mouse. Awake maps each category to its UI root, hides rows not
 * meant for the current build platform and wires the tab buttons. OnShow loads the saved option
 * values into the elements and fades the panels in, blocking input until a fade finishes. Update
 * reads Rewired input to move a selection cursor kept in _currentSubMenu and _currentMenuItem, and
 * to drive toggles, sliders and dropdowns. Saving starts in PrepareToSaveOutChanges, which may ask
 * for a restart before calling SaveOutChanges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMainMenuOptionPC : UIMainMenuContentManager
{
    /// <summary>
    /// Keys of _submenuDictionary. The controls tab opens ControlPS4 on PS4 builds and Control
    /// everywhere else, so each of those two needs its own SubMenu entry.
    /// </summary>
    public enum Category
    {
        Gameplay = 0,
        AudioVideo = 1,
        Control = 2,
        ControlPS4 = 3
    }

    /// <summary>
    /// One row inside a tab. The item root is what gets hidden or checked for activity, and the
    /// widgets are what get recoloured when the row is selected or deselected.
    /// </summary>
    [System.Serializable]
    public class SubMenuItem
    {
        public GameObject item = null;
        public UIWidget[] widgets = null;

		/// <summary>
		/// Awake ANDs these flags with the current platform's flags and deactivates the row when
		/// the result is zero. The default keeps the row on both PC and PS4.
		/// </summary>
		[EnumFlags]
		public PlatformVersioningSystem.BuildPlatformFlags platforms = PlatformVersioningSystem.BuildPlatformFlags.PC | PlatformVersioningSystem.BuildPlatformFlags.PS4;
    }

    /// <summary>
    /// One tab: the category it answers to, its root object and the ordered rows that gamepad
    /// navigation walks by index.
    /// </summary>
    [System.Serializable]
    public class SubMenu
    {
        public Category category;
        public GameObject categoryUI;
        public UILabel[] categoryLabels;
        public SubMenuItem[] items;

        /// <summary>
        /// Awake sets this before it swaps in the gamepad size. Each label overwrites it in turn,
        /// so it ends up holding the size of the last label in categoryLabels.
        /// </summary>
        [HideInInspector]
        public int categoryLabelNonGamepadSize;

        /// <summary>
        /// Font size given to every category label when gamepad mode and a gamepad font are both
        /// active at Awake.
        /// </summary>
        public int categoryLabelGamepadSize = 30;
    }

    /// <summary>
    /// Sprite names written to UIButton.normalSprite to mark the active tab (ACTIVE) and the other
    /// tabs (INACTIVE).
    /// </summary>
    private const string SPRITE_BUTTON_ACTIVE = "line_bg_c";
    private const string SPRITE_BUTTON_INACTIVE = "line_bg";
    private static readonly Color COLOR_SELECTED = Color.white;
    /// <summary>
    /// Grey used for unselected rows in gamepad mode. COLOR_SELECTED (white) marks the row under
    /// the cursor.
    /// </summary>
    private static readonly Color COLOR_DESELECTED = new Color32(100, 100, 100, 255);
    /// <summary>
    /// Used both as the colour tween duration and as the two timing arguments of the repeating
    /// SelectX presses.
    /// </summary>
    private const float UI_TWEEN_SPEED = 0.2f;
    private const float SLIDER_CHANGE_SPEED = 0.625f;
        
    [SerializeField]
    private UIMainMenuBackButton _backButton = null;

    [SerializeField]
    private List<SubMenu> _subMenus = null;
    [SerializeField]
    private UIFont _gamepadMenuFont = null;
    [SerializeField]
    private FontStyle _gamepadMenuFontStyle = FontStyle.Bold;
    /// <summary>
    /// Holds the font of the first label that SetLabelGamepadFont changed. It is captured only
    /// once, while it is still null.
    /// </summary>
    private Object _nonGamepadMenuFont = null;

    [SerializeField]
    private float _fadeInTime;
   
    [SerializeField]
    private GenericUIClickButtonCallback _buttonGameplayTab;
    [SerializeField]
    private GenericUIClickButtonCallback _buttonAudioVideoTab;
    [SerializeField]
    private GenericUIClickButtonCallback _buttonControlsTab;

    [SerializeField]
    private UIMainMenuOptionsToggleElement _objectiveMarkerToggle;
    [SerializeField]
    private UIMainMenuOptionsToggleElement _developerCommentaryToggle;
    [SerializeField]
    private UILabel _devComDisclaimer;
    [SerializeField]
    private UIMainMenuOptionsSliderElement _cameraZoomSpeedSlider;
    [SerializeField]
    private UIMainMenuOptionsSliderElement _cameraPanSpeedSlider;
    [SerializeField]
    private UIMainMenuOptionsToggleElement _cameraYAxisToggle;
    [SerializeField]
    private UIMainMenuOptionsToggleElement _cameraXAxisToggle;
    [SerializeField]
    private UIMainMenuOptionsSliderElement _gammaSlider;
    [SerializeField]
    private UIMainMenuOptionsToggleElement _subtitlesToggle;
    [SerializeField]
    private UIMainMenuOptionsSliderElement _musicVolumeSlider;
    [SerializeField]
    private UIMainMenuOptionsSliderElement _soundVolumeSlider;

    [SerializeField]
    private UIMainMenuOptionsDropDownElement _languagesDropDown;
    
	[SerializeField]
	private UIMainMenuOptionsQualitySetting[] _qualitySettings;
	
    [SerializeField]
    private UIMainMenuOptionsButtonElement _safeAreaButton;

    [SerializeField]
    private UILabel _categoryLabel_GamePlay;
    [SerializeField]
    private UILabel _categoryLabel_Audio;
    [SerializeField]
    private UILabel _categoryLabel_Video;
    [SerializeField]
    private UILabel _categoryLabel_Controls;
    [SerializeField]
    private UILabel _resetToDefaultsLabel;

    [SerializeField]
    private UISprite _controlsSprite;

    [SerializeField]
    private UISprite _newDevComsBanner;

    [SerializeField]
    private GameObject _ps4SafeAreaCheckButton;
    [SerializeField]
    private UIMainMenuOptionsSafeArea _safeAreaScreen;

    /// <summary>
    /// Filled in Awake from _subMenus; ChangeContent looks up the root to activate here.
    /// </summary>
    private Dictionary<Category, GameObject> _submenuDictionary;
    /// <summary>
    /// Every option element that OnHide hides and the save path checks and saves, in the order they
    /// were added.
    /// </summary>
    private List<UIMainMenuOptionsElement> _listOfElements;
    private UIMainMenuCameraMotion _mainCamera;
    private UIButton _spriteGameplayButton;
    private UIButton _spriteAudioVideoButton;
    private UIButton _spriteControlsButton;

    /// <summary>
    /// Set again on each PrepareToSaveOutChanges call: true when any element reports a change that
    /// needs a restart.
    /// </summary>
    private bool _shouldShowRestartRequiredPrompt;

    /// <summary>
    /// Set true when the fade-in starts and cleared by EnableInput when an alpha tween finishes;
    /// while true, Update ignores gamepad input.
    /// </summary>
    private bool _preventInput = false;

    /// <summary>
    /// Assigned only when gamepad controls are active (in Start or on a switch to gamepad mode).
    /// Update reads it only after checking UsingGamepadControls.
    /// </summary>
    private Rewired.Player _input = null;
    [SerializeField]
    private float _selectionChangeThreshold = 0.3f;
    private Category _currentCategory = Category.Gameplay;
    /// <summary>
    /// Index into the current SubMenu's items of the row under the gamepad cursor. Each tab change
    /// resets it to 0.
    /// </summary>
    private int _currentMenuItem = 0;
    /// <summary>
    /// Index into _subMenus of the visible tab. It is kept in step with _currentCategory by
    /// ChangeContent and OnControlsModeChanged.
    /// </summary>
    private int _currentSubMenu = 0;

    /// <summary>
    /// While true, SelectY moves the highlight inside _dropdownList instead of moving between rows.
    /// Confirm keeps the new choice and Cancel restores _dropdownListInitialIndex.
    /// </summary>
    private bool _hasDropdownSelected = false;
    private UIPopupList _dropdownList = null;
    private int _dropdownListIndex = 0;
    private int _dropdownListInitialIndex = 0;

    /// <summary>
    /// Must run before any tab click or show. The dictionary, the cached tab buttons and
    /// _listOfElements built here are used everywhere else.
    /// </summary>
    private void Awake()
    {
        _submenuDictionary = new Dictionary<Category, GameObject>();
        _mainCamera = FindObjectOfType<UIMainMenuCameraMotion>();

        for (int i = 0; i < _subMenus.Count; i++)
        {
            SubMenu sub = _subMenus[i];
            // Dictionary.Add throws if two SubMenus share a category, so each category may appear
            // only once in _subMenus.
            _submenuDictionary.Add(sub.category, sub.categoryUI);

            // The gamepad font swap happens only when a gamepad font is assigned and gamepad mode
            // is on at Awake. Switching modes later does not redo or undo it.
            if (_gamepadMenuFont && InGameOptions.Instance.GamepadMode)
            {
                for (int j = 0; j < sub.categoryLabels.Length; j++)
                {
                    sub.categoryLabelNonGamepadSize = sub.categoryLabels[j].fontSize;
                    sub.categoryLabels[j].fontSize = sub.categoryLabelGamepadSize;
                    SetLabelGamepadFont(sub.categoryLabels[j]);
                }

                for (int j = 0; j < sub.items.Length; j++)
                {
                    var item = sub.items[j];
                    for (int k = 0; k < item.widgets.Length; k++)
                    {
                        // Only widgets that are UILabels get the gamepad font; sprites and other
                        // widgets in the row are skipped.
                        var label = item.widgets[k] as UILabel;
                        if (!label)
                        {
                            continue;
                        }

                        SetLabelGamepadFont(label);
                    }
                }
            }
        }

		var platformFlags = PlatformVersioningSystem.BuildPlatformUtil.GetAsFlags(PlatformVersioningSystem.BuildPlatformUtil.GetPlatform());
		for(int m = 0; m < _subMenus.Count; ++m)
		{
			for(int n = 0; n < _subMenus[m].items.Length; ++n)
			{
				// Example: a row flagged only PS4 on a PC build gives PS4 & PC == 0, so the row is
				// deactivated. ChangeSelectedItemInTab later skips it because it is not active in
				// the hierarchy.
				if((_subMenus[m].items[n].platforms & platformFlags) == 0)
				{
					_subMenus[m].items[n].item.gameObject.SetActive(false);
				}
			}
		}
		
        // The UIButtons are cached so SwitchButtonSprites can set normalSprite on all three tabs.
        _spriteGameplayButton = _buttonGameplayTab.GetComponent<UIButton>();
        _spriteAudioVideoButton = _buttonAudioVideoTab.GetComponent<UIButton>();
        _spriteControlsButton = _buttonControlsTab.GetComponent<UIButton>();

        // Each tab gets two callbacks: one switches the visible content, the other marks that
        // tab's sprite as active.
        _buttonGameplayTab.RegisterCallback<Category>(ChangeContent, Category.Gameplay);
        _buttonGameplayTab.RegisterCallback<UIButton>(SwitchButtonSprites, _spriteGameplayButton);
        _buttonAudioVideoTab.RegisterCallback<Category>(ChangeContent, Category.AudioVideo);
        _buttonAudioVideoTab.RegisterCallback<UIButton>(SwitchButtonSprites, _spriteAudioVideoButton);

        // PS4 builds send the controls tab to the ControlPS4 page; other builds send it to
        // Control.
        if(PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() == PlatformVersioningSystem.BuildPlatform.PS4)
        {
            _buttonControlsTab.RegisterCallback<Category>(ChangeContent, Category.ControlPS4);
        }
        else
        {
            _buttonControlsTab.RegisterCallback<Category>(ChangeContent, Category.Control);
        }

        _buttonControlsTab.RegisterCallback<UIButton>(SwitchButtonSprites, _spriteControlsButton);
		
		// An empty array lets the loops below and in OnShow run zero times instead of
		// dereferencing null.
		if(_qualitySettings == null)
		{
			_qualitySettings = new UIMainMenuOptionsQualitySetting[0];
		}

        // The safe area button is not in this list, so it takes no part in hiding, restart checks
        // or saving.
        _listOfElements = new List<UIMainMenuOptionsElement>();
        _listOfElements.Add(_objectiveMarkerToggle);
        _listOfElements.Add(_developerCommentaryToggle);
        _listOfElements.Add(_cameraZoomSpeedSlider);
        _listOfElements.Add(_cameraPanSpeedSlider);
        _listOfElements.Add(_cameraYAxisToggle);
        _listOfElements.Add(_cameraXAxisToggle);
        _listOfElements.Add(_subtitlesToggle);
        _listOfElements.Add(_musicVolumeSlider);
        _listOfElements.Add(_soundVolumeSlider);
        _listOfElements.Add(_gammaSlider);

        // Only add the drop down element if it is required.
        if (GlobalAppController.SupportsSavingLanguage())
        {
            _listOfElements.Add(_languagesDropDown);
        }
   
        for (int i = 0; i < _qualitySettings.Length; ++i)
        {
            _listOfElements.Add(_qualitySettings[i]);
        }
       
        // PS4 shows the gamepad icon on the controls tab and the safe-area check button; other
        // platforms show the control icon and hide that button.
        if (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() == PlatformVersioningSystem.BuildPlatform.PS4)
        {
            _controlsSprite.spriteName = "icon_gamepad";

            if(_ps4SafeAreaCheckButton != null)
            {
                _ps4SafeAreaCheckButton.SetActive(true);
            }
        }
        else
        {
            _controlsSprite.spriteName = "icon_control";
            if(_ps4SafeAreaCheckButton != null)
            {
                _ps4SafeAreaCheckButton.SetActive(false);
            }
        }

        // Resizes the sprite to match the newly assigned sprite image.
        _controlsSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Sets the localized tab captions and, if gamepad controls are active, resets the cursor and
    /// dropdown state. It then subscribes to control-mode changes; OnDestroy removes that
    /// subscription.
    /// </summary>
    private void Start()
    {
        _categoryLabel_Audio.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC35998348");
        _categoryLabel_Controls.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC16118778");
        _categoryLabel_GamePlay.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC76500800");
        _categoryLabel_Video.text =  HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC18576076");
        _resetToDefaultsLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC79521240");

        if (GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls())
        {
            _input = RewiredWrapper.Hope;

            _currentMenuItem = 0;
            _currentSubMenu = 0;

            if (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() == PlatformVersioningSystem.BuildPlatform.PS4)
            {
                // On PS4 any popup list that is still referenced is deactivated before the
                // reference is dropped.
                if (_dropdownList != null && _dropdownList.gameObject != null)
                {
                    _dropdownList.gameObject.SetActive(false);
                }
            }

            _dropdownList = null;
            _dropdownListIndex = 0;
            _hasDropdownSelected = false;
        }

        GlobalSingletonWrapper<ActiveControlsManager>.Instance.OnControlsModeChanged += OnControlsModeChanged;
    }

    private void OnDestroy()
    {
        if (GlobalSingletonWrapper<ActiveControlsManager>.Instance != null)
        {
            GlobalSingletonWrapper<ActiveControlsManager>.Instance.OnControlsModeChanged -= OnControlsModeChanged;
        }
    }

    /// <summary>
    /// Only a switch to gamepad mode is handled. The cursor goes to row 0 of the visible tab. If
    /// more than one categoryUI were active, the last one in _subMenus would win.
    /// </summary>
    private void OnControlsModeChanged(ActiveControlsManager.ControlsMode mode)
    {
        if (mode == ActiveControlsManager.ControlsMode.Gamepad)
        {
            _input = RewiredWrapper.Hope;

            _currentMenuItem = 0;
            for (int i = 0; i < _subMenus.Count; i++)
            {
                if (_subMenus[i].categoryUI.activeSelf)
                {
                    _currentSubMenu = i;
                    _currentCategory = _subMenus[i].category;
                }
            }

            _dropdownList = null;
            _dropdownListIndex = 0;
            _hasDropdownSelected = false;
        }
    }

    /// <summary>
    /// ChangeContent runs first so the Gameplay tab is visible and the cursor state is reset. The
    /// panels are then set to alpha 0 so WaitThenShowContents can fade them in. If no saved options
    /// exist, the elements are not initialized.
    /// </summary>
    protected override void OnShow()
    {
        _mainCamera.MotionZoomInOption(hideDuration);

        ChangeContent(Category.Gameplay);
        SwitchButtonSprites(_spriteGameplayButton);

        UIPanel[] childPanels = GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < childPanels.Length; ++i)
        {
            childPanels[i].alpha = 0;
        }

        StartCoroutine(WaitThenShowContents());

        GameOptionsSaveData gameOptions = UIMainMenuOptionsManager.GetGameOptionsData();
        if (gameOptions != null)
        {
            _objectiveMarkerToggle.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC94720112"));
            _objectiveMarkerToggle.InitializeValue(gameOptions.IsDestinationMarkerOn, UIMainMenuOptionsManager.SetObjectiveMarkerState);
            _developerCommentaryToggle.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions74404744"));
            _developerCommentaryToggle.InitializeValue(gameOptions.IsDevCommentaryIconsOn, UIMainMenuOptionsManager.SetDeveloperCommentaryState);

            // The disclaimer label is shown for any current language other than English and hidden
            // for English.
            if (LocalizationManager.GetCurrentLanguage() != LocalizationManager.Languages.English)
            {
                _devComDisclaimer.gameObject.SetActive(true);
                _devComDisclaimer.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC73468168", "English Only");
            }
            else
            {
                _devComDisclaimer.gameObject.SetActive(false);
            }
			
            _cameraZoomSpeedSlider.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC45165796"));
            _cameraZoomSpeedSlider.InitializeValue(gameOptions.CameraZoomSensitivity, UIMainMenuOptionsManager.SetCameraZoomSpeed);
            _cameraPanSpeedSlider.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC60458272"));
            _cameraPanSpeedSlider.InitializeValue(gameOptions.CameraRotationSpeed, UIMainMenuOptionsManager.SetCameraPanSpeed);
            _cameraYAxisToggle.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions38819616"));
            _cameraYAxisToggle.InitializeValue(gameOptions.IsYAxisInvertOn, UIMainMenuOptionsManager.SetCameraYAxisInvertState);
            _cameraXAxisToggle.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions34562124"));
            _cameraXAxisToggle.InitializeValue(gameOptions.IsXAxisInvertOn, UIMainMenuOptionsManager.SetCameraXAxisInvertState);

            _subtitlesToggle.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions29220942"));
            _subtitlesToggle.InitializeValue(gameOptions.IsSubtitlesOn, UIMainMenuOptionsManager.SetSubtitlesEnableState);
            _musicVolumeSlider.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions49901800"));
            _musicVolumeSlider.InitializeValue(gameOptions.MusicVolume, UIMainMenuOptionsManager.SetMusicVolume);
            _soundVolumeSlider.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptions78735520"));
            _soundVolumeSlider.InitializeValue(gameOptions.SfxVolume, UIMainMenuOptionsManager.SetSoundVolume);
            _gammaSlider.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuOptionPC52627392"));
            // Gamma is passed as its normalized value, unlike the other sliders, which receive
            // their stored value directly.
            _gammaSlider.InitializeValue(gameOptions.Gamma.NormalizedValue, UIMainMenuOptionsManager.SetGamma);
            _safeAreaButton.InitializeText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenu92836032"), HardcodedLocalizedTextManager.getLocalizedString("UIMainMenu44979292"));
            
            if(_languagesDropDown != null)
            {
                if(GlobalAppController.SupportsSavingLanguage())
                {
                     LanguageDropDownInitializer.Initialize(_languagesDropDown);
                }
                else
                {
                    // We were not able to save the language we would like to at launch of the game. 
                    // Hide the option as we cannot select a language to save. 
                    _languagesDropDown.transform.parent.gameObject.SetActive(false);
                }
            }

			// Gives each quality setting the next category whose ShouldSerialize is true, in
			// order. Example: with All = [A yes, B no, C yes] and two settings, the first advance
			// lands on index 0 (A) and the second skips B and lands on index 2 (C). If the
			// categories run out, the remaining settings are not initialized.
			int qualityCategory = -1;
			for(int i = 0; i < _qualitySettings.Length; ++i)
			{
				do
				{
					++qualityCategory;
				}
				while(qualityCategory < Quality.Categories.All.Length && Quality.Categories.All[qualityCategory].ShouldSerialize == false);

				if(qualityCategory < Quality.Categories.All.Length)
				{
					_qualitySettings[i].Initialize(Quality.Categories.All[qualityCategory]);
				}
			}
        }
    }

    /// <summary>
    /// Saves the label's current font into _nonGamepadMenuFont the first time only. It then applies
    /// the gamepad font and style, marks the label changed so it redraws, and resizes it to its
    /// content.
    /// </summary>
    private void SetLabelGamepadFont(UILabel label)
    {
        if (_nonGamepadMenuFont == null)
        {
            _nonGamepadMenuFont = label.ambigiousFont;
        }
        label.ambigiousFont = _gamepadMenuFont;
        label.fontStyle = _gamepadMenuFontStyle;
        label.MarkAsChanged();
        label.MakePixelPerfect();
    }

    /// <summary>
    /// Loops until timer.Iterate returns false, started with showDuration. It then blocks input,
    /// fades every child panel from 0 to 1 over _fadeInTime, and lets EnableInput run when each
    /// fade finishes, so input opens after the first tween completes.
    /// </summary>
    private IEnumerator WaitThenShowContents()
    {
        RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
        timer.StartTimer(showDuration);
        while (timer.Iterate()) yield return null;

        _preventInput = true;

        UIPanel[] childPanels = GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < childPanels.Length; ++i)
        {
            childPanels[i].alpha = 0;
            TweenAlpha alpha = TweenAlpha.Begin(childPanels[i].gameObject, _fadeInTime, 1f);
            alpha.AddOnFinished(EnableInput);
        }

        // In gamepad mode every row in every tab is greyed at once, with no tween, so that only
        // the current row is highlighted after the fade.
        if (InGameOptions.Instance.GamepadMode)
        {
            for (int iMenu = 0; iMenu < _subMenus.Count; iMenu++)
            {
                for (int iItem = 0; iItem < _subMenus[iMenu].items.Length; iItem++)
                {
                    DeselectItem(_subMenus[iMenu], iItem, true);
                }
            }

            SelectCurrentItem();
        }
    }

    private void EnableInput()
    {
        _preventInput = false;
    }

    /// <summary>
    /// The category must have an entry in _submenuDictionary, because the returned root is
    /// activated without a null check.
    /// </summary>
    private void ChangeContent(Category newCategory)
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            // The old row is greyed before the indices change. After the indices change,
            // DeselectCurrentItem would point at the new tab instead.
            DeselectCurrentItem(true);

            _currentCategory = newCategory;
            _currentMenuItem = 0;

            GameObject gameObject = GetUIObjectByCategory(newCategory);
            gameObject.SetActive(true);

            // The new root is activated first and every other root is deactivated; the matching
            // index becomes _currentSubMenu.
            for (int i = 0; i < _subMenus.Count; i++)
            {
                if (_subMenus[i].categoryUI == gameObject)
                {
                    _currentSubMenu = i;
                }
                else
                {
                    _subMenus[i].categoryUI.SetActive(false);
                }
            }

            SelectCurrentItem();
        }
        else
        {
            _currentCategory = newCategory;
            _currentMenuItem = 0;
            GameObject gameObject = GetUIObjectByCategory(newCategory);
            // Mouse path: every root is deactivated, including the new one, and the new root is
            // then activated, so exactly that one ends up visible. No row highlighting is done
            // here.
            for (int i = 0; i < _subMenus.Count; i++)
            {
                if (_subMenus[i].categoryUI == gameObject)
                {
                    _currentSubMenu = i;
                }
                _subMenus[i].categoryUI.SetActive(false);
            }
            gameObject.SetActive(true);
        }

        Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_TAB_PC");
    }

    /// <summary>
    /// Resets all three tabs to the inactive sprite and then marks the one given. Passing a button
    /// that is not one of the three still leaves all three inactive.
    /// </summary>
    private void SwitchButtonSprites(UIButton newActiveButton)
    {
        _spriteGameplayButton.normalSprite = SPRITE_BUTTON_INACTIVE;
        _spriteAudioVideoButton.normalSprite = SPRITE_BUTTON_INACTIVE;
        _spriteControlsButton.normalSprite = SPRITE_BUTTON_INACTIVE;

        newActiveButton.normalSprite = SPRITE_BUTTON_ACTIVE;
    }

    /// <summary>
    /// ORs HasChangesRequiringRestart across all elements. Example: if only the quality element
    /// reports true, the flag becomes true and the restart prompt opens with SaveOutChanges as its
    /// callback. Otherwise SaveOutChanges runs at once with its default false.
    /// </summary>
    public void PrepareToSaveOutChanges()
    {
        _shouldShowRestartRequiredPrompt = false;
        if (_listOfElements != null)
        {
            for (int i = 0; i < _listOfElements.Count; ++i)
            {
                if (_listOfElements[i] != null)
                {
                    _shouldShowRestartRequiredPrompt |= _listOfElements[i].HasChangesRequiringRestart();
                }
            }
        }

        if (_shouldShowRestartRequiredPrompt)
        {
            Singleton<UIMainMenu>.Instance.LaunchUI_SettingsRestartRequiredPrompt(SaveOutChanges);
        }
        else
        {
            SaveOutChanges();
        }
    }

    /// <summary>
    /// When includeChangesRequiringRestart is false, elements that report restart-requiring changes
    /// are left unsaved and only the others write out. The quality categories are then applied and
    /// the game options are saved.
    /// </summary>
    private void SaveOutChanges(bool includeChangesRequiringRestart = false)
    {
        for (int i = 0; i < _listOfElements.Count; ++i)
        {
            if (_listOfElements[i] != null)
            {
                if (includeChangesRequiringRestart)
                {
                    _listOfElements[i].SaveOutOptions();
                }
                else if (_listOfElements[i].HasChangesRequiringRestart() == false)
                {
                    _listOfElements[i].SaveOutOptions();
                }
            }
        }

		Quality.Categories.Apply(true);
	
        GlobalSingletonWrapper<GlobalAppController>.Instance.SaveGameOptions(true);
    }

    /// <summary>
    /// Hides each element, returns the camera to its non-options view and deactivates this screen's
    /// object.
    /// </summary>
    protected override void OnHide()
    {
        if (_listOfElements != null)
        {
            for (int i = 0; i < _listOfElements.Count; ++i)
            {
                if (_listOfElements[i] != null)
                {
                    _listOfElements[i].Hide();
                }
            }
        }

        _mainCamera.RemapAspectRatio();
        _mainCamera.MotionZoomOut(hideDuration);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null when the category has no entry, because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    private GameObject GetUIObjectByCategory(Category newCategory)
    {
        GameObject objectToReturn;
        _submenuDictionary.TryGetValue(newCategory, out objectToReturn);
        return objectToReturn;
    }

    public void OnRestoreDefaultsButtonClick()
    {
        Singleton<UIMainMenu>.Instance.LaunchUI_RestoreConfirmation();
    }

    public void OnCheckSafeAreaButtonClick()
    {
        _safeAreaScreen.Show();
    }

    /// <summary>
    /// Gamepad input is passed up while the fade-in is running, or while an active resolution popup
    /// or the safe-area screen is open. The popup is searched under this object's parent, so a
    /// parent must exist.
    /// </summary>
    private bool ShouldRelinquishInput()
    {
        if (_preventInput) return true;

        UIMainMenuPopupResolutionDialog popup = transform.parent.GetComponentInChildren<UIMainMenuPopupResolutionDialog>();
        return ((popup != null) && popup.gameObject.activeSelf) ||
                ((_safeAreaScreen != null) && _safeAreaScreen.gameObject.activeSelf);
    }

    /// <summary>
    /// Plays the hover sound every time, even when called with immediate set. Callers must pass an
    /// index inside menu.items.
    /// </summary>
    private void SelectItem(SubMenu menu, int index, bool immediate = false)
    {
        if (menu != null)
        {
            Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_HOVER");

            // When immediate is set, the colours are written directly. Otherwise a colour tween of
            // UI_TWEEN_SPEED seconds is started on each widget.
            var widgets = menu.items[index].widgets;
            if (immediate)
            {
                for (int i = 0; i < widgets.Length; i++)
                {
                    widgets[i].color = COLOR_SELECTED;
                }
            }
            else
            {
                for (int i = 0; i < widgets.Length; i++)
                    TweenColor.Begin(widgets[i].gameObject, UI_TWEEN_SPEED, COLOR_SELECTED);
            }
        }
    }

    /// <summary>
    /// Does nothing when the current tab has no rows or the cursor is past its end.
    /// </summary>
    private void SelectCurrentItem(bool immediate = false)
    {
        SubMenu subMenu = _subMenus[_currentSubMenu];
        if (subMenu.items != null && subMenu.items.Length > 0 && subMenu.items.Length > _currentMenuItem)
        {
            SelectItem(subMenu, _currentMenuItem, immediate);
        }
    }

    /// <summary>
    /// Mirror of SelectItem that turns widgets grey, but it plays no sound.
    /// </summary>
    private void DeselectItem(SubMenu menu, int index, bool immediate = false)
    {
        if (menu != null)
        {
            var widgets = menu.items[index].widgets;
            if (immediate)
            {
                for (int i = 0; i < widgets.Length; i++)
                {
                    widgets[i].color = COLOR_DESELECTED;
                }
            }
            else
            {
                for (int i = 0; i < widgets.Length; i++)
                    TweenColor.Begin(widgets[i].gameObject, UI_TWEEN_SPEED, COLOR_DESELECTED);
            }
        }
    }

    private void DeselectCurrentItem(bool immediate = false)
    {
        SubMenu subMenu = _subMenus[_currentSubMenu];
        if (subMenu.items != null && subMenu.items.Length > 0 && subMenu.items.Length > _currentMenuItem)
        {
            DeselectItem(subMenu, _currentMenuItem, immediate);
        }
    }

    /// <summary>
    /// Moves the cursor to nextItem. Inactive rows are skipped by recursing one step further in the
    /// same direction, judged against the unchanged _currentMenuItem. Example: from row 2, asking
    /// for 3 when 3 is hidden tries 4. Running past either end returns with the selection
    /// unchanged.
    /// </summary>
    private void ChangeSelectedItemInTab(int nextItem)
    {
        SubMenu subMenu = _subMenus[_currentSubMenu];
        if (subMenu == null || subMenu.items == null || nextItem < 0 || nextItem >= subMenu.items.Length)
        {
            return;
        }

        if (!subMenu.items[nextItem].item.activeInHierarchy)
        {
            ChangeSelectedItemInTab(nextItem + ((nextItem > _currentMenuItem) ? 1 : -1));
            return;
        }

        DeselectCurrentItem();

        _currentMenuItem = nextItem;
        SelectCurrentItem();
    }
	
    /// <summary>
    /// Handles gamepad input only. Only one action is taken per frame, checked in this order:
    /// Cancel, tab switch, vertical move, horizontal adjust, Confirm.
    /// </summary>
    private void Update()
    {
        if (GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls() == false || ShouldRelinquishInput()) return;
        
        if (_input.GetButtonDown("Cancel"))
        {
            SubMenu subMenu = _subMenus[_currentSubMenu];
            // A tab with no rows has no current object, so the resolution-dropdown check is
            // skipped.
            GameObject gameObject = subMenu.items.Length == 0 ? null : subMenu.items[_currentMenuItem].item;
            var resolutionDropdown = gameObject == null ? null : gameObject.GetComponentInChildren<UIMainMenuResolutionDropdown>();
            // Cancel first undoes an open popup list by restoring the index it had when opened.
            // Next it discards pending resolution changes, and only otherwise does it trigger the
            // back button.
            if (_hasDropdownSelected) {
                _hasDropdownSelected = false;
                _dropdownList.SelectItem(_dropdownListInitialIndex, true);
                _dropdownList.Close();
                _dropdownList = null;
            } else if (resolutionDropdown != null && resolutionDropdown.IsShowingApplyButton) {
                resolutionDropdown.DiscardChanges();
            } else {
                // MonoBehaviour.Invoke calls the method named OnClick on that component by name,
                // with no delay.
                _backButton.Invoke("OnClick", 0);
            }
        }
        else if (_input.GetButtonDown("OptionPrevTab"))
        {
            // There is no previous tab before Gameplay and no next tab after Controls, so those
            // presses do nothing.
            switch (_currentCategory)
            {
                case Category.AudioVideo:
                    if (_buttonGameplayTab != null) _buttonGameplayTab.Invoke("OnClick", 0);
                    break;
                case Category.Control:
                case Category.ControlPS4:
                    if (_buttonAudioVideoTab != null) _buttonAudioVideoTab.Invoke("OnClick", 0);
                    break;
                default:
                    break;
            }
        }
        else if (_input.GetButtonDown("OptionNextTab"))
        {
            switch (_currentCategory)
            {
                case Category.Gameplay:
                    if (_buttonAudioVideoTab != null) _buttonAudioVideoTab.Invoke("OnClick", 0);
                    break;
                case Category.AudioVideo:
                    if (_buttonControlsTab != null) _buttonControlsTab.Invoke("OnClick", 0);
                    break;
                default:
                    break;
            }
        }
        else if (_input.RepeatingButtonPressEx("SelectY"))
        {
            if (_hasDropdownSelected) {
                int next = _dropdownListIndex - 1;
                if (_dropdownList.SelectItem(next, false)) {
                    _dropdownListIndex = next;
                }
            } else {
                ChangeSelectedItemInTab(_currentMenuItem - 1);
            }
        }
        else if (_input.RepeatingNegativeButtonPressEx("SelectY"))
        {
            if (_hasDropdownSelected) {
                int next = _dropdownListIndex + 1;
                if (_dropdownList.SelectItem(next, false)) {
                    _dropdownListIndex = next;
                }
            } else {
                ChangeSelectedItemInTab(_currentMenuItem + 1);
            }
        }
        else if (_input.RepeatingButtonPressEx("SelectX", UI_TWEEN_SPEED, UI_TWEEN_SPEED))
        {
            if (_subMenus[_currentSubMenu].items.Length == 0)
            {
                return;
            }

            GameObject gameObject = _subMenus[_currentSubMenu].items[_currentMenuItem].item;
            // A row is treated as at most one kind of control, checked in the order toggle,
            // slider, resolution dropdown.
            UIMainMenuToggle toggle = gameObject.GetComponentInChildren<UIMainMenuToggle>();
            UISlider slider = gameObject.GetComponentInChildren<UISlider>();
            UIMainMenuResolutionDropdown dropdown = gameObject.GetComponentInChildren<UIMainMenuResolutionDropdown>();
            if (toggle != null)
            {
                if (!toggle.isChecked)
                {
                    toggle.isChecked = true;
                    toggle.StartAnimation();
                }
            }
            else if (slider != null)
            {
                slider.value = slider.value + .04f;
                Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_SFX");
            }
            else if (dropdown != null && dropdown.NextResolutionButton != null)
            {
                dropdown.NextResolutionButton.Invoke("OnClick", 0);
            }
        }
        else if (_input.RepeatingNegativeButtonPressEx("SelectX", UI_TWEEN_SPEED, UI_TWEEN_SPEED))
        {
            if (_subMenus[_currentSubMenu].items.Length == 0)
            {
                return;
            }

            GameObject gameObject = _subMenus[_currentSubMenu].items[_currentMenuItem].item;
            UIMainMenuToggle toggle = gameObject.GetComponentInChildren<UIMainMenuToggle>();
            UISlider slider = gameObject.GetComponentInChildren<UISlider>();
            UIMainMenuResolutionDropdown dropdown = gameObject.GetComponentInChildren<UIMainMenuResolutionDropdown>();
            if (toggle != null)
            {
                if (toggle.isChecked)
                {
                    toggle.isChecked = false;
                    toggle.StartAnimation();
                }
            }
            else if (slider != null)
            {
                slider.value = slider.value - .04f;
                Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_SFX");
            }
            else if (dropdown != null && dropdown.PreviousResolutionButton != null)
            {
                dropdown.PreviousResolutionButton.Invoke("OnClick", 0);
            }
        }
        else if (_input.GetButtonDown("Confirm"))
        {
            SubMenu subMenu = _subMenus[_currentSubMenu];
            if (subMenu.items.Length == 0)
            {
                return;
            }

            GameObject gameObject = subMenu.items[_currentMenuItem].item;

            // Confirm on an open popup closes it and keeps the highlighted entry, unlike Cancel,
            // which restores the initial one.
            if (_hasDropdownSelected) {
                _hasDropdownSelected = false;
                _dropdownList.Close();
                _dropdownList = null;
            } else {
                bool hasActed = false;

                // This checks UIMainMenuOptionsToggleElement, while the horizontal handlers check
                // UIMainMenuToggle. Confirm flips the value in either direction.
                var toggle = gameObject.GetComponentInChildren<UIMainMenuOptionsToggleElement>();
                if (toggle != null && toggle.Toggle != null)
                {
                    hasActed = true;
                    toggle.Toggle.isChecked = !toggle.Toggle.isChecked;
                    toggle.Toggle.StartAnimation();
                }

                bool foundDropDown = false;

                if (!hasActed)
                {
                    var dropDown = gameObject.GetComponentInChildren<UIMainMenuOptionsDropDownElement>();
                    if (dropDown != null && dropDown.PopupList != null)
                    {
                        foundDropDown = true;

                        // Opening a popup records its current selected index, so that Cancel can
                        // restore it and SelectY can step from it.
                        _hasDropdownSelected = true;
                        _dropdownList = dropDown.PopupList;
                        _dropdownListInitialIndex = _dropdownList.selectedIndex;
                        _dropdownListIndex = _dropdownListInitialIndex;
                        _dropdownList.SelectItem(_dropdownListIndex, true);
                    }
                }

                // If the row is neither a toggle nor a popup, Confirm applies pending resolution
                // changes when the apply button is showing, and also clicks any option button
                // element in the row.
                if (!hasActed && !foundDropDown)
                {
                    var dropDown = gameObject.GetComponentInChildren<UIMainMenuResolutionDropdown>();
                    if (dropDown != null && dropDown.IsShowingApplyButton)
                    {
                        if (dropDown.ApplyChangesButton != null) dropDown.ApplyChangesButton.Invoke("OnClick", 0);
                    }

                    var button = gameObject.GetComponentInChildren<UIMainMenuOptionsButtonElement>();
                    if (button != null)
                    {
                        if (button.button != null) button.button.Invoke("OnClick", 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after every Update, including tween updates, so each material's _ColorTint in the
    /// visible tab matches its widget's colour for this frame.
    /// </summary>
    private void LateUpdate()
    {
        if(InGameOptions.Instance.GamepadMode)
        {
            SubMenu subMenu = _subMenus[_currentSubMenu];

            for (int iItem = 0; iItem < subMenu.items.Length; iItem++)
            {
                foreach (UIWidget widget in subMenu.items[iItem].widgets)
                {
                    if (widget.material != null && widget.material.HasProperty("_ColorTint"))
                    {
                        widget.material.SetColor("_ColorTint", widget.color);
                    }
                }
            }
        }
    }
}
