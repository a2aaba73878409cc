/*
 * A single, globally reachable root for the network-mode UI. It exposes its inspector-wired
 * transforms and buttons to other scripts, switches between content panels indexed by the Content
 * enum, routes UI sounds through NetworkMode and fills the localized button labels. Awake
 * registers the instance and sets the labels. OnEnable leaves only the first panel showing.
 * ChangeContent shows the chosen panel at once and hides the rest one frame later. OnDisable puts
 * home back on and data and exit off, so the next opening starts from the home screen.
 */
using UnityEngine;

public class UINetwork : MonoBehaviour
{
    /// <summary>
    /// Values are cast to int and used as indices into mainContents, so the enum order must match
    /// the array order: Stats is index 0 and HackerAbility is index 1.
    /// </summary>
    public enum Content
    {
        Stats,
        HackerAbility
    }

    /// <summary>
    /// Set by the first instance to run Awake; OnDestroy sets it back to null.
    /// </summary>
    private static UINetwork _instance = null;

    public const string AudioCue_NetworkSelect = "UI_Network_Select";
    public const string AudioCue_NetworkMenuClose = "UI_Network_MenuClose";
    public const string AudioCue_NetworkSubwindowClose = "UI_Network_MenuClose_Small";

    public const string AudioCue_InventoryTab = "UI_InventoryTab";
    public const string AudioCue_TileSelect = "UI_TileSelect";
    public const string AudioCue_NetworkConfirm = "UI_Network_Confirm";
    public const string AudioCue_NetworkCancel = "UI_Network_Cancel";

    public const string AudioCue_WeaponsMenuOpen = "UI_Weapon_Open";
    public const string AudioCue_WeaponsMenuClose = "UI_Weapon_Close";
    public const string AudioCue_WeaponMenuSlide = "UI_Weapon_OmniClose";

    public const string AudioCue_InventoryPZeroEquip = "UI_PZero_Equip";
    public const string AudioCue_InventoryPZeroUnequip = "UI_PZero_Unequip";
    public const string AudioCue_InventoryTaserEquip = "UI_Taser_Equip";
    public const string AudioCue_InventoryTaserUnequip = "UI_Taser_Unequip";
    /// <summary>
    /// The sleep-mine cues use the same cue names as the PZero equip and unequip cues.
    /// </summary>
    public const string AudioCue_InventorySleepMineEquip = "UI_PZero_Equip";
    public const string AudioCue_InventorySleepMineUnequip = "UI_PZero_Unequip";

    /// <summary>
    /// Indexed by (int)Content; OnEnable reads element 0, so the array needs at least one entry.
    /// </summary>
    [SerializeField]
    public GameObject[] mainContents;

    [SerializeField]
    private UINetworkCloseButton[] closeButtons;

    [SerializeField]
    private Transform data;

    [SerializeField]
    private Transform exit;

    [SerializeField]
    private Transform home;

    [SerializeField]
    private UINetworkSkipButton skipButton;

    [SerializeField]
    private UINetworkMapButton mapButton;

    [SerializeField]
    private UISprite callButtonSprite;

    [SerializeField]
    private GameObject omniMenuButton;

    [SerializeField]
    private UILabel hackerLevelLabel;

    [SerializeField]
    private UILabel inventoryButtonLabel;

    [SerializeField]
    private UILabel dataButtonLabel;

    [SerializeField]
    private UILabel findHopeButtonLabel;

    [SerializeField]
    private UILabel helpDeskButtonLabel;

    [SerializeField]
    private UILabel mapLabel;

    [SerializeField]
    private UIGroupToggle _uiGroupToggle;


    /// <summary>
    /// Holds the last panel passed to ChangeContent, starting as Stats from Awake.
    /// </summary>
    private Content content;

    public Transform DataObject
    {
        get
        {
            return data;
        }
    }

    public Transform ExitObject
    {
        get
        {
            return exit;
        }
    }

    public Transform HomeObject
    {
        get
        {
            return home;
        }
    }

    public GameObject OmniMenuButton
    {
        get
        {
            return omniMenuButton;
        }
    }

    public UIGroupToggle UIGroupToggle
    {
        get
        {
            return _uiGroupToggle;
        }
    }

    public Content CurrentContent
    {
        get
        {
            return content;
        }
    }

    public static UINetwork Instance
    {
        get
        {
            return _instance;
        }
    }

    public UINetworkSkipButton SkipButton
    {
        get
        {
            return skipButton;
        }
    }

    public UINetworkMapButton MapButton
    {
        get
        {
            return mapButton;
        }
    }

    public UINetworkCloseButton[] CloseButtons
    {
        get
        {
            return closeButtons;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // A later instance only logs; the first registered instance stays in _instance.
            Debug.LogError("[UINetwork] Multiple instances of UINetwork were created!", this);
        }

        content = Content.Stats;

        SetAppNames();
    }

