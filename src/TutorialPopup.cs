/*
 * Shows a single on-screen tutorial popup whose text comes from a localized string. Inline tokens
 * such as "[Jump]" in that text are turned into controller button graphics, a d-pad image or a
 * left-stick image. DisplayTutorial fills the label, activates the object and disables the
 * Gameplay, GameplayBio, Map and Menu input maps. Activating the object requests a time pause
 * through OnEnable, and any current phone call is suspended. HideTutorial undoes all of this.
 * HideBecausePause undoes everything except the input maps, and it runs when the pause button is
 * pressed or the pause menu is showing. Access goes through the lazily created Instance singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class TutorialPopup : MonoBehaviour
{
    /// <summary>
    /// Each value selects one localization key in SetupText, and the caller's fallback text is used
    /// when that key has no translation.
    /// </summary>
    public enum Tutorials
    {
        COVER,
        AUTOSWITCH,
        OMNI,
        OMNIMENU,
        ITEMS,
        GUARDS,
        RUN,
        LOCK,
        WEAPONS,
        COSTUMES
    }

    /// <summary>
    /// These are left-anchor offsets for buttonGroup: -175 leaves room for two icons and an arrow,
    /// -75 for one icon. TEXT_SIZE is the wrapped label width used for long text.
    /// </summary>
    private const int DUAL_SIZE = -175;
    private const int SINGLE_SIZE = -75;
    private const int TEXT_SIZE = 450;

    private bool isDisplayed;
    private float totalTime;
    private Player hope;
    /// <summary>
    /// requestPauseTime is tied to the object's active state through OnEnable and OnDisable.
    /// requestPausePhoneCall exists only while a phone call is suspended and is null otherwise.
    /// </summary>
    private SafeRequester requestPauseTime;
    private SafeRequester requestPausePhoneCall;
    private static TutorialPopup instance;

    [SerializeField]
    private UILabel textContent;
    [SerializeField]
    private UISprite textBox;
    [SerializeField]
    private UIGamepadButton[] buttonGraphics;
    [SerializeField]
    private GameObject dpad;
    [SerializeField]
    private GameObject lStick;
    [SerializeField]
    private GameObject arrow;
    [SerializeField]
    private UIWidget buttonGroup;
    [SerializeField]
    private UIGamepadButton gamepadButton;

    private UIPanel nguiPanel;

    public bool IsDisplayed
    {
        get { return isDisplayed; }
    }

    public static TutorialPopup Instance
    {
        get
        {
            if (instance == null)
            {
                // The first access loads the prefab from Resources, parents it under the network
                // bar's UI root and deactivates it, so no time pause is requested until
                // DisplayTutorial activates it.
                instance = (Instantiate(Resources.Load("UI/Tutorial/Tutorial")) as GameObject).GetComponent<TutorialPopup>();
                UINetworkBar.Instance.ParentToUI(instance.transform);
                instance.gameObject.SetActive(false);
            }

            return instance;
        }
    }

    /// <summary>
    /// DisplayTutorial and HideBecausePause toggle gameObject, so gameplay time stays paused for
    /// exactly as long as the popup object is active.
    /// </summary>
    void OnEnable()
    {
        if (requestPauseTime == null)
        {
            requestPauseTime = new SafeRequester(TimeManager.RequestPause);
        }
        requestPauseTime.Request();
    }

    void OnDisable()
    {
        if (requestPauseTime != null)
        {
            requestPauseTime.Release();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Start runs on the first activation, which comes after DisplayTutorial has already run
        // SetupText. Checking isDisplayed keeps a d-pad or stick image that SetupText just turned
        // on from being hidden again.
        if (!isDisplayed)
        {
            dpad.SetActive(false);
            lStick.SetActive(false);
        }
        nguiPanel = GetComponent<UIPanel>();

        // In the SCEJ region the dismiss prompt shows the Cancel action, matching the Cancel
        // button that Update listens for in that region.
        if (RegionVersioningSystem.RegionVersionInstance.GetRegion() == RegionVersioningSystem.BuildRegion.SCEJ &&
            gamepadButton != null)
        {
            gamepadButton.ActionName = "Cancel";
            gamepadButton.Poke();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Pausing hides the popup through HideBecausePause, which leaves the four input maps
        // disabled; only HideTutorial turns them back on.
        if (RewiredWrapper.Hope.GetButtonDown("Pause"))
        {
            HideBecausePause();
        }

        if (RewiredWrapper.Hope != null)
        {
            // The dismiss button is Cancel in the SCEJ region and Confirm everywhere else.
            if (RewiredWrapper.Hope.GetButtonDown(RegionVersioningSystem.RegionVersionInstance.GetRegion() == RegionVersioningSystem.BuildRegion.SCEJ ? "Cancel" : "Confirm"))
            {
                HideTutorial();
            }
        }

        // This also closes the popup when the pause menu is opened by something other than the
        // Pause button.
        if (NetworkMode.Instance.IsDisplayingPauseMenu())
        {
            HideBecausePause();
        }
    }

    /// <summary>
    /// Show and Hide only toggle the UIPanel's rendering. They leave isDisplayed, the time pause
    /// and the input maps unchanged.
    /// </summary>
    public void Show()
    {
        UIPanel panel;

        if ((panel = GetComponent<UIPanel>()) != null)
        {
            panel.enabled = true;
        }
    }

    public void Hide()
    {
        UIPanel panel;

        if ((panel = GetComponent<UIPanel>()) != null)
        {
            panel.enabled = false;
        }
    }

    /// <summary>
    /// The time argument is accepted but not read here, so the popup stays up until it is dismissed
    /// or hidden by a pause.
    /// </summary>
    public void DisplayTutorial(Tutorials tutorial, string fallback, float time = 0.0f)
    {
        isDisplayed = true;
        textContent.text = SetupText(tutorial, fallback);
        gameObject.SetActive(true);

        // These maps are disabled so the dismiss press and other input do not reach gameplay or
        // menus while the popup is up.
        RewiredWrapper.DisableMap("Gameplay");
        RewiredWrapper.DisableMap("GameplayBio");
        RewiredWrapper.DisableMap("Map");
        RewiredWrapper.DisableMap("Menu");

        // This suspends whatever phone call NetworkMode reports as current, after releasing any
        // suspension held from an earlier popup.
        RequestPhoneCallBePaused();
    }

    /// <summary>
    /// TutorialTrigger also calls this before each DisplayTutorial, to clear the previous popup's
    /// icons and restore input first.
    /// </summary>
    public void HideTutorial()
    {
        HideBecausePause();

        RewiredWrapper.EnableMap("Gameplay", true);
        RewiredWrapper.EnableMap("GameplayBio", true);
        RewiredWrapper.EnableMap("Map", true);
        RewiredWrapper.EnableMap("Menu", true);
    }

    /// <summary>
    /// Every button graphic and both stick and d-pad images are turned off here, so the next
    /// SetupText starts with no icons showing.
    /// </summary>
    public void HideBecausePause()
    {
        isDisplayed = false;

        gameObject.SetActive(false);

        for (int i = 0; i < buttonGraphics.Length; ++i)
        {
            buttonGraphics[i].enabled = false;
            buttonGraphics[i].gameObject.SetActive(false);
            dpad.gameObject.SetActive(false);
            lStick.gameObject.SetActive(false);
        }

        ReleasePausedPhoneCall();
    }

    /// <summary>
    /// The text is looked up, every "[name]" token is removed and collected, the label overflow
    /// mode is chosen from the remaining length, and then the collected names are handed to
    /// HandleIcons.
    /// </summary>
    private string SetupText(Tutorials tutorial, string fallback)
    {
        string output = string.Empty;

        switch (tutorial)
        {
            case Tutorials.COVER:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup14017643", fallback);
                break;
            case Tutorials.AUTOSWITCH:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup23188796", fallback);
                break;
            case Tutorials.GUARDS:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup78490160", fallback);
                break;
            case Tutorials.ITEMS:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup67716344", fallback);
                break;
            case Tutorials.LOCK:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup26777068", fallback);
                break;
            case Tutorials.OMNI:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup62198096", fallback);
                break;
            case Tutorials.OMNIMENU:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup59553428", fallback);
                break;
            case Tutorials.RUN:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup90097104", fallback);
                break;
            case Tutorials.WEAPONS:
                output = HardcodedLocalizedTextManager.getLocalizedString("TutorialPopup4365683", fallback);
                break;
            case Tutorials.COSTUMES:
                output = HardcodedLocalizedTextManager.getLocalizedString("Design02395893", fallback);
                break;
            // This branch only handles values outside the enum, such as an int cast to Tutorials.
            default:
                output = fallback;
                break;
        }

        var inputStarts = new List<int>(3);
        var inputEnds = new List<int>(3);

        // Brackets are paired by order: the nth '[' belongs with the nth ']'. With "A [X] b [Y]"
        // the starts are 2 and 8 and the ends are 4 and 10.
        for (int i = 0; i < output.Length; ++i)
        {
            if (output[i] == '[')
            {
                inputStarts.Add(i);
            }
            else if (output[i] == ']')
            {
                inputEnds.Add(i);
            }
        }

        List<string> icons = new List<string>();

        for (int i = 0; i < inputStarts.Count; ++i)
        {
            icons.Add(output.Substring(inputStarts[i] + 1, inputEnds[i] - inputStarts[i] - 1));
        }

        int offset = 0;

        // After each removal, later indices shift left by the characters already removed. In "A
        // [X] b [Y]", removing "[X]" gives offset 3, so "[Y]" is then removed at 8-3=5, which
        // leaves "A  b ".
        for (int i = 0; i < inputStarts.Count; ++i)
        {
            int length = inputEnds[i] - inputStarts[i] + 1;
            output = output.Remove(inputStarts[i] - offset, length);
            offset += inputEnds[i] - inputStarts[i] + 1;
        }

        // The length is measured after the tokens are removed. Text over 40 characters wraps at
        // TEXT_SIZE and grows taller; shorter text sizes itself to fit.
        if (output.Length > 40)
        {
            textContent.overflowMethod = UILabel.Overflow.ResizeHeight;
            textContent.width = TEXT_SIZE;
        }
        else
        {
            textContent.overflowMethod = UILabel.Overflow.ResizeFreely;
        }

        HandleIcons(ref output, icons);

        return output;
    }

    /// <summary>
    /// Each token name is turned into a visible graphic. "Dpad" and "MoveX" switch on fixed images,
    /// "Menu" fills slots 0 and 1 with the OMNI and OMNIMenu actions, and any other name becomes a
    /// button graphic for the Rewired action of that name.
    /// </summary>
    private void HandleIcons(ref string text, List<string> icons)
    {
        if (icons.Count == 0)
        {
            return;
        }

        if (hope == null)
        {
            hope = RewiredWrapper.Hope;
        }

        IEnumerable<ControllerMap> maps = hope.controllers.maps.GetAllMaps();

        // Ordinary icons fill the last slots. With 3 graphics and 1 icon the icon goes to slot 2;
        // with 2 icons they go to slots 1 and 2.
        int offset = buttonGraphics.Length - icons.Count;

        // Two icons, or the Menu pair, need the wider dual layout with the arrow between them.
        if (icons.Count > 1 || icons.Contains("Menu"))
        {
            SetForDualIcon(text);
        }
        else
        {
            SetForSingleIcon(text);
        }

        for (int i = 0; i < icons.Count; ++i)
        {
            if (icons[i] == "Dpad")
            {
                dpad.SetActive(true);
            }
            else if (icons[i] == "MoveX")
            {
                lStick.SetActive(true);
            }
            else if (icons[i] == "Menu")
            {
                UISprite menuSprite = buttonGraphics[0].GetComponent<UISprite>();
                buttonGraphics[0].ActionName = "OMNI";
                buttonGraphics[0].enabled = true;
                buttonGraphics[0].gameObject.SetActive(true);
                menuSprite.MakePixelPerfect();

                UISprite omniSprite = buttonGraphics[1].GetComponent<UISprite>();
                buttonGraphics[1].ActionName = "OMNIMenu";
                buttonGraphics[1].enabled = true;
                buttonGraphics[1].gameObject.SetActive(true);
                omniSprite.MakePixelPerfect();
            }
            else
            {
                // The first controller map that contains the action wins. If no map contains it,
                // no graphic is shown for that token.
                foreach (ControllerMap map in maps)
                {
                    bool has = map.ContainsAction(icons[i]);
                    if (has)
                    {
                        UISprite sprite = buttonGraphics[i + offset].GetComponent<UISprite>();
                        buttonGraphics[i + offset].ActionName = icons[i];
                        buttonGraphics[i + offset].enabled = true;
                        buttonGraphics[i + offset].gameObject.SetActive(true);
                        sprite.MakePixelPerfect();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The dual and single layouts differ only in arrow visibility, buttonGroup's left offset and
    /// the text's x position.
    /// </summary>
    private void SetForDualIcon(string text)
    {
        arrow.SetActive(true);
        buttonGroup.leftAnchor.absolute = DUAL_SIZE;
        buttonGroup.MarkAsChanged();

        textContent.transform.localPosition = new Vector3(87.5f, 0, 0);

        // Text with at most one line break is sized to the button group; taller text makes the box
        // follow the label instead.
        if(text.Split('\n').Length < 3)
        {
            textBox.topAnchor.target = buttonGroup.transform;
            textBox.bottomAnchor.target = buttonGroup.transform;
        }
        else
        {
            textBox.topAnchor.target = textContent.transform;
            textBox.bottomAnchor.target = textContent.transform;
        }

        textBox.MarkAsChanged();
    }

    private void SetForSingleIcon(string text)
    {
        arrow.SetActive(false);
        buttonGroup.leftAnchor.absolute = SINGLE_SIZE;
        buttonGroup.MarkAsChanged();
        textContent.transform.localPosition = new Vector3(37.5f, 0, 0);

        if (text.Split('\n').Length < 3)
        {
            textBox.topAnchor.target = buttonGroup.transform;
            textBox.bottomAnchor.target = buttonGroup.transform;
        }
        else
        {
            textBox.topAnchor.target = textContent.transform;
            textBox.bottomAnchor.target = textContent.transform;
        }

        textBox.MarkAsChanged();
    }

    /// <summary>
    /// Releasing first means at most one suspension request is held. If there is no current call,
    /// none is held afterwards.
    /// </summary>
    private void RequestPhoneCallBePaused()
    {
        ReleasePausedPhoneCall();

        if (NetworkMode.Instance != null)
        {
            PhoneCall currentCall = NetworkMode.Instance.GetCurrentPhoneCall();                
            if (currentCall != null)
            {
                requestPausePhoneCall = new SafeRequester(currentCall.RequestSuspend);
                requestPausePhoneCall.Request();
            }
        }
    }

    private void ReleasePausedPhoneCall()
    {
        if (requestPausePhoneCall != null)
        {
            requestPausePhoneCall.Release();
            requestPausePhoneCall = null;
        }
    }
}
