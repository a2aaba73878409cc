/*
 * Lets the player pick a screen resolution by stepping through a list, apply it, and revert
 * through a confirmation dialog. Awake builds the list of choices once and records which index is
 * in use. On platforms other than PS4, Start connects the buttons and Update fades the apply
 * button in whenever the shown choice differs from the applied one. Three indices carry the state:
 * the one shown, the one applied, and the one applied before, which RevertResolution goes back to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlatformVersioningSystem;

public class UIMainMenuResolutionDropdown : MonoBehaviour
{
    [SerializeField] private UILabel _selectedResolution;
    [SerializeField] private GenericUIClickButtonCallback _buttonPreviousResolution;
    [SerializeField] private GenericUIClickButtonCallback _buttonNextResolution;
    [SerializeField] private GenericUIClickButtonCallback _buttonSelectedResolution;
    [SerializeField] private GenericUIClickButtonCallback _buttonApplyChanges;
    [SerializeField] private UILabel _labelApplyChanges;
    [SerializeField] private UIMainMenuPopupResolutionDialog _resolutionConfirmationDialog;

    /// <summary>
    /// Ordered display strings such as "1920x1080". The string doubles as the key into
    /// _resolutionDictionary and as the text of _selectedResolution.
    /// </summary>
    private List<string> _resolutionStrings;

    private Dictionary<string, Resolution> _resolutionDictionary;

    private int _selectedResolutionIndex;
    private int _currentlyUsedResolutionIndex;
    private int _previouslyUsedResolutionIndex;

    private bool _showingApplyButton;

    private TweenAlpha _applyButtonTweenAlpha;

    public GenericUIClickButtonCallback PreviousResolutionButton { get { return _buttonPreviousResolution; } }
    public GenericUIClickButtonCallback NextResolutionButton { get { return _buttonNextResolution; } }
    public GenericUIClickButtonCallback ApplyChangesButton { get { return _buttonApplyChanges; } }
    public bool IsShowingApplyButton { get { return _showingApplyButton; } }

    /// <summary>
    /// Changes the displayed resolution back to what is currently set.
    /// This does not actually apply or remove any resolution, it only updates
    /// the display to what it should be.
    /// </summary>
    public void DiscardChanges()
    {
        // The difference always lands inside the list, so ChangeSelectedResolution reaches the
        // applied index exactly and does not wrap. For example, with 3 applied and 5 shown, the
        // difference is -2 and the result is 3.
        int difference = _currentlyUsedResolutionIndex - _selectedResolutionIndex;
        ChangeSelectedResolution(difference);
    }

    private void Awake()
    {
        _resolutionStrings = new List<string>();
        _resolutionDictionary = new Dictionary<string, Resolution>();

        List<Resolution> resolutions = new List<Resolution>(Screen.resolutions);

        Resolution currentResolution = new Resolution
        {
            width = Screen.width,
            height = Screen.height
        };

        // The current window size is added when it is not in the platform list, so the list always
        // holds the size in use.
        if (!resolutions.Exists(x => ScreenUtil.ResolutionUtil.ResolutionsAreEqualSize(x, currentResolution)))
        {
            resolutions.Add(currentResolution);
        }

        resolutions.Sort(new ScreenUtil.ResolutionComparer());

        foreach (Resolution resolution in resolutions)
        {
            // The current size passes this filter even when IsSupportedByGame rejects it.
            if (ScreenUtil.ResolutionUtil.IsSupportedByGame(resolution) ||
                ScreenUtil.ResolutionUtil.ResolutionsAreEqualSize(resolution, currentResolution))
            {
                string resolutionString = GetResolutionAsString(resolution.width, resolution.height);

                // Entries of the same size, such as refresh-rate variants, give the same string.
                // Only the first one in sorted order is kept.
                if (!_resolutionDictionary.ContainsKey(resolutionString))
                {
                    _resolutionDictionary.Add(resolutionString, resolution);
                    _resolutionStrings.Add(resolutionString);
                }
            }
        }

        _selectedResolution.text = GetResolutionAsString(currentResolution.width, currentResolution.height);
        _selectedResolutionIndex = _resolutionStrings.IndexOf(_selectedResolution.text);
        _currentlyUsedResolutionIndex = _selectedResolutionIndex;

        _applyButtonTweenAlpha = _buttonApplyChanges.GetComponent<TweenAlpha>();
    }

    private void Start()
    {
        // On PS4 no handlers are registered, and the apply button keeps the alpha it was given in
        // the scene.
        if ( BuildPlatformUtil.GetPlatform() != BuildPlatform.PS4 )
        {
            _buttonNextResolution.RegisterCallback(HandleNextButton);
            _buttonSelectedResolution.RegisterCallback(HandleNextButton);
            _buttonPreviousResolution.RegisterCallback(HandlePreviousButton);
            _buttonApplyChanges.RegisterCallback(HandleApplyButton);

            _labelApplyChanges.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuResolutionDropdown35990264");


            _showingApplyButton = false;
            // The apply button starts invisible. Update fades it in through the TweenAlpha once a
            // different resolution is selected.
            _buttonApplyChanges.GetComponent<UISprite>().alpha = 0.0f;
        }
    }

    private void Update()
    {
        if ( BuildPlatformUtil.GetPlatform() != BuildPlatform.PS4 )
        {
            if (_currentlyUsedResolutionIndex != _selectedResolutionIndex)
            {
                // The flag makes each fade play once per state change instead of restarting every
                // frame.
                if (!_showingApplyButton)
                {
                    _showingApplyButton = true;
                    _applyButtonTweenAlpha.PlayForward();
                }
            }
            else
            {
                if (_showingApplyButton)
                {
                    _showingApplyButton = false;
                    _applyButtonTweenAlpha.PlayReverse();
                }
            }
        }
    }

    private void ApplyResolutionValue()
    {
        // The resolution comes from the label text. If that string is not in the dictionary,
        // GetResolutionByID falls back to Screen.currentResolution.
        string resolutionString = _selectedResolution.text;
        Resolution resolution = GetResolutionByID(resolutionString);

        // The dialog is opened and given RevertResolution before the switch, so the player can
        // undo a mode that does not display well. The fullscreen setting is kept as it is.
        _resolutionConfirmationDialog.gameObject.SetActive(true);
        _resolutionConfirmationDialog.Initialize(RevertResolution);

        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        // The old index is kept for RevertResolution. After this, shown and applied are equal, so
        // Update hides the apply button.
        _previouslyUsedResolutionIndex = _currentlyUsedResolutionIndex;
        _currentlyUsedResolutionIndex = _selectedResolutionIndex;
    }

    private void RevertResolution()
    {
        int resolutionIndex = _previouslyUsedResolutionIndex;
        // Previous and applied swap. For example, previous 2 and applied 5 become applied 2 and
        // previous 5, so a second revert would return to 5.
        _previouslyUsedResolutionIndex = _currentlyUsedResolutionIndex;

        _selectedResolution.text = _resolutionStrings[resolutionIndex];
        _selectedResolutionIndex = resolutionIndex;
        _currentlyUsedResolutionIndex = resolutionIndex;

        Resolution resolution = GetResolutionByID(_selectedResolution.text);
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }

    private void ChangeSelectedResolution(int direction)
    {
        int tempIndex = _selectedResolutionIndex + direction;
        int newIndex = 0;

        // Wrapping happens only past either end, and it jumps to the other end instead of taking a
        // modulo. With 6 entries, index 5 plus 1 gives 0 and index 0 minus 1 gives 5. A step of -3
        // from index 1 also gives 5.
        if (tempIndex >= 0 && tempIndex <= _resolutionStrings.Count - 1)
            newIndex = tempIndex;
        else if (tempIndex < 0)
            newIndex = _resolutionStrings.Count - 1;
        else
            newIndex = 0;

        _selectedResolution.text = _resolutionStrings[newIndex];
        _selectedResolutionIndex = newIndex;
    }

    private void HandleNextButton()
    {
        ChangeSelectedResolution(1);
        PlaySelectionSound();
    }

    private void HandlePreviousButton()
    {
        ChangeSelectedResolution(-1);
        PlaySelectionSound();
    }

    private void HandleApplyButton()
    {
        Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_CHECKMARK");
        ApplyResolutionValue();
    }

    private void PlaySelectionSound()
    {
        Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_SFX");
    }

    private Resolution GetResolutionByID(string ID)
    {
        Resolution resolution;
        if (!_resolutionDictionary.TryGetValue(ID, out resolution))
        {
            resolution = Screen.currentResolution;
        }

        return resolution;
    }

    private static string GetResolutionAsString(int width, int height)
    {
        // The format must match the strings built in Awake, because lookups compare the exact
        // text.
        return width + "x" + height;
    }

}
