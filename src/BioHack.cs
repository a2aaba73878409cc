/*
 * Drives one hack on a game object through a state machine of idle, startup, active, cancelling
 * and cooldown. Update advances that machine every frame, and it only changes state through
 * AttemptTransition or the Force methods. Taps come in through Clicked and holds through Pressed,
 * and both are gated in OnClicked by hacker level and usability before a hack starts or is
 * cancelled. Battery cost is checked before startup and spent when startup completes. Each
 * transition updates the optional widget, sounds, label and actor subscriptions, while activation
 * and deactivation raise events, dynamic events and an optional network-mode exit at the end of
 * Update. Every initialized instance joins a shared static list, and subclasses customize through
 * the virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (BioObject))]
[DoNotSerializePublic]
public abstract class BioHack : BaseHack
{
    private const float ActiveBatteryRate = 0.005f;

    /// <summary>
    /// Widget values sent every frame in place of a countdown while an active hack has no finite
    /// lifetime.
    /// </summary>
    private const float infiniteProgress = 1f;
    private const float infiniteTimer = -1f;

    /// <summary>
    /// Created lazily by the first Init and set back to null by Cleanup when the last instance
    /// leaves, so it may be null.
    /// </summary>
    private static List<BioHack> allBioHacks;

    protected BioObject bioObject;
    /// <summary>
    /// Persisted so that OnDeserialized can apply PermaShutdownHack again after a load.
    /// </summary>
    [SerializeThis]
    private bool _isPermaShutdown;
    [SerializeField]
    [HideInInspector]
    protected BioHack.hackTypes hackType;
    [SerializeField]
    [HideInInspector]
    protected string hackName;
    protected string hackLowerText;
    [SerializeField]
    private int hackerLevel;
    /// <summary>
    /// Mapped to startupBatteryCost in Awake.
    /// </summary>
    [SerializeField]
    private BatteryRate batteryRate;
    /// <summary>
    /// Current step of the machine that Update runs; it is changed by AttemptTransition and the
    /// Internal/Force helpers.
    /// </summary>
    protected State state;
    /// <summary>
    /// When set, and when hold mode is off, CanActivate also accepts gameplay control and camera
    /// jumps.
    /// </summary>
    protected bool canExecuteOutsideOmniOrDuringCameraSwitch;
    /// <summary>
    /// One-shot request set on activation or deactivation; Update reads it and clears it at the end
    /// of the same pass.
    /// </summary>
    private bool exitNetworkMode;
    [SerializeField]
    protected bool _exitNetworkModeOnHack;
    [SerializeField]
    protected bool overrideIcons;
    [SerializeThis]
    [SerializeField]
    protected UIHackWidget.HackIcon lockedIcon;
    /// <summary>
    /// Icons captured by Init after InitCustom; OnDeserialized restores them unless a second-state
    /// icon is current.
    /// </summary>
    private UIHackWidget.HackIcon firstStateLockedIcon;
    [SerializeField]
    protected UIHackWidget.HackIcon secondStateLockedIcon;
    private UIHackWidget.HackIcon firstStateUnlockedIcon;
    [SerializeThis]
    [SerializeField]
    protected UIHackWidget.HackIcon unlockedIcon;
    [SerializeField]
    protected UIHackWidget.HackIcon secondStateUnlockedIcon;
    [SerializeField]
    private ProgressionModifier _onHackedProgressionModifier;
	[SerializeField]
	private PhoneCall _onFirstHackPhoneCall;
    [SerializeField]
	private bool _offsetWidget;
    [SerializeField]
    protected bool _useOverrideColors;
    [SerializeField]
	private UnityEngine.Color _overrideAccessColor;
    [SerializeField]
	private UnityEngine.Color _overrideNoAccessColor;
    [SerializeField]
    private DynamicEvent[] activateOnActivateHack;
    [SerializeField]
    private DynamicEvent[] deactivateOnActivateHack;
    [SerializeField]
    private DynamicEvent[] activateOnDeactivateHack;
    [SerializeField]
    private DynamicEvent[] deactivateOnDeactivateHack;
    [SerializeField]
    private bool dontSpawnGamepad;
    /// <summary>
    /// Seconds spent in COOLDOWN. It is also the divisor for cooldown progress, so 1.5 seconds left
    /// of 3 shows 0.5.
    /// </summary>
    [SerializeField]
    protected float hackCooldownTime = 3f;
    /// <summary>
    /// Replaces rateModifier while an actor uses this object as a smart object, which speeds the
    /// active countdown.
    /// </summary>
    [SerializeField]
    private float hackRateModifierWhenUsed = 4f;
    /// <summary>
    /// Multiplier for the active countdown. It is 1 normally and is reset to 1 when the actor stops
    /// using the object or the hack goes idle.
    /// </summary>
    private float rateModifier = 1f;
    /// <summary>
    /// Replaced in Awake according to batteryRate. A value of 0 turns off all charging in
    /// ShouldChargeForHack.
    /// </summary>
    private float startupBatteryCost = 0.1f;
    private bool overrideDisabled;
    /// <summary>
    /// Lets SubscribeToActorEvents add or remove the static Actor handlers at most once each.
    /// </summary>
    private bool madeActorSubscriptions;
    /// <summary>
    /// When false, clicks on an active hack do not request cancelling.
    /// </summary>
    protected bool canCancel = true;
    [SerializeField]
    private Vector2 _widgetPixelOffset = new Vector2(64f, 64f);
    [SerializeField]
	private Vector2 _spriteOffset = new Vector3(0f, 0f, 0f);
    [SerializeField]
	private float _spriteScale = 1f;
    [SerializeField]
    private float fadeFactorMultiplier = 1f;
    

    /// <summary>
    /// May return null when no instance is initialized.
    /// </summary>
    public static List<BioHack> AllBioHacks
    {
	    get
	    {
		    return allBioHacks;
	    }
    }

    public BioObject BioObject
    {
	    get
	    {
		    return this.bioObject;
	    }
    }

    public bool IsPermaShutdown
    {
	    get
	    {
		    return this._isPermaShutdown;
	    }
    }

    public BioHack.hackTypes HackType
    {
	    get
	    {
		    return this.hackType;
	    }
    }

    public int HackerLevel
    {
	    get
	    {
		    return this.hackerLevel;
	    }
    }

    protected float HackRateModifierWhenUsed
    {
	    get
	    {
		    return this.hackRateModifierWhenUsed;
	    }
    }

    public float StartupBatteryCost
    {
	    get
	    {
		    return this.startupBatteryCost;
	    }
    }

    /// <summary>
    /// A lifetime of -1 or positive infinity both count as endless.
    /// </summary>
    public bool HasInfiniteHackLifetime
    {
	    get
	    {
		    return this.hackLifetime < 0f || float.IsPositiveInfinity(this.hackLifetime);
	    }
    }

    public UIHackWidget.HackIcon LockedIcon
    {
	    get
	    {
		    return this.lockedIcon;
	    }
    }

    public UIHackWidget.HackIcon UnlockedIcon
    {
	    get
	    {
		    return this.unlockedIcon;
	    }
    }

    protected ProgressionModifier OnHackedProgressionModifier
    {
	    get
	    {
		    return this._onHackedProgressionModifier;
	    }
    }

    public Vector2 SpriteOffset
    {
	    get
	    {
		    return this._spriteOffset;
	    }
    }

    public float SpriteScale
    {
	    get
	    {
		    return this._spriteScale;
	    }
    }

    public bool DontSpawnGamepad
    {
	    get
	    {
		    return this.dontSpawnGamepad;
	    }
    }

    /// <summary>
    /// Acts only on a real change. Clearing the flag also refreshes the object's camera distance,
    /// and either change refreshes the widget.
    /// </summary>
    public bool OverrideDisabled
    {
	    get
	    {
		    return this.overrideDisabled;
	    }
	    set
	    {
		    if (this.overrideDisabled != value)
		    {
			    this.overrideDisabled = value;
			    if (!this.overrideDisabled)
			    {
				    this.bioObject.UpdateDistanceToActiveCamera();
			    }
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.RefreshWidgets();
			    }
		    }
	    }
    }

    public Bounds Bounds
    {
	    get
	    {
		    return this.bioObject.Bounds;
	    }
    }

    public PhoneCall OnFirstHackPhoneCall
    {
	    get
	    {
		    return this._onFirstHackPhoneCall;
	    }
    }

    public event ActivatedEventHandler OnActivatedEvent;

    public event ActivatedEventHandler OnDeactivatedEvent;

    public static event ActivateHackHandler OnActivatedAnyHack;

    public static event DeactivateHackHandler OnDeactivateHack;

    public event OnHackFailHighLevelHandler OnHackFailHighLevelEvent;

    public enum hackTypes
    {
	    View,
	    Overload,
	    DoorHack,
	    ThreatLevel,
	    PinCode,
	    ExtractData,
	    LevelUp,
	    Toggle,
	    Uncensor,
	    Silence,
	    LevelLoad,
	    Terminal,
	    BodyScan,
	    PlayFMV,
	    GuardStatus,
	    TriviaPuzzle,
	    PrinterPuzzleSelectBlueprint,
	    PrinterPuzzleSelectMaterials,
	    PrinterPuzzleSelectTemperature,
	    PrinterPuzzlePower,
	    DynamicEvent,
	    Dummy,
	    JournalismPuzzle,
	    BatterySiphonHack
    }

    public enum BatteryRate
    {
	    LOW,
	    MEDIUM,
	    HIGH,
	    FREE,
        MINIMAL
    }

    protected enum State
    {
	    IDLE,
	    STARTUP,
	    HACKTIVATED,
	    COOLDOWN,
	    CANCELLING
    }

    public delegate void OnHackFailHighLevelHandler();

    public delegate void ActivatedEventHandler();

    public delegate void ActivateHackHandler(BioHack bioHack);

    public delegate void DeactivateHackHandler(BioHack bioHack);

    /// <summary>
    /// A missing BioObject gives 1 and a non-positive object scale gives 0.5, then the multiplier
    /// is applied and the result clamped to 0..1. For example, scale 0 with multiplier 1.5 gives
    /// 0.75, and scale 0.8 with multiplier 2 gives 1.
    /// </summary>
    public float GetScaleFactor()
    {
	    float scaleFactor;
	    if (this.bioObject != null)
	    {
		    scaleFactor = ((this.bioObject.ScaleFactor <= 0f) ? 0.5f : this.bioObject.ScaleFactor);
	    }
	    else
	    {
		    scaleFactor = 1f;
	    }
	    return UnityEngine.Mathf.Clamp01(scaleFactor * fadeFactorMultiplier);
    }

    public virtual float GetAlphaFactor()
    {
	    return this.GetScaleFactor();
    }

    /// <summary>
    /// Keeps the configured lifetime so InternalTransitionToIdle can restore it. Battery rates map
    /// to startup costs: FREE 0, MINIMAL 0.1, LOW 0.2, MEDIUM 0.3, HIGH 0.4.
    /// </summary>
    protected virtual void Awake()
    {
	    this.originalHackLifeTime = this.hackLifetime;
	    switch (this.batteryRate)
	    {
	    case BatteryRate.FREE:
		    this.startupBatteryCost = 0f;
		    break;
	    case BatteryRate.LOW:
		    this.startupBatteryCost = 0.2f;
		    break;
	    case BatteryRate.MEDIUM:
		    this.startupBatteryCost = 0.3f;
		    break;
	    case BatteryRate.HIGH:
		    this.startupBatteryCost = 0.4f;
		    break;
	    case BatteryRate.MINIMAL:
		    this.startupBatteryCost = 0.1f;
		    break;
	    }
    }

    private void Start()
    {
	    this.Init();
    }

    /// <summary>
    /// Guarded by hasBeenInitialized, so a call from Start plus an external call register and
    /// request the cue sheet only once. Icons are captured after InitCustom, so icons set there
    /// become the first state.
    /// </summary>
    public void Init()
    {
	    if (!this.hasBeenInitialized)
	    {
		    this.OverrideHackLevel(this.hackerLevel);
		    CueSheetManager.RequestCueSheet(hackSoundCueSheet);
		    this.SetupHackSounds();
		    this.hasBeenInitialized = true;
		    this.InitCustom();
		    if (allBioHacks == null)
		    {
			    allBioHacks = new List<BioHack>();
		    }
		    allBioHacks.Add(this);
		    this.firstStateLockedIcon = this.lockedIcon;
		    this.firstStateUnlockedIcon = this.unlockedIcon;
	    }
    }

    protected virtual void InitCustom()
    {
    }

    /// <summary>
    /// The owning BioObject's level is only raised, never lowered. For example, object 2 with hack
    /// 3 makes the object 3, while hack 1 leaves it at 2.
    /// </summary>
    public void OverrideHackLevel(int hackLevel)
    {
	    this.hackerLevel = hackLevel;
	    if (this.hackerLevel > this.bioObject.HackerLevel)
	    {
		    this.bioObject.HackerLevel = this.hackerLevel;
	    }
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.UpdateHackLevel(this.hackerLevel);
	    }
    }

    /// <summary>
    /// Fills each cue left empty with the virtual default, so subclasses can supply their own
    /// defaults.
    /// </summary>
    private void SetupHackSounds()
    {
	    if (string.IsNullOrEmpty(this.hackSuccessLoopCue))
	    {
		    this.hackSuccessLoopCue = this.GetDefaultLoopCue();
	    }
	    if (string.IsNullOrEmpty(this.hackSuccessCue))
	    {
		    this.hackSuccessCue = this.GetDefaultSuccessCue();
	    }
	    if (string.IsNullOrEmpty(this.hackFailCue))
	    {
		    this.hackFailCue = this.GetDefaultFailCue();
	    }
    }

    protected virtual string GetDefaultLoopCue()
    {
	    return defaultSuccessLoopCue;
    }

    protected virtual string GetDefaultSuccessCue()
    {
	    return "UI_Hack_Computer_Success";
    }

    protected virtual string GetDefaultFailCue()
    {
	    return defaultFailCue;
    }

    private void OnDestroy()
    {
	    this.Cleanup();
    }

    /// <summary>
    /// Releases the cue sheet only when Init requested it, then clears the flag so a later Init
    /// runs in full again.
    /// </summary>
    private void Cleanup()
    {
	    if (this.hasBeenInitialized)
	    {
		    CueSheetManager.ReleaseCueSheet(hackSoundCueSheet);
	    }
	    this.StopHackLoop();
	    if (this.hasBeenInitialized && allBioHacks != null)
	    {
		    allBioHacks.Remove(this);
		    if (allBioHacks.Count == 0)
		    {
			    allBioHacks = null;
		    }
	    }
	    this.CleanupCustom();
	    this.hasBeenInitialized = false;
    }

    protected virtual void CleanupCustom()
    {
    }

    /// <summary>
    /// Unlike InitHackWidget, sets no label text or pixel offset.
    /// </summary>
    public void SetHackWidgetSpecial(UIHackWidget widget)
    {
	    this.hackWidget = widget;
	    this.hackWidget.Target = base.transform;
	    this.hackWidget.IsOutOfRange = false;
	    this.hackWidget.BioHack = this;
    }

    public void InitHackWidget(UIHackWidget widget)
    {
	    this.hackWidget = widget;
	    this.hackWidget.BioHack = this;
	    this.hackWidget.Target = base.transform;
	    this.hackWidget.UpdateDefaultLabelText(this.hackName);
	    this.hackWidget.UpdateLowerLabelText(this.hackLowerText);
	    this.hackWidget.IsOutOfRange = false;
	    if (this._offsetWidget)
	    {
		    this.hackWidget.SetOffset(this._widgetPixelOffset);
	    }
    }

    protected void UpdateHackLabelText()
    {
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.UpdateDefaultLabelText(this.DetermineLabelText());
		    this.hackWidget.UpdateLowerLabelText(this.hackLowerText);
	    }
    }

    /// <summary>
    /// During startup in hold mode, a localized string replaces the hack name.
    /// </summary>
    protected virtual string DetermineLabelText()
    {
	    string labelText;
	    if (this.state == State.STARTUP && this.IsOnHoldMode())
	    {
		    labelText = HardcodedLocalizedTextManager.getLocalizedString("BioHack83934008");
	    }
	    else
	    {
		    labelText = this.hackName;
	    }
	    return labelText;
    }

    /// <summary>
    /// Awake does not fetch the BioObject, so the first enable looks it up before registering with
    /// it.
    /// </summary>
    private void OnEnable()
    {
	    if (this.bioObject == null)
	    {
		    this.bioObject = base.gameObject.GetComponent<BioObject>();
	    }
	    this.bioObject.AddBioHack(this);
	    this.HandleEnable();
    }

    protected virtual void HandleEnable()
    {
    }

    /// <summary>
    /// Runs the subclass hook first, then aborts a pending startup and clears input flags so the
    /// next enable starts clean. An active or cooling-down hack keeps its state.
    /// </summary>
    private void OnDisable()
    {
	    this.HandleDisable();
	    if (this.bioObject == null)
	    {
		    this.bioObject = base.gameObject.GetComponent<BioObject>();
	    }
	    this.bioObject.RemoveBioHack(this);
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.IsOutOfRange = true;
	    }
	    this.SubscribeToActorEvents(false);
	    this.StopHackLoop();
	    this.CancelStartup();
	    this.buttonPressed = false;
	    this.buttonPressRegisteredAsHold = false;
    }

    private void CancelStartup()
    {
	    if (this.state == State.STARTUP)
	    {
		    this.ForceIdle(false);
	    }
    }

    protected virtual void HandleDisable()
    {
    }

    /// <summary>
    /// Safe to call repeatedly: the flag makes duplicate subscribe or unsubscribe calls do nothing.
    /// </summary>
    private void SubscribeToActorEvents(bool subscribe)
    {
	    if (this.madeActorSubscriptions != subscribe)
	    {
		    if (subscribe)
		    {
			    Actor.OnBeginUsingSmartObject += new Actor.BeginUsingSmartObjectHandler(this.OnHandleActorOnBeginUsingSmartObject);
			    Actor.OnEndUsingSmartObject += new Actor.EndUsingSmartObjectHandler(this.OnHandleActorOnEndUsingSmartObject);
		    }
		    else
		    {
			    Actor.OnBeginUsingSmartObject -= new Actor.BeginUsingSmartObjectHandler(this.OnHandleActorOnBeginUsingSmartObject);
			    Actor.OnEndUsingSmartObject -= new Actor.EndUsingSmartObjectHandler(this.OnHandleActorOnEndUsingSmartObject);
		    }
		    this.madeActorSubscriptions = subscribe;
	    }
    }

    /// <summary>
    /// The Actor events are static and fire for every object, so only events for this game object
    /// are passed on.
    /// </summary>
    private void OnHandleActorOnBeginUsingSmartObject(GameObject smartObject, Actor user)
    {
	    if (smartObject == base.gameObject)
	    {
		    this.HandleActorOnBeginUsingSmartObject(smartObject, user);
	    }
    }

    protected virtual void HandleActorOnBeginUsingSmartObject(GameObject smartObject, Actor user)
    {
	    this.rateModifier = this.hackRateModifierWhenUsed;
    }

    private void OnHandleActorOnEndUsingSmartObject(GameObject smartObject, Actor user)
    {
	    if (smartObject == base.gameObject)
	    {
		    this.HandleActorOnEndUsingSmartObject(smartObject, user);
	    }
    }

    protected virtual void HandleActorOnEndUsingSmartObject(GameObject smartObject, Actor user)
    {
	    this.rateModifier = 1f;
    }

    /// <summary>
    /// Startup and cancelling advance with real time, while the active and cooldown countdowns use
    /// scaled Time.deltaTime.
    /// </summary>
    protected virtual void Update()
    {
	    float realtimeDeltaTime = TimeManager.RealtimeDeltaTime;
	    switch (this.state)
	    {
	    case State.IDLE:
		    break;
	    case State.STARTUP:
		    if (this.CanContinueStartupOrCancel())
		    {
			    if (this.timeLeftInCurrentState > 0f)
			    {
				    // When a hold is released in hold mode, the progress timer gets a negative
				    // delta three times as large. Once the time left is back at the full start
				    // time, the startup is abandoned to IDLE.
				    if (!this.IsOnHoldMode() || this.buttonPressed)
				    {
					    this.UpdateProgressTimer(realtimeDeltaTime, this.hackStartTime, false);
				    }
				    else if (this.timeLeftInCurrentState < this.hackStartTime)
				    {
					    this.UpdateProgressTimer(realtimeDeltaTime * -3f, this.hackStartTime, false);
				    }
				    else
				    {
					    this.AttemptTransition(State.IDLE);
				    }
			    }
			    else
			    {
				    this.AttemptTransition(State.HACKTIVATED);
			    }
		    }
		    else
		    {
			    // Losing activation permission mid-startup aborts to IDLE, which plays the fail
			    // sound.
			    this.AttemptTransition(State.IDLE);
		    }
		    break;
	    case State.HACKTIVATED:
	    {
		    if (this.HasInfiniteHackLifetime)
		    {
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.UpdateProgress(infiniteProgress);
				    this.hackWidget.UpdateTimer(infiniteTimer);
			    }
		    }
		    else if (this.timeLeftInCurrentState > 0f)
		    {
			    // The stored time left is in lifetime units scaled by rateModifier, so the
			    // displayed timer divides by it. For example, 8 left with modifier 4 shows 2
			    // seconds.
			    float modifiedDeltaTime = Time.deltaTime * this.rateModifier;
			    this.UpdateProgressTimer(modifiedDeltaTime, this.hackLifetime, true);
			    float c = this.timeLeftInCurrentState / this.rateModifier;
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.UpdateTimer(c);
			    }
			    // Plays once per activation, when less than one unit of lifetime is left; the flag
			    // is reset on the way to COOLDOWN.
			    if (!this.playedTimerExpireSound && this.timeLeftInCurrentState < 1f)
			    {
				    this.PlayTimerExpireSound();
				    this.playedTimerExpireSound = true;
			    }
		    }
		    else
		    {
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.UpdateProgress(0f);
				    this.hackWidget.UpdateTimer(0f);
			    }
			    this.AttemptTransition(State.COOLDOWN);
		    }
		    break;
	    }
	    // Mirrors startup, but an abandoned or disallowed cancel returns to HACKTIVATED rather
	    // than IDLE.
	    case State.CANCELLING:
		    if (this.CanContinueStartupOrCancel())
		    {
			    if (!this.IsOnHoldMode() || this.buttonPressed)
			    {
				    if (this.timeLeftInCurrentState > 0f)
				    {
					    this.UpdateProgressTimer(realtimeDeltaTime, this.hackStartTime, true);
				    }
				    else
				    {
					    this.AttemptTransition(State.COOLDOWN);
				    }
			    }
			    else if (this.timeLeftInCurrentState < this.hackStartTime)
			    {
				    this.UpdateProgressTimer(realtimeDeltaTime * -3f, this.hackStartTime, true);
			    }
			    else
			    {
				    this.AttemptTransition(State.HACKTIVATED);
			    }
		    }
		    else
		    {
			    this.AttemptTransition(State.HACKTIVATED);
		    }
		    break;
	    case State.COOLDOWN:
		    if (this.timeLeftInCurrentState > 0f)
		    {
			    this.timeLeftInCurrentState -= Time.deltaTime;
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.UpdateProgress(this.timeLeftInCurrentState / this.hackCooldownTime);
			    }
		    }
		    else
		    {
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.UpdateProgress(0f);
			    }
			    this.AttemptTransition(State.IDLE);
		    }
		    break;
	    }
	    // Switches back to gameplay only when the game is in network control and idle. The flag is
	    // cleared either way, so the request is not retried.
	    if (this.exitNetworkMode)
	    {
		    if (NetworkMode.Instance != null && NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network && NetworkMode.Instance.state == NetworkMode.State.IDLE)
		    {
			    NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
		    }
		    this.exitNetworkMode = false;
	    }
    }

    private bool CanContinueStartupOrCancel()
    {
	    return this.CanActivate();
    }

    /// <summary>
    /// Needs network or gameplay control. With canExecuteOutsideOmniOrDuringCameraSwitch set and
    /// hold mode off, either control state passes when the mode is IDLE or CAMERA_JUMP. Otherwise
    /// only network control in IDLE passes.
    /// </summary>
    protected override bool CanActivate()
    {
	    bool canActivate;
	    if (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network || NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay)
	    {
		    if (this.canExecuteOutsideOmniOrDuringCameraSwitch && !this.IsOnHoldMode())
		    {
			    canActivate = (NetworkMode.Instance.state == NetworkMode.State.IDLE || NetworkMode.Instance.state == NetworkMode.State.CAMERA_JUMP);
		    }
		    else
		    {
			    canActivate = (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network && NetworkMode.Instance.state == NetworkMode.State.IDLE);
		    }
	    }
	    else
	    {
		    canActivate = false;
	    }
	    return canActivate;
    }

    /// <summary>
    /// Requests that do not match an allowed source state are silently ignored. Every attempt
    /// clears buttonPressRegisteredAsHold.
    /// </summary>
    protected void AttemptTransition(State toState)
    {
	    State a = this.state;
	    this.buttonPressRegisteredAsHold = false;
	    switch (toState)
	    {
	    case State.IDLE:
		    if (a == State.COOLDOWN || a == State.STARTUP || a == State.CANCELLING)
		    {
			    // The fail sound is played only when a startup is abandoned, not when a cooldown
			    // or cancel ends.
			    if (a == State.STARTUP)
			    {
				    this.PlayFailSound();
			    }
			    this.InternalTransitionToIdle(false);
		    }
		    break;
	    case State.STARTUP:
		    // Only allowed from IDLE. The battery is only checked here, not spent; on a shortfall
		    // the state stays IDLE and a phone call, sound and effect play instead.
		    if (a == State.IDLE && this.CustomCanTransitionToStartup())
		    {
			    if (this.ShouldChargeForHack())
			    {
				    if (NetworkMode.Instance.CanConsumeBattery(this.startupBatteryCost))
				    {
					    this.InternalTransitionToStartup();
				    }
				    else
				    {
					    DynamicPhoneCallLauncher.AttemptToLaunchPhoneCall(DynamicPhoneCallLauncher.COOPER_CALL_BATTERY);
					    this.PlayBatteryFailSound();
					    NetworkMode.Instance.PlayNotEnoughBatteryEffect();
				    }
			    }
			    else
			    {
				    this.InternalTransitionToStartup();
			    }
		    }
		    break;
	    case State.HACKTIVATED:
		    // Completing startup checks permission again and spends the battery. If spending
		    // fails, the hack falls back to IDLE instead of activating.
		    if (a == State.STARTUP)
		    {
			    this.StopHackLoop();
			    if (this.CanActivate())
			    {
				    if (this.ShouldChargeForHack())
				    {
					    if (NetworkMode.Instance.UseBattery(this.startupBatteryCost))
					    {
						    this.PlaySuccessSound();
						    this.BaseActivateHack(true, true);
					    }
					    else
					    {
						    this.PlayBatteryFailSound();
						    NetworkMode.Instance.PlayNotEnoughBatteryEffect();
						    this.InternalTransitionToIdle(false);
					    }
				    }
				    else
				    {
					    this.PlaySuccessSound();
					    this.BaseActivateHack(true, true);
				    }
			    }
			    else
			    {
				    this.PlayFailSound();
				    this.InternalTransitionToIdle(false);
			    }
		    }
		    else if (a == State.CANCELLING)
		    {
			    this.state = State.HACKTIVATED;
			    this.StopHackLoop();
			    if (this.hackWidget != null)
			    {
				    this.hackWidget.Transition(UIHackWidget.WidgetState.HACK_ACTIVE);
			    }
			    if (this.HasInfiniteHackLifetime)
			    {
				    this.timeLeftInCurrentState = this.hackLifetime;
				    if (this.hackWidget != null)
				    {
					    this.hackWidget.UpdateTimer(infiniteTimer);
				    }
			    }
			    else
			    {
				    float cancelProgress = this.timeLeftInCurrentState / this.hackStartTime;
				    this.timeLeftInCurrentState = this.hackLifetime * cancelProgress;
				    if (this.hackWidget != null)
				    {
					    this.hackWidget.UpdateTimer(this.timeLeftInCurrentState);
				    }
			    }
		    }
		    break;
	    case State.CANCELLING:
		    // Only an active hack can enter CANCELLING; a request from STARTUP is ignored here.
		    if (a == State.HACKTIVATED && this.CanActivate())
		    {
			    this.InternalTransitionToCanceling();
		    }
		    break;
	    case State.COOLDOWN:
		    // A finished or cancelled hack deactivates into cooldown, while a startup sent here
		    // goes straight to idle without deactivation events.
		    if (a == State.HACKTIVATED || a == State.CANCELLING)
		    {
			    this.StopHackLoop();
			    this.BaseDeactivateHack();
		    }
		    else if (a == State.STARTUP)
		    {
			    this.StopHackLoop();
			    this.InternalTransitionToIdle(false);
		    }
		    this.playedTimerExpireSound = false;
		    break;
	    }
    }

    protected virtual bool CustomCanTransitionToStartup()
    {
	    return true;
    }

    /// <summary>
    /// Restores the configured lifetime and sets an infinite time left. The state is set before
    /// UpdateHackLabelText so the label reflects idle.
    /// </summary>
    private void InternalTransitionToIdle(bool canGenerateWidget)
    {
	    this.hackLifetime = this.originalHackLifeTime;
	    this.timeLeftInCurrentState = float.PositiveInfinity;
	    this.InitOrTransitionWidget(UIHackWidget.WidgetState.HACK_READY, canGenerateWidget);
	    this.SubscribeToActorEvents(false);
	    this.rateModifier = 1f;
	    this.StopHackLoop();
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.UpdateProgress(0f);
	    }
	    this.state = State.IDLE;
	    this.UpdateHackLabelText();
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.UpdateTimer(0f);
	    }
    }

    private void InternalTransitionToStartup()
    {
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.Transition(UIHackWidget.WidgetState.HACK_START);
	    }
	    // The hack loop is skipped for near-instant start times of 0.1 seconds or less.
	    if (this.hackStartTime > 0.1f)
	    {
		    this.PlayHackLoop();
	    }
	    this.timeLeftInCurrentState = this.hackStartTime;
	    this.SubscribeToActorEvents(true);
	    this.state = State.STARTUP;
	    this.UpdateHackLabelText();
    }

    private void InternalTransitionToCanceling()
    {
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.Transition(UIHackWidget.WidgetState.HACK_CANCEL);
	    }
	    if (this.hackStartTime > 0.1f)
	    {
		    this.PlayHackLoop();
	    }
	    // The remaining active fraction is scaled onto the start time, and an endless hack uses
	    // the full start time. For example, lifetime 10 with 6 left and start time 2 gives 1.2
	    // seconds of cancelling.
	    float remainingLifetimeFraction = this.HasInfiniteHackLifetime ? 1f : (this.timeLeftInCurrentState / this.hackLifetime);
	    this.timeLeftInCurrentState = this.hackStartTime * remainingLifetimeFraction;
	    this.state = State.CANCELLING;
	    this.UpdateHackLabelText();
    }

    /// <summary>
    /// Bypasses level, usability and battery checks. Activation fires no events, and going idle
    /// this way skips cooldown and deactivation events.
    /// </summary>
    public void ForceToggle(bool activate)
    {
	    if (activate)
	    {
		    if (this.state != State.HACKTIVATED)
		    {
			    this.ForceHacktivated(true);
		    }
	    }
	    else if (this.state != State.IDLE)
	    {
		    this.ForceIdle(true);
	    }
    }

    /// <summary>
    /// Only the dynamic deactivate events run, and only when the hack was active; the other
    /// deactivation events are skipped.
    /// </summary>
    protected void ForceIdle(bool canGenerateWidget)
    {
	    bool wasHacktivated = this.state == State.HACKTIVATED;
	    this.InternalTransitionToIdle(canGenerateWidget);
	    if (wasHacktivated)
	    {
		    this.OnDeactivateHackDynamicEvents();
	    }
    }

    public void ForceHacktivated(bool canGenerateWidget)
    {
	    this.InitOrTransitionWidget(UIHackWidget.WidgetState.HACK_ACTIVE, canGenerateWidget);
	    this.BaseActivateHack(false, true);
    }

    /// <summary>
    /// A newly generated widget is not transitioned to toState here. No widget is made in gamepad
    /// mode when dontSpawnGamepad is set.
    /// </summary>
    private void InitOrTransitionWidget(UIHackWidget.WidgetState toState, bool canGenerateWidget)
    {
	    if (this.hackWidget == null)
	    {
		    if (canGenerateWidget)
		    {
			    if (!InGameOptions.Instance.GamepadMode || !this.dontSpawnGamepad)
			    {
				    this.InitHackWidget(UINetworkBar.Instance.GenerateLabel(this));
			    }
		    }
	    }
	    else
	    {
		    this.hackWidget.Transition(toState);
	    }
    }

    public virtual bool AtHackLevel()
    {
	    // Returns false when no NetworkMode instance exists.
	    return NetworkMode.Instance != null && NetworkMode.Instance.hackerLevel >= this.hackerLevel;
    }

    public void Clicked()
    {
	    // In gamepad mode with dontSpawnGamepad, every click is a tap. Otherwise, clicks are
	    // ignored in hold mode or after a registered hold, because Pressed handles those.
	    if (InGameOptions.Instance.GamepadMode && this.dontSpawnGamepad || (!InGameOptions.Instance.GamepadMode || !this.dontSpawnGamepad) && !this.IsOnHoldMode() && !this.buttonPressRegisteredAsHold)
	    {
		    this.ProcessTap();
	    }
    }

    protected bool IsOnHoldMode()
    {
	    // True in gamepad mode outside phone view unless dontSpawnGamepad is set. Outside the
	    // gamepad-plus-dontSpawnGamepad case, it is also true whenever the hack would charge
	    // battery.
	    return (InGameOptions.Instance.GamepadMode && NetworkMode.Instance.ControlState != NetworkMode.UserControlState.PhoneView && !this.dontSpawnGamepad) || ((!InGameOptions.Instance.GamepadMode || !this.dontSpawnGamepad) && this.ShouldChargeForHack());
    }

    public void Pressed(bool pressed)
    {
	    if (pressed)
	    {
		    if (this.IsOnHoldMode())
		    {
			    // A hold processes its tap once on press. buttonPressed then lets Update advance
			    // progress until release.
			    if (!this.buttonPressRegisteredAsHold)
			    {
				    this.ProcessTap();
				    this.buttonPressed = true;
				    if (AbcController.Instance != null)
				    {
					    AbcController.Instance.SetGUITouchAndHoldActive(true);
				    }
				    this.buttonPressRegisteredAsHold = true;
			    }
		    }
		    else
		    {
			    this.buttonPressRegisteredAsHold = false;
		    }
	    }
	    else
	    {
		    if (this.buttonPressed)
		    {
			    if (AbcController.Instance != null)
			    {
				    AbcController.Instance.SetGUITouchAndHoldActive(false);
			    }
			    this.buttonPressed = false;
		    }
		    this.buttonPressRegisteredAsHold = false;
	    }
    }

    private void ProcessTap()
    {
	    // Does nothing without a BioObject. Otherwise it makes sure a widget exists before
	    // OnClicked runs.
	    if (this.bioObject != null)
	    {
		    if (this.hackWidget == null)
		    {
			    if (!InGameOptions.Instance.GamepadMode || !this.dontSpawnGamepad)
			    {
				    this.InitHackWidget(UINetworkBar.Instance.GenerateLabel(this));
			    }
		    }
		    this.OnClicked();
	    }
    }

    protected virtual void OnClicked()
    {
	    if (this.AtHackLevel())
	    {
		    // Proceeds only while no other widget is registered as the active hack widget.
		    if (this.CanUseHack() && UIHackWidget.ActiveHackWidget == null)
		    {
			    this.OnClickedInternalBaseHack();
		    }
		    else
		    {
			    this.PlayFailSound();
			    this.OnHackUnsuccessful();
		    }
	    }
	    else
	    {
		    this.DenyLevel();
		    this.PlayFailSound();
		    this.HandleOnHackFailHighLevelEvent();
		    this.OnHackUnsuccessful();
	    }
    }

    /// <summary>
    /// IDLE starts the hack, and an active hack or startup requests cancelling when canCancel is
    /// set. Cooldown always plays the fail sound; a click while cancelling plays it only outside
    /// gamepad mode.
    /// </summary>
    protected void OnClickedInternalBaseHack()
    {
	    if (this.state == State.IDLE)
	    {
		    this.AttemptTransition(State.STARTUP);
	    }
	    else if (this.state == State.HACKTIVATED || this.state == State.STARTUP)
	    {
		    if (this.canCancel)
		    {
			    this.AttemptTransition(State.CANCELLING);
		    }
	    }
	    else if (this.state != State.CANCELLING || !InGameOptions.Instance.GamepadMode)
	    {
		    this.PlayFailSound();
	    }
    }

    protected void HandleOnHackFailHighLevelEvent()
    {
	    if (this.OnHackFailHighLevelEvent != null)
	    {
		    this.OnHackFailHighLevelEvent();
	    }
    }

    protected virtual void OnHackUnsuccessful()
    {
    }

    /// <summary>
    /// Sets the state before UpdateHackLabelText and resets the countdown to the full lifetime.
    /// Events, progression, phone call, dynamic events and the network-exit request happen only
    /// when fireEvents is true.
    /// </summary>
    protected void BaseActivateHack(bool fireEvents, bool allowExitingNetworkMode = true)
    {
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.Transition(UIHackWidget.WidgetState.HACK_ACTIVE);
	    }
	    this.state = State.HACKTIVATED;
	    this.UpdateHackLabelText();
	    this.timeLeftInCurrentState = this.hackLifetime;
	    this.SubscribeToActorEvents(true);
	    this.HandleActivateHack();
	    if (fireEvents)
	    {
		    if (OnActivatedAnyHack != null)
		    {
			    OnActivatedAnyHack(this);
		    }
		    if (this.OnActivatedEvent != null)
		    {
			    this.OnActivatedEvent();
		    }
		    if (this._onHackedProgressionModifier != null)
		    {
			    this._onHackedProgressionModifier.Modify();
		    }
		    if (this._onFirstHackPhoneCall != null)
		    {
                DynamicPhoneCallLauncher.AttemptToLaunchPhoneCall(this._onFirstHackPhoneCall);
		    }
            this.OnActivateHackDynamicEvents();
		    this.exitNetworkMode = (this._exitNetworkModeOnHack && allowExitingNetworkMode);
	    }
    }

    protected virtual void HandleActivateHack()
    {
    }

    /// <summary>
    /// Unlike activation, always raises its events. It also requests the network exit without any
    /// allowExitingNetworkMode gate.
    /// </summary>
    private void BaseDeactivateHack()
    {
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.Transition(UIHackWidget.WidgetState.HACK_COOLDOWN);
	    }
	    this.timeLeftInCurrentState = this.hackCooldownTime;
	    this.state = State.COOLDOWN;
	    this.UpdateHackLabelText();
	    this.HandleDeactivateHack();
	    if (OnDeactivateHack != null)
	    {
		    OnDeactivateHack(this);
	    }
	    if (this.OnDeactivatedEvent != null)
	    {
		    this.OnDeactivatedEvent();
	    }
        this.OnDeactivateHackDynamicEvents();
	    this.exitNetworkMode = this._exitNetworkModeOnHack;
    }

    protected virtual void HandleDeactivateHack()
    {
    }

    public bool ShouldChargeForHack()
    {
	    // A cost of 0 never charges. By default an active hack is free, so cancelling it costs
	    // nothing and it is not in charge-based hold mode.
	    return this.startupBatteryCost > 0f && this.ShouldChargeForHackCustom();
    }

    protected virtual bool ShouldChargeForHackCustom()
    {
	    return !this.IsActivated();
    }

    protected virtual void PlayTimerExpireSound()
    {
    }

    public bool IsActivated()
    {
	    return this.state == State.HACKTIVATED;
    }

    protected virtual bool HasAbilityToUse()
    {
	    return true;
    }

    /// <summary>
    /// Usable only when not override-disabled, the subclass allows it, and CinematicReader allows
    /// interaction with this transform.
    /// </summary>
    public virtual bool CanUseHack()
    {
	    bool canUse;
	    if (!this.overrideDisabled)
	    {
		    if (this.HasAbilityToUse())
		    {
			    canUse = CinematicReader.IsAllowedToBeInteracted(base.transform);
		    }
		    else
		    {
			    canUse = false;
		    }
	    }
	    else
	    {
		    canUse = false;
	    }
	    return canUse;
    }

    /// <summary>
    /// Each list starts one set of dynamic events and stops the other, so one event can be swapped
    /// for another on a state change.
    /// </summary>
    private void OnActivateHackDynamicEvents()
    {
	    DynamicEvent.StartEvents(this.activateOnActivateHack);
	    DynamicEvent.StopEvents(this.deactivateOnActivateHack);
    }

    private void OnDeactivateHackDynamicEvents()
    {
	    DynamicEvent.StartEvents(this.activateOnDeactivateHack);
	    DynamicEvent.StopEvents(this.deactivateOnDeactivateHack);
    }

    /// <summary>
    /// Sets the flag first so it persists, then disabling the component runs OnDisable. The
    /// object's material is greyed out and the widget is queued for removal.
    /// </summary>
    public void PermaShutdownHack()
    {
	    this._isPermaShutdown = true;
	    base.enabled = false;
	    if (this.bioObject.BoundsSource != null)
	    {
		    this.bioObject.BoundsSource.material.SetColor("_NetColor", NetworkMode.COLOR_DISABLED);
		    this.bioObject.BoundsSource.material.SetFloat("_NetFlash", 0f);
	    }
	    if (this.hackWidget != null)
	    {
		    this.hackWidget.MarkForRemoval();
	    }
    }

    private void OnDeserialized()
    {
	    if (this._isPermaShutdown)
	    {
		    this.PermaShutdownHack();
	    }
	    // Any icon not at its second state is put back to the first-state icon captured by Init.
	    if (this.lockedIcon != this.secondStateLockedIcon)
	    {
		    this.lockedIcon = this.firstStateLockedIcon;
	    }
	    if (this.unlockedIcon != this.secondStateUnlockedIcon)
	    {
		    this.unlockedIcon = this.firstStateUnlockedIcon;
	    }
    }

    protected void SetIconsToSecondaryState()
    {
	    this.lockedIcon = this.secondStateLockedIcon;
	    this.unlockedIcon = this.secondStateUnlockedIcon;
    }

    public virtual Color GetNetMatColor()
    {
	    // Chooses between the two world material colors by accessibility, which defaults to
	    // accessible.
	    return (!this.ShowIconAsAccessible()) ? WorldProperties.Instance.colorBioObjectNoAccess : WorldProperties.Instance.colorBioObjectAccess;
    }

    public virtual void GetHackIcon(out UIHackWidget.HackIcon icon, out Color color)
    {
	    icon = ((!this.ShowIconAsAccessible()) ? this.lockedIcon : this.unlockedIcon);
	    color = this.GetHackIconColor();
    }

    public virtual Color GetHackIconColor()
    {
	    Color a;
	    // Override colors replace the world widget colors only when _useOverrideColors is set.
	    if (this._useOverrideColors)
	    {
		    a = ((!this.ShowIconAsAccessible()) ? this._overrideNoAccessColor : this._overrideAccessColor);
	    }
	    else
	    {
		    a = this.GetHackColorBasedOnAccessibleState(this.ShowIconAsAccessible());
	    }
	    return a;
    }

    public virtual bool ShowIconAsAccessible()
    {
	    return true;
    }

    protected virtual Color GetHackColorBasedOnAccessibleState(bool state)
    {
	    Color a;
	    // Falls back to black when no WorldProperties instance exists.
	    if (WorldProperties.Instance != null)
	    {
		    Color b = (!state) ? WorldProperties.Instance.colorNoAccessWidget : WorldProperties.Instance.colorAccessWidget;
		    a = b;
	    }
	    else
	    {
		    a = Color.black;
	    }
	    return a;
    }
}
