/*
 * Drives one on-screen marker that follows a world target: either a hackable object (BioHack) or a
 * scannable environment data point. It runs a hack/scan state machine and shows or hides its parts
 * to match. Setup fixes the widget type, builds the per-part EnableFlags table and enters the
 * first ready state. Each LateUpdate then refreshes the target's viewport position, decides
 * visibility, polls gamepad input and advances timed scan states. Every state change goes through
 * Transition, which rewrites each part's EnabledByState and calls RefreshWidgets to apply it.
 * Instances share static state: activeHackWidget (the one widget holding an in-progress hack or
 * scan), allHackWidgets, the proxy parent, and a count of open data popups that blocks taps on
 * every widget.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using Rewired;

#pragma warning disable 0618
public partial class UIHackWidget : MonoBehaviour, IUIHackRestrictionPopupClient
{
    /// <summary>
    /// The single widget that owns the current hack or scan. HACK_START takes it only when it is
    /// null, and SCAN_PRESTART only when it is null. Several transitions and OnDestroy clear it,
    /// but only when this widget is the holder. LateUpdate will not start a scan from SCAN_READY
    /// while another widget holds it.
    /// </summary>
    private static UIHackWidget activeHackWidget = null;

    /// <summary>
    /// Registry of enabled widgets. OnEnable adds the widget and OnDisable removes it.
    /// RefreshGamepadWidgetPositions walks it to undo SeparateWidgets shifts.
    /// </summary>
    private static List<UIHackWidget> allHackWidgets = new List<UIHackWidget>();

    /// <summary>
    /// ColorDefault is the progress sprite tint restored on entering HACK_READY and SCAN_READY.
    /// ColorEnvData is the undiscovered-point fallback that UpdateDataSpriteAndColor compares
    /// against.
    /// </summary>
    private static readonly Color ColorDefault = new Color(.7f, .7f, .7f, 1f);
    private static readonly Color ColorEnvData = new Color(.95f, .78f, .32f, 1f);

    public static UIHackWidget ActiveHackWidget
    {
        get
        {
            return activeHackWidget;
        }
    }

    /// <summary>
    /// Seconds spent in SCAN_START before LateUpdate moves to SCAN_IDLE. The same value is the
    /// duration passed to ScreenColorFade.Enhance, so the fade and the timer end together.
    /// </summary>
    private const float delayScanProgress = 1.2f;
    private const float delayScanExit = 0f;
    /// <summary>
    /// Loaded into timeLeft when entering HACK_FAIL.
    /// </summary>
    private const float delayHackFail = 3f;
    private const float hackFailBlendOutRatio = 0.25f;
    private const float hackFailBlendInRatio = 0.5f;
    /// <summary>
    /// Width and height, in pixels, that SetDefaultDimensions gives the button and reticle whenever
    /// they are not fitted to the target's bounds.
    /// </summary>
    private const int DEFAULT_SIZE_PIXELS = 64;

    /// <summary>
    /// The numeric values are not in declaration order (SCAN_PRESTART is 11). The code here only
    /// compares states by name.
    /// </summary>
    public enum WidgetState
    {
        INACTIVE = 0,
        HACK_READY = 1,
        HACK_START = 2,
        HACK_ACTIVE = 3,
        HACK_COOLDOWN = 4,
        SCAN_READY = 5,
        SCAN_PRESTART = 11,
        SCAN_START = 6,
        SCAN_IDLE = 7,
        SCAN_EXIT = 8,
        HACK_FAIL = 9,
        HACK_CANCEL = 10
    }

    public enum WidgetType
    {
        HACK,
        SCAN
    }

    /// <summary>
    /// HackIconToString maps every member to a sprite name. Its default branch is reached only by
    /// values cast from outside this list.
    /// </summary>
    public enum HackIcon
    {
        none,
        locked,
        unlocked,
        viewCamera,
        distraction,
        power,
        bodyscan,
        beast,
        bmi,
        gear,
        levelUp,
        pincode,
        key,
        voicecode,
        fingerprint,
        iris,
        collar,
        fmv,
        uncensor,
        guardStatus,
        trivia,
        blueprint,
        hexagons,
        temperature,
        print,
        recording,
        delay,
        globe,
        keycard,
        corrupterGear,
        corruptedLocked,
        corruptedUnlocked,
        corruptedPincode,
        corruptedVoicecode,
        batterySiphon,
        viewCameraEvil,
        viewCameraLocked,
        ViewCameraAlert,
        terminus
    }

    /// <summary>
    /// Passed through FailedHack to failedHackPopup.Show, where it selects which restriction the
    /// popup explains.
    /// </summary>
    public enum UsageRestrictionItemTypes
    {
        HACK_LEVEL,
        PINCODE,
        VOICECODE,
        THUMBPRINT,
        GENERIC,
        FUSEBOX,
        KEY
    }

    /// <summary>
    /// A part is shown only when all three conditions hold. EnabledByType is fixed at setup from
    /// the widget kind and hack data. EnabledByState is rewritten on every successful transition.
    /// TestCondition is an optional live check run at each refresh. AffectsGameObject chooses
    /// between toggling the part's GameObject and toggling only its component.
    /// </summary>
    protected class EnableFlags
    {
        public EnableFlags(bool enabledByType, bool affectsGO = false)
        {
            EnabledByType = enabledByType;
            // Starts false, so no part appears until UpdateWidgetsBasedOnState runs after the
            // first successful Transition.
            EnabledByState = false;
            AffectsGameObject = affectsGO;
            TestCondition = null;
        }
        public bool EnabledByState { get; set; }
        public bool EnabledByType { get; private set; }
        public bool AffectsGameObject { get; private set; }
        public System.Func<bool> TestCondition;

        public bool IsEnabled()
        {
            // A null TestCondition counts as passing, so only parts given a lambda in
            // InitEnableDictionary depend on live hack or data-point state.
            return EnabledByState && EnabledByType && (TestCondition == null || TestCondition());
        }
    }

    [SerializeField]
    protected UISprite progressSprite;
    [SerializeField]
    private UILabel progressLabel;
    [SerializeField]
    private UILabel upperLabel;
    [SerializeField]
    private UILabel lowerLabel;
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    protected UISprite iconSprite;
    [SerializeField]
    protected UISprite iconBatteryCost;
    [SerializeField]
    protected UISprite iconBatteryFrame;
    [SerializeField]
    private UIWidget widgetButton;
    [SerializeField]
    private UISprite iconReticle;
    [SerializeField]
    private UIHackRestrictionPopup failedHackPopup;
    [SerializeField]
    private UnityEngine.GameObject widgetParentObject;
    [FormerlySerializedAs("buttonPrompt")]
    [SerializeField]
    private UIGamepadButton singleButtonPrompt;
    [SerializeField]
    private UIGamepadOmniWidget gamepadWidget;
    /// <summary>
    /// Starts as a one-item list holding singleButtonPrompt. ShowHackButtonPrompt appends clones
    /// and never removes them; surplus prompts are only disabled. It stays null when no single
    /// prompt is assigned, and the prompt methods then do nothing.
    /// </summary>
    private List<UIGamepadButton> buttonPrompts;
    /// <summary>
    /// Rewired action ids from the current prompt. UpdateControllerInput treats them as a chord, so
    /// every one must be held for a press.
    /// </summary>
    private int[] hackActionIds;
    public string HackButton { get; set; }
    /// <summary>
    /// Final icon size computed by UpdateHackSprite. UpdateDataSpriteAndColor reuses it as the base
    /// that the data point's scale multiplies.
    /// </summary>
    private int iconWidth;
    private int iconHeight;

    public GameObject WidgetParentObject
    {
        get
        {
            return widgetParentObject;
        }
    }

    public UIGamepadOmniWidget GamepadWidget
    {
        get
        {
            return this.gamepadWidget;
        }
    }

    /// <summary>
    /// Resolved on every read, so in gamepad mode callers get the omni widget's label.
    /// InitEnableDictionary registers whichever label this returns at the moment it runs.
    /// </summary>
    private UILabel ProgressLabel
    {
        get
        {
            return InGameOptions.Instance.GamepadMode ? gamepadWidget.ProgressLabel : progressLabel;
        }
    }

    private UISprite IconSprite
    {
        get
        {
            return InGameOptions.Instance.GamepadMode ? gamepadWidget.OmniSprite : iconSprite;
        }
    }
    private UISprite gamepadIconSprite;
    protected UILabel gamepadInfoLabel;
    [SerializeField]
    protected UIGamepadOmniWidget phoneGamepadWidget;

    /// <summary>
    /// Lower and upper bounds for UpdateHackSprite's size clamp: 1–26 px in gamepad mode, 20–50 px
    /// otherwise.
    /// </summary>
    private float MinimumVisibleSpriteSize
    {
        get
        {
            return InGameOptions.Instance.GamepadMode ? 1f : 20f;
        }
    }
    private float MaximumVisibleSpriteSize
    {
        get
        {
            return InGameOptions.Instance.GamepadMode ? 26f : 50f;
        }
    }

    private Transform target;
    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
        }
    }

    protected BioHack bioHack = null;
    /// <summary>
    /// The old hack is unsubscribed before the swap and the new one subscribed after it, so the
    /// label-change handler only ever listens to the current hack.
    /// </summary>
    public virtual BioHack BioHack
    {
        get { return bioHack; }
        set
        {
            UnsubscribeFromBodyscanOrPassport();
            bioHack = value;
            SubscribeToBodyscanOrPassport();
        }
    }

    private EnvironmentDataPoint environmentDataPoint = null;
    public EnvironmentDataPoint EnvironmentDataPoint
    {
        get
        {
            return environmentDataPoint;
        }
        set
        {
            environmentDataPoint = value;
        }
    }

    public bool WidgetVisible
    {
        get
        {
            return widgetVisible;
        }
    }

    public bool IsInRange
    {
        get { return !IsOutOfRange; }
        set { IsOutOfRange = !value; }
    }

    /// <summary>
    /// Widgets refresh only when the value actually changes. In gamepad mode, however, the
    /// visible-set report to NetworkMode is sent on every assignment, including repeats of the same
    /// value.
    /// </summary>
    public bool IsOutOfRange
    {
        get { return isOutOfRange; }
        set
        {
            if(isOutOfRange!=value)
            {
                isOutOfRange = value;
                RefreshWidgets();
            }

            if(InGameOptions.Instance.GamepadMode && NetworkMode.Instance!=null)
            {
                NetworkMode.Instance.SetIsInVisibleSet(this, !isOutOfRange);
            }
        }
    }

    /// <summary>
    /// When true, UpdateWidgetEnableState hides every UILabel part but leaves the sprites as their
    /// flags dictate.
    /// </summary>
    public bool LabelIsOutOfRange
    {
        get { return labelIsOutOfRange; }
        set
        {
            if(labelIsOutOfRange!=value)
            {
                labelIsOutOfRange = value;
                RefreshWidgets();
            }
        }
    }

    public Transform UiPanelTransform
    {
        get { return uiPanelTransform; }
        set { uiPanelTransform = value; }
    }

    public bool OverrideDisabled
    {
        get { return overrideDisabled; }
        set
        {
            if(overrideDisabled!=value)
            {
                overrideDisabled = value;
                RefreshWidgets();
            }
        }
    }

    /// <summary>
    /// When false, LateUpdate does not destroy the widget for a missing target, UpdateWidgetBounds
    /// returns early, RefreshWidgets leaves widgetParentObject's active state alone, and body-scan
    /// labels use generic text.
    /// </summary>
    public virtual bool IsRealWidget
    {
        get { return true; }
    }

    /// <summary>
    /// Visibility rules for each UI part, keyed by the serialized widget references. allWidgets is
    /// a snapshot of the keys that RefreshWidgets iterates.
    /// </summary>
    protected Dictionary<UIWidget, EnableFlags> widgetEnabledStates;
    protected UIWidget[] allWidgets;
    private Transform cachedTransform;
    private Transform uiPanelTransform;
    /// <summary>
    /// Shared by all widgets. UpdateTransformParent reparents here when the control state hides
    /// widgets. It is null until SetupProxyParent runs, and reparenting is skipped while it is
    /// null.
    /// </summary>
    private static Transform gameplayModeProxyParent;
    /// <summary>
    /// Whole-pixel shift away from the target. It is applied in viewport space only when
    /// offsetFromCenter is set.
    /// </summary>
    private Vector2 pixelOffset;
    private bool scaleReticleOverTargetBounds;
    private bool showLabelOutsideTimers;
    private Bounds widgetBounds = new Bounds(Vector3.zero, Vector3.zero);
    /// <summary>
    /// Viewport coordinates of the bounds center; z is the depth in front of the camera and is
    /// negative behind it.
    /// </summary>
    private Vector3 widgetViewportPosition;
    private bool widgetVisible;
    private bool hasClicked;
    private bool buttonPressed;
    private bool enabledByUserControlState;
    private bool usedInPhoneViewMode;
    private bool isOutOfRange;
    private bool labelIsOutOfRange;
    /// <summary>
    /// Requested in Transition_ScanStart; released in Transition_CleanupScan and OnDestroy.
    /// </summary>
    private SafeRequester requestPause;
    private string hackLevelString;
    private UIEnvDataReadable uiEnvDataReadable;
    private UIRestrictionDisplay uiPOIAcquiredRoot;
    private WidgetState widgetState;
    private WidgetType widgetType;
    private bool offsetFromCenter;
    private bool subscribedForBioHackActivation;
    [SerializeField]
    private Color batteryColor;
    [Tooltip("Viewport (0-1) bounding region in order of: LRTB")]
    [SerializeField]
    private Vector4 reticleViewportBoundaries = new Vector4(0.01f, 0.01f, 0.01f, 0.01f);
    /// <summary>
    /// Vertical shift added by SeparateWidgets and removed by RefreshGamepadWidgetPositions. A
    /// nonzero value also makes OnRequestWidgetLines read the moved parent object's position.
    /// </summary>
    private Vector3 gamepadOffset = Vector3.zero;

    /// <summary>
    /// Creates the shared parent once. Later calls from any instance reuse it.
    /// </summary>
    public void SetupProxyParent()
    {
        if (gameplayModeProxyParent == null)
        {
            gameplayModeProxyParent = new GameObject { name = "~Hack Widget Proxy Parent" }.transform;
        }
    }

    private bool overrideDisabled;

    public event System.Action OnClicked;

    private void SubscribeToBodyscanOrPassport()
    {
        if(bioHack != null)
        {
            BasePassportScanHack passportHack = bioHack as BodyScanHack; //Passport hack is not subscribed here by design, Status Hack has an override.
            if(passportHack != null)
            {
                passportHack.LabelNameChanged += OnBodyscanOrPassportLabelChange;
            }
        }
    }
    private void UnsubscribeFromBodyscanOrPassport()
    {
        if (bioHack != null)
        {
            BasePassportScanHack passportHack = bioHack as BodyScanHack;
            if (passportHack != null)
            {
                passportHack.LabelNameChanged -= OnBodyscanOrPassportLabelChange;
            }
        }
    }
    /// <summary>
    /// Rewrites the gamepad label when the subscribed hack renames itself. A widget whose
    /// IsRealWidget is false shows the fixed text instead of the hack's name.
    /// </summary>
    private void OnBodyscanOrPassportLabelChange()
    {
        if(bioHack != null && gamepadInfoLabel != null)
        {
            if(bioHack as BodyScanHack)
            {
                gamepadInfoLabel.text = IsRealWidget ? ((BodyScanHack)bioHack).LabelName : "PASSPORT";
            }
            else if(bioHack as PassportScanHack)
            {
                gamepadInfoLabel.text = ((PassportScanHack)bioHack).LabelName;
            }
        }
    }
    /// <summary>
    /// Must run after widgetType and bioHack or environmentDataPoint are set, because each
    /// EnabledByType is decided here and never changes afterwards. Dictionary.Add and the
    /// collection initializer throw on a null or repeated key, so every registered part must be
    /// assigned and distinct.
    /// </summary>
    protected virtual void InitEnableDictionary()
    {
        widgetEnabledStates = new Dictionary<UIWidget, EnableFlags>(14)
        {
            {widgetButton, new EnableFlags(true, false)},
            {iconSprite,   new EnableFlags(true, false)},
        };

        // The reticle is allowed only when the data point opts in. The icon and reticle then swap
        // by scannability: the icon shows while the point is not scannable (and never in gamepad
        // mode), and the reticle shows while it is.
        bool allowReticle = environmentDataPoint != null && environmentDataPoint.UseReticleForScannableIcon;
        widgetEnabledStates.Add(iconReticle, new EnableFlags(allowReticle, true));
        if(allowReticle)
        {
            widgetEnabledStates[iconSprite].TestCondition = () => environmentDataPoint != null && !environmentDataPoint.IsScannableNow() && !InGameOptions.Instance.GamepadMode;
            widgetEnabledStates[iconReticle].TestCondition = () => environmentDataPoint != null && environmentDataPoint.IsScannableNow();
        }
        // A progress ring for hacks; for scans, only in gamepad mode.
        widgetEnabledStates.Add(progressSprite, new EnableFlags(widgetType == WidgetType.HACK || InGameOptions.Instance.GamepadMode, false));
        widgetEnabledStates.Add(ProgressLabel, new EnableFlags(widgetType == WidgetType.HACK, false));
        // The lower label exists only for LevelUp, Dummy and BodyScan hacks.
        widgetEnabledStates.Add(lowerLabel, new EnableFlags(widgetType == WidgetType.HACK && bioHack != null &&
            (bioHack.HackType == BioHack.hackTypes.LevelUp ||
            bioHack.HackType == BioHack.hackTypes.Dummy ||
            bioHack.HackType == BioHack.hackTypes.BodyScan), false));

        if(widgetType == WidgetType.HACK && bioHack != null)
        {
            widgetEnabledStates.Add(levelLabel, new EnableFlags(true, false));
            // Shows the level label only while the player is below the hack's required level.
            widgetEnabledStates[levelLabel].TestCondition = () => bioHack != null && !bioHack.AtHackLevel();
        }
        else
            widgetEnabledStates.Add(levelLabel, new EnableFlags(false, false));


        // Battery parts need a positive startup cost. LevelUp and Dummy hacks also keep the upper
        // label, and showLabelOutsideTimers lets it appear outside the timed states.
        bool allowBattery = widgetType == WidgetType.HACK && bioHack != null && bioHack.StartupBatteryCost > 0.0f;
        showLabelOutsideTimers = bioHack != null && (bioHack.HackType == BioHack.hackTypes.LevelUp || bioHack.HackType == BioHack.hackTypes.Dummy);
        widgetEnabledStates.Add(upperLabel, new EnableFlags(allowBattery || showLabelOutsideTimers, false));
        widgetEnabledStates.Add(iconBatteryCost, new EnableFlags(allowBattery, false));
        widgetEnabledStates.Add(iconBatteryFrame, new EnableFlags(allowBattery, false));
        if(bioHack != null)
        {
            // Battery icons also hide whenever the hack reports it would not charge.
            widgetEnabledStates[iconBatteryCost].TestCondition = () => bioHack != null && bioHack.ShouldChargeForHack();
            widgetEnabledStates[iconBatteryFrame].TestCondition = () => bioHack != null && bioHack.ShouldChargeForHack();
        }

        allWidgets = new UIWidget[widgetEnabledStates.Keys.Count];
        widgetEnabledStates.Keys.CopyTo(allWidgets, 0);
    }

    /// <summary>
    /// Sets each part's EnabledByState from the current state, then applies it. For example,
    /// HACK_READY shows icon, button, level label and battery but hides progress. HACK_START shows
    /// progress, battery and the upper label. SCAN_START, SCAN_IDLE and SCAN_EXIT hide the icon and
    /// button.
    /// </summary>
    private void UpdateWidgetsBasedOnState()
    {
        WidgetState state = widgetState;
        bool inScanMode = state == WidgetState.SCAN_START || state == WidgetState.SCAN_IDLE || state == WidgetState.SCAN_EXIT;

        widgetEnabledStates[iconSprite].EnabledByState = !inScanMode && state != WidgetState.HACK_FAIL;
        if (widgetButton != null)
            widgetEnabledStates[widgetButton].EnabledByState = !inScanMode && state != WidgetState.HACK_FAIL;
        if (iconReticle != null)
            widgetEnabledStates[iconReticle].EnabledByState = state == WidgetState.SCAN_READY;
        if (upperLabel != null)
            widgetEnabledStates[upperLabel].EnabledByState = state != WidgetState.HACK_FAIL && (showLabelOutsideTimers || state == WidgetState.HACK_START || state == WidgetState.HACK_CANCEL);
        if (lowerLabel != null)
            widgetEnabledStates[lowerLabel].EnabledByState = state != WidgetState.HACK_FAIL;
        if (levelLabel != null)
            widgetEnabledStates[levelLabel].EnabledByState = state == WidgetState.HACK_READY;

        widgetEnabledStates[progressSprite].EnabledByState = (state == WidgetState.HACK_START || state == WidgetState.HACK_ACTIVE || state == WidgetState.HACK_COOLDOWN || state == WidgetState.HACK_CANCEL || state == WidgetState.SCAN_PRESTART);
        if (ProgressLabel != null)
            widgetEnabledStates[ProgressLabel].EnabledByState = state == WidgetState.HACK_ACTIVE;

        widgetEnabledStates[iconBatteryCost].EnabledByState = (state == WidgetState.HACK_READY || state == WidgetState.HACK_START);
        widgetEnabledStates[iconBatteryFrame].EnabledByState = (state == WidgetState.HACK_READY || state == WidgetState.HACK_START);

        RefreshWidgets();
    }

    /// <summary>
    /// Each target state accepts only the sources listed in its case. From any other source the
    /// state stays put and the method returns false. HACK_CANCEL and HACK_ACTIVE accept every
    /// source. Success means widgetState really changed. On success, leaving HACK_FAIL closes the
    /// popup and drops the popup count, then the flags are recomputed and the gamepad label is
    /// refreshed.
    /// </summary>
    public virtual bool Transition(WidgetState toState)
    {
        bool isSuccess = false;
        if (toState != widgetState)
        {
            WidgetState fromState = widgetState;
            switch (toState)
            {
                case WidgetState.INACTIVE:
                    // SCAN_EXIT has already run Transition_CleanupScan, so cleanup here runs only
                    // when leaving SCAN_START or SCAN_IDLE directly.
                    if (fromState == WidgetState.SCAN_EXIT ||
                        fromState == WidgetState.SCAN_IDLE ||
                        fromState == WidgetState.SCAN_START)
                    {
                        widgetState = toState;
                        if (fromState != WidgetState.SCAN_EXIT)
                            Transition_CleanupScan();
                        break;
                    }
                    if (fromState == WidgetState.HACK_READY ||
                        fromState == WidgetState.SCAN_READY)
                    {
                        widgetState = toState;
                        break;
                    }
                    break;

                case WidgetState.HACK_READY:
                    if (fromState == WidgetState.HACK_COOLDOWN ||
                        fromState == WidgetState.HACK_FAIL ||
                        fromState == WidgetState.HACK_ACTIVE ||
                        fromState == WidgetState.HACK_START ||
                        fromState == WidgetState.HACK_CANCEL ||
                        fromState == WidgetState.INACTIVE)
                    {
                        widgetState = toState;
                        SetWidgetColor(progressSprite, ColorDefault, 1f);
                        // The claim is released only when leaving an active hack state; a first
                        // entry from INACTIVE never held it.
                        if (fromState != WidgetState.INACTIVE && activeHackWidget == this)
                        {
                            activeHackWidget = null;
                        }
                    }
                    break;

                case WidgetState.HACK_CANCEL:
                    // Cancel always enters. It releases the claim only when coming from INACTIVE,
                    // HACK_READY or HACK_ACTIVE.
                    bool isCancellable = fromState == WidgetState.INACTIVE || fromState == WidgetState.HACK_READY ||
                                         fromState == WidgetState.HACK_ACTIVE;
                    widgetState = toState;
                    if (isCancellable && activeHackWidget == this)
                    {
                        activeHackWidget = null;
                    }
                    break;

                case WidgetState.HACK_START:
                    // The state changes even when another widget already holds activeHackWidget;
                    // this widget just does not take the claim then.
                    bool isStartable = (fromState == WidgetState.INACTIVE || fromState == WidgetState.HACK_READY || fromState == WidgetState.HACK_ACTIVE);
                    if (isStartable)
                    {
                        widgetState = toState;
                        if (activeHackWidget == null)
                        {
                            activeHackWidget = this;
                        }
                    }
                    break;

                case WidgetState.HACK_ACTIVE:
                    widgetState = toState;
                    if (activeHackWidget == this)
                    {
                        activeHackWidget = null;
                    }
                    break;

                case WidgetState.HACK_COOLDOWN:
                    if (fromState == WidgetState.HACK_START ||
                        fromState == WidgetState.HACK_ACTIVE ||
                        fromState == WidgetState.HACK_CANCEL)
                    {
                        widgetState = toState;
                        // Cooldown tints the progress ring with the battery color; HACK_READY and
                        // SCAN_READY restore ColorDefault.
                        SetWidgetColor(progressSprite, batteryColor, 1f);
                    }
                    break;

                case WidgetState.SCAN_READY:
                    if (fromState == WidgetState.HACK_READY ||
                        fromState == WidgetState.INACTIVE ||
                        fromState == WidgetState.SCAN_EXIT ||
                        fromState == WidgetState.SCAN_PRESTART)
                    {
                        // The fill is reset so a later scan starts with an empty ring.
                        UpdateProgress(0f);
                        SetWidgetColor(progressSprite, ColorDefault, 1f);
                        widgetState = toState;
                        if (activeHackWidget == this)
                        {
                            activeHackWidget = null;
                        }
                    }
                    break;

                case WidgetState.SCAN_PRESTART:
                    // Requires a scannable point, permission from NetworkMode to enter the enhance
                    // state, no active widget, and either no call or a call that agrees to be
                    // ignored. Because && short-circuits, TryIgnoreCall runs only when no other
                    // widget is active.
                    if (fromState == WidgetState.SCAN_READY && environmentDataPoint.IsScannableNow() && NetworkMode.Instance.CanTransitionToEnhanceState())
                    {
                        PhoneCall curCall = NetworkMode.Instance.GetCurrentPhoneCall();
                        if(activeHackWidget == null && (curCall==null || curCall.TryIgnoreCall()))
                        {
                            Transition_ScanPreStart();
                            activeHackWidget = this;
                        }
                    }
                    break;

                case WidgetState.SCAN_START:
                    // Unlike PRESTART, this path does not check activeHackWidget. It dereferences
                    // environmentDataPoint, so only scan widgets may be sent here.
                    if (fromState == WidgetState.SCAN_READY || fromState == WidgetState.SCAN_PRESTART)
                    {
                        if (environmentDataPoint.IsScannableNow() && NetworkMode.Instance.CanTransitionToEnhanceState())
                        {
                            PhoneCall curCall = NetworkMode.Instance.GetCurrentPhoneCall();
                            if(curCall==null || curCall.TryIgnoreCall())
                            {
                                // Transition_ScanStart assigns widgetState itself, which is how
                                // the success check below sees the change.
                                Transition_ScanStart();
                            }
                        }
                    }
                    break;

                case WidgetState.SCAN_IDLE:
                    if (fromState == WidgetState.SCAN_START)
                    {
                        widgetState = toState;
                        // The in-world renderer is hidden once the readable UI opens. Closing that
                        // UI (OnEnvironmentDataPointUIClosure) is what leads on to SCAN_EXIT.
                        if (environmentDataPoint.ViewableDataRenderer != null)
                        {
                            environmentDataPoint.ViewableDataRenderer.enabled = false;
                        }
                        CreateScanUI();
                    }
                    break;

                case WidgetState.SCAN_EXIT:
                    if (fromState == WidgetState.SCAN_IDLE || fromState == WidgetState.SCAN_START)
                    {
                        widgetState = toState;
                        // A zero timer makes the first UpdateTimeLeft call in LateUpdate return
                        // true, so SCAN_EXIT returns to SCAN_READY on the next frame.
                        timeLeft = 0;
                        if (activeHackWidget == this)
                        {
                            activeHackWidget = null;
                        }
                        Transition_CleanupScan();
                    }
                    break;

                case WidgetState.HACK_FAIL:
                    if (fromState == WidgetState.HACK_READY || fromState == WidgetState.HACK_FAIL)
                    {
                        widgetState = toState;
                        timeLeft = delayHackFail;
                        // Counts this widget as holding a data popup, which blocks taps on all
                        // widgets until the state is left.
                        SetInDataPopup(true);
                    }
                    break;
            }

            // Covers cases that ran but left widgetState unchanged, such as a refused source or a
            // failed scan precondition.
            isSuccess = (fromState != toState && widgetState != fromState);
            if (isSuccess)
            {
                if (fromState == WidgetState.HACK_FAIL)
                {
                    failedHackPopup.Close();
                    SetInDataPopup(false);
                }
                UpdateWidgetsBasedOnState();
            }
        }

        if (isSuccess)
        {
            UpdateGamepadLabel();
        }

        return isSuccess;
    }

    /// <summary>
    /// Undoes Transition_ScanStart: NetworkMode goes from ENHANCE back to IDLE, the renderer is
    /// hidden, dialog stops, the bar's data UI is cleared and the pause request is released.
    /// </summary>
    private void Transition_CleanupScan()
    {
        NetworkMode.Instance.Transition(NetworkMode.State.ENHANCE, NetworkMode.State.IDLE);
        if (environmentDataPoint.ViewableDataRenderer != null)
        {
            environmentDataPoint.ViewableDataRenderer.enabled = false;
        }
        environmentDataPoint.StopDialogOnExit();

        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ClearEnvironmentDataUI();
        }

        requestPause.Release();
    }

    /// <summary>
    /// Enters the enhance mode, fades the screen toward the target's corner rectangle when
    /// GetCorners succeeds, plays the startup cue, shows the renderer, arms the SCAN_START timer
    /// and requests a pause.
    /// </summary>
    private void Transition_ScanStart()
    {
        Vector2 lowerLeft;
        Vector2 upperRight;
        NetworkMode.Instance.Transition(NetworkMode.State.ENHANCE);
        if (GetCorners(out lowerLeft, out upperRight))
        {
            ScreenColorFade.Enhance(new Vector4(lowerLeft.x, lowerLeft.y, upperRight.x, upperRight.y), delayScanProgress);
        }
        widgetState = WidgetState.SCAN_START;
        environmentDataPoint.PlayStartUp();
        if (environmentDataPoint.ViewableDataRenderer != null)
        {
            environmentDataPoint.ViewableDataRenderer.enabled = true;
        }
        timeLeft = delayScanProgress;
        requestPause.Request();
    }

    /// <summary>
    /// Repeats the scannability check and only then moves to SCAN_PRESTART and plays the startup
    /// cue.
    /// </summary>
    private void Transition_ScanPreStart()
    {
        if(environmentDataPoint != null && environmentDataPoint.IsScannableNow())
        {
            widgetState = WidgetState.SCAN_PRESTART;
            environmentDataPoint.PlayStartUp();
        }
    }

    /// <summary>
    /// Clamps both corners into the rectangle from GetScreenBounds, axis by axis.
    /// </summary>
    private void ClampCorners(ref Vector2 lowerLeft, ref Vector2 upperRight)
    {
        Vector4 screenBounds = GetScreenBounds();

        lowerLeft.x = Mathf.Clamp(lowerLeft.x, screenBounds.x, screenBounds.z);
        lowerLeft.y = Mathf.Clamp(lowerLeft.y, screenBounds.y, screenBounds.w);

        upperRight.x = Mathf.Clamp(upperRight.x, screenBounds.x, screenBounds.z);
        upperRight.y = Mathf.Clamp(upperRight.y, screenBounds.y, screenBounds.w);
    }

    /// <summary>
    /// Returns (minX, minY, maxX, maxY) in viewport units. For a 0..1 viewport, normal mode gives
    /// 0.001..0.999. Phone view with the default 0.01 margins gives 0.01..0.99.
    /// </summary>
    private Vector4 GetScreenBounds()
    {
        Vector2 offsetMin = CameraUtils.Viewport.ScreenMin;
        Vector2 offsetMax = CameraUtils.Viewport.ScreenMax;

        if (usedInPhoneViewMode)
        {
            offsetMin += new Vector2(reticleViewportBoundaries.x, reticleViewportBoundaries.y);
            offsetMax -= new Vector2(reticleViewportBoundaries.z, reticleViewportBoundaries.w);
        }
        else
        {
            offsetMin += new Vector2(.001f, .001f);
            offsetMax -= new Vector2(.001f, .001f);
        }

        return new Vector4(offsetMin.x, offsetMin.y, offsetMax.x, offsetMax.y);
    }

    /// <summary>
    /// Opens the data point's readable UI and hooks its close event. If no root or no
    /// UIEnvDataReadable comes back, no close handler is attached. The scan then leaves SCAN_IDLE
    /// only through OnChangeControlState.
    /// </summary>
    private void CreateScanUI()
    {
        GameObject root = environmentDataPoint.OpenEnvironmentDataPointUI();
        if (root != null)
        {
            uiEnvDataReadable = root.GetComponent<UIEnvDataReadable>();
            if (uiEnvDataReadable != null)
            {
                uiEnvDataReadable.OnClose += OnEnvironmentDataPointUIClosure;
            }
        }
    }

    /// <summary>
    /// Unhooks itself and clears the bar. When the acquired-item screen is wanted and the item
    /// exists, SCAN_EXIT waits until that screen closes. Otherwise SCAN_EXIT happens at once.
    /// </summary>
    private void OnEnvironmentDataPointUIClosure()
    {
        if (uiEnvDataReadable != null)
        {
            uiEnvDataReadable.OnClose -= OnEnvironmentDataPointUIClosure;
        }

        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ClearEnvironmentDataUI();
        }

        if (environmentDataPoint.ShowAcquiredUI)
        {
            BaseItem envDataItem = ItemDatabase.Instance.GetBaseItem(environmentDataPoint.DataPointItemID);
            BaseItem inventoryItemData = ItemDatabase.Instance.GetBaseItem(environmentDataPoint.VisibleInventoryItemID);

            if (envDataItem != null)
            {
                // Declared null first so the lambda can refer to itself and unsubscribe after one
                // call.
                System.Action handlePOIAcquiredClose = null;
                handlePOIAcquiredClose = () =>
                    {
                        uiPOIAcquiredRoot.closeEvent -= handlePOIAcquiredClose;
                        Transition(WidgetState.SCAN_EXIT);
                    };
                uiPOIAcquiredRoot = UIRestrictionDisplayLauncher.InstantiatePrefab();

                uiPOIAcquiredRoot.closeEvent += handlePOIAcquiredClose;

                // A missing visible inventory item yields a null icon rather than skipping the
                // screen.
                string icon = inventoryItemData != null ? inventoryItemData.AcquiredIcon : null;
                uiPOIAcquiredRoot.Init(envDataItem, icon, HardcodedLocalizedTextManager.getLocalizedString("UIHackWidget60420816"),"[ff8a24]");
            }
            else
            {
                Transition(WidgetState.SCAN_EXIT);
            }
        }
        else
        {
            Transition(WidgetState.SCAN_EXIT);
        }

        environmentDataPoint.StopDialogOnExit();
        // Cleared so OnDestroy does not unsubscribe again from a readable that has already closed.
        uiEnvDataReadable = null;
    }

    /// <summary>
    /// Offsets shorter than one pixel turn offset mode off. For example, (0.5, 0.5) has
    /// sqrMagnitude 0.5 and gives no offset, while (12.7, -3.2) is floored to (12, -4). The line
    /// callback is hooked here only when enabled; otherwise OnEnable hooks it.
    /// </summary>
    public void SetOffset(Vector2 offset)
    {
        offsetFromCenter = (offset.sqrMagnitude >= 1f);
        if (offsetFromCenter)
        {
            pixelOffset = offset;
            pixelOffset.x = Mathf.Floor(pixelOffset.x);
            pixelOffset.y = Mathf.Floor(pixelOffset.y);

            if (enabled)
            {
                UINetworkBar.OnRequestWidgetLines += OnRequestWidgetLines;
            }
        }
    }

    /// <summary>
    /// Hooks button input, clears any stale press and registers in allHackWidgets. It is paired
    /// with OnDisable.
    /// </summary>
    private void OnEnable()
    {
        if (widgetButton != null)
        {
            UIEventListener.Get(widgetButton.gameObject).onPress += OnPress;
            UIEventListener.Get(widgetButton.gameObject).onDrag += OnDrag;
        }
        buttonPressed = false;

        if(this.offsetFromCenter)
            UINetworkBar.OnRequestWidgetLines += OnRequestWidgetLines;

        allHackWidgets.Add(this);
    }
    protected virtual void OnDisable()
    {
        if(widgetButton != null)
        {
            UIEventListener.Get(widgetButton.gameObject).onPress -= OnPress;
            UIEventListener.Get(widgetButton.gameObject).onDrag -= OnDrag;
        }

        if (offsetFromCenter)
            UINetworkBar.OnRequestWidgetLines -= OnRequestWidgetLines;

        // Sends a release to the hack so a press held while disabling does not stay down.
        if (buttonPressed)
        {
            if(bioHack != null)
                bioHack.Pressed(false);

            buttonPressed = false;
        }

        if(allHackWidgets.Remove(this) && allHackWidgets.Count < 1)
            allHackWidgets.Clear();
    }

    /// <summary>
    /// Undoes every subscription, the pause request, this widget's popup count and its
    /// active-widget claim, so none of them outlive the object.
    /// </summary>
    private void OnDestroy()
    {
        UnsubscribeFromBodyscanOrPassport();

        if (uiEnvDataReadable != null)
        {
            uiEnvDataReadable.OnClose -= OnEnvironmentDataPointUIClosure;
        }

        if (subscribedForBioHackActivation)
        {
            BioHack.OnActivatedAnyHack -= HandleBioHackOnHackChanged;
            BioHack.OnDeactivateHack -= HandleBioHackOnHackChanged;
            subscribedForBioHackActivation = false;
        }
        
        NetworkMode.OnChangeControlState -= OnChangeControlState;
        InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChanged;
        requestPause.Release();
        SetInDataPopup(false);
        base.transform.parent = null;

        if (activeHackWidget == this)
        {
            activeHackWidget = null;
        }
    }

    /// <summary>
    /// Gameplay and any unlisted state hide the widget. PhoneView shows only phone-scan points.
    /// </summary>
    private void OnChangeControlState(NetworkMode.UserControlState state)
    {
        switch (state)
        {
            case NetworkMode.UserControlState.Gameplay:
            default:
                enabledByUserControlState = false;
                break;
            case NetworkMode.UserControlState.Network:
                enabledByUserControlState = true;
                UpdateTransformParent();
                RefreshWidgets();
                break;
            case NetworkMode.UserControlState.PhoneView:
                //Phone scanables don't get updated in any of the states, not sure about others
                enabledByUserControlState = usedInPhoneViewMode;
                break;
        }

        if (enabledByUserControlState)
        {
            //Only refresh the widgets if the object can reasonably be in the visible set
            UpdateTransformParent();
            RefreshWidgets();
        }
        else
        {
            // A successful Transition already refreshed through UpdateWidgetsBasedOnState, so an
            // explicit refresh is needed only when no transition happened. Leaving a visible
            // control state exits a running scan and resets a failed hack.
            bool transitioned;
            if (widgetState == WidgetState.SCAN_IDLE || widgetState == WidgetState.SCAN_START)
            {
                transitioned = Transition(WidgetState.SCAN_EXIT);
            }
            else if (widgetState == WidgetState.HACK_FAIL)
            {
                transitioned = Transition(WidgetState.HACK_READY);
            }
            else
            {
                transitioned = false;
            }

            if (!transitioned)
            {
                RefreshWidgets();
            }
            UpdateTransformParent();
        }
    }

    /// <summary>
    /// Visible widgets sit under the UI panel; hidden ones move to the proxy parent. Scale is reset
    /// to one because assigning Transform.parent keeps the world scale.
    /// </summary>
    protected virtual void UpdateTransformParent()
    {
        if(enabledByUserControlState)
        {
            if (uiPanelTransform != null && cachedTransform.parent != uiPanelTransform)
            {
                cachedTransform.parent = uiPanelTransform;
                cachedTransform.localScale = Vector3.one;
            }
        }
        else
        {
            if (gameplayModeProxyParent != null && cachedTransform.parent != gameplayModeProxyParent)
            {
                cachedTransform.parent = gameplayModeProxyParent;
                cachedTransform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Sets hasClicked, which LateUpdate reads in SCAN_READY and clears at the end of the same
    /// frame. The hack and any OnClicked listeners are told at once.
    /// </summary>
    private void OnClick(GameObject obj)
    {
        if (ShouldAllowTaps(obj))
        {
            hasClicked = true;
            if (bioHack != null)
            {
                bioHack.Clicked();
            }

            if(OnClicked != null)
            {
                OnClicked();
            }
        }
    }

    public void OnClickOfReticle()
    {
        if (widgetButton != null)
        {
            OnClick(widgetButton.gameObject);
        }
    }

    /// <summary>
    /// A release after a tracked press counts as a click. Press-down is forwarded only when taps
    /// are allowed, but a release is always forwarded, so hack and data point never stay pressed.
    /// Called as OnPress(null, false) while pressed, OnClick fails ShouldAllowTaps, so only the
    /// release is sent.
    /// </summary>
    private void OnPress(GameObject obj, bool isDown)
    {
        if (buttonPressed && !isDown)
        {
            OnClick(obj);
        }

        if (isDown == false || ShouldAllowTaps(obj))
        {
            if (bioHack != null)
            {
                bioHack.Pressed(isDown);
            }
            if (environmentDataPoint != null)
            {
                environmentDataPoint.Pressed(isDown);
            }
        }

        buttonPressed = isDown;
    }

    private void OnDrag(GameObject obj, Vector2 delta)
    {
        //Hack for input remapping kit. Don't release the button if we're just dragging on the button
        if (buttonPressed && !TestIsTouchOnReticle())
        {
            buttonPressed = false;
            if (bioHack != null)
            {
                bioHack.Pressed(false);
            }
        }
    }

    /// <summary>
    /// Builds a screen rectangle from the button's first world corner, padded by 5 pixels on each
    /// side. For example, a corner at (100, 200) on a 64×64 button gives x 95..169 and y 195..269.
    /// With no current touch the result is true.
    /// </summary>
    private bool TestIsTouchOnReticle()
    {
        bool touchIsOnReticle;
        if (widgetButton != null && widgetButton.enabled == true)
        {
            Vector3[] buttonBounds = widgetButton.worldCorners;
            var pos = UICamera.mainCamera.WorldToScreenPoint(buttonBounds[0]);
            var rect = new Rect(pos.x - 5, pos.y - 5, widgetButton.width + 10, widgetButton.height + 10);
            touchIsOnReticle = UICamera.currentTouch == null || rect.Contains(UICamera.currentTouch.pos);
        }
        else
        {
            touchIsOnReticle = false;
        }
        return touchIsOnReticle;
    }

    private bool ShouldAllowTaps(GameObject tappedObject)
    {
        // Any open data popup on any widget blocks taps, and the tapped object must be active with
        // an enabled collider.
        if (activeDataPopupCount < 1 && tappedObject != null && tappedObject.activeInHierarchy)
        {
            Collider tappedCollider = tappedObject.GetComponent<Collider>();
            return tappedCollider != null && tappedCollider.enabled;
        }
        return false;
    }

    private bool inDataPopup;
    /// <summary>
    /// Number of widgets whose inDataPopup is true. SetInDataPopup changes it only when a widget's
    /// flag flips, so each widget adds at most one.
    /// </summary>
    private static int activeDataPopupCount = 0;

    private void SetInDataPopup(bool enterDataPopup)
    {
        if (inDataPopup != enterDataPopup)
        {
            inDataPopup = enterDataPopup;

            if (inDataPopup)
                activeDataPopupCount++;
            else
                activeDataPopupCount--;
        }
    }

    /// <summary>
    /// Caches the transform, wraps the pause request and seeds the prompt list from the single
    /// serialized prompt. In gamepad mode the progress sprite is pushed to depth -502 so it draws
    /// behind.
    /// </summary>
    protected virtual void Awake()
    {
        cachedTransform = transform;

        requestPause = new SafeRequester(TimeManager.RequestPause);

        if(singleButtonPrompt != null)
        {
            buttonPrompts = new List<UIGamepadButton>(1);
            buttonPrompts.Add(singleButtonPrompt);
        }

        if(InGameOptions.Instance.GamepadMode && gamepadWidget != null && progressSprite != null)
            progressSprite.depth = -502;
    }

    /// <summary>
    /// Starts hidden and parents by the current control flag, which is false at this point. It then
    /// follows control-state and gamepad-mode changes, syncing the gamepad widget once right away.
    /// </summary>
    void Start()
    {
        widgetVisible = false;
        UpdateTransformParent();
        NetworkMode.OnChangeControlState += OnChangeControlState;
        InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChanged;
        OnGamepadModeChanged(InGameOptions.Instance.GamepadMode);
    }

    private void OnGamepadModeChanged(bool gamepadMode)
    {
        if (gamepadWidget) { gamepadWidget.gameObject.SetActive(gamepadMode); }
    }

    /// <summary>
    /// Call once after assigning BioHack or EnvironmentDataPoint: a SCAN widget dereferences the
    /// data point at once. A HACK widget without a bioHack gets no sprite and no transition, so it
    /// stays INACTIVE.
    /// </summary>
    public void Setup(WidgetType wtype)
    {
        widgetType = wtype;

        if(gamepadWidget != null)
        {
            gamepadIconSprite = gamepadWidget.OmniSprite;
            gamepadInfoLabel = gamepadWidget.Label;
        }

        InitEnableDictionary();
        if (widgetType == WidgetType.SCAN)
        {
            usedInPhoneViewMode = environmentDataPoint.ScanOnlyFromPhone;
            if (environmentDataPoint.ViewableDataRenderer != null)
            {
                environmentDataPoint.ViewableDataRenderer.enabled = false;
            }

            // This type-to-sprite mapping is repeated in UpdateEnviroSprite; both must change
            // together.
            string spriteName = string.Empty;
            if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.Voice)
            {
                spriteName = "phonetap";
            }
            else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.Email ||
                    environmentDataPoint.dataType == EnvironmentDataPoint.DataType.EvilCamMonitor ||
                    environmentDataPoint.dataType == EnvironmentDataPoint.DataType.ImageMonitor ||
					environmentDataPoint.dataType == EnvironmentDataPoint.DataType.PassportMonitor ||
					environmentDataPoint.dataType == EnvironmentDataPoint.DataType.TSAMonitor ||
                    environmentDataPoint.dataType == EnvironmentDataPoint.DataType.HoustonData)
            {
                spriteName = "email";
            }
            else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.TutPoster)
            {
                spriteName = "information";
            }
            else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.DevCommentary)
            {
                spriteName = "camoDevCom";
            }
            else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.FakePOI)
            {
                spriteName = "information2";
            }
            else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.Photo)
            {
                spriteName = "camera";
            }
            else
            {
                spriteName = "envData";
            }

            UpdateHackSprite(spriteName);
            Transition(WidgetState.SCAN_READY);
        }
        else //wtype == WidgetType.HACK)
        {
            if(bioHack != null)
            {
                UpdateBatterySprite(bioHack.StartupBatteryCost);
                UpdateHackLevel(bioHack.HackerLevel);

                // The flag keeps the global hack events subscribed once per widget; OnDestroy
                // removes them.
                if (bioHack != null && !subscribedForBioHackActivation)
                {
                    // Due to limitations of the @extend system, should bioHack.HackType == hackTypes.ThreatLevel, bioHack will be a BioObjectHack rather than ThreatLevelHack.
                    // In this situation, we need to manually trigger an update of the ThreatLevel icon and label in the case of the player increasing the threat level.
                    BioHack.OnActivatedAnyHack += HandleBioHackOnHackChanged;
                    BioHack.OnDeactivateHack += HandleBioHackOnHackChanged;
                    subscribedForBioHackActivation = true;
                }

                Transition(WidgetState.HACK_READY);
            }
        }

        if(InGameOptions.Instance.GamepadMode && gamepadInfoLabel != null)
            gamepadInfoLabel.text = GetGamepadLabelText() + " ";

        UpdateUILabel(ProgressLabel, string.Empty);
        UpdateProgress(0f);
        Setup_HackOverrideProperties();

        // Prompts stay off until ShowHackButtonPrompt assigns an action.
        if(buttonPrompts != null)
            for(int i = 0; i < buttonPrompts.Count; i++)
                buttonPrompts[i].enabled = false;

        // Computes bounds and viewport position now, so visibility tests have a position before
        // the first LateUpdate.
        UpdateWidgetBounds(true);
    }

    /// <summary>
    /// Reapplies the scan sprite mapping and hides the in-world renderer. It does nothing for hack
    /// widgets or when no data point is set.
    /// </summary>
    public void UpdateEnviroSprite()
    {
        if (widgetType == WidgetType.SCAN)
        {
            if (environmentDataPoint != null)
            {
                if (environmentDataPoint.ViewableDataRenderer != null)
                {
                    environmentDataPoint.ViewableDataRenderer.enabled = false;
                }

                string spriteName = string.Empty;
                if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.Voice)
                {
                    spriteName = "phonetap";
                }
                else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.Email ||
                        environmentDataPoint.dataType == EnvironmentDataPoint.DataType.EvilCamMonitor ||
                        environmentDataPoint.dataType == EnvironmentDataPoint.DataType.ImageMonitor ||
						environmentDataPoint.dataType == EnvironmentDataPoint.DataType.PassportMonitor ||
						environmentDataPoint.dataType == EnvironmentDataPoint.DataType.TSAMonitor||
                        environmentDataPoint.dataType == EnvironmentDataPoint.DataType.HoustonData)
                {
                    spriteName = "email";
                }
                else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.TutPoster)
                {
                    spriteName = "information";
                }
                else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.DevCommentary)
                {
                    spriteName = "camoDevCom";
                }
                else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.FakePOI)
                {
                    spriteName = "information2";
                }
                else if (environmentDataPoint.dataType == EnvironmentDataPoint.DataType.Photo)
                {
                    spriteName = "camera";
                }
                else
                {
                    spriteName = "envData";
                }

                UpdateHackSprite(spriteName);
            }
        }
    }

    private void Setup_HackOverrideProperties()
    {
        if (bioHack != null)
        {
            if (bioHack.HackType == BioHack.hackTypes.LevelUp)
            {
                // LevelUp hacks recolor both labels with the network access color.
                upperLabel.color = NetworkMode.COLOR_ACCESS;
                lowerLabel.color = NetworkMode.COLOR_ACCESS;
            }
        }
    }

    private void HandleBioHackOnHackChanged(BioHack activatedBioHack)
    {
        // The events fire for every hack, so only this widget's own hack triggers a sprite and
        // color update.
        if (bioHack != null && activatedBioHack == bioHack)
        {
            UpdateHackSpriteAndColor();
        }
    }

    public virtual void UpdateGamepadLabel()
    {
        if(InGameOptions.Instance.GamepadMode && gamepadInfoLabel != null)
        {
            gamepadInfoLabel.text = GetGamepadLabelText() + " ";

            if (IconSprite != null && iconReticle != null)
                IconSprite.enabled = !this.iconReticle.gameObject.activeSelf;
        }
    }

    public void UpdateHackLevel(int level)
    {
        // Stored as a plain integer string, for example 3 becomes "3". GetHackerLevelString
        // formats levels differently for the gamepad label.
        hackLevelString = level.ToString();
        UpdateUILabel(levelLabel, hackLevelString);

        UpdateGamepadLabel();
    }

    public void UpdateProgress(float amount)
    {
        progressSprite.fillAmount = amount;
    }

    public void UpdateTimer(float time)
    {
        if (ProgressLabel != null)
        {
            // Whole seconds rounded up: 2.1 shows "3", and zero or less shows nothing. In gamepad
            // mode, visible text sets the icon to 45×45.
            ProgressLabel.text = time > 0 ? ((int)Mathf.Ceil(time)).ToString() : string.Empty;
            if (InGameOptions.Instance.GamepadMode && ProgressLabel.enabled && !string.IsNullOrEmpty(ProgressLabel.text))
            {
                IconSprite.width = 45;
                IconSprite.height = 45;
            }
        }
    }

    /// <summary>
    /// Chooses the sprite routine by widget type, then refreshes the gamepad label. RefreshWidgets
    /// calls it each time the widget is visible.
    /// </summary>
    protected void UpdateIconSprite()
    {
        if(widgetType == WidgetType.HACK && bioHack != null)
        {
            UpdateHackSpriteAndColor();
        }
        else if (widgetType == WidgetType.SCAN && environmentDataPoint != null)
        {
            UpdateDataSpriteAndColor();
        }

        UpdateGamepadLabel();
    }

    private void UpdateDataSpriteAndColor()
    {
        Color c;
        float alpha = 1f;
        float scale = environmentDataPoint.OverrideUndiscoveredScale;
        if (environmentDataPoint.IsDiscovered)
        {
            // Discovered points use the discovered scale unless in gamepad mode; undiscovered
            // points always use the undiscovered scale.
            c = environmentDataPoint.OverrideDiscoveredColor != WorldProperties.Instance.colorBioObjectDefault ? environmentDataPoint.OverrideDiscoveredColor : WorldProperties.Instance.colorBioObjectDefault;
            if (!InGameOptions.Instance.GamepadMode)
            {
                scale = environmentDataPoint.OverrideDiscoveredScale;
            }
        }
        else
        {
            c = environmentDataPoint.OverrideUndiscoveredColor != ColorEnvData ? environmentDataPoint.OverrideUndiscoveredColor : ColorEnvData;
            scale = environmentDataPoint.OverrideUndiscoveredScale;
        }


        if (environmentDataPoint.IsScannableNow())
        {
            scaleReticleOverTargetBounds = environmentDataPoint.UseReticleForScannableIcon;
            // Alpha is 0.5 for a discovered scannable point, 1 for an undiscovered one, and 0.2
            // when the point is not scannable now. Only scannable points can set
            // scaleReticleOverTargetBounds, which UpdatePositionAndScale reads.
            alpha = environmentDataPoint.IsDiscovered ? .5f : 1f;
        }
        else
        {
            scaleReticleOverTargetBounds = false;
            alpha = .2f;
        }

        if(iconReticle != null)
            SetWidgetColor(iconReticle, environmentDataPoint.IsDiscovered ? WorldProperties.Instance.colorPOICameraModeScanned : WorldProperties.Instance.colorPOICameraModeDefault, 1f);

        // Phone-only points use the chosen color's own alpha instead of the scannability alpha.
        if (this.environmentDataPoint.ScanOnlyFromPhone)
            SetWidgetColor(IconSprite, c, c.a);
        else
            SetWidgetColor(IconSprite, c, alpha);
        // Scales the size stored by UpdateHackSprite; for example, 40×40 at scale 1.5 becomes
        // 60×60.
        SetWidgetPixelPerfectScaled(IconSprite, scale, iconWidth, iconHeight);
        SetWidgetPixelPerfectScaled(gamepadInfoLabel, 1f);
    }

    public void UpdateHackSpriteAndColor()
    {
        HackIcon icon;
        Color c;
        // Requires a non-null bioHack; the hack supplies both icon and tint, and its alpha factor
        // sets the opacity.
        this.bioHack.GetHackIcon(out icon, out c);

        UpdateHackSprite(HackIconToString(icon));
        SetWidgetColor(IconSprite, c, bioHack.GetAlphaFactor());
    }

    /// <summary>
    /// Starts from the sprite's native size times the hack's scale, then clamps width and then
    /// height into the visible range while keeping the aspect ratio. Outside gamepad mode, 100×60
    /// gives width above 50 and scalar 0.5, so 50×30; a height of 30 is in range and stays. A width
    /// or height of 0 is left as is, which avoids dividing by zero.
    /// </summary>
    private void UpdateHackSprite(string spriteName)
    {
        if (IconSprite != null)
        {
            IconSprite.spriteName = spriteName;
            IconSprite.MakePixelPerfect();
            float iconScale = 1f;
            if (bioHack != null)
            {
                iconScale = bioHack.GetScaleFactor() * bioHack.SpriteScale;
            }
            float width = IconSprite.width * iconScale;
            float height = IconSprite.height * iconScale;

            float scalar = 1f;
            if (width < MinimumVisibleSpriteSize)
            {
                if (width > 0)
                {
                    scalar = MinimumVisibleSpriteSize / width;
                    width = MinimumVisibleSpriteSize;
                    height *= scalar;
                }
            }
            else if (width > MaximumVisibleSpriteSize)
            {
                scalar = MaximumVisibleSpriteSize / width;
                width = MaximumVisibleSpriteSize;
                height *= scalar;
            }

            if (height < MinimumVisibleSpriteSize)
            {
                if (height > 0)
                {
                    scalar = MinimumVisibleSpriteSize / height;
                    height = MinimumVisibleSpriteSize;
                    width *= scalar;
                }
            }
            else if (height > MaximumVisibleSpriteSize)
            {
                scalar = MaximumVisibleSpriteSize / height;
                height = MaximumVisibleSpriteSize;
                width *= scalar;
            }

            iconWidth = (int)width;
            iconHeight = (int)height;

            IconSprite.width = iconWidth;
            IconSprite.height = iconHeight;

            // The hack's sprite offset applies only outside gamepad mode; z is kept so draw depth
            // does not change.
            if (!InGameOptions.Instance.GamepadMode && bioHack != null)
            {
                Vector2 spriteOffset = bioHack.SpriteOffset;
                IconSprite.cachedTransform.localPosition = new Vector3(spriteOffset.x, spriteOffset.y, IconSprite.cachedTransform.localPosition.z);
            }
            IconSprite.MarkAsChanged();
        }
    }

    private void UpdateBatterySprite(float fillValue)
    {
        // Costs of 0.05 or less leave the battery sprites untouched.
        if(fillValue > 0.05f)
        {
            iconBatteryCost.fillAmount = fillValue;
            SetWidgetColor(iconBatteryCost, batteryColor, 1f);
            SetWidgetColor(iconBatteryFrame, batteryColor, 1f);
        }
    }

    public void UpdateDefaultLabelText(string text)
    {
        UpdateUILabel(upperLabel, text);
    }

    public void UpdateLowerLabelText(string text)
    {
        UpdateUILabel(lowerLabel, text);
    }

    private void UpdateUILabel(UILabel label, string widgetText)
    {
        if (label != null)
        {
            label.text = widgetText;
        }
    }

    private void UpdateWidgetEnableState(UIWidget widget)
    {
        // The widget must be a key in widgetEnabledStates; a missing key makes the indexer throw.
        // The UILabel cast relies on Unity's object-to-bool test, so only label parts are
        // suppressed when labelIsOutOfRange is set.
        EnableFlags flags = widgetEnabledStates[widget];
        bool isEnabled = flags.IsEnabled() && !(labelIsOutOfRange && widget as UILabel);
        SetWidgetEnableState(widget, isEnabled, flags.AffectsGameObject);
    }

    /// <summary>
    /// Writes only when the state differs. The button's collider follows its visibility. Disabling
    /// the button calls OnPress(null, false), which releases any held press without counting a
    /// click.
    /// </summary>
    private void SetWidgetEnableState(UIWidget widget, bool shouldEnable, bool affectsGO)
    {
        if (widget != null)
        {
            if (affectsGO)
            {
                if (widget.gameObject.activeSelf != shouldEnable)
                {
                    widget.gameObject.SetActive(shouldEnable);
                }
            }
            else
            {
                if (widget.enabled != shouldEnable)
                {
                    widget.enabled = shouldEnable;
                }
            }

            if (widget == widgetButton)
            {
                Collider c = widget.GetComponent<Collider>();
                if (c != null)
                {
                    c.enabled = shouldEnable;
                    if (shouldEnable == false)
                    {
                        OnPress(null, false);
                    }
                }
            }
        }
    }

    private void SetWidgetColor(UIWidget widget, Color color, float alpha)
    {
        if (widget != null)
        {
            widget.color = new Color(color.r, color.g, color.b, alpha);
        }
    }

    private void SetWidgetPixelPerfectScaled(UIWidget widget, float scalar)
    {
        if (widget != null)
        {
            SetWidgetPixelPerfectScaled(widget, scalar, widget.width, widget.height);
        }
    }

    /// <summary>
    /// MakePixelPerfect runs first, then the given size is scaled and truncated; for example, 64×32
    /// at 0.75 becomes 48×24.
    /// </summary>
    private void SetWidgetPixelPerfectScaled(UIWidget widget, float scalar, int width, int height)
    {
        if (widget != null)
        {
            widget.MakePixelPerfect();
            widget.width = (int)(width * scalar);
            widget.height = (int)(height * scalar);
        }
    }

    private void SetWidgetSize(UIWidget widget, int x, int y)
    {
        widget.width = x;
        widget.height = y;
    }

    private static string GetHackerLevelString(int level)
    {
        // Level 0 gives "0.5" and any other level gets ".0" appended, for example 2 gives "2.0".
        return level == 0 ? "0.5" : level + ".0";
    }

    public virtual bool IsInVisibleSet()
    {
        // Requires a control state that shows this widget, being in range, and no override.
        return enabledByUserControlState && IsInRange && !overrideDisabled;
    }

    /// <summary>
    /// Needs allWidgets from Setup. When visible, the icon is updated and every part's flags are
    /// applied. When hidden, a held press is released. Only real widgets toggle widgetParentObject.
    /// </summary>
    public void RefreshWidgets()
    {
        bool isVisible = widgetVisible && IsInVisibleSet();

        if (widgetParentObject != null)
        {
            if (IsRealWidget)
                widgetParentObject.SetActive(isVisible);
            if (isVisible)
            {
                UpdateIconSprite();
                for (int i = 0; i < allWidgets.Length; ++i)
                {
                    UpdateWidgetEnableState(allWidgets[i]);
                }
            }
            else if (buttonPressed)
            {
                SimulatePress(false);
            }
        }

        if (isVisible)
        {
            UpdateGamepadLabel();
        }
    }

    private void LateUpdate()
    {
        // A real widget whose target is gone destroys itself and skips the rest of the frame.
        if (target == null && IsRealWidget)
        {
            MarkForRemoval();
            return;
        }

        bool inVisibleSet = IsInVisibleSet();

        // Note: not entirely convinced this should be the final implementation. testing it for now.
        bool shouldBeVisible = inVisibleSet && NetworkMode.GetNetworkModeState() != NetworkMode.State.CAMERA_JUMP && NetworkMode.GetNetworkModeState() != NetworkMode.State.ENHANCE && (activeDataPopupCount < 1 || inDataPopup) && IsPivotWithinScreenBounds();

        if (inVisibleSet)
        {
            UpdateWidgetBounds(widgetState != WidgetState.SCAN_IDLE); //don't offset for radius checks when letter is out
            if (shouldBeVisible && widgetType == WidgetType.SCAN)
            {
                // Scan widgets also need the whole target rectangle on screen, checked after the
                // bounds were just updated.
                shouldBeVisible = IsTargetBoundsWithinScreenBounds();
            }
        }

        if (widgetVisible != shouldBeVisible)
        {
            widgetVisible = shouldBeVisible;
            RefreshWidgets();
        }

        if (inVisibleSet)
        {
            // Input is polled while in the visible set even when the widget is off screen this
            // frame.
            UpdateControllerInput();
            if (shouldBeVisible)
            {
                UpdatePositionAndScale();
            }
            switch (widgetState)
            {
                case WidgetState.SCAN_READY:
                    // A click starts a scan only if no other widget is active. Gamepad outside
                    // phone view goes through SCAN_PRESTART; touch and phone view go straight to
                    // SCAN_START.
                    if (hasClicked && activeHackWidget == null)
                    {
                        if (InGameOptions.Instance.GamepadMode && NetworkMode.Instance.ControlState != NetworkMode.UserControlState.PhoneView)
                        {
                            Transition(WidgetState.SCAN_PRESTART);
                        }
                        else
                        {
                            Transition(WidgetState.SCAN_START);
                        }
                    }
                    break;

                case WidgetState.SCAN_START:
                    if (UpdateTimeLeft())
                    {
                        Transition(WidgetState.SCAN_IDLE);
                    }
                    break;

                case WidgetState.SCAN_EXIT:
                    if (UpdateTimeLeft())
                    {
                        Transition(WidgetState.SCAN_READY);
                    }
                    break;

                case WidgetState.HACK_FAIL:
                    // A failed hack resets to HACK_READY once the widget stops being visible.
                    if (!shouldBeVisible)
                    {
                        Transition(WidgetState.HACK_READY);
                    }
                    break;
            }
        }

        // Clicks count only in the frame they happen; a click seen in any other state is dropped.
        hasClicked = false;
    }

    private float timeLeft;
    /// <summary>
    /// Counts down and reports expiry. For example, 1.2 with 0.5-second steps goes 0.7, 0.2, -0.3,
    /// so it returns true on the third call.
    /// </summary>
    private bool UpdateTimeLeft()
    {
        timeLeft -= TimeManager.RealtimeDeltaTime;
        return timeLeft <= 0f;
    }

    /// <summary>
    /// Adds one UI point and one target point per visible widget for the bar to join with a line.
    /// The UI end is moved 19.2 px toward the target: a negative pixelOffset.x adds +19.2 on x.
    /// Gamepad widgets shifted by SeparateWidgets use the moved parent's position.
    /// </summary>
    private void OnRequestWidgetLines(List<Vector2> positions)
    {
        if (widgetVisible && IconSprite != null && IconSprite.enabled)
        {
            Vector3 spriteOffset = Vector3.zero;
            spriteOffset.x = (pixelOffset.x < 0) ? 19.2f : -19.2f;
            spriteOffset.y = (pixelOffset.y < 0) ? 19.2f : -19.2f;

            Vector3 uiScreenPosition = InGameOptions.Instance.GamepadMode && gamepadOffset != Vector3.zero? UINetworkBar.Instance.uiCamera.WorldToScreenPoint(widgetParentObject.transform.position) + spriteOffset : MainCamera.Instance.Camera.ViewportToScreenPoint(widgetViewportPosition) + spriteOffset;
            Vector3 targetScreenPosition = MainCamera.Instance.Camera.WorldToScreenPoint(widgetBounds.center);

            positions.Add(uiScreenPosition);
            positions.Add(targetScreenPosition);
        }
    }

    private bool IsPivotWithinScreenBounds()
    {
        var screenBounds = GetScreenBounds();
        // z >= 0 rejects points behind the camera before the rectangle test.
        return widgetViewportPosition.z >= 0 &&
               widgetViewportPosition.x >= screenBounds.x && widgetViewportPosition.x <= screenBounds.z &&
               widgetViewportPosition.y >= screenBounds.y && widgetViewportPosition.y <= screenBounds.w;
    }

    /// <summary>
    /// Bounds come from the hack's bio object, else from the data point, else from a unit box at
    /// the target. canOffset false skips the pixel offset.
    /// </summary>
    private void UpdateWidgetBounds(bool canOffset)
    {
        if (!IsRealWidget)
        {
            return;
        }

        if (bioHack != null && this.BioHack.BioObject != null)
        {
            widgetBounds = bioHack.Bounds;
        }
        else if (environmentDataPoint != null)
        {
            widgetBounds = environmentDataPoint.ViewableDataPointBounds;
        }
        else
        {
            widgetBounds = new Bounds(target.position, Vector3.one);
        }

        widgetViewportPosition = BioCamManager.Instance.MainCamera.WorldToViewportPoint(widgetBounds.center);

        if (canOffset && offsetFromCenter)
        {
            ApplyOffsetToViewportPosition();
        }
    }

    /// <summary>
    /// Moves only left, vertically, and only when its horizontal span crosses right's left edge.
    /// For example, left y 10..50 against right's top at 30 gives an upward push of |10−30| + 5 =
    /// 25. The shift is also kept in gamepadOffset so RefreshGamepadWidgetPositions can undo it.
    /// </summary>
    public static void SeparateWidgets(UIHackWidget left, UIHackWidget right)
    {
        float rightXLeft, rightYBot, rightXRight, rightYTop, leftXLeft, leftYBot, leftXRight, leftYTop;
        left.GetGamepadWidgetExtents(out leftXLeft, out leftYBot, out leftXRight, out leftYTop);
        right.GetGamepadWidgetExtents(out rightXLeft, out rightYBot, out rightXRight, out rightYTop);
        Vector3 offset = Vector3.zero;

        bool validForPositioning = false;
        if( leftXRight > rightXLeft && leftXLeft < rightXLeft ) {
            //Push Y up
            //Widget should move up when bot or top is being intersected by right's top
            if (leftYTop >= rightYTop && leftYBot <= rightYTop)
            {
                offset = new Vector3(0, Mathf.Abs(Mathf.Abs(leftYBot) - Mathf.Abs(rightYTop)) + 5f, 0);
                validForPositioning = true;
            }
            //Push Y down
            else if (leftYTop > rightYBot && leftYBot < rightYBot)
            {
                offset = new Vector3(0, -(Mathf.Abs(Mathf.Abs(leftYTop) - Mathf.Abs(rightYBot)) + 5f), 0);
                validForPositioning = true;
            }
        }

        if(validForPositioning)
        {
            left.gamepadOffset += offset;
            left.widgetParentObject.transform.localPosition += offset;
        }
    }

    /// <summary>
    /// Local-space box: x and y come from this transform plus the gamepad widget's parent. It
    /// reaches half the button width to the left and the background width to the right, with the
    /// background height plus 20 centered on y. For example, x 100, button 40 and background 120×30
    /// give left 80, right 220, top y+25, bottom y−25.
    /// </summary>
    private void GetGamepadWidgetExtents(out float left, out float bot, out float right, out float top)
    {
        float x = this.transform.localPosition.x + this.gamepadWidget.transform.parent.localPosition.x;
        float y = this.transform.localPosition.y + this.gamepadWidget.transform.parent.localPosition.y;
        UISprite borderButtonSprite = this.gamepadWidget.GamepadButton.GetComponent<UISprite>();
        float borderButtonWidth = borderButtonSprite.width;
        float height = this.gamepadWidget.Background.height + 20;
        float width = this.gamepadWidget.Background.width;

        left = x - borderButtonWidth / 2;
        right = x + width;
        top = y + height / 2;
        bot = y - height / 2;
    }

    /// <summary>
    /// Tests the corner rectangle's center (at depth 1) and size against the screen; no corners
    /// means not visible.
    /// </summary>
    private bool IsTargetBoundsWithinScreenBounds()
    {
        Vector2 lowerLeft;
        Vector2 upperRight;
        if (GetCorners(out lowerLeft, out upperRight))
        {
            Vector2 center = Vector2.Lerp(lowerLeft, upperRight, 0.5f);
            Vector2 size = new Vector2(upperRight.x - lowerLeft.x, upperRight.y - lowerLeft.y);
            return CameraUtils.Viewport.IsWithinScreenBounds(new Vector3(center.x, center.y, 1), size);
        }
        else
        {
            return false;
        }
    }

    private Vector2 GetActiveScreenSize()
    {
        int width, height;
        UINetworkBar.GetActiveScreenSize(out width, out height);
        return new Vector2(width, height);
    }

    /// <summary>
    /// Converts the pixel offset to viewport units. For example, on 1920×1080 the offset (96, −54)
    /// moves (0.5, 0.5) to (0.55, 0.45); the result is clamped to 0..1.
    /// </summary>
    private void ApplyOffsetToViewportPosition()
    {
        Vector2 screenSize = GetActiveScreenSize();
        float xNormalized = widgetViewportPosition.x + (pixelOffset.x / screenSize.x);
        float yNormalized = widgetViewportPosition.y + (pixelOffset.y / screenSize.y);

        widgetViewportPosition.x = Mathf.Clamp01(xNormalized);
        widgetViewportPosition.y = Mathf.Clamp01(yNormalized);
    }

    /// <summary>
    /// The reticle is fitted to the target's bounds only with no pixel offset and when
    /// UpdateDataSpriteAndColor allowed it; otherwise the fixed default size sits at the pivot.
    /// </summary>
    private void UpdatePositionAndScale()
    {
        if (offsetFromCenter == false && scaleReticleOverTargetBounds == true)
        {
            AutoScaleIconInScreenSpace();
        }
        else
        {
            SetDefaultDimensions();
        }
    }

    /// <summary>
    /// Removes every SeparateWidgets shift, so separation can run again without shifts piling up.
    /// </summary>
    public static void RefreshGamepadWidgetPositions()
    {
        for (int i = 0; i < allHackWidgets.Count; i++)
        {
            if (allHackWidgets[i].gamepadOffset != Vector3.zero)
            {
                allHackWidgets[i].widgetParentObject.transform.localPosition -= allHackWidgets[i].gamepadOffset;
                allHackWidgets[i].gamepadOffset = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Corner fractions times screen pixels give the size. For example, corners (0.4, 0.4)–(0.6,
    /// 0.5) on 1920×1080 give 384×108, centered at (0.5, 0.45).
    /// </summary>
    private void AutoScaleIconInScreenSpace()
    {
        Vector2 lowerLeft;
        Vector2 upperRight;
        if (GetCorners(out lowerLeft, out upperRight))
        {
            Vector2 center = Vector2.Lerp(lowerLeft, upperRight, 0.5f);
            Vector2 size = GetActiveScreenSize();

            Vector2 pixelSize = new Vector2(size.x * (upperRight.x - lowerLeft.x), size.y * (upperRight.y - lowerLeft.y));
            SetButtonDimensions((int)pixelSize.x, (int)pixelSize.y);
            SetPositionToViewportPoint(center);
        }
        else
        {
            SetDefaultDimensions();
        }
    }

    private void SetDefaultDimensions()
    {
        SetButtonDimensions(DEFAULT_SIZE_PIXELS, DEFAULT_SIZE_PIXELS);
        SetPositionToViewportPoint(widgetViewportPosition);
    }

    /// <summary>
    /// The reticle takes the button's size, and the collider is resized to match the new clickable
    /// area.
    /// </summary>
    private void SetButtonDimensions(int width, int height)
    {
        if (widgetButton == null) { return; }
        widgetButton.SetDimensions(width, height);
        widgetButton.ResizeCollider();
        iconReticle.SetDimensions(width, height);
    }

    private void SetPositionToViewportPoint(Vector3 viewportPoint)
    {
        Vector3 worldPosition = UINetworkBar.Instance.uiCamera.ViewportToWorldPoint(viewportPoint);
        // z comes from the network bar so the widget stays in the UI plane.
        worldPosition.z = UINetworkBar.Instance.transform.position.z;
        cachedTransform.position = worldPosition;
    }

    public void MarkForRemoval()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// In corrupt mode a failure plays audio and a feedback spike instead. Otherwise the popup
    /// opens only when the move to HACK_FAIL succeeds, which happens only from HACK_READY.
    /// </summary>
    public void FailedHack(UsageRestrictionItemTypes type)
    {
        if (!NetworkMode.IsCorrupt())
        {
            if (Transition(WidgetState.HACK_FAIL))
            {
                failedHackPopup.Show(type, bioHack, this);
            }
        }
        else
        {
            AudioCuePlayer.PlayAudioCue("UI_NETWORK", "UI_Hack_Fail", base.transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
            CorruptOMNIPostEffectManager.AttemptAddNegativeFeedbackSpike();
        }
    }

    /// <summary>
    /// Popup close callback; returns to HACK_READY only if the failure state is still current.
    /// </summary>
    public void HandleOnRestrictionClose()
    {
        if (widgetState == WidgetState.HACK_FAIL)
        {
            Transition(WidgetState.HACK_READY);
        }
    }

    /// <summary>
    /// The ids form a chord: every button must be held (getInput), and any one going down this
    /// frame (getInputDown) makes it a new press. For "A+B", holding A and then pressing B clicks
    /// and presses. Releasing either afterwards, with both held the frame before, releases. The
    /// length check keeps the all-held test from being true for an empty list.
    /// </summary>
    protected virtual void UpdateControllerInput()
    {
        if (InGameOptions.Instance.GamepadMode && IsReticleColliderEnabled() && !NetworkMode.Instance.IsDisplayingPauseMenu())
        {
            if (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.PhoneView && phoneGamepadWidget.gameObject.activeInHierarchy)
            {
                if (RewiredWrapper.Hope.GetButtonDown("CameraScan"))
                {
                    OnClickOfReticle();
                }
            }
            else if (hackActionIds != null && hackActionIds.Length > 0)
            {
                bool getInput = true;
                bool previousInput = true;
                bool getInputDown = false;
                bool getInputRelease = false;
                for (int i = 0; i < hackActionIds.Length; i++)
                {
                    getInput = getInput && RewiredWrapper.Hope.GetButton(hackActionIds[i]);
                    previousInput = previousInput && RewiredWrapper.Hope.GetButtonPrev(hackActionIds[i]);
                    getInputDown = getInputDown || RewiredWrapper.Hope.GetButtonDown(hackActionIds[i]);
                    getInputRelease = getInputRelease || RewiredWrapper.Hope.GetButtonUp(hackActionIds[i]);
                }

                if (getInput && getInputDown)
                {
                    OnClickOfReticle();
                    SimulatePress(true);
                }
                else if (previousInput && getInputRelease)
                {
                    SimulatePress(false);
                }
                else if (getInput)
                {
                    SimulatePress(true);
                }
            }
        }
    }

    /// <summary>
    /// Routes gamepad input through the same touch path, including the click-on-release rule.
    /// </summary>
    public void SimulatePress(bool pressedDown)
    {
        if(widgetButton != null)
            OnPress(widgetButton.gameObject, pressedDown);
    }

    /// <summary>
    /// Splits the action on '+'. It does nothing when the action is unchanged or no prompts exist.
    /// Null clears every prompt and releases a held press. For example, "A+B" with one prompt sets
    /// prompt 0 to A, then clones a prompt for B anchored to the last one, and adds a plus icon on
    /// the next frame.
    /// </summary>
    public void ShowHackButtonPrompt(string action)
    {
        if (HackButton != action && buttonPrompts != null && buttonPrompts.Count > 0)
        {
            HackButton = action;
            if (action == null)
            {
                hackActionIds = null;
                for (int i = 0; i < buttonPrompts.Count; i++)
                {
                    buttonPrompts[i].ActionName = null;
                    buttonPrompts[i].Poke();
                }
                if (buttonPressed)
                {
                    SimulatePress(false);
                }
            }
            else
            {
                string[] actionNames = action.Split('+');
                hackActionIds = new int[actionNames.Length];
                for(int i = 0; i < actionNames.Length; i++)
                {
                    // Rewired looks up each name's action id.
                    hackActionIds[i] = ReInput.mapping.GetActionId(actionNames[i]);
                }
                
                int count = 0;
                for(; count < buttonPrompts.Count; count++)
                {
                    if (count < actionNames.Length)
                    {
                        buttonPrompts[count].enabled = true;
                        buttonPrompts[count].ActionName = actionNames[count];
                        buttonPrompts[count].Poke();
                    }
                    else
                    {
                        buttonPrompts[count].enabled = false;
                    }
                }

                for (; count < actionNames.Length; count++)
                {
                    UIGamepadButton clone = Instantiate(singleButtonPrompt);
                    clone.enabled = true;
                    clone.AdjustSpriteSize = true;
                    clone.transform.parent = singleButtonPrompt.transform.parent;
                    clone.transform.localPosition = singleButtonPrompt.transform.localPosition;
                    clone.transform.localRotation = Quaternion.identity;
                    clone.transform.localScale = Vector3.one;
                    clone.ActionName = actionNames[count];
                    clone.Poke();

                    //If not fading in, we need to still have these buttons anchor from the previous button. If it's enabled, it should continue to work with screen.
                    UISprite cloneWidget = clone.GetComponent<UISprite>();
                    // Anchored to the last prompt before this clone is appended, so the clones
                    // chain left to right with a 3-unit gap.
                    cloneWidget.rightAnchor = new UIRect.AnchorPoint() { target = buttonPrompts[buttonPrompts.Count - 1].transform, absolute = - 3 };

                    buttonPrompts.Add(clone);

                    //Not all widgets may have a background omni widget to begin with at start, but the widget only matters if
                    //the button is instantiated, which will have "desiredWidth" > 0.
                    UIGamepadOmniWidget bgOmniWidget = this.GetComponentInChildren<UIGamepadOmniWidget>();
                    if(bgOmniWidget != null)
                    {
                        bgOmniWidget.Background.leftAnchor.absolute = -35;
                    }

                    // Started by method name, so renaming InstantiatePlusIcon would leave the
                    // coroutine unstarted.
                    StartCoroutine("InstantiatePlusIcon", clone);
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame for the clone's own setup to run, then places a 10×10 plus texture halfway
    /// between the gamepad button and the clone, one depth above the background. Nothing happens if
    /// the resource does not load.
    /// </summary>
    private System.Collections.IEnumerator InstantiatePlusIcon(UIGamepadButton clone)
    {
        //Wait for the button prompt code by the awake methods of the clone to run (which sets up sprite adjusted widths).
        yield return null;

        UnityEngine.Object plus = Resources.Load("UI/icon_plus");

        //Instantiate a new one at the average location
        if (plus != null)
        {
            UITexture plusTexture = new GameObject("Plus Icon")
            {
                transform =
                    {
                        parent = clone.transform.parent,
                        localScale = Vector3.one,
                        localPosition = (gamepadWidget.GamepadButton.transform.localPosition +
                            clone.transform.localPosition) / 2
                    }
            }.AddComponent<UITexture>();

            plusTexture.mainTexture = plus as Texture2D;
            plusTexture.width = 10;
            plusTexture.height = 10;
            plusTexture.depth = gamepadWidget.Background.depth + 1;
        }
    }

    /// <summary>
    /// Showing binds the single CameraScan action; hiding clears HackButton and the ids, including
    /// any hack prompt set earlier.
    /// </summary>
    public void ShowPhoneButtonPrompt(bool show)
    {
        if (phoneGamepadWidget != null)
        {
            if (show)
            {
                HackButton = "CameraScan";
                hackActionIds = new int[] { ReInput.mapping.GetActionId("CameraScan") };
                phoneGamepadWidget.Label.text = HardcodedLocalizedTextManager.getLocalizedString("UIHackWidget47172792");
            }
            else
            {
                HackButton = null;
                hackActionIds = null;
            }
            phoneGamepadWidget.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Tests whether the button's GameObject is active in the hierarchy, not the collider's own
    /// enabled flag.
    /// </summary>
    public bool IsReticleColliderEnabled()
    {
        if (widgetButton != null)
        {
            return widgetButton.gameObject.activeInHierarchy;
        }
        return false;
    }

    public static string HackIconToString(HackIcon icon)
    {
        switch (icon)
        {
            default:
                return string.Empty;
            case HackIcon.beast:
                return "beast";
            case HackIcon.bmi:
                return "bmi";
            case HackIcon.bodyscan:
                return "icon_passport";
            case HackIcon.distraction:
                return "distraction";
            case HackIcon.locked:
                return "locked";
            case HackIcon.power:
                return "power";
            case HackIcon.unlocked:
                return "unlocked";
            case HackIcon.viewCamera:
                return "viewCamera";
            case HackIcon.gear:
                return "gear";
            case HackIcon.levelUp:
                return "icon_levelup";
            case HackIcon.pincode:
                return "door_pincode";
            case HackIcon.iris:
                return "door_iris";
            case HackIcon.fingerprint:
                return "door_thumbprint";
            case HackIcon.voicecode:
                return "door_voicecode";
            case HackIcon.keycard:
                return "door_keycard";
            case HackIcon.key:
                return "key";
            case HackIcon.collar:
                return "door_collar";
            case HackIcon.fmv:
                return "information2"; // no open datapoint icon
            case HackIcon.uncensor:
                return "viewCamera"; // no open 155 icon
            case HackIcon.trivia:
                return "icon_trivia"; // no open 155 icon
            case HackIcon.guardStatus:
                return "icon_patrolviz";
            case HackIcon.none:
                return "icon_invisible";
            case HackIcon.blueprint:
                return "icon_blueprint";
            case HackIcon.hexagons:
                return "icon_hexagons";
            case HackIcon.temperature:
                return "icon_temperature";
            case HackIcon.print:
                return "icon_print";
            case HackIcon.recording:
                return "icon_recording";
            case HackIcon.delay:
                return "icon_delay";
            case HackIcon.globe:
                return "icon_globe";
            case HackIcon.corrupterGear:
                return "corruptedGear";
            case HackIcon.corruptedLocked:
                return "corruptedLocked";
            case HackIcon.corruptedPincode:
                return "corruptedPincode";
            case HackIcon.corruptedUnlocked:
                return "corruptedUnlocked";
            case HackIcon.corruptedVoicecode:
                return "corruptedVoiceCode";
            case HackIcon.batterySiphon:
                return "icon_battery";
            case HackIcon.viewCameraEvil:
                return "viewCamera_target";
            case HackIcon.viewCameraLocked:
                return "viewCamera_target_locked";
            case HackIcon.ViewCameraAlert:
                return "viewCamera_exclamation_locked";
            case HackIcon.terminus:
                return "icon_terminus";
        }
    }

    public static bool IsLockRelatedHackIcon(HackIcon hackIcon)
    {
        // Only these six icons count; iris, collar and the corrupted variants do not.
        return hackIcon == UIHackWidget.HackIcon.fingerprint || hackIcon == UIHackWidget.HackIcon.key || hackIcon == UIHackWidget.HackIcon.keycard || hackIcon == UIHackWidget.HackIcon.locked || hackIcon == UIHackWidget.HackIcon.pincode || hackIcon == UIHackWidget.HackIcon.voicecode;
    }

    /// <summary>
    /// Scan widgets pick text by data type, with unlisted types falling back to the default text.
    /// Hack widgets use GetHackName, and any other type gives "???". A scan widget must have its
    /// data point set.
    /// </summary>
    private string GetGamepadLabelText()
    {
        if (widgetType == WidgetType.SCAN)
        {
            switch (this.environmentDataPoint.dataType)
            {
                case EnvironmentDataPoint.DataType.Default:
                case EnvironmentDataPoint.DataType.FakePOI:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
                case EnvironmentDataPoint.DataType.DevCommentary:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon33479682");
                case EnvironmentDataPoint.DataType.Email:
                case EnvironmentDataPoint.DataType.ImageMonitor:
                case EnvironmentDataPoint.DataType.TSAMonitor:
                case EnvironmentDataPoint.DataType.EvilCamMonitor:
                case EnvironmentDataPoint.DataType.PassportMonitor:
                case EnvironmentDataPoint.DataType.HoustonData:
                    return HardcodedLocalizedTextManager.getLocalizedString( "UIHackWidgetHackIcon9760763" );
                case EnvironmentDataPoint.DataType.Enhance:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon19247058");
                case EnvironmentDataPoint.DataType.Letter:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
                case EnvironmentDataPoint.DataType.Voice:
                case EnvironmentDataPoint.DataType.MattieVoicemail:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon11722781");
                case EnvironmentDataPoint.DataType.Newspaper:
                case EnvironmentDataPoint.DataType.NewsClip1:
                case EnvironmentDataPoint.DataType.NewsClip2:
                case EnvironmentDataPoint.DataType.Newspaper2:
                case EnvironmentDataPoint.DataType.Newspaper3:
                case EnvironmentDataPoint.DataType.Newspaper4:
                case EnvironmentDataPoint.DataType.Newspaper5:
                case EnvironmentDataPoint.DataType.Newspaper6:
                case EnvironmentDataPoint.DataType.Newspaper7:
                case EnvironmentDataPoint.DataType.Newspaper8:
                case EnvironmentDataPoint.DataType.Newspaper9:
                case EnvironmentDataPoint.DataType.Newspaper10:
                case EnvironmentDataPoint.DataType.NewsClip3:
                case EnvironmentDataPoint.DataType.Newspaper11:
                case EnvironmentDataPoint.DataType.Newspaper12:
                case EnvironmentDataPoint.DataType.Newspaper13:
                case EnvironmentDataPoint.DataType.NewsClip4:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
                case EnvironmentDataPoint.DataType.StickNote:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
                case EnvironmentDataPoint.DataType.TutPoster:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon85758008");
                case EnvironmentDataPoint.DataType.VacancyNotice:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
                case EnvironmentDataPoint.DataType.Photo:
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
            }
            return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon40474028");
        }
        else
        {
            if (widgetType == WidgetType.HACK)
            {
                return GetHackName(this.bioHack);
            }
        }
        return "???";
    }

    protected string GetHackName(BioHack hack, bool isMulti = false)
    {
        if (hack == null)
        {
            return "???";
        }
        // Each cast assumes the hack's concrete class matches its HackType; a mismatch throws
        // InvalidCastException.
        switch (hack.HackType)
        {
            case BioHack.hackTypes.DoorHack:
                DoorHack door = (DoorHack)hack;
                if (widgetState == WidgetState.HACK_START || widgetState == WidgetState.HACK_CANCEL)
                {
                    return door.IsDoorLocked() ? HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon11423172") : HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon64192848");
                }
                else if (door.IsDoorLocked())
                {
                    // A locked door shows its lock's text once the player reaches the hack level,
                    // and otherwise "OMNI" plus the level, for example "OMNI 2.0".
                    return door.AtHackLevel() ? this.GetHackIconText(hack.LockedIcon) : "OMNI " + GetHackerLevelString(hack.HackerLevel);
                }
                else if (door.IsDoorBeingUnlockedByAI())
                {
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon11423172");
                }
                else
                {
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon82558632");
                }
            case BioHack.hackTypes.Toggle:
                return hack.LockedIcon == HackIcon.locked ? (hack.AtHackLevel() ? HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon71909432") : "OMNI " + GetHackerLevelString(hack.HackerLevel)) : GetHackIconText(hack.LockedIcon);
            case BioHack.hackTypes.View: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon74279400");
            case BioHack.hackTypes.BatterySiphonHack: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon42815964");
            case BioHack.hackTypes.BodyScan: return isMulti || IsRealWidget == false ? HardcodedLocalizedTextManager.getLocalizedString( "UIHackWidgetHackIcon49255760" ) : ((BasePassportScanHack)hack).LabelName.ToUpper() + " ";
            case BioHack.hackTypes.Dummy: return ((DummyHack)hack).LabelName.ToUpper();
            case BioHack.hackTypes.DynamicEvent: return ((DynamicEventHack)hack).LabelName.ToUpper();
            case BioHack.hackTypes.ExtractData: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon91219960");
            case BioHack.hackTypes.GuardStatus: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon78865800");
            case BioHack.hackTypes.LevelLoad:
                LevelLoadHack levelLoad = (LevelLoadHack)hack;
                // Checked in order, case-insensitively: a world-map scene wins over the recording
                // icon, which wins over the control scene.
                if (levelLoad.SceneName.ToLower().Contains("worldmap"))
                {
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon53218752");
                }
                else if (hack.LockedIcon == HackIcon.recording)
                {
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon31010870");
                }
                else if (levelLoad.SceneName.ToLower().Contains("m30_control"))
                {
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon2346349");
                }
                else
                {
                    return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon97521936");
                }
            case BioHack.hackTypes.LevelUp: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon83062056");
            case BioHack.hackTypes.Overload: return HardcodedLocalizedTextManager.getLocalizedString(hack.LockedIcon == HackIcon.delay ? "UIHackWidgetHackIcon61038192" : "UIHackWidgetHackIcon48582132");
            case BioHack.hackTypes.PlayFMV: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon65849940");
            case BioHack.hackTypes.PrinterPuzzlePower: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon59801108");
            case BioHack.hackTypes.PrinterPuzzleSelectBlueprint: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon14537491");
            case BioHack.hackTypes.PrinterPuzzleSelectMaterials: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon83872184");
            case BioHack.hackTypes.PrinterPuzzleSelectTemperature: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon54876964");
            case BioHack.hackTypes.Silence: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon73632320");
            case BioHack.hackTypes.Terminal: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon64725060");
            case BioHack.hackTypes.ThreatLevel: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon63532144");
            case BioHack.hackTypes.TriviaPuzzle: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon7343090");
            case BioHack.hackTypes.Uncensor: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon11523904");
            case BioHack.hackTypes.JournalismPuzzle: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon18232872");
            default: return "???";
        }
    }

    /// <summary>
    /// Icons without a case fall back to the same text as locked.
    /// </summary>
    protected string GetHackIconText(HackIcon icon)
    {
        switch (icon)
        {
            case HackIcon.collar: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon19663480");
            case HackIcon.fingerprint: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon74299112");
            case HackIcon.iris: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon27510682");
            case HackIcon.key: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon50267464");
            case HackIcon.keycard: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon57858508");
            case HackIcon.locked: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon20191112");
            case HackIcon.pincode: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon95243968");
            case HackIcon.voicecode: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon65796892");
            case HackIcon.recording: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon31010870");
            case HackIcon.power: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon6502212");
            case HackIcon.gear: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon14287271");
            default: return HardcodedLocalizedTextManager.getLocalizedString("UIHackWidgetHackIcon20191112");
        }
    }
}
#pragma warning restore 0618
