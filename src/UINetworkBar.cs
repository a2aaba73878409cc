/*
 * One bar is built lazily from the scene's WorldProperties and registers itself in Awake; screens,
 * widgets and documents then attach under its panel through ParentToUI. Each frame it fills the
 * battery sprite from NetworkMode, fires the pending movie callback once playback ends, and in
 * LateUpdate gathers leader-line points from the OnRequestWidgetLines handlers. Top bar and hope
 * indicator visibility combines a count of hide requests with NetworkMode's state. It is worked
 * out again when the first request arrives, when the last is released, or when
 * RefreshTopBarAndHopeIndicator is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the in-game HUD. Every in-game screen is parented under its panel. It shows the top bar
/// (camera name, battery) and the hope indicator, owns the hack widgets, the environment data
/// documents and the full-screen video.
/// </summary>
public class UINetworkBar : MonoBehaviour
{
    /// <summary>
    /// Order matters: InstantiateEnvDataUI uses the value as an index into envDataUIPrefabs, so
    /// EMAIL picks element 0 and DEVCOMUPSELL element 40. Inserting a member shifts every later
    /// prefab.
    /// </summary>
    public enum EnvDataUI
    {
        EMAIL,
        IMAGEMONITOR,
        HOUSTONDATA,
        PASSPORTMONITOR,
        NEWS,
        NEWS2,
        NEWS3,
        NEWS4,
        NEWS5,
        NEWS6,
        NEWS7,
        NEWS8,
        NEWS9,
        NEWS10,
        NEWS11,
        NEWS12,
        NEWS13,
        LETTER,
        NEWSCLIP1,
        NEWSCLIP2,
        NEWSCLIP3,
        NEWSCLIP4,
        TSAMONITOR,
        EVILCAMMONITOR,
        TUTPOSTER,
        DEVCOMMENTARY,
        ENHANCE,
        GENERAL_4X3,
        VACANCYNOTICE,
        STICKYNOTE,
        VOICEMAIL,
        MBOnline_Part_1,
        MBOnline_Part_2_contagion,
        MBOnline_Part_2_contraband,
        MBOnline_Part_2_criticism,
        MBOnline_Part_3_contagion,
        MBOnline_Part_3_contraband,
        MBOnline_Part_3_criticism,
        MBOnline_Part_4,
        PHOTO,
        DEVCOMUPSELL
    }

    /// <summary>
    /// Set by the first bar to wake; a later bar's Awake leaves it alone.
    /// </summary>
    private static UINetworkBar instance = null;
    /// <summary>
    /// The WorldProperties the last bar was built from. Instance uses it to build at most one bar
    /// per properties object, even after that bar is destroyed.
    /// </summary>
    private static WorldProperties createdFor = null;

    /// <summary>
    /// Screens ask for the screen points of the widgets' leader lines: each handler adds its pairs.
    /// </summary>
    public static event Action<List<Vector2>> OnRequestWidgetLines;

    /// <summary>
    /// Kept without duplicates; RegisterActiveGuard checks Contains before adding.
    /// </summary>
    private static readonly List<Actor> activeGuards = new List<Actor>();

    public Camera uiCamera;
    public UIPanel uiPanel;
    public UIAtlas uiAtlas;

    [SerializeField]
    private GameObject barRoot = null;
    [SerializeField]
    private UILabel cameraNameLabel = null;
    [SerializeField]
    private GameObject topBar = null;
    [SerializeField]
    private GameObject hopeIndicator = null;
    [SerializeField]
    private GameObject batteryRoot = null;
    [SerializeField]
    private UISprite batteryFill = null;
    [SerializeField]
    private UITweener fullBatteryEffect = null;
    [SerializeField]
    private UITweener notEnoughBatteryEffect = null;
    [SerializeField]
    private GameObject hackWidgetPrefab = null;
    [SerializeField]
    private GameObject[] envDataUIPrefabs = new GameObject[0];
    [SerializeField]
    private GameObject fmvRoot = null;
    [SerializeField]
    private CriManaPlayer fmvPlayer = null;
    [SerializeField]
    private UIGroupToggle uiGroupToggle = null;
    [SerializeField]
    private UISubwindowLauncher itemAndEventSubwindowLauncher = null;

    /// <summary>
    /// Wraps the serialized label; it stays null when none is assigned, so every use checks it.
    /// </summary>
    private CameraNameLabel _cameraNameLabel;
    /// <summary>
    /// The top bar and hope indicator stay hidden while this holds any request.
    /// </summary>
    private RequestCounter hideTopBarRequests;
    private GameObject environmentDataUI;
    private Action fmvCompleteCallback;
    private bool playingFmv;
    /// <summary>
    /// Reused every frame, so gathering line points makes no new list.
    /// </summary>
    private readonly List<Vector2> widgetLinePositions = new List<Vector2>();

    /// <summary>
    /// The scene's bar, or one made from the WorldProperties prefab the first time it is asked for.
    /// A scene's properties make one bar only, so none comes back while the scene is torn down.
    /// </summary>
    public static UINetworkBar Instance
    {
        get
        {
            if (instance == null)
            {
                WorldProperties worldProperties = WorldProperties.Instance;
                if (worldProperties != null && worldProperties != createdFor && worldProperties.UINetworkBar != null)
                {
                    createdFor = worldProperties;
                    // The new bar's Awake, run when an active prefab is instantiated, assigns
                    // instance, so the return below can already see it.
                    UnityEngine.Object.Instantiate(worldProperties.UINetworkBar);
                }
            }
            return instance;
        }
    }

    public CameraNameLabel CameraNameLabel
    {
        get { return _cameraNameLabel; }
    }

    public UIGroupToggle UIGroupToggle
    {
        get { return uiGroupToggle; }
    }

    public UISubwindowLauncher ItemAndEventSubwindowLauncher
    {
        get { return itemAndEventSubwindowLauncher; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        hideTopBarRequests = new RequestCounter();
        // Both the first request and the last release call the same refresh, which reads the
        // requests again, so hiding and showing share one path.
        hideTopBarRequests.OnReceiveFirstRequest += RefreshTopBarAndHopeIndicator;
        hideTopBarRequests.OnReleaseLastRequest += RefreshTopBarAndHopeIndicator;

        if (cameraNameLabel != null)
        {
            _cameraNameLabel = new CameraNameLabel(cameraNameLabel);
        }

        if (uiPanel == null)
        {
            uiPanel = GetComponentInChildren<UIPanel>();
        }
    }

    void OnEnable()
    {
        // Subscribed only while enabled, so a disabled bar keeps the last camera name it showed.
        BioCamManager.OnCameraSwitch += HandleCameraSwitch;
    }

    void OnDisable()
    {
        BioCamManager.OnCameraSwitch -= HandleCameraSwitch;
    }

    void OnDestroy()
    {
        if (_cameraNameLabel != null)
        {
            _cameraNameLabel.Dispose();
        }

        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        // BatteryMax above zero avoids a division by zero. A BatteryVisual of 30 with a BatteryMax
        // of 120 fills a quarter of the sprite.
        if (batteryFill != null && NetworkMode.Instance != null && NetworkMode.Instance.BatteryMax > 0f)
        {
            batteryFill.fillAmount = NetworkMode.Instance.BatteryVisual / NetworkMode.Instance.BatteryMax;
        }

        if (playingFmv && fmvPlayer != null && fmvPlayer.status == CriManaPlayer.Status.PlayEnd)
        {
            // The callback is copied before StopFmv clears it and runs after the player is stopped
            // and hidden. A callback that starts another movie is therefore not undone.
            Action callback = fmvCompleteCallback;
            StopFmv();
            if (callback != null)
            {
                callback();
            }
        }
    }

    void LateUpdate()
    {
        // Each frame starts empty, so only points added by this frame's handlers remain.
        widgetLinePositions.Clear();
        if (OnRequestWidgetLines != null)
        {
            OnRequestWidgetLines(widgetLinePositions);
        }
    }

    public void ParentToUI(Transform child)
    {
        // Falls back to the bar's own transform when no panel was found.
        ParentUIToAnother(uiPanel != null ? uiPanel.transform : transform, uiCamera, child);
    }

    /// <summary>
    /// Puts a UI object under another UI root, keeping its local layout, on the root's layer. Canvases
    /// in it render through uiCamera when one is given.
    /// </summary>
    public static void ParentUIToAnother(Transform parent, Camera uiCamera, Transform child)
    {
        // Local values are saved first because setting parent keeps the world position, which
        // would change them under the new parent.
        Vector3 localPosition = child.localPosition;
        Quaternion localRotation = child.localRotation;
        Vector3 localScale = child.localScale;

        child.parent = parent;
        child.localPosition = localPosition;
        child.localRotation = localRotation;
        child.localScale = localScale;

        // The true argument includes inactive children, so hidden parts are on the right layer
        // when they are later shown.
        foreach (Transform t in child.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = parent.gameObject.layer;
        }

        if (uiCamera != null)
        {
            foreach (Canvas canvas in child.GetComponentsInChildren<Canvas>(true))
            {
                canvas.worldCamera = uiCamera;
            }
        }
    }

    /// <summary>
    /// Size of the UI's virtual screen: the root's active height and the screen's aspect.
    /// </summary>
    public static void GetActiveScreenSize(out int width, out int height)
    {
        // Without a bar or a UIRoot above it, the real screen height is used.
        UIRoot root = instance != null ? NGUITools.FindInParents<UIRoot>(instance.transform) : null;
        height = root != null ? root.activeHeight : Screen.height;
        // Width is height times the screen's aspect: a 1080 active height on a 2560x1440 screen
        // gives 1080*2560/1440 = 1920. A zero screen height falls back to Screen.width.
        width = Screen.height > 0 ? Mathf.RoundToInt(height * (float)Screen.width / Screen.height) : Screen.width;
    }

    public static void RegisterActiveGuard(Actor guard)
    {
        if (!activeGuards.Contains(guard))
        {
            activeGuards.Add(guard);
        }
    }

    public static void UnRegisterActiveGuard(Actor guard)
    {
        // Removing a guard that isn't listed does nothing.
        activeGuards.Remove(guard);
    }

    /// <summary>
    /// Shows or hides the bar's own HUD; the screens parented to the UI stay as they are.
    /// </summary>
    public void SetNetworkBarPanelActive(bool active)
    {
        if (barRoot != null)
        {
            barRoot.SetActive(active);
        }
    }

    public void RequestHideTopBarAndHopeIndicator(bool hide)
    {
        if (hide)
        {
            hideTopBarRequests.Request();
        }
        else
        {
            hideTopBarRequests.Release();
        }
    }

    public void RefreshTopBarAndHopeIndicator()
    {
        // One answer serves both objects, so they always show and hide together.
        bool show = IsTopBarAllowed();
        if (topBar != null)
        {
            topBar.SetActive(show);
        }
        if (hopeIndicator != null)
        {
            hopeIndicator.SetActive(show);
        }
    }

    private bool IsTopBarAllowed()
    {
        if (hideTopBarRequests.HasRequests())
        {
            return false;
        }
        // With no NetworkMode the bar shows. Otherwise it hides in the MENU state or while control
        // is in Menu.
        return NetworkMode.Instance == null
            || (NetworkMode.Instance.state != NetworkMode.State.MENU && NetworkMode.Instance.ControlState != NetworkMode.UserControlState.Menu);
    }

    public bool IsDisplayingBattery()
    {
        // activeInHierarchy means a hidden parent also counts as not displaying.
        return batteryRoot != null && batteryRoot.activeInHierarchy;
    }

    public void PlayFullBatteryEffect()
    {
        PlayEffect(fullBatteryEffect);
    }

    public void PlayNotEnoughBatteryEffect()
    {
        PlayEffect(notEnoughBatteryEffect);
    }

    private static void PlayEffect(UITweener effect)
    {
        if (effect != null)
        {
            // Reset before playing, so an effect that already ran or is mid-run starts again from
            // the beginning.
            effect.ResetToBeginning();
            effect.PlayForward();
        }
    }

    public UIHackWidget GenerateLabel(BioHack hack)
    {
        // The widget follows the hack's transform and is set up as HACK; data points use the same
        // path as SCAN.
        UIHackWidget widget = CreateWidget(hack.transform);
        widget.BioHack = hack;
        widget.Setup(UIHackWidget.WidgetType.HACK);
        return widget;
    }

    public UIHackWidget GenerateLabel(EnvironmentDataPoint dataPoint)
    {
        UIHackWidget widget = CreateWidget(dataPoint.transform);
        widget.EnvironmentDataPoint = dataPoint;
        widget.Setup(UIHackWidget.WidgetType.SCAN);
        return widget;
    }

    private UIHackWidget CreateWidget(Transform target)
    {
        // The widget goes under the panel, or under the bar when no panel was found. The prefab
        // must carry a UIHackWidget, since the result is used at once.
        GameObject go = NGUITools.AddChild(uiPanel != null ? uiPanel.gameObject : gameObject, hackWidgetPrefab);
        UIHackWidget widget = go.GetComponent<UIHackWidget>();
        widget.Target = target;
        return widget;
    }

    /// <summary>
    /// Opens the document view of this kind, replacing the one open. Null when the kind has no view.
    /// </summary>
    public GameObject InstantiateEnvDataUI(EnvDataUI type)
    {
        // Cleared first, so even a kind with no prefab closes the open document.
        ClearEnvironmentDataUI();

        int index = (int)type;
        // A kind past the end of the array or with an empty slot has no view: with 30 prefabs,
        // PHOTO (39) returns null.
        if (index >= envDataUIPrefabs.Length || envDataUIPrefabs[index] == null)
        {
            return null;
        }

        // The reference is kept so the next call or ClearEnvironmentDataUI can destroy it.
        environmentDataUI = (GameObject)UnityEngine.Object.Instantiate(envDataUIPrefabs[index]);
        ParentToUI(environmentDataUI.transform);
        return environmentDataUI;
    }

    public void ClearEnvironmentDataUI()
    {
        if (environmentDataUI != null)
        {
            UnityEngine.Object.Destroy(environmentDataUI);
            environmentDataUI = null;
        }
    }

    /// <summary>
    /// Plays the movie full screen; onComplete runs when it ends, not when it is stopped.
    /// </summary>
    public void PlayFmv(string fmv, Action onComplete)
    {
        // Without a player, the callback runs at once, so callers waiting for the movie still go
        // on.
        if (fmvPlayer == null)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        fmvCompleteCallback = onComplete;
        if (fmvRoot != null)
        {
            fmvRoot.SetActive(true);
        }
        fmvPlayer.moviePath = fmv;
        fmvPlayer.Play();
        // Set last; Update checks for PlayEnd only while this is true.
        playingFmv = true;
    }

    public void StopFmv()
    {
        playingFmv = false;
        // Clearing the callback here is why stopping, unlike reaching the end, never runs it.
        fmvCompleteCallback = null;
        if (fmvPlayer != null)
        {
            fmvPlayer.Stop();
        }
        if (fmvRoot != null)
        {
            fmvRoot.SetActive(false);
        }
    }

    private void HandleCameraSwitch(BioCam previous, BioCam active)
    {
        if (_cameraNameLabel != null)
        {
            // With no active camera, the name is blanked.
            _cameraNameLabel.SetText(active != null ? active.GetDisplayName() : string.Empty);
        }
    }
}
