/*
 * Keeps a single scene-wide record of which control state the user is in (gameplay, network
 * overlay, map, menu, item selection or phone view) and of a finer sub-state, and applies every
 * switch to camera rendering, audio loops and bus snapshots, UI visibility, the monochrome filter
 * and game pausing. SwitchToMode stores the previous and new control state and calls
 * ChangedUserControlState, which raises the static events and reconfigures everything. Transition
 * moves the sub-state and refreshes UI, objective markers and play speed. The same object owns the
 * battery: the real charge changes at once, while a displayed value catches up to it in
 * LateUpdate, and the maximum follows the hacker level. In gamepad mode Update drives the menu of
 * main buttons and hands controller buttons to visible hack widgets grouped into four categories;
 * Awake must run before Start because Start and later calls use the request counters Awake
 * creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EP4Puzzle;
using MapMode;
using PlatformVersioningSystem;
using UnityEngine;

public class NetworkMode : MonoBehaviour
{
	public delegate void ChangeControlState(UserControlState state);
	/// <summary>
	/// Raised from ChangedUserControlState only while ViewingThroughCamera holds, so a switch made
	/// with no active camera or camera phone raises nothing.
	/// </summary>
	public static event ChangeControlState OnChangeControlState;

	public delegate void ChangeControlStateFromTo(UserControlState fromState, UserControlState toState);
	/// <summary>
	/// Raised right after OnChangeControlState; fromState equals toState when the parameterless
	/// ChangedUserControlState re-applies the current state.
	/// </summary>
	public static event ChangeControlStateFromTo OnChangeControlStateFromTo;

	/// <summary>
	/// Numeric values are explicit and have gaps (2 is unused), so code must not assume consecutive
	/// values.
	/// </summary>
	public enum UserControlState
	{
		Gameplay = 1,
		Network = 3,
		Map = 4,
		Menu = 5,
		ItemSelection = 6,
		PhoneView = 7,
	}

	/// <summary>
	/// Under the non-explicit Transition, IDLE can always be entered, while CAMERA_JUMP, ENHANCE
	/// and MENU can only be entered from IDLE.
	/// </summary>
	public enum State
	{
		IDLE = 0,
		CAMERA_JUMP = 1,
		ENHANCE = 3,
		MENU = 9,
	}

	/// <summary>
	/// Four audio cue names chosen as a set; assigning CueSet swaps all four at once.
	/// </summary>
	public sealed class NetworkCoreCues
	{
		public string hackClickAudioCue;
		public string netModeLoopAudioCue;
		public string netModeLoopIntroCue;
		public string netModeLoopEndCue;
	}

	public static readonly Color COLOR_ACCESS = new Color(0, 1, 1, 1);
	public static readonly Color COLOR_DISABLED = new Color(0.2f, 0.2f, 0.2f, 1f);
	/// <summary>
	/// White with alpha defaulting to 1; COLOR_DESELECTED is grey at 100/255, about 0.39 per
	/// channel.
	/// </summary>
	public static readonly Color COLOR_SELECTED = new Color(255/255f, 255/255f, 255/255f);
	public static readonly Color COLOR_DESELECTED = new Color(100/255f, 100/255f, 100/255f);

	/// <summary>
	/// Default cue set that cueSet starts with; VillainousCues is the alternative a caller can
	/// assign through CueSet.
	/// </summary>
	public static readonly NetworkCoreCues RegularCues = new NetworkCoreCues
	{
		hackClickAudioCue    = "UI_Network_Pulse",
		netModeLoopAudioCue  = "UI_Network_Loop",
		netModeLoopIntroCue  = "UI_Network_Enter",
		netModeLoopEndCue    = "UI_Network_Exit",
	};
	public static readonly NetworkCoreCues VillainousCues = new NetworkCoreCues
	{
		hackClickAudioCue    = "UI_NetworkEvil_Pulse",
		netModeLoopAudioCue  = "UI_NetworkEvil_Loop",
		netModeLoopIntroCue  = "UI_NetworkEvil_Enter",
		netModeLoopEndCue    = "UI_NetworkEvil_Exit",
	};

	const string mapModeLoopAudioCue = "UI_MAPVIEW_AMB";
	/// <summary>
	/// Seconds of unscaled time between pulse cues while the control state is Network (see
	/// LateUpdate).
	/// </summary>
	const float _omniPulseRate = 5.0f;
	const string networkAudioCueSheetName = "UI_NETWORK";
	/// <summary>
	/// The Network, Map and Menu snapshot names hold the same string, so those three states all
	/// select the same bus snapshot.
	/// </summary>
	const string NetworkModeAudioBusSnapshot = "NetworkMode";
	const string MapModeAudioBusSnapshot = "NetworkMode";
	private const string MenuAudioBusSnapshot = "NetworkMode";
	/// <summary>
	/// Passed to SetControlStateSnapshot for Gameplay, ItemSelection and PhoneView.
	/// </summary>
	private readonly string GameplayModeAudioBusSnapshot = string.Empty;

	/// <summary>
	/// The setter only acts when a different reference is assigned. If a loop is currently held,
	/// the network loop of the new set is started with its intro, replacing whichever loop was
	/// held, because PlayAmbience stops the old one first.
	/// </summary>
	public NetworkCoreCues CueSet
	{
		get => cueSet;
		set
		{
			if (cueSet != value)
			{
				cueSet = value;
				if (mainLoopCuePlayer != null)
				{
					PlayNetworkModeEnterSounds(playIntro: true);
				}
			}
		}
	}

	/// <summary>
	/// These read through cueSet each time, so a cue always comes from the set current at the
	/// moment it plays.
	/// </summary>
	string hackClickAudioCue   => cueSet.hackClickAudioCue;
	string netModeLoopAudioCue => cueSet.netModeLoopAudioCue;
	string netModeLoopIntroCue => cueSet.netModeLoopIntroCue;
	string netModeLoopEndCue   => cueSet.netModeLoopEndCue;

	NetworkCoreCues cueSet = RegularCues;

	/// <summary>
	/// Value GetUserControlState returns when no instance exists.
	/// </summary>
	public const UserControlState DEFAULT_USER_CONTROL_STATE = UserControlState.Gameplay;

	//public state of the system:
	public State state;

	/// <summary>
	/// _previousControlState is written by SwitchToMode and Start and read by SwitchToPreviousMode;
	/// it holds only one step of history.
	/// </summary>
	UserControlState _userControlState = UserControlState.Gameplay;
	UserControlState _previousControlState;
    public UserControlState ControlState { get { return _userControlState; } }

	/// <summary>
	/// Created lazily by RegisterAsVisible, shown in Network only by ShowNetworkModeRenderers, and
	/// dropped in OnDestroy.
	/// </summary>
	List<Renderer> networkModeRenderers;

	/// <summary>
	/// One battery cell is 0.1 units of charge, so the 3 starting cells give a maximum of 0.3.
	/// </summary>
	public const float BATTERY_CELL_SIZE = 0.1f;

	/// <summary>
	/// _battery is the logical charge used by UseBattery and CanConsumeBattery; _batteryVisual is
	/// the displayed value that UpdateBatteryVisual moves toward it; both starting values here are
	/// overwritten in Start.
	/// </summary>
	float _battery = .2f;
	float _batteryVisual = .2f;
	float _batteryMax;
	/// <summary>
	/// Units per unscaled second. While filling it is multiplied by (hackerLevel + 1): at level 2
	/// that is 0.255 per second, so one 0.1 cell takes about 0.39 s.
	/// </summary>
	float _batteryRechargeRate = .085f;
    /// <summary>
    /// Set when a fill animation starts so the recharge loop audio starts only once per fill.
    /// </summary>
    bool _batteryRecharging = false;

	AudioCuePlayer batteryLoopCuePlayer;

	//Player Battery
	public float Battery
	{
		get { return _battery; }
		set { _battery = value; }
	}
    public float BatteryVisual { get { return _batteryVisual; } }
    public float BatteryMax { get { return _batteryMax; } }

	float _initialBatteryCells = 3;
	float _batteryCellsPerLevel = 1;
	/// <summary>
	/// Set to 0.11 in Start and compared with the displayed charge: one remaining cell (0.1) counts
	/// as low, two (0.2) do not.
	/// </summary>
	float _lowBatteryThreshold;
	bool _lowBattery = false;
    public float BatteryCellsPerLevel { get { return _batteryCellsPerLevel; } }
    public bool LowBattery { get { return _lowBattery; } }

	/// <summary>
	/// Kept within MinHackerLevel..MaxHackerLevel by SetHackerLevel.
	/// </summary>
	int _hackerLevel = 0;

	public const int MinHackerLevel = 0;
	public const int MaxHackerLevel = 5;
	public int hackerLevel { get { return _hackerLevel; } }

	//UI Element References
	UINetwork _uiNetworkMode;
	UIMapMode _uiMapMode;
	UIPhoneCall uiPhoneCall;

	GameObject uiStatus;

	UIPCPauseMenu _pcPauseMenuUI;

	/// <summary>
	/// Wraps UIWorldMapIcon.HideAllObjectiveMarkers; Transition requests it with true only while
	/// the sub-state is ENHANCE.
	/// </summary>
	SafeRequester requestDisableObjectiveMarkers;

	/// <summary>
	/// pauseRequests counts pauses asked for by other code; pauseRequester is this object's single
	/// pause request to TimeManager, raised or dropped by SetPlaySpeedBasedOnNetworkModeState.
	/// </summary>
	RequestCounter pauseRequests;
	SafeRequester pauseRequester;

	/// <summary>
	/// While it holds any request, CanOpenMap passes without an active input receiver.
	/// </summary>
	RequestCounter forceAllowMapRequests;

	/// <summary>
	/// Both counters call a refresh on their first request and on their last release, so outside
	/// callers only need to Request and Release in pairs.
	/// </summary>
	RequestCounter disableNetworkModeUI;
	RequestCounter enableMonochrome;

	/// <summary>
	/// True while map mode holds the "Silence" audio stream request, so it is made once on entering
	/// the map and released once on leaving.
	/// </summary>
	bool madeSilenceRequest = false;

	/// <summary>
	/// Set by every DisplayPCPauseMenuUI(false) call, even one that changes nothing; Update clears
	/// it on any frame where the control state is not Network or the sub-state is not IDLE.
	/// </summary>
	bool pauseMenuClosedLastFrame;

	/// <summary>
	/// Main camera settings saved on entering Map and written back when leaving it.
	/// </summary>
	float lastFOV;
	float lastFarClip;
	Matrix4x4 lastProjectionMatrix;

	/// <summary>
	/// Unscaled seconds accumulated toward the next pulse cue; reset on entering Network.
	/// </summary>
	private float _omniPulseCount = 0.0f;

	/// <summary>
	/// The held ambience loop; PlayAmbience replaces it and StopLoop releases it, and CueSet checks
	/// it for null to tell whether a loop is held.
	/// </summary>
	AudioCuePlayer mainLoopCuePlayer;

	/// <summary>
	/// Set by the first Awake and cleared in OnDestroy only by that same object.
	/// </summary>
	static NetworkMode instance = null;

	public UINetwork UINetworkMode { get { return _uiNetworkMode; } }
    public UIMapMode UIMapMode { get { return _uiMapMode; } }
	public UIPhoneCall UiPhoneCall { get { return uiPhoneCall; } }
    public UIPCPauseMenu PCPauseMenuUI { get { return _pcPauseMenuUI; } }
	public RequestCounter PauseRequests { get { return pauseRequests; } }
	public RequestCounter ForceAllowMapRequests { get { return forceAllowMapRequests; } }
    public RequestCounter DisableNetworkModeUI { get { return disableNetworkModeUI; } }
	public RequestCounter EnableMonochrome {get { return enableMonochrome; } }
	public bool AbleToPause {get { return ableToPause; } }
	public RequestCounter MenuCounter { get { return _menuCounter; } }
	/// <summary>
	/// Read by SetPlaySpeedBasedOnNetworkModeState, so any outstanding external request keeps the
	/// game paused.
	/// </summary>
	public bool HasExternalPauseRequest { get { return pauseRequests.HasRequests(); } }
	public bool PauseMenuClosedLastFrame { get { return pauseMenuClosedLastFrame; } }

	public static NetworkMode Instance { get { return instance; } }
	/// <summary>
	/// Flipped by ToggleNetworkReplacementShader.
	/// </summary>
	public static bool Debug_ForceNetworkReplacementShader { get; set; }
	public static bool _debugAllowNetworkMode = false;

	private PhoneCall	_currentPhoneCall = null;

    /// <summary>
    /// Runs only when no instance is registered: every NetworkMode component found is destroyed
    /// immediately, then a hidden object with a fresh component is created, and its Awake registers
    /// it.
    /// </summary>
    static public void CreateInstance()
    {
        if ( instance == null )
        {
        	// Walks the array from the end; DestroyImmediate removes the components at once,
        	// before the new object is added.
        	NetworkMode[] modes = (NetworkMode[])(UnityEngine.Object.FindObjectsOfType(typeof(NetworkMode)));
        	for (int i = modes.Length - 1; i >= 0; --i)
        	{
        		UnityEngine.Object.DestroyImmediate(modes[i]);
        	}

            GameObject tmpObject = new GameObject("NetworkMode", typeof(NetworkMode));
            // Keeps the object out of the hierarchy and out of saved scenes.
            tmpObject.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    /// <summary>
    /// Only the first component to wake becomes instance, but every component still builds its own
    /// counters and hooks.
    /// </summary>
    void Awake()
    {
    	if ( instance == null )
    	{
    		instance = this;
        }

        mainLoopCuePlayer = null;
		_currentPhoneCall = null;

        disableNetworkModeUI = new RequestCounter();
        // Both edges recompute the UI, so the network UI hides on the first disable request and
        // can show again after the last release.
        disableNetworkModeUI.OnReceiveFirstRequest += RefreshNetworkModeUI;
        disableNetworkModeUI.OnReleaseLastRequest += RefreshNetworkModeUI;

		pauseRequester = new SafeRequester(TimeManager.RequestPause);
		pauseRequests = new RequestCounter();
		// The first external request pauses at once; the last release recomputes from the control
		// state, so a state that itself requires a pause stays paused.
		pauseRequests.OnReceiveFirstRequest += PauseIfNotAlready;
		pauseRequests.OnReleaseLastRequest += SetPlaySpeedBasedOnNetworkModeState;

		enableMonochrome = new RequestCounter();
		enableMonochrome.OnReceiveFirstRequest += RefreshMonochromeEffect;
		enableMonochrome.OnReleaseLastRequest += RefreshMonochromeEffect;

		_menuCounter = new RequestCounter();
		forceAllowMapRequests = new RequestCounter();
		requestDisableObjectiveMarkers = new SafeRequester(UIWorldMapIcon.HideAllObjectiveMarkers);

		// Only an activation forces the hack widget lists to rebuild (see OnDoorAINodeActivated).
		Door.OnDoorAINodeActivated += OnDoorAINodeActivated;
    }

    /// <summary>
    /// Builds the UI in order: phone call panel, map panel if this scene has a map, network UI left
    /// hidden, pause menu on desktop or console, then status UI. It then applies the initial
    /// control state and fills the battery.
    /// </summary>
    void Start()
    {
		CreatePhoneCallUI();

		if (SceneMapInformation.IsThereMapForCurrentMasterScene())
		{
			CreateMapModeUI();
		}

		CreateNetworkModeUI();
    	DisplayNetworkModeUI(display: false);

        // With no player actor the network button group is faded out with a duration of 0.
        if (Actor.GetPlayer() == null && UINetwork.Instance != null && UINetwork.Instance.UIGroupToggle != null)
        {
            UINetwork.Instance.UIGroupToggle.FadeOutGroup("NetworkModeButtonGroup", 0);
        }

        if (BuildPlatformUtil.IsDesktopPlatform() || BuildPlatformUtil.IsConsolePlatform())
        {
            CreatePCPauseMenuUI();
        }

        CreateStatusUI();
		// Re-applies the current state with previous equal to current, so the Gameplay branch sets
		// up the camera without playing enter or exit sounds.
		ChangedUserControlState();
		
		// Height over width, e.g. 1080 / 1920 = 0.5625 on a landscape screen.
		float _aspectRatio = (float)Screen.height / (float)Screen.width;
		Shader.SetGlobalFloat("_AspectRatio", _aspectRatio);

		CueSheetManager.RequestCueSheet(networkAudioCueSheetName);
	
		// Makes SwitchToPreviousMode stay in the starting state until a real switch happens.
		_previousControlState = _userControlState;

		_lowBatteryThreshold = .11f;
		// At level 0 this is (3 + 0) * 0.1 = 0.3; the real and displayed charge both start full,
		// so no fill animation plays.
		_batteryMax = CalculateBatteryMax();
		_battery = _batteryMax;
		_batteryVisual = _battery;

        // No call has been assigned yet, so any pending call notification is cleared.
        if (_currentPhoneCall == null)
        {
            UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.CooperCall);
        }

		ableToPause = true;
    }

	/// <summary>
	/// Any camera switch marks the hack widget lists for rebuilding.
	/// </summary>
	void OnEnable()
	{
		BioCamManager.OnCameraSwitch += BioCamManager_OnCameraSwitch;
	}

	void OnDisable()
	{
		BioCamManager.OnCameraSwitch -= BioCamManager_OnCameraSwitch;
	}

    /// <summary>
    /// Stops both held loops, releases the cue sheet, unhooks the handlers CreateNetworkModeUI
    /// attached, and releases this object's marker and pause requests.
    /// </summary>
    void OnDestroy()
    {
		StopLoop();
		StopBatteryRechargeAudio();

		CueSheetManager.ReleaseCueSheet(networkAudioCueSheetName);
        
		if (_uiNetworkMode != null)
		{
			if (_uiNetworkMode.MapButton != null)
			{
				_uiNetworkMode.MapButton.OpenMap -= TryOpenMap;
			}

			if (_uiNetworkMode.SkipButton != null)
			{
				_uiNetworkMode.SkipButton.SkipToNextCineBlock -= CinematicReader.HandleRequestToSkipToNextCineBlock;
				_uiNetworkMode.SkipButton.CanSkip -= CinematicReader.CanSkip;
			}

			if (_uiNetworkMode.CloseButtons != null)
			{
				for (int i = 0; i < _uiNetworkMode.CloseButtons.Length; ++i)
				{
					_uiNetworkMode.CloseButtons[i].OnNetworkMenuChange -= OnNetworkMenuUIChange;
				}
			}
		}

		// Removing a handler that was never added does nothing in C#, so this runs even when the
		// skip button never subscribed it.
		CinematicReader.OnCinematicModeChange -= RelayOnCinematicModeChange;

		requestDisableObjectiveMarkers.Release();

		pauseRequests.OnReceiveFirstRequest -= PauseIfNotAlready;
		pauseRequests.OnReleaseLastRequest -= SetPlaySpeedBasedOnNetworkModeState;
		pauseRequester.Release();
        
		networkModeRenderers = null;

		uiPhoneCall = null;
        _uiNetworkMode = null;
        _uiMapMode = null;
         _currentPhoneCall = null;

        if (instance == this)
        {
            instance = null;
        }
    }

    private void CreateStatusUI()
    {
		// Parented under the network bar only when the instantiate gives back an object.
		uiStatus = Instantiate(WorldProperties.Instance.UIStatus);
        if (uiStatus != null)
        {
            UINetworkBar.Instance.ParentToUI(uiStatus.transform);
        }
    }

    private void CreatePCPauseMenuUI()
    {
        // Created only on desktop and console platforms (see Start), so _pcPauseMenuUI stays null
        // elsewhere and CanLaunchPauseMenu then returns false.
        GameObject pauseMenuUI = UnityEngine.Object.Instantiate(WorldProperties.Instance.UiPCPauseMenu);
		if (pauseMenuUI != null)
		{
			UINetworkBar.Instance.ParentToUI(pauseMenuUI.transform);
            _pcPauseMenuUI = pauseMenuUI.GetComponent<UIPCPauseMenu>();
		}
    }

    /// <summary>
    /// Instantiates the network UI. In gamepad mode it gathers the five main buttons and deselects
    /// all but the selected one, then hooks the map, skip and close buttons and pushes the current
    /// hacker level.
    /// </summary>
    private void CreateNetworkModeUI()
    {
		GameObject uiGameObject = UnityEngine.Object.Instantiate(WorldProperties.Instance.UINetworkMode);
		_uiNetworkMode = uiGameObject.GetComponent<UINetwork>();

		if (_uiNetworkMode != null)
		{
			if (InGameOptions.Instance.GamepadMode)
			{
				gamepadMenuAnimator = _uiNetworkMode.GetComponentInChildren<UINetwork2DPanelAnimationGamepad>();

				// This array order is the gamepad navigation order; ChangeGamepadSelection wraps
				// around it and index 0 is where selection starts and resets to.
				mainButtons = new UINetworkMainButton[]
				{
					UnityEngine.Object.FindObjectOfType<UINetworkOpenInventoryButton>().GetComponent<UINetworkMainButton>(),
					UnityEngine.Object.FindObjectOfType<UINetworkDataButton>().GetComponent<UINetworkMainButton>(),
					UnityEngine.Object.FindObjectOfType<UINetworkFindHope>().GetComponent<UINetworkMainButton>(),
					UnityEngine.Object.FindObjectOfType<UINetworkMapButton>().GetComponent<UINetworkMainButton>(),
					UnityEngine.Object.FindObjectOfType<UINetworkHelpDeskButton>().GetComponent<UINetworkMainButton>()
				};

				for (int i = 0; i < mainButtons.Length; ++i)
				{
					if (i != gamepadMenuSelectedIndex)
					{
						mainButtons[i].Deselect(immediate: true);
					}
				}
			}

			if (_uiNetworkMode.MapButton != null)
			{
				_uiNetworkMode.MapButton.OpenMap += TryOpenMap;
			}

			// The cinematic hook is added only when a skip button exists, matching the checks in
			// OnDestroy.
			if (_uiNetworkMode.SkipButton != null)
			{
				CinematicReader.OnCinematicModeChange += RelayOnCinematicModeChange;
				_uiNetworkMode.SkipButton.SkipToNextCineBlock += CinematicReader.HandleRequestToSkipToNextCineBlock;
				_uiNetworkMode.SkipButton.CanSkip += CinematicReader.CanSkip;
			}

			if (_uiNetworkMode.CloseButtons != null)
			{
				for (int i = 0; i < _uiNetworkMode.CloseButtons.Length; ++i)
				{
					_uiNetworkMode.CloseButtons[i].OnNetworkMenuChange += OnNetworkMenuUIChange;
				}
			}

			// Applies any hacker level set before the UI existed.
			_uiNetworkMode.SetHackerLevel(_hackerLevel);
		}
        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ParentToUI(_uiNetworkMode.transform);
        }
    }

	/// <summary>
	/// Forwards cinematic mode changes to the skip button while it exists.
	/// </summary>
	private void RelayOnCinematicModeChange(bool isOnCinematicMode)
	{
		if (_uiNetworkMode != null && _uiNetworkMode.SkipButton != null)
		{
			_uiNetworkMode.SkipButton.OnCinematicModeChange(isOnCinematicMode);
		}
	}

	/// <summary>
	/// Opens the map when CanOpenMap allows it. When the map is already open, CanOpenMap fails
	/// because Map is not an allowed state, so the same call asks the map manager to exit, and the
	/// button acts as a toggle. Otherwise, in a corrupt level with an active input receiver, it
	/// plays the fail cue and a negative feedback spike.
	/// </summary>
	public void TryOpenMap()
	{
		if (CanOpenMap())
		{
			if (ControlState != UserControlState.Map)
			{
                //  Invoke the event that the UI Map has been pressed once
                if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
                {
                    GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered("mapModeButtonPressed");
                }
				// The map notification is cleared and the progression event set only when the
				// switch is actually attempted.
				UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.Map);
				SwitchToMode(UserControlState.Map);
			}
		}
		else if (ControlState == UserControlState.Map)
		{
			WorldMapManager.Instance.TryExitMapMode();
		}
		else if (IsCorrupt() && AbcController.IsThereActiveInputReceiver())
		{
			AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, "UI_Hack_Fail", transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
			CorruptOMNIPostEffectManager.AttemptAddNegativeFeedbackSpike();
		}
	}
	
	/// <summary>
	/// Every condition must hold: scene has a map, the map manager exists and is not
	/// mid-transition, input is live or forced, the camera phone is present and unobstructed, the
	/// control state is Gameplay, ItemSelection or Network, and the sub-state is IDLE.
	/// </summary>
	bool CanOpenMap()
	{
		return SceneMapInformation.IsThereMapForCurrentMasterScene()
			&& WorldMapManager.Instance != null
			&& !WorldMapManager.Instance.IsEnteringOrExiting
			&& (AbcController.IsThereActiveInputReceiver() || forceAllowMapRequests.HasRequests())
			&& BioCamManager.Instance != null
			&& BioCamManager.Instance.BioPhoneComponent != null && !BioCamManager.Instance.BioPhoneComponent.Obstructed
			&& (ControlState == UserControlState.Gameplay || ControlState == UserControlState.ItemSelection || ControlState == UserControlState.Network)
			&& state == State.IDLE;
	}

	bool ableToPause;

	/// <summary>
	/// Close buttons report menu entry or exit; the change goes through the non-explicit
	/// Transition, so MENU is entered only from IDLE, and nothing is called when the sub-state
	/// already matches.
	/// </summary>
	void OnNetworkMenuUIChange(bool enteredMenu)
	{
    	State newState = State.IDLE;
    	if (enteredMenu)
    	{
    		newState = State.MENU;
    	}

    	if (newState != state)
    	{
    		Transition(newState);
    	}
	}

	/// <summary>
	/// Duplicates are ignored, so registering the same renderer twice has no effect.
	/// </summary>
	public void RegisterAsVisible(Renderer renderer)
	{
		if (networkModeRenderers == null)
		{
			networkModeRenderers = new List<Renderer>();
		}

		if (!networkModeRenderers.Contains(renderer))
		{
			networkModeRenderers.Add(renderer);
		}
	}

	/// <summary>
	/// The sub-state is forced to IDLE when the control state really changes, unless a camera jump
	/// is in progress, which survives the switch.
	/// </summary>
	public void SwitchToMode(UserControlState controlState)
	{
		if (SwitchToMode_Validate(controlState))
		{
			if (_userControlState != controlState && state != State.CAMERA_JUMP)
			{
				Transition(State.IDLE);
			}

			// Runs even when switching to the current state, so previous then equals current;
			// Network to Network makes SwitchToPreviousMode stay in Network.
			_previousControlState = _userControlState;
			_userControlState = controlState;		
			ChangedUserControlState(_previousControlState);
		}
	}
	
	/// <summary>
	/// Only Map needs a check: it requires a map manager. Every other state is accepted.
	/// </summary>
	bool SwitchToMode_Validate(UserControlState toState)
	{
		bool returnValue = true;
		
		switch (toState)
		{
			case UserControlState.Map:
			{
				returnValue = WorldMapManager.Instance != null;
				break;
			}
			default:
			{
				returnValue = true;
				break;
			}
		}
		
		return returnValue;
	}

	/// <summary>
	/// Only one step of history is kept, so two calls in a row swap between the last two states.
	/// </summary>
	public void SwitchToPreviousMode()
	{
		SwitchToMode(_previousControlState);
	}
	
	/// <summary>
	/// Applies only when the sub-state equals onlyFromThisState, then transitions explicitly,
	/// skipping the from-IDLE rule; e.g. closing the pause menu moves MENU to IDLE and leaves any
	/// other sub-state alone.
	/// </summary>
	public bool Transition(State onlyFromThisState, State toThisState)
	{
		return state == onlyFromThisState && Transition(toThisState, explicitTransition: true);
	}
	
	public bool Transition(State toState)
	{
		return Transition(toState, explicitTransition: false);
	}

	/// <summary>
	/// Per target: IDLE always applies; CAMERA_JUMP and MENU need IDLE or an explicit call; ENHANCE
	/// needs CanTransitionToEnhanceState or an explicit call and plays the scan cue whenever
	/// accepted. Undeclared values change nothing.
	/// </summary>
	private bool Transition(State toState, bool explicitTransition)
	{
		bool success = false;

		State fromState = state;
		switch(toState)
		{
			case State.IDLE:
				state = toState;
				break;

			case State.CAMERA_JUMP:
				if (fromState == State.IDLE || explicitTransition)
				{
					state = toState;
				}
				break;

			case State.ENHANCE:
				if(CanTransitionToEnhanceState() || explicitTransition)
				{
					PlayEnhanceSounds();

					state = toState;
				}
				break;

			case State.MENU:
				if (fromState == State.IDLE || explicitTransition)
				{
					state = toState;
				}
				break;

			default:
				break;
		}	

		// Side effects run only on a real change. The return value is true whenever the sub-state
		// ends at the target, so Transition(MENU) while already in MENU returns true without
		// refreshing anything.
		success = state == toState && toState != fromState;
        if (success)
		{
			RefreshNetworkModeUI();

			UINetworkBar.Instance.RefreshTopBarAndHopeIndicator();

			if (OnNetworkModeStateChange != null)
			{
				OnNetworkModeStateChange(state);
			}
			
			// Objective markers stay hidden for exactly as long as the sub-state is ENHANCE.
			requestDisableObjectiveMarkers.Request(state == State.ENHANCE);

			SetPlaySpeedBasedOnNetworkModeState();
		}

		return state == toState;
	}

	/// <summary>
	/// Used by the non-explicit ENHANCE path; only IDLE allows it.
	/// </summary>
	public bool CanTransitionToEnhanceState()
	{		
		return state == State.IDLE;
	}

	public bool CanOpenOmniMenu() { return enabled; }

	/// <summary>
	/// Raised by Transition after a real sub-state change, after the UI and top bar refresh.
	/// </summary>
	public delegate void NetworkModeStateChange(State state);
	public static event NetworkModeStateChange OnNetworkModeStateChange;

	/// <summary>
	/// menuOpen tracks the gamepad main-button menu; hasWindowOpen marks a window opened from it so
	/// Cancel closes that first; isViewingStats tracks the data panel so its closing can reopen the
	/// menu.
	/// </summary>
	private bool menuOpen = false;
	private UINetwork2DPanelAnimationGamepad gamepadMenuAnimator;
	private int gamepadMenuSelectedIndex = 0;
	private UINetworkMainButton[] mainButtons;
	WidgetAssignmentCategory[] widgetCategories;
	private bool hasWindowOpen = false;
	RequestCounter _menuCounter;
	/// <summary>
	/// The widget currently showing the phone button prompt in PhoneView.
	/// </summary>
	UIHackWidget centerPhoneWidget;
	private bool isViewingStats = false;

	public bool IsOmniMenuOpen { get { return menuOpen; } }

	/// <summary>
	/// menuOpen is set in both input modes, but the open animation and notify clearing happen only
	/// in gamepad mode.
	/// </summary>
	private void OpenOmniMenu()
	{
		menuOpen = true;
		if (InGameOptions.Instance.GamepadMode)
		{
			gamepadMenuAnimator.OpenAnimation(NumButtons());
			UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.Expand);
		}
	}

	/// <summary>
	/// Waits two frames before opening. In gamepad mode the menu opens only if the animator allows
	/// it at that point; otherwise it stays closed.
	/// </summary>
	private System.Collections.IEnumerator DelayedOpenOmniMenu()
	{
		const int FrameCount = 2;
		
		int index = 0;

		while (index < FrameCount)
		{
			yield return null;
			++index;
		}
		
		if (InGameOptions.Instance.GamepadMode)
		{
			if (gamepadMenuAnimator.canOpenClose) 
			{
				OpenOmniMenu();			
			}
		}
		else
		{
			OpenOmniMenu();
		}
	}

	private void CloseOmniMenu()
	{
		menuOpen = false;
		if (InGameOptions.Instance.GamepadMode)
		{
			gamepadMenuAnimator.CloseAnimation(NumButtons());
		}
	}

	/// <summary>
	/// Reopens the menu after a window closes; Update also calls it with null when the data panel
	/// is hidden.
	/// </summary>
	private void OnInventoryClose(UIInventory inventory)
	{
		hasWindowOpen = false;
		StartCoroutine(DelayedOpenOmniMenu());
	}

	/// <summary>
	/// All gamepad handling lives here. A phone call takes input first: Confirm answers a ringing
	/// call and, ringing or not, ends this frame's handling; Cancel hangs up a call that is not
	/// ringing.
	/// </summary>
	void Update()
	{
		if (InGameOptions.Instance.GamepadMode && RewiredWrapper.Hope != null)
		{
			bool onPhone = false;

			if (_currentPhoneCall != null && !_currentPhoneCall.IsOff)
			{
				onPhone = true;

				if (RewiredWrapper.Hope.GetButtonDown("Confirm"))
				{
					if (_currentPhoneCall.IsRinging)
					{
						_currentPhoneCall.Answer();
					}

					return;
				}
				else if (RewiredWrapper.Hope.GetButtonDown("Cancel") && !_currentPhoneCall.IsRinging)
				{
					_currentPhoneCall.HangUp();

					return;
				}
			}		

			// Treats the data panel turning inactive after Confirm opened it as a window closing.
			if (UINetwork.Instance.DataObject != null)
			{
				if (!UINetwork.Instance.DataObject.gameObject.activeSelf)
				{
					if (isViewingStats)
					{
						OnInventoryClose(inventory: null);
						isViewingStats = false;
					}
				}
			}

			// In Network with the UI enabled: when the menu is open it handles menu navigation;
			// when it is closed it can open the menu and, off the phone, assigns controller
			// buttons to hack widgets.
			if (ControlState == UserControlState.Network && !disableNetworkModeUI.HasRequests())
			{
				if (InGameOptions.Instance.GamepadMode && menuOpen)
				{
					// The menu button always closes the menu, while Cancel first clears an open
					// window flag and closes the menu only on a second press.
					if (RewiredWrapper.Hope.GetButtonDown("OMNIMenu"))
					{
						if (gamepadMenuAnimator.canOpenClose)
						{
							CloseOmniMenu();
						}
					}
					else if (RewiredWrapper.Hope.GetButtonDown("Cancel"))
					{
						if (gamepadMenuAnimator.canOpenClose)
						{
							if (hasWindowOpen)
							{
								hasWindowOpen = false;
							}
							else
							{
								CloseOmniMenu();
							}
						}
					}

					// Removed hackable widgets for now, just showing item number
					for (int i = 0; i < visibleWidgets.Count; ++i)
					{
						visibleWidgets[i].widget.ShowHackButtonPrompt(null);
					}

					// Repeat-aware presses on the horizontal axis step the selection one button
					// either way.
					if (RewiredExtensions.RepeatingButtonPressEx(RewiredWrapper.Hope, "SelectX"))
					{
						ChangeGamepadSelection(dir: 1);
					}
					if (RewiredExtensions.RepeatingNegativeButtonPressEx(RewiredWrapper.Hope, "SelectX"))
					{
						ChangeGamepadSelection(dir: -1);
					}

					// Select is called every frame on the current button; ChangeGamepadSelection
					// only deselects the one it leaves.
					mainButtons[gamepadMenuSelectedIndex].Select();

					if (RewiredWrapper.Hope.GetButtonDown("Confirm") && gamepadMenuAnimator.canOpenClose) 
					{						
						// The find button starts a phone call rather than a window, so it leaves
						// hasWindowOpen false.
						var isFindHope = mainButtons[gamepadMenuSelectedIndex].GetComponent<UINetworkFindHope>() != null;

						if (!isFindHope) // makes phonecall doesn't launch a window
						{
							hasWindowOpen = true;
						}

						mainButtons[gamepadMenuSelectedIndex].SendMessage("OnClick");

						
						if (UIInventory.Instance != null)
						{
							// Hooks the inventory close so closing it reopens the menu after two
							// frames.
							UIInventory.Instance.CloseInventory += OnInventoryClose;
						}

						if (UINetwork.Instance.DataObject != null)
						{
							if (UINetwork.Instance.DataObject.gameObject.activeSelf)
							{
								isViewingStats = true;
							}
						}
					}
				}
				else
				{
					if (InGameOptions.Instance.GamepadMode)
					{						
						// The menu can open only when the open prompt exists and reports the menu
						// as available and the animator allows it.
						var canOpen = UIOmniMenuOpenPrompt.Instance != null && 
							UIOmniMenuOpenPrompt.Instance.IsOmniMenuAvailable() && 
							gamepadMenuAnimator.canOpenClose;

						if (RewiredWrapper.Hope.GetButtonDown("OMNIMenu") && canOpen)
						{
							OpenOmniMenu();
						}
					}

					if (!onPhone)
					{
						if (RewiredWrapper.Instance && RewiredWrapper.Instance.Configuration && BioCamManager.Instance.ActiveIBioCam != null)
						{
							// Rebuilds the category lists when something set the flag or when the
							// categories were never built.
							if (regenerateOrderedList || widgetCategories == null)
							{
								RegenerateOrderedLists(BioCamManager.Instance.ActiveIBioCam.AssignedCamera.transform);
							}

							Vector3 screenCenterPoint = Vector3.zero;

							// Each category is cleared and refilled with its currently visible
							// widgets, then assigned buttons relative to the active camera.
							for (int a = 0; a < widgetCategories.Length; ++a)
							{
								widgetCategories[a].Clear();

								for (int b = 0; b < widgetCategories[a].orderedWidgets.Count; ++b)
								{
									if (widgetCategories[a].orderedWidgets[b].widget.WidgetVisible)
									{
										// Squared distance of the widget from Vector3.zero;
										// InsertIntoMostCentered receives the entry with this
										// value filled in.
										widgetCategories[a].orderedWidgets[b].sqrDistance = (widgetCategories[a].orderedWidgets[b].widget.transform.position - screenCenterPoint).sqrMagnitude;
										widgetCategories[a].InsertIntoMostCentered(widgetCategories[a].orderedWidgets[b]);
									}
								}

								widgetCategories[a].Assign(BioCamManager.Instance.ActiveIBioCam.AssignedCamera.transform);
							}

							// Avoid widget overlap when buttons are far apart visually
							for (int a = 0; a < visibleWidgets.Count - 1; ++a)
							{
								if (visibleWidgets[a].widget.WidgetVisible)
								{
									for (int b = 0; b < visibleWidgets.Count; ++b)
									{
										if (visibleWidgets[b].widget.WidgetVisible && b != a)
										{
											if (visibleWidgets[b].widget.transform.position.x < visibleWidgets[a].widget.transform.position.x)
											{
												UIHackWidget.SeparateWidgets(visibleWidgets[b].widget, visibleWidgets[a].widget);
											}
											else
											{
												UIHackWidget.SeparateWidgets(visibleWidgets[a].widget, visibleWidgets[b].widget);
											}
										}
									}
								}
							}
						}
						else
						{
							// Without the input configuration no buttons can be assigned this
							// frame.
							Debug.LogError("Can't assign actions to hack widgets; Rewired global configuration is not loaded.");
						}
					}
				}
			}
			else if (ControlState == UserControlState.PhoneView)
			{
                if (RewiredWrapper.Instance && RewiredWrapper.Instance.Configuration && BioCamManager.Instance.ActiveIBioCam != null)
				{
					var instance = FPSModeManager.Instance;

					// During an interactive first-person section every phone prompt is hidden
					// instead.
					if (instance == null || instance.InteractiveSection == false)
					{
						// Only stop showing a phone prompt if the widget left the visible set
						if (centerPhoneWidget != null)
						{
							if (!centerPhoneWidget.IsInVisibleSet())
							{
                                centerPhoneWidget.ShowPhoneButtonPrompt(false);
								centerPhoneWidget = null;
							}
							else
							{
                                centerPhoneWidget.ShowPhoneButtonPrompt(true);
							}
						}

						// Try to find a new centermost widget
						for (int i = 0; i < visibleWidgets.Count; ++i)
						{
							if (visibleWidgets[i].widget.IsInVisibleSet()
                                && visibleWidgets[i].widget.WidgetVisible
                                && (visibleWidgets[i].widget.EnvironmentDataPoint == null || visibleWidgets[i].widget.EnvironmentDataPoint.IsScannableNow()))
							{
								if (centerPhoneWidget == null)
								{
									centerPhoneWidget = visibleWidgets[i].widget;
                                    centerPhoneWidget.ShowPhoneButtonPrompt(true);
								}
								else if (centerPhoneWidget.transform.position.sqrMagnitude > visibleWidgets[i].widget.transform.position.sqrMagnitude)
								{
                                    centerPhoneWidget.ShowPhoneButtonPrompt(false);
									centerPhoneWidget = visibleWidgets[i].widget;
                                    centerPhoneWidget.ShowPhoneButtonPrompt(true);
								}
								else if (centerPhoneWidget != visibleWidgets[i].widget)
								{
                                    visibleWidgets[i].widget.ShowPhoneButtonPrompt(false);
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < visibleWidgets.Count; ++i)
						{
                            visibleWidgets[i].widget.ShowPhoneButtonPrompt(false);
						}
					}
				}
				else
				{
					Debug.LogError("Can't assign actions to hack widgets; Rewired global configuration is not loaded.");
				}
			}
		}

		// Clears the pause-closed flag in every input mode; while in Network and IDLE it stays
		// set.
		if (ControlState != UserControlState.Network || state != State.IDLE)
		{
			pauseMenuClosedLastFrame = false;
		}
	}

	int NumButtons()
	{
		return mainButtons.Length;
	}

	/// <summary>
	/// Rebuilds the four categories: 0 camera hacks, 1 door hacks, 2 other real widgets, 3 level-up
	/// hacks. Each is reset from its configured action list, then the visible widgets are sorted
	/// left to right relative to the active camera and bucketed in that order.
	/// </summary>
	void RegenerateOrderedLists( Transform active )
	{
		regenerateOrderedList = false;

		// Element rearranging while button index within container is being used to track assignments;
		// might want to use a separate sorted list(s) for this process and only rearrange the container
		// once assignments are complete after sorting by this index
		UIHackWidget.RefreshGamepadWidgetPositions();

		if (widgetCategories == null)
		{
			widgetCategories = new WidgetAssignmentCategory[4] {
				new WidgetAssignmentCategory(), 
				new WidgetAssignmentCategory(), 
				new WidgetAssignmentCategory(), 
				new WidgetAssignmentCategory()
			};
		}

		widgetCategories[0].Reset(RewiredWrapper.Instance.Configuration.cameraHackActions);
		widgetCategories[1].Reset(RewiredWrapper.Instance.Configuration.doorHackActions);
		widgetCategories[2].Reset(RewiredWrapper.Instance.Configuration.otherHackActions);
		widgetCategories[3].Reset(RewiredWrapper.Instance.Configuration.levelUpHackCombos);

		Comparison<WidgetButtonAssignment> sortLeftToRight = delegate( WidgetButtonAssignment a, WidgetButtonAssignment b ) {
			return WidgetButtonAssignment.Compare(a, b, active);
		};

		visibleWidgets.Sort(sortLeftToRight);

		for (int i = 0; i < visibleWidgets.Count; ++i)
		{
            // Only widgets in the visible set whose data point, if any, can be scanned now are
            // bucketed; the rest keep whatever prompt they had.
            if (visibleWidgets[i].widget.IsInVisibleSet()
                && (visibleWidgets[i].widget.EnvironmentDataPoint == null || visibleWidgets[i].widget.EnvironmentDataPoint.IsScannableNow()))
			{
				int type = -1;

				// Type checks run in a fixed order, so a hack matching an earlier check never
				// reaches a later category.
				if (visibleWidgets[i].widget.BioHack is CameraHack)
				{
					widgetCategories[0].orderedWidgets.Add(visibleWidgets[i]);
					type = 0;
				}
				else if (visibleWidgets[i].widget.BioHack is DoorHack)
				{
					DoorHack doorHack = visibleWidgets[i].widget.BioHack as DoorHack;
					// Doors being unlocked by AI or marked invisible get no category and have
					// their hack prompt cleared.
					if (!doorHack.IsDoorBeingUnlockedByAI() && !doorHack.InvisibleDoor())
                    {
                        widgetCategories[1].orderedWidgets.Add(visibleWidgets[i]);
                        type = 1;
                    }
                    else
                    {
                        visibleWidgets[i].widget.ShowHackButtonPrompt(null);
                    }
				}
                else if (visibleWidgets[i].widget.BioHack is CooperTourToggleDoorHack)
                {
                    widgetCategories[1].orderedWidgets.Add(visibleWidgets[i]);
                    type = 1;
                }
				else if (visibleWidgets[i].widget.BioHack is LevelUpHack)
				{
					widgetCategories[3].orderedWidgets.Add(visibleWidgets[i]);
					type = 3;
				}
				else if (visibleWidgets[i].widget.IsRealWidget)
				{
					widgetCategories[2].orderedWidgets.Add(visibleWidgets[i]);
					type = 2;
				}

				if (type >= 0)
				{
					// orderedIndex is the entry's position within its category; the third door
					// widget added gets 2.
					int last = widgetCategories[type].orderedWidgets.Count - 1;
					widgetCategories[type].orderedWidgets[last].orderedIndex = last;
				}
			}
		}

		// Remove reserved level-up combo buttons from available buttons for lower-priority widgets
		if (widgetCategories[3].orderedWidgets.Count > 0 && RewiredWrapper.Instance.Configuration.levelUpHackCombos.Count > 0)
		{
			// The first level-up combo is split on '+' and each part is withheld from the other
			// three categories, e.g. a combo "A+B" removes "A" and "B".
			var buttons = RewiredWrapper.Instance.Configuration.levelUpHackCombos[0].Split(new[] { '+' });
			for (int i = 0; i < buttons.Length; ++i)
			{
				widgetCategories[0].allButtons.Remove(buttons[i]);
				widgetCategories[1].allButtons.Remove(buttons[i]);
				widgetCategories[2].allButtons.Remove(buttons[i]);
			}
		}

		// Remove Other 1 button from Available buttons if player posseses the Phone
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
		{
			// Owning the phone item reserves "HackOther1", so the other categories cannot assign
			// it.
			if (GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory.HasItem("EP4Phone"))
			{
				widgetCategories[0].allButtons.Remove("HackOther1");
				widgetCategories[1].allButtons.Remove("HackOther1");
				widgetCategories[2].allButtons.Remove("HackOther1");
			}
		}

		Vector3 lookDirection = active.forward;
		lookDirection.y = 0;

		for (int i = 0; i < widgetCategories.Length; ++i)
		{
			// A remembered centred widget that is no longer in its category is forgotten.
			if (!widgetCategories[i].orderedWidgets.Contains(widgetCategories[i].lastMostCentered))
			{
				widgetCategories[i].lastMostCentered = null;
			}
		}
	}

	/// <summary>
	/// Steps one button in the sign of dir (any magnitude counts as 1) with wraparound, skipping
	/// buttons that are not selectable. With 5 buttons, stepping +1 from index 4 gives 0; if no
	/// other button is selectable the loop returns to the start and nothing changes. A dir of 0
	/// throws.
	/// </summary>
	void ChangeGamepadSelection( int dir ) 
	{
		if (dir == 0)
		{
			throw new ArgumentException("Direction must be nonzero.");
		}
		
		dir = Mathf.Clamp(dir, -1, 1);
		int i = gamepadMenuSelectedIndex;
		
		do 
		{
			i += dir;

			if (i >= mainButtons.Length)
			{
				i = 0;
			}
			else if (i < 0)
			{
				i = mainButtons.Length - 1;
			}
		} while (i != gamepadMenuSelectedIndex && !mainButtons[i].ShouldBeSelectable());

		if (gamepadMenuSelectedIndex != i)
		{
			mainButtons[gamepadMenuSelectedIndex].Deselect();
			gamepadMenuSelectedIndex = i;
		}
	}

	void OnDoorAINodeActivated( Door door, bool isActivated )
	{
		// The OR keeps a pending rebuild pending; a deactivation alone never requests one.
		regenerateOrderedList = regenerateOrderedList || isActivated;
	}

	void BioCamManager_OnCameraSwitch( BioCam previous, BioCam active  )
	{
		regenerateOrderedList = true;
	}

	/// <summary>
	/// Starts true so the first network frame builds the lists.
	/// </summary>
	bool regenerateOrderedList = true;
	List<WidgetButtonAssignment> visibleWidgets = new List<WidgetButtonAssignment>();

	/// <summary>
	/// Adds a real widget once with unassigned indices, or removes its first matching entry.
	/// Neither case sets regenerateOrderedList, so a new widget waits for the next rebuild to be
	/// bucketed.
	/// </summary>
	public void SetIsInVisibleSet( UIHackWidget widget, bool inSet ) 
	{
		// Only track real widgets, excluding pre-launch "no" widgets as well
		if (!widget.IsRealWidget)
		{
			return;
		}

		if (inSet)
		{
			for (int i = 0; i < visibleWidgets.Count; ++i)
			{
				if (visibleWidgets[i].widget == widget)
				{
					return;
				}
			}

            visibleWidgets.Add(new WidgetButtonAssignment { widget = widget, buttonIndex = -1, orderedIndex = -1 });
		}
		else
		{
			for (int i = 0; i < visibleWidgets.Count; ++i)
			{
				if (visibleWidgets[i].widget == widget)
				{
					visibleWidgets.RemoveAt(i);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Waits until the end of the frame before enabling or disabling the "GameplayBio" input map.
	/// </summary>
	System.Collections.IEnumerator DelayedSetBioControls( bool enabled ) 
	{
		yield return new WaitForEndOfFrame();
		RewiredWrapper.EnableMap("GameplayBio", enabled);
	}

	/// <summary>
	/// The battery display updates every frame in all states. In Network a pulse cue plays at the
	/// camera phone once the counter has passed _omniPulseRate, on the frame after it crosses, and
	/// the counter then restarts from 0.
	/// </summary>
	void LateUpdate()
	{
		UpdateBatteryVisual();

		if (ControlState == UserControlState.Network)
		{
			if (_omniPulseCount < _omniPulseRate)
			{
				_omniPulseCount += TimeManager.RealtimeDeltaTime;
			}
			else
			{
				_omniPulseCount = 0.0f;
				if (BioCamManager.Instance != null && BioCamManager.Instance.bioPhone != null)
				{
					AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, this.hackClickAudioCue, BioCamManager.Instance.bioPhone.transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
				}
			}
		}
	}

	/// <summary>
	/// Runs only while the bar shows the battery. The displayed value fills at the level-scaled
	/// rate with loop audio, or drains at the base rate silently, and snaps to the real value on
	/// overshoot. Filling from 0.1 to 0.3 at level 0 takes about 0.2 / 0.085 ≈ 2.35 s.
	/// </summary>
	void UpdateBatteryVisual()
	{
		if (UINetworkBar.Instance.IsDisplayingBattery())
		{
			if (_batteryVisual != _battery)
			{
				//v2 charge
				if (_batteryVisual < _battery)
				{
					if (!_batteryRecharging)
					{
						_batteryRecharging = true;
						PlayBatteryRechargeAudio();
					}

					_batteryVisual += TimeManager.RealtimeDeltaTime * _batteryRechargeRate * (_hackerLevel + 1);

					//Did we beat the charge time without pausing?
					if (_batteryVisual > _battery)
					{
						// Snapping keeps the displayed value from passing the real one; the finish
						// cue and full effect play only on this overshoot frame, not when the
						// value lands exactly equal.
						_batteryVisual = _battery;

						StopBatteryRechargeAudio();
						PlayBatteryRechargeBookend();
						UINetworkBar.Instance.PlayFullBatteryEffect();
						_batteryRecharging = false;
					}
				}
				//v3 drain
				else
				{
					_batteryVisual -= TimeManager.RealtimeDeltaTime * _batteryRechargeRate;

					if (_batteryVisual < _battery)
					{
						_batteryVisual = _battery;
					}
				}
			}
			else
			{
				// Equal values end any fill in progress, stopping the loop without the finish cue.
				StopBatteryRechargeAudio();
			    _batteryRecharging = false;
			}

			// Computed from the displayed value, so the flag lags behind the real charge while the
			// display is still animating.
			_lowBattery = IsLowBattery();
		}
	}
	
	public void ShowNetworkModeRenderers(bool show)
	{
		// Does nothing until RegisterAsVisible has created the list.
		if (networkModeRenderers != null)
		{
			for (int i = 0; i < networkModeRenderers.Count; i++)
			{
				networkModeRenderers[i].enabled = show;
			}
		}
	}

    static public UserControlState GetUserControlState()
    {
        // Both static getters fall back to the defaults when no instance exists.
        return ( instance != null ) ? instance.ControlState : NetworkMode.DEFAULT_USER_CONTROL_STATE;
    }

    static public State GetNetworkModeState()
    {
        return ( instance != null ) ? instance.state : State.IDLE;
    }

    /// <summary>
    /// Re-applies the current state with previous equal to current, so no enter or exit transition
    /// runs.
    /// </summary>
    public void ChangedUserControlState()
    {
  		ChangedUserControlState(_userControlState);
    }

    /// <summary>
    /// True when a camera is active, or when the camera phone is in use and present.
    /// </summary>
    bool ViewingThroughCamera()
    {
    	return BioCamManager.Instance != null && ((BioCamManager.Instance.ActiveBioCam != null) ||
               	(BioCamManager.Instance.UsingCameraPhone && BioCamManager.Instance.bioPhone != null));
    }

	/// <summary>
	/// Applies _userControlState. When not viewing through a camera it does nothing, although the
	/// new state is already stored. In gamepad mode the "GameplayBio" input map is enabled only for
	/// Gameplay, at the end of the frame.
	/// </summary>
	void ChangedUserControlState(UserControlState previous)
	{
		if (ViewingThroughCamera())
		{
			if (InGameOptions.Instance.GamepadMode)
			{
				if (_userControlState == UserControlState.Gameplay)
				{
					StartCoroutine(DelayedSetBioControls(true));
				}
				else
				{
					StartCoroutine(DelayedSetBioControls(false));
				}
			}

  			if (OnChangeControlState != null)
    		{
    			OnChangeControlState(_userControlState);
    		}
        
        	if (OnChangeControlStateFromTo != null)
    		{
    			OnChangeControlStateFromTo(previous, _userControlState);
    		}

  		    SetShaderGlobalVariableForState(_userControlState);

            RefreshMainCameraRenderingMode();

            Camera mainCamera = BioCamManager.Instance.MainCamera;

        	switch (_userControlState)
        	{
        	    // The three 3D gameplay-like states share one branch. Leaving Network plays the
        	    // exit cue and closes the gamepad menu; leaving any other different state just
        	    // stops the held loop, e.g. the map ambience.
        	    case UserControlState.Gameplay:
				case UserControlState.ItemSelection:
				case UserControlState.PhoneView:
            		if (previous != _userControlState)
            		{
            			if (previous == UserControlState.Network)
    		            {
    						PlayNetworkModeExitSounds();

    						if (InGameOptions.Instance.GamepadMode && menuOpen)
							{
								UINetwork.Instance.OmniMenuButton.SetActive(true);

								for (int i = 0; i < mainButtons.Length; ++i)
								{
									mainButtons[i].Deselect();
								}
							}
							
							menuOpen = false;
    		            }
    		            else
    		            {
    						StopLoop();
    		            }
            		}
                    BusSnapshotLogic.SetControlStateSnapshot(GameplayModeAudioBusSnapshot);
            		BioCamManager.Instance.PositionMainCameraAtActive();
    				ShowNetworkModeRenderers(false);
            		break;
            	// Network restarts the pulse timer and the network loop. The intro plays only when
            	// coming from Gameplay or ItemSelection, and then the gamepad selection resets to
            	// index 0; otherwise a menu that was open reopens after two frames.
            	case UserControlState.Network:
    					
					_omniPulseCount = 0.0f;
					bool playIntro = previous == UserControlState.Gameplay || previous == UserControlState.ItemSelection;
    				PlayNetworkModeEnterSounds(playIntro);
                    BusSnapshotLogic.SetControlStateSnapshot(NetworkModeAudioBusSnapshot);
    				ShowNetworkModeRenderers(true);

					if (InGameOptions.Instance.GamepadMode)
					{
						if (playIntro)
						{
							mainButtons[gamepadMenuSelectedIndex].Deselect(immediate: true);
							gamepadMenuSelectedIndex = 0;
						}
						else if (menuOpen)
						{
							StartCoroutine(DelayedOpenOmniMenu());
						}
					}
					else
					{
						menuOpen = false;
					}

					// Forces a widget rebuild on every entry into Network.
					regenerateOrderedList = true;
					if (previous == UserControlState.Map)
					{
						hasWindowOpen = false;
					}
					
    				break;
                // Saves the camera, sets a 400 far clip for the map, and enters map mode with the
                // state being left.
                case UserControlState.Map:
					lastFarClip = mainCamera.farClipPlane;
					lastFOV = mainCamera.fieldOfView;
					lastProjectionMatrix = mainCamera.projectionMatrix;
					mainCamera.farClipPlane = 400.0f;

					WorldMapManager.Instance.EnterMapMode(previous);
					if (_uiMapMode != null)
					{
						DisplayMapModeUI(display: true);
					}

					if (UICharacterIcon.Instance != null)
					{
						UICharacterIcon.Instance.HideIcon();
					}

		            if (UINetworkBar.Instance.GetComponentInChildren<TutorialPopup>() != null)
		            {
		                TutorialPopup.Instance.Hide();
		            }

                    // Play the narrator sound panning to the rear
                    PlayMapModeEnterSounds();

					// Prevent other streams from playing
					if (!madeSilenceRequest)
					{
						// The flag holds whatever RequestStream returns, so a failed request is
						// tried again on the next entry.
						madeSilenceRequest = AudioStreamController.RequestStream("Silence", false, 0, true);
					}

                    BusSnapshotLogic.SetControlStateSnapshot(MapModeAudioBusSnapshot);
            		break;

				case UserControlState.Menu:
					StopLoop();
					BusSnapshotLogic.SetControlStateSnapshot(MenuAudioBusSnapshot);
					break;
            	}

				// Leaving Map restores the saved far clip, field of view and projection matrix.
				if (previous == UserControlState.Map && _userControlState != UserControlState.Map)
				{
					mainCamera.farClipPlane = lastFarClip;
					mainCamera.fieldOfView = lastFOV;
					mainCamera.projectionMatrix = lastProjectionMatrix;

					if (madeSilenceRequest)
					{
						// The flag is cleared only when the release call reports success.
						madeSilenceRequest = !AudioStreamController.RequestStream("Silence", false, 0, false);
					}

                    if (UINetworkBar.Instance.GetComponentInChildren<TutorialPopup>() != null)
					{
                        TutorialPopup.Instance.Show();
					}
				}

    			// These run after every applied switch, whatever the state.
    			RefreshMonochromeEffect();
    			SetPlaySpeedBasedOnNetworkModeState();
    			RefreshNetworkModeUI();
                UINetworkBar.Instance.RefreshTopBarAndHopeIndicator();
    		}
		}
            

	/// <summary>
	/// True for every state except Map and Menu.
	/// </summary>
	public static bool Is3DWorldCameraState(UserControlState userControlState)
	{
		return userControlState == UserControlState.Gameplay ||
			userControlState == UserControlState.Network ||
			userControlState == UserControlState.ItemSelection ||
			userControlState == UserControlState.PhoneView;
	}

	public bool IsIn3DWorldCameraState()
	{
		return Is3DWorldCameraState(_userControlState);
	}

	public void RefreshMainCameraRenderingMode()
	{
		SetMainCameraRenderingMode(this._userControlState);
	}

    /// <summary>
    /// Gameplay-like states use the game layers with occlusion culling and the player settings
    /// path. Network adds the platform's replacement shader and net layers. Map and Menu turn
    /// occlusion culling off and use forward rendering.
    /// </summary>
    public void SetMainCameraRenderingMode( UserControlState forState )
	{
        // Display game
        Camera mainCamera = BioCamManager.Instance.MainCamera;
		switch ( forState )
		{
			case UserControlState.Gameplay:
			case UserControlState.ItemSelection:
			case UserControlState.PhoneView:
            {
                BioCamManager.Instance.ResetReplacementShader();
                mainCamera.cullingMask = RepubliqueCollision.VisibleGameLayers;
            	mainCamera.useOcclusionCulling = true;
            	mainCamera.renderingPath = RenderingPath.UsePlayerSettings; // inherit from game
                break;
            }
			case UserControlState.Network:
            {
            	BioCamManager.Instance.SetReplacementShader(NetworkMode.ReplaceShaderInPlatform(), "RenderEffect");
                mainCamera.cullingMask = RepubliqueCollision.VisibleNetLayers;
            	mainCamera.useOcclusionCulling = true;
            	mainCamera.renderingPath = RenderingPath.Forward;
                break;
            }
            case UserControlState.Map:
            {
                BioCamManager.Instance.ResetReplacementShader();
                mainCamera.cullingMask = RepubliqueCollision.MapGeometryLayer;
            	mainCamera.useOcclusionCulling = false;
            	mainCamera.renderingPath = RenderingPath.Forward;
                break;
            }
			case UserControlState.Menu:
			{
                BioCamManager.Instance.ResetReplacementShader();
                mainCamera.cullingMask = RepubliqueCollision.GuiLayer;
            	mainCamera.useOcclusionCulling = false;
            	mainCamera.renderingPath = RenderingPath.Forward;
                break;
			}
		}
    }

    /// <summary>
    /// Debug switch between game and network rendering on the main camera, independent of the
    /// control state.
    /// </summary>
    public void ToggleNetworkReplacementShader()
    {
        if (Debug_ForceNetworkReplacementShader)
        {
            Debug_ForceNetworkReplacementShader = false;
            BioCamManager.Instance.MainCamera.cullingMask = RepubliqueCollision.VisibleGameLayers;
            BioCamManager.Instance.ResetReplacementShader();
        }
        else
        {
            Debug_ForceNetworkReplacementShader = true;
            BioCamManager.Instance.MainCamera.cullingMask = RepubliqueCollision.VisibleNetLayers;
            BioCamManager.Instance.SetReplacementShader(NetworkMode.ReplaceShaderInPlatform(), "RenderEffect");
        }
    }

	/// <summary>
	/// The loop is always restarted; the intro is an extra one-shot on top of it.
	/// </summary>
	void PlayNetworkModeEnterSounds(bool playIntro)
    {
		PlayAmbience(networkAudioCueSheetName, netModeLoopAudioCue); 
		if (playIntro) 
		{
        	AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, netModeLoopIntroCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		}
	}

	/// <summary>
	/// Stops the current loop before starting the new one, so at most one ambience loop is held by
	/// this object.
	/// </summary>
	void PlayAmbience(string cueSheet, string cueName)
	{
		StopLoop();
		mainLoopCuePlayer = AudioCuePlayer.PlayAudioCue(cueSheet, cueName, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		if (mainLoopCuePlayer != null)
		{
			mainLoopCuePlayer.Hold();
		}
	}

	void PlayNetworkModeExitSounds()
    {
		StopLoop();
        AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, netModeLoopEndCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
   	}

    void PlayMapModeEnterSounds()
    {
		PlayAmbience("UI_MAPVIEW", mapModeLoopAudioCue);
	}
	
	/// <summary>
	/// Gameplay uses the digital-video fade cue and Network the static one; in other states no cue
	/// plays.
	/// </summary>
	public static void PlayCameraTransitionSounds(bool nefariousCamera = false)
	{
		if (Instance.ControlState == UserControlState.Gameplay)
		{
			PlayCameraTransitionSounds(fadeType: ScreenColorFade.FadeType.DIGITAL_VIDEO,
									   nefariousCamera: nefariousCamera);
		}
		else if(Instance.ControlState == UserControlState.Network)
		{
			PlayCameraTransitionSounds(fadeType: ScreenColorFade.FadeType.STATIC_VPOS,
									   nefariousCamera: nefariousCamera);
		}
	}
	
	/// <summary>
	/// A nefarious camera takes precedence over the fade type; fade types other than the two
	/// checked play nothing.
	/// </summary>
	public static void PlayCameraTransitionSounds(ScreenColorFade.FadeType fadeType, bool nefariousCamera = false)
	{
		if (nefariousCamera)
		{
			AudioCuePlayer.PlayAudioCue("UI_CAMERA", "UI_CameraEvil_Switch", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		}
		else if (fadeType == ScreenColorFade.FadeType.STATIC_VPOS)
		{
			AudioCuePlayer.PlayAudioCue("UI_CAMERA", "UI_Camera_OMNISwitch", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		}
		else if (fadeType == ScreenColorFade.FadeType.DIGITAL_VIDEO)
		{
			AudioCuePlayer.PlayAudioCue("UI_CAMERA", "UI_Camera_Switch", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		}
	}

	static void PlayEnhanceSounds()
	{
		AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, "UI_POI_Scan", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	void StopLoop()
	{
		AudioCuePlayer.StopAndRelease(ref mainLoopCuePlayer);
	}

	public void PlayNetworkUISoundEffect(string audioCue)
	{
		AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	/// <summary>
	/// Values above the maximum are ignored rather than clamped, and negative values are accepted;
	/// the displayed value is left to animate toward the new charge.
	/// </summary>
	public void SetBattery(float batteryValue)
	{
		if(batteryValue <= _batteryMax)
		{
			_battery = batteryValue;
			_lowBattery = IsLowBattery();
		}
	}

	/// <summary>
	/// Sets both values so a loaded charge shows with no fill animation; no maximum check is made.
	/// </summary>
	public void RestoreBatteryFromSave(float batteryValue)
	{
		_battery = batteryValue;
		_batteryVisual = _battery;
		_lowBattery = IsLowBattery();
	}

	float CalculateBatteryMax()
	{
		// (3 + level * 1) * 0.1, e.g. level 2 gives 0.5 and level 5 gives 0.8.
		return (_initialBatteryCells + _hackerLevel * _batteryCellsPerLevel) * BATTERY_CELL_SIZE;
	}

	public bool IsLowBattery()
	{
		// Uses the displayed value, matching the flag computed in UpdateBatteryVisual.
		return _batteryVisual <= _lowBatteryThreshold;
	}

    public bool IsBatteryFullyCharged(float batteryPower)
    {
        // Tolerance is 0.01, so with a maximum of 0.5 a charge of 0.495 counts as full.
        return MathAux.Approx(batteryPower, _batteryMax, 0.01f);
    }

    public bool IsBatteryFullyCharged()
    {
        return IsBatteryFullyCharged(_battery);
    }

	public void RechargeBattery(float amount)
	{
		// Clamped to 0..max, so a negative amount drains without going below 0.
		_battery = Mathf.Clamp(_battery + amount, 0, _batteryMax);	
	}

    /// <summary>
    /// When the display already shows full, only the full effect plays. Otherwise the real charge
    /// jumps to max and UpdateBatteryVisual animates the fill and plays the effect when it arrives.
    /// </summary>
    public void RechargeBatteryToFull()
    {
    	if (MathAux.Approx(_batteryVisual, _batteryMax, Mathf.Epsilon))
		{
			UINetworkBar.Instance.PlayFullBatteryEffect();
		}
		else
		{
			_battery = _batteryMax;
		}
    }

	/// <summary>
	/// Subtracts only when CanConsumeBattery allows it and returns that result; the clamp absorbs
	/// the small tolerance below zero.
	/// </summary>
	public bool UseBattery(float cost) 
	{
		bool insufficientBatteryPower = CanConsumeBattery(cost);
		
		if(insufficientBatteryPower) 
		{
			_battery = _battery - cost;
			_battery = Mathf.Clamp(_battery, 0, BatteryMax);
		}

		return insufficientBatteryPower;
	}

	/// <summary>
	/// With 0.3 charge and cost 0.30005: 0.3 - 0.30005 + 0.0001 = 0.00005 ≥ 0, so it is allowed and
	/// UseBattery then clamps the charge to 0.
	/// </summary>
	public bool CanConsumeBattery(float cost)
	{
		// + 0.0001f required to compensate for rounding errors
		return _battery - cost + 0.0001f >= 0;
	}

	public void PlayNotEnoughBatteryEffect()
	{
		UINetworkBar.Instance.PlayNotEnoughBatteryEffect();
	}

	/// <summary>
	/// Reuses the held player if one exists; otherwise it starts and holds a new one.
	/// </summary>
	void PlayBatteryRechargeAudio()
	{
		if (batteryLoopCuePlayer != null)
		{
			batteryLoopCuePlayer.RestartNewCue("UI_Battery_Recharge_Loop");
		}
		else
		{
			batteryLoopCuePlayer = AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, "UI_Battery_Recharge_Loop", transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
			if (batteryLoopCuePlayer != null)
			{
				batteryLoopCuePlayer.Hold();
			}
		}
	}

	void PlayBatteryRechargeBookend()
	{
		AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, "UI_Battery_Recharge_Finish", transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	void StopBatteryRechargeAudio()
	{
		AudioCuePlayer.StopAndRelease(ref batteryLoopCuePlayer);
	}

	public void PlayNegativeBatteryAudio()
	{
		AudioCuePlayer.PlayAudioCue(networkAudioCueSheetName, "UI_Battery_Alert", transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	public int GetHackerLevel()
	{
		return hackerLevel;
	}

	public static bool ValidateHackerLevel(int hackerLevel)
	{
		// True only for levels within 0..5 inclusive.
		return !(hackerLevel < MinHackerLevel || hackerLevel > MaxHackerLevel);
	}
	
	public static int ClampHackerLevel(int hackerLevel)
	{
		return Mathf.Clamp(hackerLevel, MinHackerLevel, MaxHackerLevel);
	}

	/// <summary>
	/// Out-of-range levels are clamped, e.g. 7 becomes 5. The maximum is recomputed and the battery
	/// refilled, and the UI is updated when it exists.
	/// </summary>
	public void SetHackerLevel(int hackerLevel)
	{
		if (!ValidateHackerLevel(hackerLevel))
		{
			hackerLevel = ClampHackerLevel(hackerLevel);
		}
		
		_hackerLevel = hackerLevel;
		_batteryMax = CalculateBatteryMax();
		RechargeBatteryToFull();

		if (_uiNetworkMode != null)
		{
			_uiNetworkMode.SetHackerLevel(_hackerLevel);
		}
	}

	public void HackerLevelUp()
	{
		// Stops at MaxHackerLevel because SetHackerLevel clamps.
		SetHackerLevel(_hackerLevel + 1);
	}

	/// <summary>
	/// Each true must later be matched by a false, or the network UI stays hidden.
	/// </summary>
	public void RequestDisableNetworkModeUI(bool hide)
	{
		if (hide)
		{
			disableNetworkModeUI.Request();
		}
		else
		{
			disableNetworkModeUI.Release();
		}		
	}

	/// <summary>
	/// Refresh the parts of the NetworkMode that are updated based on user control state.
	/// </summary>
	void RefreshNetworkModeUI()
	{
		// show network menu ui if we are not in MAP control state and not using BIO-HUD!
		DisplayNetworkModeUI(ControlState == UserControlState.Network &&
							 state != NetworkMode.State.ENHANCE &&
							 !disableNetworkModeUI.HasRequests());
	}

	/// <summary>
	/// Monochrome is on while any request is held, in ItemSelection, or while the pause menu is
	/// visible.
	/// </summary>
	void RefreshMonochromeEffect()
	{
		MonochromeFilter monochromeFilter = BioCamManager.Instance.MonochromeFilter;
		if (monochromeFilter != null)
		{
			monochromeFilter.EnabledByControlState = enableMonochrome.HasRequests() || ControlState == UserControlState.ItemSelection || IsDisplayingPauseMenu();
		}
	}

    private void DisplayNetworkModeUI(bool display)
    {
        if (_uiNetworkMode != null)
        {
            // SetActive is called only when the active flag differs.
            if (display != _uiNetworkMode.gameObject.activeSelf)
            {
                _uiNetworkMode.gameObject.SetActive(display);
            }
        }
    }

    public bool TogglePCPauseMenuUI()
    {
        return DisplayPCPauseMenuUI(!IsDisplayingPauseMenu());
    }

    /// <summary>
    /// Returns false when the menu is already in the requested state or cannot launch. Showing
    /// moves the sub-state to MENU; hiding uses the guarded MENU-to-IDLE transition. Any call with
    /// false marks the menu as closed this frame.
    /// </summary>
    public bool DisplayPCPauseMenuUI(bool display)
    {      
        bool success;

        if (IsDisplayingPauseMenu() != display)
        {
            if (display)
            {
                if (CanLaunchPauseMenu())
                {
					if (InGameOptions.Instance.GamepadMode)
					{
						// In gamepad mode the "GameplayBio" input map is disabled while the menu
						// opens.
						RewiredWrapper.DisableMap("GameplayBio");
					}
                    
                    Transition(NetworkMode.State.MENU);
                    DisplayPCPauseMenu_UI(display);
                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                Transition(NetworkMode.State.MENU, NetworkMode.State.IDLE);
                DisplayPCPauseMenu_UI(display);
                success = true;
            }
        }
        else
        {
            success = false;
        }

		if (!display)
		{
			pauseMenuClosedLastFrame = true;
		}

        return success;
    }

    /// <summary>
    /// Needs the network bar and pause menu objects, sub-state IDLE, and a Gameplay or Network
    /// control state.
    /// </summary>
    private bool CanLaunchPauseMenu()
    {
        if (UINetworkBar.Instance != null
                && _pcPauseMenuUI != null)
        {
            if (state == NetworkMode.State.IDLE)
            {
                return (ControlState == UserControlState.Gameplay || ControlState == UserControlState.Network);
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Shows or hides the menu and requests or releases the pause, UI-disable and top-bar-hide
    /// counters together; the state check in DisplayPCPauseMenuUI makes true and false calls
    /// alternate, so the counters stay balanced.
    /// </summary>
    private void DisplayPCPauseMenu_UI(bool display)
    {
        RequestExternalPause(display);
        RequestDisableNetworkModeUI(display);
        UINetworkBar.Instance.RequestHideTopBarAndHopeIndicator(display);
        _pcPauseMenuUI.SetActive(display);
        // Runs after SetActive so IsDisplayingPauseMenu already sees the new visibility.
        RefreshMonochromeEffect();
    }

    public bool IsDisplayingPauseMenu()
    {
        // activeInHierarchy, so a hidden parent also counts as not displaying.
        return (_pcPauseMenuUI != null) && _pcPauseMenuUI.gameObject.activeInHierarchy;
    }

    public void DisplayMapModeUI(bool display)
    {
        if (_uiMapMode != null)
        {
            if (display != _uiMapMode.gameObject.activeSelf)
            {
                _uiMapMode.gameObject.SetActive(display);
            }
        }
    }


    /// <summary>
    /// Holds this object's pause when the control state requires it, any external request exists,
    /// or a world-state load is waiting or running; otherwise it releases it.
    /// </summary>
    static void SetPlaySpeedBasedOnNetworkModeState()
    {
		if (instance != null &&
			(RequiresPause(instance._userControlState) ||
			instance.HasExternalPauseRequest ||
            WorldStateSaveData.LoadWaitingOrInProgress))
        {
			instance.pauseRequester.Request();
        }
        else
        {
			instance.pauseRequester.Release();
        }
    }

	public static bool RequiresPause(UserControlState controlState)
	{
		// Only Gameplay and PhoneView let the game run; ItemSelection, Network, Map and Menu all
		// pause it.
		switch (controlState)
		{
			case UserControlState.Gameplay:
			case UserControlState.PhoneView:
				return false;
			//In MapMode the game should not run.
			default:
				return true;
		}
	}

    /// <summary>
    /// Each call adds a request to the external pause counter and must be matched by
    /// UnrequestExternalPause.
    /// </summary>
    public void RequestExternalPause()
    {
		pauseRequests.Request();
    }

	/// <summary>
	/// First-request hook from Awake: raises this object's pause request without re-checking the
	/// control state.
	/// </summary>
	private void PauseIfNotAlready()
	{
		pauseRequester.Request();
	}

    public void RequestExternalPause(bool request)
    {
        pauseRequests.Request(request);
    }
    
    public void UnrequestExternalPause()
    {
        pauseRequests.Release();
    }

    private void CreateMapModeUI()
    {
        GameObject uiGameObject = UnityEngine.Object.Instantiate(WorldProperties.Instance.UIMapMode);
        _uiMapMode = uiGameObject.GetComponent<UIMapMode>();

        // Starts hidden; map mode shows it through DisplayMapModeUI.
        DisplayMapModeUI(false);

        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ParentToUI(uiGameObject.transform);
        }
    }

	private void CreatePhoneCallUI()
	{
        GameObject uiGameObject = UnityEngine.Object.Instantiate(WorldProperties.Instance.UIPhoneCall);
        uiPhoneCall = uiGameObject.GetComponent<UIPhoneCall>();
        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ParentToUI(uiGameObject.transform);
        }
        // Kept hidden until the phone call UI activates it.
        uiPhoneCall.gameObject.SetActive(false);
	}

	/// <summary>
	/// A different call turns the previous one off before replacing it; passing null clears the
	/// current call.
	/// </summary>
	public void SetCurrentPhoneCall(PhoneCall phoneCall)
	{
		if( _currentPhoneCall != phoneCall )
		{
			if( _currentPhoneCall != null )
			{
				_currentPhoneCall.TurnOff();
			}
			
			_currentPhoneCall = phoneCall;
			uiPhoneCall.CurrentPhoneCall = _currentPhoneCall;
		}
	}

	public PhoneCall GetCurrentPhoneCall()
	{
		return _currentPhoneCall;
	}

	public bool HasPhoneCallActive(PhoneCall phoneCall)
	{
		// Returns true for null when no call is set.
		return _currentPhoneCall == phoneCall;
	}

	public void ConnectPhoneCall()
	{
		if(_currentPhoneCall != null)
		{
			_currentPhoneCall.Answer();
		}
	}
	
	public static bool IsCorrupt() { return LevelProperties.Instance != null && LevelProperties.Instance.IsOMNICorrupt; }

	/// <summary>
	/// Mobile platforms get the mobile network shell shader; other platforms get the standard one.
	/// </summary>
	public static Shader ReplaceShaderInPlatform()
	{
		Shader shader = null;
		
		if (BuildPlatformUtil.IsMobilePlatform())
		{
		    shader = Shader.Find("REPUBLIQUE/FX/NetworkShellMobile");
		}
		else
		{
			shader = Shader.Find("REPUBLIQUE/FX/NetworkShell");
		}
		
		return shader;
	}

	private static void SetShaderGlobalVariableForState(UserControlState state)
	{
		// Sets the global to 1 in Network and 0 in every other state.
		Shader.SetGlobalFloat("_NetworkModeActive", Convert.ToInt32(state == UserControlState.Network));
	}
}