    void Start()
    {
        // Data and exit start hidden, so only home shows when the UI first appears.
        data.gameObject.SetActive(false);
        exit.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Each reference is null-checked, so a missing or already destroyed object doesn't throw while
    /// the UI is being disabled.
    /// </summary>
    void OnDisable()
    {
        if (home != null)
            home.gameObject.SetActive(true);
        if (data != null)
            data.gameObject.SetActive(false);
        if (exit != null)
            exit.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // With the default exception of -1, which matches no index, every panel is hidden first
        // and then panel 0 is shown.
        HideAllMenuContents();
        mainContents[0].gameObject.SetActive(true);
    }

    /// <summary>
    /// Example going from Stats to HackerAbility: index 1 is activated this frame and index 0 is
    /// hidden next frame. For one frame both panels are active, so no frame passes with neither
    /// shown.
    /// </summary>
    public void ChangeContent(Content content)
    {
        StartCoroutine(HideAllMenuContentsOneFrameLater((int)content));

        mainContents[(int)content].gameObject.SetActive(true);
        this.content = content;
    }

    private System.Collections.IEnumerator HideAllMenuContentsOneFrameLater(int contentException = -1)
    {
        // Waits one frame before hiding.
        yield return null;
        HideAllMenuContents(contentException);
    }

    /// <summary>
    /// Hides every panel except the one at contentException; -1 hides them all.
    /// </summary>
    private void HideAllMenuContents(int contentException = -1)
    {
        for (int i = 0; i < mainContents.Length; i++)
        {
            if (i != contentException)
            {
                mainContents[i].SetActive(false);
            }
        }
    }

    public void PlaySoundEffect(string audioCue)
    {
        // With no NetworkMode present, the sound is skipped without error.
        if (NetworkMode.Instance != null)
        {
            NetworkMode.Instance.PlayNetworkUISoundEffect(audioCue);
        }
    }

    public void ShowHackerLevel(bool show)
    {
        if (hackerLevelLabel != null)
        {
            hackerLevelLabel.gameObject.SetActive(show);
        }
    }

    public void PlayHackerLevelDenyEffect()
    {
        if (hackerLevelLabel != null)
        {
            var hackerLabel = hackerLevelLabel.GetComponent<UIHackerLevelLabel>();

            if (hackerLabel != null)
            {
                hackerLabel.Shake();
            }
            else
            {
                Debug.LogError("[UINetwork] NoUIHackerLevelLabel script on the hacker level label.", this);
            }
        }
        else
        {
            Debug.LogError("[UINetwork] No hackerLevelLabel set up on UINetwork.", this);
        }
    }

    public void SetHackerLevel(int hackerLevel)
    {
        if (hackerLevelLabel != null)
        {
            // Only level 0 gets a half step: 0 gives "<label> 0.5" and 3 gives "<label> 3.0".
            string v = (hackerLevel == 0) ? ".5" : ".0";
            hackerLevelLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork71535560") + " " + hackerLevel + v;
        }
        else
        {
            Debug.LogError("[UINetwork] No hackerLevelLabel set up on UINetwork.", this);
        }
    }

    /// <summary>
    /// Runs once from Awake, so the find-hope label reflects the chapter at that moment and isn't
    /// refreshed later. Each missing label is logged and skipped without stopping the others.
    /// </summary>
    private void SetAppNames()
    {
        if (inventoryButtonLabel != null)
        {
            inventoryButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork21152320");
        }
        else
        {
            Debug.LogError("[UINetwork.cs] SetAppNames(): Couldn't find inventory button label in network mode prefab. Is it set in inspector? Did we delete the button?", this);
        }

        if (dataButtonLabel != null)
        {
            dataButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork81896304");
        }
        else
        {
            Debug.LogError("[UINetwork.cs] SetAppNames(): Couldn't find data button label in network mode prefab. Is it set in inspector? Did we delete the button?", this);
        }

        if (findHopeButtonLabel != null)
        {
            // Chapter CH4 gets its own text; any other chapter, or no ProgressionMgr, gets the
            // default text.
            if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null && GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter == ProgressionDatabase.EChapter.CH4)
            {
                findHopeButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork00000001");
            }
            else
            {
                findHopeButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork75380240");
            }
        }
        else
        {
            Debug.LogError("[UINetwork.cs] SetAppNames(): Couldn't find find hope button label in network mode prefab. Is it set in inspector? Did we delete the button?", this);
        }

        if (helpDeskButtonLabel != null)
        {
            helpDeskButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetwork95692240");
        }
        else
        {
            Debug.LogError("[UINetwork.cs] SetAppNames(): Couldn't find help desk button label in network mode prefab. Is it set in inspector? Did we delete the button?", this);
        }

        if (mapLabel != null)
        {
            mapLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UINetworkMapButton29275886");
        }
        else
        {
            Debug.LogError("[UINetwork.cs] SetAppNames(): Couldn't find map button label in network mode prefab. Is it set in inspector? Did we delete the button?", this);
        }
    }

}
