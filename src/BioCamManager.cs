/*
 * Directs which camera the main Unity camera mirrors, choosing among registered static cameras and
 * an optional phone camera. Each switch runs through a fade, scene-load and exit-fade state
 * machine. A request records the target, its scene list and its flags, and StartEnterFade then
 * either switches at once or starts a fade. ScreenColorFade's fade-complete callback and
 * SceneMaster's load and unload callbacks move the state on through BeginLoading and
 * TryFinishLoading to SwitchActiveCamera and the exit fade. A request that arrives mid-transition
 * overwrites the pending target rather than queuing behind it. Update retries initial selection
 * until it succeeds, and LateUpdate copies the active camera's transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BioCamManager : MonoBehaviour
{
	/// <summary>
	/// Handlers receive both cameras cast to BioCam, so either argument is null when that side is a
	/// phone or there was no camera.
	/// </summary>
	public delegate void OnCameraSwitchEventHandler( BioCam previous, BioCam active );

	/// <summary>
	/// As the code runs, a switch moves Idle, then FadeIn (StartEnterFade), then Loading
	/// (BeginLoading), then FadeOut (TryStartExitFade), then back to Idle (FinishCameraTransition);
	/// the immediate path in StartEnterFade goes from FadeIn straight back to Idle.
	/// </summary>
	private enum State : int
	{
		Idle,	//Camera is stationary and in an X amount of seconds in which we will switch too
		FadeIn,	//We are fading out from the current camera we were on
		Loading,//After we fade out, we will start loading scenes
		FadeOut	//We are fading into the next camera we were on (Possible states are loading and next state after that Idle
	};

	/// <summary>
	/// Fallback bus snapshot name that GetCurrentCameraBusSnapshot returns when there is no active
	/// camera or the active camera names none.
	/// </summary>
	public const string PHONE_AUDIO_BUS_SNAPSHOT = "Default";

	/// <summary>
	/// Colors passed to ScreenColorFade; both CLEAR colors have zero alpha, and StartExitFade
	/// passes COLOR_CLEAR_DARK as its original color.
	/// </summary>
	public static readonly Color COLOR_SOLID_DARK = new Color(0.1f,	0.1f, 0.1f,	1.0f );
	public static readonly Color COLOR_SOLID_BLACK = new Color(		0f,	0f,	  0f,	1.0f );
	public static readonly Color COLOR_CLEAR_DARK = new Color(		0f,	0f,	  0f,	0f	 );
	public static readonly Color COLOR_CLEAR_LIGHT = new Color(		0.3f,	0.3f,	  0.3f,	0f );

	/// <summary>
	/// Raised by SwitchActiveCamera after the main camera is repositioned; OnSwitchComplete comes
	/// later, when FinishCameraTransition returns the state to Idle.
	/// </summary>
	public static event OnCameraSwitchEventHandler OnCameraSwitch;
	public static event Action OnSwitchComplete;

	/// <summary>
	/// Set by the first Awake and cleared only by that same object's OnDestroy; CreateInstance does
	/// nothing while it is set.
	/// </summary>
	private static BioCamManager instance;

	private BioCamSystem.BioCamSelector camSelector;

	/// <summary>
	/// Latched true once any initial switch succeeds; while it is false and
	/// BlockInitialCameraSelection is off, Update retries the selection every frame.
	/// </summary>
	private bool isInitialCameraSelected;
	public bool BlockInitialCameraSelection { get; set; }

	public static BioCamManager Instance					{ get { return instance; } }
	public List<BioCam> AllBioCams 							{ get { return regBioCams; } }

	public IBioCam RequestedBioCam							{ get { return requestedIBioCam; } }

	public IRequestable BlockTransitionFades				{ get { return blockTransitionFades; } }
	/// <summary>
	/// Fading is suppressed while blockTransitionFades holds requests from
	/// RequestBlockTransitionFade that have not been released.
	/// </summary>
	private bool ShouldFadeDuringTransitions				{ get { return !blockTransitionFades.HasRequests(); } }
	//Time since fade I have been on the current camera, R/W during idle
	public float RealtimeSinceLastSwitch					{ get { return realtimeSinceLastSwitch; } }
	public float RealTimeSinceLastCameraRotation			{ get { return realtimeSinceLastCameraRotation; } }
	//Time since last manual camera switch was performed, note this is based of in-game time which is a percentage of real time
	public float TimeSinceLastManualSwitch					{ get { return timeOnManualSwitch; } }

	public MatrixBOP MatrixBopo								{ get { return matrixBopo; } }
	public MainCamera MainCameraScript						{ get { return mainCameraScript; } }
	public Camera MainCamera								{ get { return mainCameraScript ? mainCameraScript.Camera : null; } }
	public RepubliquePostFX RepubliquePostFX				{ get { return mainCameraScript ? mainCameraScript.RepubliquePostFX : null; } }
	public SmoothPerspectiveZoom SmoothPerspectiveZoom		{ get { return mainCameraScript ? mainCameraScript.SmoothPerspectiveZoom : null; } }
	public MonochromeFilter MonochromeFilter				{ get { return mainCameraScript ? mainCameraScript.MonochromeFilter : null; } }
	public Voice CameraVoice								{ get { return mainCameraScript ? mainCameraScript.Voice : null; } }
	/// <summary>
	/// Looks the phone up lazily by the "Phone" tag; after one failed lookup the getter stops
	/// searching, though RegisterBioPhone or Start can still fill it.
	/// </summary>
	public GameObject bioPhone
	{
		get
		{
			if( !failedToFindPhone && _bioPhone == null )
				FindBioPhone();
			return _bioPhone;
		}
	}
	/// <summary>
	/// Caches the BioPhone component once the phone object is known, and stays null while _bioPhone
	/// is null.
	/// </summary>
	public BioPhone BioPhoneComponent
	{
		get
		{
			if( _bioPhoneComponent == null && _bioPhone != null )
				_bioPhoneComponent = _bioPhone.GetComponent<BioPhone>();
			return _bioPhoneComponent;
		}
	}
	public BioCam ActiveBioCam								{ get { return activeIBioCam as BioCam; } }
	public IBioCam ActiveIBioCam							{ get { return activeIBioCam; } }

	public bool IsViewingFromStaticCamera					{ get { return activeIBioCam is BioCam; } }
	public bool UsingCameraPhone							{ get { return activeIBioCam is BioPhone; } }
	/// <summary>
	/// True from the moment a request is recorded until SwitchActiveCamera consumes it, not until
	/// the exit fade ends.
	/// </summary>
	public bool IsSwitching									{ get { return requestedIBioCam != null; } }

	/// <summary>
	/// When set, LateUpdate places the main camera at this transform instead of at the active
	/// camera.
	/// </summary>
	public Transform OverrideTransform						{ get; set; }

	private IBioCam activeIBioCam;
	private IBioCam previousIBioCam;
	/// <summary>
	/// Pending target; a later request during FadeIn or Loading overwrites it, so only the newest
	/// target is switched to.
	/// </summary>
	private IBioCam requestedIBioCam;
	/// <summary>
	/// Scene names for the pending switch; BeginLoading and TryFinishLoading take the array and
	/// null the field, so a value found here during loading came from a newer request.
	/// </summary>
	private string[] requestedLoads;
	private bool requestedManualSwitch;
	private bool requestedSampleEmitters;
	private bool requestSnapshot;

	private State state;

	/// <summary>
	/// Counts requests since the last SwitchToInitialCamera reset and stops at uint.MaxValue; if it
	/// is still 0 when StartEnterFade runs, the fading path cuts to black instead of playing a
	/// transition fade.
	/// </summary>
	private uint sceneCameraRequestCount;
	/// <summary>
	/// Counts finished transitions, also capped and reset together with sceneCameraRequestCount; a
	/// value of 0 selects the first-switch paths in BeginLoading and StartExitFade.
	/// </summary>
	private uint completedSwitches;

	private bool autoFrameAfterPerformingSwitch;
	private Transform autoFrameTarget;
	private float autoFrameTargetPercentCentered;
	private bool autoFrameTargetOnlyOutOfView;

	/// <summary>
	/// Set when StartEnterFade begins a fade, so TryStartExitFade still plays the exit fade if
	/// fades were blocked in the meantime; StartExitFade clears it.
	/// </summary>
	private bool startedAFadeIn;
	private RequestCounter blockTransitionFades;

	private float realtimeSinceLastSwitch;
	private float realtimeSinceLastCameraRotation;
	private float timeOnManualSwitch;

	private SceneRequester sceneRequester;
	/// <summary>
	/// Pause held across a transition: requested for snapshot fades and in BeginLoading, released
	/// in StartExitFade for non-snapshot fades, in FinishCameraTransition and in OnDestroy.
	/// </summary>
	private SafeRequester requestPause;
	/// <summary>
	/// Fade type chosen by the last enter fade; StartExitFade reuses it whenever ScreenColorFade
	/// reports an active fade type other than NONE.
	/// </summary>
	private ScreenColorFade.FadeType lastStartedFadeIn;

	/// <summary>
	/// Gates the immediate no-fade switch path in StartEnterFade.
	/// </summary>
	private bool allowEffectlessSwitches;

	private MatrixBOP matrixBopo;
	private List<BioCam> regBioCams;

	private MainCamera mainCameraScript;
	private GameObject _bioPhone;
	private BioPhone _bioPhoneComponent;

	private bool failedToFindPhone;

	/// <summary>
	/// Creates the hidden singleton object only when none exists, the dependency check passes and
	/// the app is not shutting down; the added component's Awake then sets instance.
	/// </summary>
	public static void CreateInstance()
	{
		if( instance == null && CheckInstantiationDependencies() && !GlobalAppController.IsShuttingDown )
		{
			GameObject instantiatedSingleton = new GameObject( "BioCamManager", typeof( BioCamManager ) );
			instantiatedSingleton.hideFlags = HideFlags.HideInHierarchy;
		}
	}
	
	/// <summary>
	/// Instantiation is refused until the initializer checked here reports that it is ready.
	/// </summary>
	private static bool CheckInstantiationDependencies()
	{
		return CriWareInitializer.IsInitialized();
	}

	/// <summary>
	/// Only the first manager becomes instance. The fade-complete handler is subscribed here and
	/// removed in OnDestroy, and the load-complete handler is added only when a save load is
	/// waiting or in progress.
	/// </summary>
	private void Awake()
	{
		if( instance == null )
		{
			instance = this;
		}

		requestedIBioCam = null;

		if( regBioCams == null )
		{
			regBioCams = new List<BioCam>();
		}
		camSelector = new BioCamSystem.BioCamSelector( regBioCams );

		CreateDependencies();
		CreateMainCamera();

		// Infinity stands for "never happened"; UpdateTimers adds deltas to it and it stays
		// infinite until a switch or a rotation sets it to zero.
		realtimeSinceLastSwitch = float.PositiveInfinity;
		realtimeSinceLastCameraRotation = float.PositiveInfinity;
		timeOnManualSwitch = float.PositiveInfinity;
		startedAFadeIn = false;
		blockTransitionFades = new RequestCounter();

		isInitialCameraSelected = false;

		sceneRequester = new SceneRequester();
		
		matrixBopo = new MatrixBOP();

		GlobalSingletonWrapper<ScreenColorFade>.Instance.OnFadeComplete += HandleOnFadeComplete;

		// Once the save load completes, each registered camera rebinds its discovered state.
		if( WorldStateSaveData.LoadWaitingOrInProgress )
			LevelLoader.OnLoadComplete += OnLoadComplete;

		requestPause = new SafeRequester( TimeManager.RequestPause );
	}

	private void OnLoadComplete()
	{
		// Rebind to their mdb bool
		for( int i = 0; i < regBioCams.Count; i++ )
			regBioCams[ i ].TransferDiscoveredStat();
	}

	/// <summary>
	/// Makes sure the singletons this manager calls into exist before Awake subscribes to
	/// ScreenColorFade.
	/// </summary>
	private void CreateDependencies()
	{
		if( NetworkMode.Instance == null )
			NetworkMode.CreateInstance();

		if( GlobalSingletonWrapper<GlobalAppController>.Instance == null )
			GlobalSingletonWrapper<GlobalAppController>.CreateInstance();
		
		if( GlobalSingletonWrapper<ScreenColorFade>.Instance == null )
			GlobalSingletonWrapper<ScreenColorFade>.CreateInstance();
	}

	/// <summary>
	/// A miss sets failedToFindPhone, which stops the bioPhone getter from retrying; reading
	/// BioPhoneComponent here fills the component cache.
	/// </summary>
	private void FindBioPhone()
	{
		_bioPhone = GameObject.FindWithTag( "Phone" );
		if( _bioPhone == null )
			failedToFindPhone = true;
		_bioPhoneComponent = BioPhoneComponent;
	}

	private void CreateMainCamera()
	{
		if( mainCameraScript == null )
			mainCameraScript = MainCameraInstantiator.Instantiate();
	}

	/// <summary>
	/// Undoes every subscription made in Awake and Start, releases the pause request, and clears
	/// instance only when this object owns it.
	/// </summary>
	private void OnDestroy()
	{
		mainCameraScript = null;

		if( GlobalSingletonWrapper<ScreenColorFade>.Instance != null )
			GlobalSingletonWrapper<ScreenColorFade>.Instance.OnFadeComplete -= HandleOnFadeComplete;

		requestPause.Release();

		LevelLoader.OnLoadComplete -= OnLoadComplete;
		if( SceneMaster.Instance != null )
		{
			SceneMaster.Instance.RemoveSceneLoadFinishedCallback( OnSceneLoadOrUnload );
			SceneMaster.Instance.RemoveSceneUnloadFinishedCallback( OnSceneLoadOrUnload );
		}

		if( instance == this )
			instance = null;
	}

	private void OnEnable()
	{
		if( NetworkMode.Instance == null )
			NetworkMode.CreateInstance();
	}
	
	/// <summary>
	/// SceneMaster's load and unload callbacks are registered here. The screen is forced black
	/// unless a fade is already running.
	/// </summary>
	private void Start()
	{
		if( bioPhone == null )
			FindBioPhone();

		if( SceneMaster.Instance != null )
		{
			SceneMaster.Instance.RegisterSceneLoadFinishedCallback( OnSceneLoadOrUnload );
			SceneMaster.Instance.RegisterSceneUnloadFinishedCallback( OnSceneLoadOrUnload );
		}

		if( !GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeActive )
			ScreenColorFade.BlackScreen();
	}

	private void Update()
	{
		UpdateGlobalShaderParams();

		// The network mode is told that the control state changed only on the frame the initial
		// selection succeeds.
		if( !isInitialCameraSelected && !BlockInitialCameraSelection )
			if( TrySelectInitialCamera() )
				NetworkMode.Instance.ChangedUserControlState();

		UpdateTimers();
	}

	/// <summary>
	/// Publishes the phone position to all shaders as _PlayerPos, falling back to the main camera
	/// position when there is no phone.
	/// </summary>
	private void UpdateGlobalShaderParams()
	{
		if( bioPhone != null )
			Shader.SetGlobalVector( "_PlayerPos", bioPhone.transform.position );
		else if( MainCamera != null )
			Shader.SetGlobalVector( "_PlayerPos", MainCamera.transform.position );
	}

	/// <summary>
	/// Tries each source in turn and stops at the first success. An existing phone view or
	/// cinematic mode counts as already set; after that come the initial-camera selector, the
	/// find-Hope camera, the camera closest to the player within its field of view, the closest
	/// camera regardless of view, and finally the first registered camera. Each attempt goes
	/// through SwitchToInitialCamera, which returns false for null.
	/// </summary>
	private bool TrySelectInitialCamera()
	{
		bool initialCameraSet = UsingCameraPhone || CinematicReader.IsOnCinematicMode();

		//If we are already using the camera skip this
		if( !initialCameraSet )
		{
			initialCameraSet = SwitchToInitialCamera( InitialCameraSelector.GetInitialCamera() );
		}

		//If hope is not null and we haven't switched to the desired camera, then try to switch to hope's camera
		if( !initialCameraSet )
		{
			initialCameraSet = SwitchToInitialCamera( GetFindHopeCamera() );
		}

		//If this is the first time in the game and the mdb doesn't play nicely then fallback on choosing the camera closest to hope
		if( !initialCameraSet )
		{
			Actor player = Actor.GetPlayer();
			if( player != null )
			{
				BioCam camToSwitchTo = GetClosestCameraToObject( player.gameObject, true );
				initialCameraSet = SwitchToInitialCamera( camToSwitchTo );
				if( !initialCameraSet )
				{
					camToSwitchTo = GetClosestCameraToObject( player.gameObject, false );
					initialCameraSet = SwitchToInitialCamera( camToSwitchTo );
				}
			}
		}

		//See if we want to just switch to whatever camera is registered after camera selects that are optional are attempted
		if( !initialCameraSet )
		{
			initialCameraSet = SwitchToInitialCamera( regBioCams.Count > 0 ? regBioCams[ 0 ] : null );
		}

		// The OR also latches the phone and cinematic case, which sets initialCameraSet without
		// calling SwitchToInitialCamera.
		isInitialCameraSelected |= initialCameraSet;

		return initialCameraSet;
	}

	/// <summary>
	/// Switch time grows only in Idle and in real time, while manual-switch time uses scaled
	/// Time.deltaTime; the rotation timer drops to 0 on any frame the active camera's input rotates
	/// significantly.
	/// </summary>
	private void UpdateTimers()
	{
		if( state == State.Idle )
			realtimeSinceLastSwitch += TimeManager.RealtimeDeltaTime;
		
		timeOnManualSwitch += Time.deltaTime;

		if( activeIBioCam != null && activeIBioCam.PlayerInput != null && activeIBioCam.PlayerInput.IsRotatingSignificantly() )
			realtimeSinceLastCameraRotation = 0;
		else
			realtimeSinceLastCameraRotation += TimeManager.RealtimeDeltaTime;
	}

	/// <summary>
	/// OverrideTransform wins over the active camera; with neither, the main camera stays where it
	/// is.
	/// </summary>
	public void PositionMainCameraAtActive()
	{
		if( OverrideTransform != null )
			PositionMainCamera( OverrideTransform );
		else if( activeIBioCam != null )
			PositionMainCamera( activeIBioCam.AssignedCamera.transform );
	}
	
	/// <summary>
	/// Copies only world rotation and position; the lens and fog settings come from
	/// ApplyCameraSettingsToMainCamera.
	/// </summary>
	private void PositionMainCamera( Transform toTransform )
	{
		this.MainCamera.transform.rotation = toTransform.rotation;
		this.MainCamera.transform.position = toTransform.position;
	}
	
	/// <summary>
	/// Repositions the main camera every frame, after this frame's Update calls, unless a fly
	/// camera is active or the network mode is not in its 3D world camera state.
	/// </summary>
	private void LateUpdate()
	{
		//In editor if we are using flycam, dont modify the camera position
		if( !FlyCam.ActiveOnMainCamera() && NetworkMode.Instance.IsIn3DWorldCameraState() )
			PositionMainCameraAtActive();
	}

	/// <summary>
	/// Duplicate registrations are ignored.
	/// </summary>
	public void RegisterBioCam( BioCam bc )
	{
		if( regBioCams == null )
			regBioCams = new List<BioCam>();

		if( !regBioCams.Contains( bc ) )
			regBioCams.Add( bc );
	}

	/// <summary>
	/// Removing a camera also clears it from the previous, active and pending slots.
	/// </summary>
	public void UnregisterBioCam( BioCam bc )
	{
		if( regBioCams.Contains( bc ) )
			regBioCams.Remove( bc );

		ClearCam( bc );
	}

	/// <summary>
	/// Replaces whatever the tag lookup found.
	/// </summary>
	public void RegisterBioPhone( BioPhone phone )
	{
		_bioPhone = phone.gameObject;
		_bioPhoneComponent = phone;
	}

	/// <summary>
	/// Forgets the tracked phone only if it is this one, but clears the phone from the camera slots
	/// either way.
	/// </summary>
	public void BioPhoneDestroyed( BioPhone bPhone )
	{
		if( bPhone.gameObject == _bioPhone )
		{
			_bioPhone = null;
			_bioPhoneComponent = null;
		}

		ClearCam( bPhone );
	}

	/// <summary>
	/// Order matters. Active is cleared before the pending check, so a camera that was both active
	/// and pending leaves requestedIBioCam null and IsSwitching false. A pending camera that was
	/// not active is replaced by the active one, so the running transition returns to the current
	/// view.
	/// </summary>
	private void ClearCam( IBioCam bc )
	{
		if( object.Equals( bc, previousIBioCam ) )
			previousIBioCam = null;

		if( object.Equals( bc, activeIBioCam ) )
			activeIBioCam = null;

		if( object.Equals( bc, requestedIBioCam ) )
			requestedIBioCam = activeIBioCam;
	}

	public static void RegisterForCameraSwitch( OnCameraSwitchEventHandler fnc )
	{
		OnCameraSwitch += fnc;
	}

	public static void UnregisterFromCameraSwitch( OnCameraSwitchEventHandler fnc )
	{
		OnCameraSwitch -= fnc;
	}

	/// <summary>
	/// Rotates the active static camera toward the queued target and then consumes the queue; with
	/// no target, or with a phone view, it does nothing and the queue stays.
	/// </summary>
	public void ForceAutoFrameTarget()
	{
		if( autoFrameTarget != null && ActiveBioCam != null )
		{
			ActiveBioCam.ApplyRotationToFramePoint( autoFrameTarget.position, autoFrameTargetOnlyOutOfView );
			autoFrameAfterPerformingSwitch = false;
			autoFrameTarget = null;
		}
	}

	/// <summary>
	/// Resets both counters before switching, so the next StartEnterFade sees a request count of 0
	/// and cuts to black, and StartExitFade later runs the first-switch total fade. The reset
	/// happens for any non-null camera, even if the switch then fails.
	/// </summary>
	public bool SwitchToInitialCamera( BioCam bioCam, bool autoFrameHope = false )
	{
		bool switchedTo;
		if( bioCam != null )
		{
			if( autoFrameHope && bioPhone != null )
				QueueAutoFrameTarget( bioPhone.transform, false );

			sceneCameraRequestCount = completedSwitches = 0;
			switchedTo = SwitchToBioCam( bioCam, false, false );

			if( switchedTo )
			{
				// The first initial camera also seeds the fallback that GetFindHopeCamera uses.
				if( BioCam.LastAutoSwitchCam == null )
					BioCam.LastAutoSwitchCam = bioCam;

				isInitialCameraSelected = true;
			}
		} else switchedTo = false;

		return switchedTo;
	}

	/// <summary>
	/// Skips SwitchToBioCam's control-state gate and goes straight to the camera's Access check; it
	/// fails when the previous view was a phone or there was none.
	/// </summary>
	public bool SwitchToLastActiveBioCam()
	{
		return previousIBioCam is BioCam && RequestBioCamSwitch( previousIBioCam as BioCam, false, false, true );
	}

	/// <summary>
	/// True when exactly one request has been made since the last initial-camera reset.
	/// </summary>
	public bool OnlyHadInitialCameraRequest()
	{
		return sceneCameraRequestCount == 1;
	}

	/// <summary>
	/// Consumed by ForceAutoFrameTarget at the end of the next SwitchActiveCamera; a newer call
	/// replaces it.
	/// </summary>
	public void QueueAutoFrameTarget( Transform target, bool onlyOutOfView )
	{
		autoFrameAfterPerformingSwitch = true;
		autoFrameTarget = target;
		autoFrameTargetOnlyOutOfView = onlyOutOfView;
	}

	/// <summary>
	/// Automatic switches also need Gameplay control and the Idle state, so they never interrupt a
	/// transition in progress.
	/// </summary>
	public bool AutoSwitchToBioCam( BioCam bioCam, bool requireSnapshot )
	{
		return AllowAutoSwitches() && SwitchToBioCam( bioCam, false, false, requireSnapshot );
	}

	private bool AllowAutoSwitches()
	{
		return NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay && state == State.Idle;
	}

	/// <summary>
	/// Defaults requireSnapshot to true.
	/// </summary>
	public bool SwitchToBioCam( BioCam bioCam, bool useInRangeOnly, bool isManualSwitch )
	{
		return SwitchToBioCam( bioCam, useInRangeOnly, isManualSwitch, true );
	}

	public bool SwitchToBioCam( BioCam bioCam, bool useInRangeOnly, bool isManualSwitch, bool requireSnapshot )
	{
		return bioCam != null && AllowRegularCameraSwitches() && RequestBioCamSwitch( bioCam, useInRangeOnly, isManualSwitch, requireSnapshot );
	}

	/// <summary>
	/// Regular switches are allowed in the Gameplay, Network and PhoneView control states, except
	/// while the network mode is in ENHANCE.
	/// </summary>
	private bool AllowRegularCameraSwitches()
	{
		return (
			NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay ||
			NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network ||
			NetworkMode.Instance.ControlState == NetworkMode.UserControlState.PhoneView
		) && NetworkMode.Instance.state != NetworkMode.State.ENHANCE;
	}
	
	/// <summary>
	/// The camera's Access check, given the in-range flag, must pass before any request state is
	/// changed.
	/// </summary>
	private bool RequestBioCamSwitch( BioCam targetBioCam, bool usesInRangeOnly, bool isManualSwitch, bool requireSnapshot )
	{
		return targetBioCam.Access( usesInRangeOnly ) && RequestSwitch( targetBioCam, isManualSwitch, requireSnapshot );
	}

	/// <summary>
	/// Records the request and always returns true. From Idle or FadeOut it starts a new enter
	/// fade; during FadeIn or Loading it only counts the request, and the running transition picks
	/// up the overwritten target.
	/// </summary>
	private bool RequestSwitch( BioCam camera, bool manual, bool snapshot )
	{
		requestedIBioCam = camera;
		requestedManualSwitch = manual;
		requestSnapshot = snapshot;
		requestedSampleEmitters = false;

		// In gamepad mode the player's reference frame follows the requested camera at once,
		// before the view actually switches.
		if( InGameOptions.Instance.GamepadMode )
		{
			Actor player = Actor.GetPlayer();
			if( player != null ) player.SetNewReferenceFrame( camera );
		}

		// The camera's flag decides whether an empty scene list reaches SceneRequester as an empty
		// array or as null.
		if( camera.WhenEmptyUnloadPrevious )
			requestedLoads = SceneRequester.ConvertToEmptyIfNull( camera.GetRequestedSceneNames( true ).ToArray() );
		else
			requestedLoads = SceneRequester.ConvertToNullIfEmpty( camera.GetRequestedSceneNames( true ).ToArray() );

		if( state == State.Idle || state == State.FadeOut )
			StartEnterFade();
		else
			IncrementCounter();

		BioCamAutoSwitch.OnManual = manual;

		return true;
	}

	/// <summary>
	/// Ignored when the view is already this phone; the scene list and the emitter-sampling flag go
	/// into the request.
	/// </summary>
	public void SwitchToPhone( BioPhone phone, string[] scenesToLoad = null, bool sampleEmitters = false )
	{
		if( phone != null && activeIBioCam != phone )
			RequestSwitch( phone, scenesToLoad, sampleEmitters );
	}

	/// <summary>
	/// Phone switches always require a snapshot and are never manual, so timeOnManualSwitch becomes
	/// infinity after them.
	/// </summary>
	private void RequestSwitch( BioPhone phone, string[] scenes, bool sampleEmitters )
	{
		requestedIBioCam = phone;
		requestedManualSwitch = false;
		requestedSampleEmitters = sampleEmitters;
		requestSnapshot = true;

		requestedLoads = SceneRequester.ConvertToNullIfEmpty( scenes );

		if( state == State.Idle || state == State.FadeOut )
			StartEnterFade();
		else
			IncrementCounter();

		BioCamAutoSwitch.OnManual = false;
	}

	/// <summary>
	/// Takes one of four paths. It switches immediately when no snapshot is required, effectless
	/// switches are allowed and no scene change is needed. When ScreenColorFade reports no active
	/// fade type, it waits for a fade that is still running (HandleOnFadeComplete continues from
	/// there) or loads at once if none is running. It also loads at once when fades are blocked.
	/// Otherwise it starts an enter fade.
	/// </summary>
	private void StartEnterFade()
	{
		state = State.FadeIn;
		NetworkMode.Instance.Transition( NetworkMode.State.CAMERA_JUMP );

		// Count before this request; 0 marks the first request since the initial-camera reset.
		uint lastSceneCameraRequestCount = sceneCameraRequestCount;
		IncrementCounter();

		//Regardless of what fade setup has occured, switch the camera if it should be a seemless switch
		if( !requestSnapshot && allowEffectlessSwitches && !sceneRequester.RequiresLoadOrUnload( requestedLoads ) )
		{
			SwitchActiveCamera();
			FinishCameraTransition();
		}
		//Use the current screen color fade
		else if( ScreenColorFade.FadeType.NONE == GlobalSingletonWrapper<ScreenColorFade>.Instance.ActiveFadeType )
		{
			//Undocumented pit of despair and shame
			if( !GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeActive )
				BeginLoading();
		}
		else if( !ShouldFadeDuringTransitions )
		{
			BeginLoading();
		}
		else
		{
			// For the first request it cuts straight to black and records STATIC so the exit fade
			// has a type.
			if( lastSceneCameraRequestCount < 1 )
			{
				ScreenColorFade.BlackScreen();
				lastStartedFadeIn = ScreenColorFade.FadeType.STATIC;
			}
			else
			{
				//Determine where the camera we are coming from
				Vector3 vpPos = MainCamera.WorldToViewportPoint( requestedIBioCam.Position );

				float duration;
				ScreenColorFade.FadeType fadeType;
				Color targetColor;

				// Network control, or a phone on either side, uses a 0.2 s STATIC_VPOS fade;
				// otherwise a snapshot request gets a 0.1 s DIGITAL_VIDEO fade, and everything
				// else a 0.1 s STATIC fade toward the lighter clear color.
				if( NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network || activeIBioCam is BioPhone || requestedIBioCam is BioPhone )
				{
					targetColor = COLOR_CLEAR_DARK;
					fadeType = ScreenColorFade.FadeType.STATIC_VPOS;
					duration = 0.2f;
				}
				else if( requestSnapshot )
				{
					targetColor = COLOR_CLEAR_DARK;
					fadeType = ScreenColorFade.FadeType.DIGITAL_VIDEO;
					duration = 0.1f;
				}
				else
				{
					targetColor = COLOR_CLEAR_LIGHT;
					fadeType = ScreenColorFade.FadeType.STATIC;
					duration = 0.1f;
				}

				// Snapshot fades pause from the start of the fade; other fades pause only once
				// BeginLoading runs.
				if( ScreenColorFade.IsSnapshotFade( fadeType ) )
					requestPause.Request();

				lastStartedFadeIn = fadeType;
				ScreenColorFade.StartGameFade( ScreenColorFade.Fade.DONT_CLEAR, targetColor, COLOR_SOLID_DARK, duration, fadeType, vpPos );
				BioCam fromBioCam = requestedIBioCam as BioCam;
				// The transition sounds depend on whether the requested camera has an enabled AI
				// component.
				bool hasPoweredCamera = fromBioCam != null && fromBioCam.Ai != null && fromBioCam.Ai.isActiveAndEnabled;
				NetworkMode.PlayCameraTransitionSounds( fadeType, hasPoweredCamera );
			}

			// Set for both the black cut and the game fade, so the exit fade still runs if fades
			// are blocked later.
			startedAFadeIn = true;
		}
	}

	/// <summary>
	/// Stops at uint.MaxValue instead of wrapping to 0, which would make a later request look like
	/// the first one.
	/// </summary>
	private void IncrementCounter()
	{
		if( sceneCameraRequestCount < uint.MaxValue )
			sceneCameraRequestCount++;
	}

	/// <summary>
	/// Fade completion is acted on only in FadeIn and FadeOut; in Idle or Loading it is ignored.
	/// </summary>
	private void HandleOnFadeComplete()
	{
		//The screen fade has completed
		if( state == State.FadeIn )
			CompleteEnterFade();
		else if( state == State.FadeOut )
			CompleteExitFade();
	}

	private void CompleteEnterFade()
	{
		StartCoroutine( DelayAndBeginLoading() );
	}

	/// <summary>
	/// Waits one frame and checks FadeIn again, so a transition that moved on in the meantime does
	/// not start loading a second time.
	/// </summary>
	private System.Collections.IEnumerator DelayAndBeginLoading()
	{
		yield return null;
		if( state == State.FadeIn )
			BeginLoading();
	}

	/// <summary>
	/// Takes the pending scene list and nulls it before requesting, so a request arriving during
	/// loading can leave a new list for TryFinishLoading. When RequestScenes returns false and
	/// SceneMaster is idle, later switches swap cameras now and start the exit fade, while the
	/// first switch waits a frame and goes through TryFinishLoading.
	/// </summary>
	private void BeginLoading()
	{
		requestPause.Request();
		state = State.Loading;
		string[] returnedLoadsCopy = requestedLoads;
		requestedLoads = null;
		if( !sceneRequester.RequestScenes( returnedLoadsCopy ) )
		{
			if( SceneMaster.Instance == null || !SceneMaster.Instance.IsLoadingOrHasRequest() )
			{
				if( completedSwitches >= 1 )
				{
					SwitchActiveCamera();
					TryStartExitFade( false );
				}
				else
				{
					StartCoroutine( DelayAndSwitchActiveCamera() );
				}
			}
		}
	}

	/// <summary>
	/// Waits one frame, then runs the normal loading-completion check if the state is still
	/// Loading.
	/// </summary>
	private System.Collections.IEnumerator DelayAndSwitchActiveCamera()
	{
		yield return null;
		if( state == State.Loading )
			TryFinishLoading();
	}

	/// <summary>
	/// Any scene load or unload that finishes while Loading triggers the completion check; the
	/// scene name is not used.
	/// </summary>
	private void OnSceneLoadOrUnload( string sceneName )
	{
		if( state == State.Loading )
			TryFinishLoading();
	}

	/// <summary>
	/// Once SceneRequester reports it is done, any scene list left by a newer request is requested
	/// next, and these callbacks repeat the check. Only when no new list was requested and
	/// SceneMaster is idle does the camera switch and the exit fade start.
	/// </summary>
	private void TryFinishLoading()
	{
		if( sceneRequester.DoneLoading() )
		{
			string[] returnedLoadsCopy = requestedLoads;
			requestedLoads = null;
			if( !sceneRequester.RequestScenes( returnedLoadsCopy ) )
			{
				if( SceneMaster.Instance == null || !SceneMaster.Instance.IsLoadingOrHasRequest() )
				{
					SwitchActiveCamera();
					TryStartExitFade( true );
				}
			}
		}
	}

	/// <summary>
	/// Runs in order: turns off a fly camera, notifies the old camera (passing true when the target
	/// differs), promotes the pending camera and clears the request, applies its camera and fog
	/// settings, resets the audio snapshot, the timers and each camera's actor visibility, picks
	/// the cue set from the camera's AI, applies any queued auto-frame, moves the main camera,
	/// raises OnCameraSwitch, then pushes matrixBopo to the shaders and refreshes the emitters.
	/// </summary>
	private void SwitchActiveCamera()
	{
		FlyCam flyCam = MainCamera.GetComponent<FlyCam>();
		if( flyCam != null )
		{
			flyCam.enable = false;
			flyCam.SetInActiveUse( false );
		}

		previousIBioCam = activeIBioCam;
		if( previousIBioCam != null )
			previousIBioCam.OnSwitchedFrom( previousIBioCam != requestedIBioCam );

		activeIBioCam = requestedIBioCam;
		requestedIBioCam = null;
		if( activeIBioCam != null )
		{
			activeIBioCam.OnSwitchedTo( requestedManualSwitch );

			ApplyCameraSettingsToMainCamera( activeIBioCam );
		}

		BusSnapshotLogic.SetCameraSnapshot( GetCurrentCameraBusSnapshot() );
		BusSnapshotLogic.SetSilent( false );
		realtimeSinceLastSwitch = 0;
		// For example, a manual switch sets 0 here and UpdateTimers grows it by scaled time, while
		// an automatic switch sets infinity, which stays infinite.
		timeOnManualSwitch = requestedManualSwitch ? 0 : float.PositiveInfinity;
		ResetAllBioCamsCurrentActorVisibility();

		BioCam activeBioCam = activeIBioCam as BioCam;
		bool hoHasPower = activeBioCam != null && activeBioCam.Ai != null && activeBioCam.Ai.isActiveAndEnabled;

		NetworkMode.Instance.CueSet = hoHasPower ? NetworkMode.VillainousCues : NetworkMode.RegularCues;

		if( autoFrameAfterPerformingSwitch )
			ForceAutoFrameTarget();

		PositionMainCameraAtActive();
		if( OnCameraSwitch != null )
			OnCameraSwitch( previousIBioCam as BioCam, activeIBioCam as BioCam );

		matrixBopo.TransferToShader();

		EnvironmentalAudioEmitterManager emitterManager = EnvironmentalAudioEmitterManager.Instance;
		if( emitterManager != null )
		{
			//redundantly reload every time for now
			if( requestedSampleEmitters || !( activeIBioCam is BioPhone ) || emitterManager.UpdateAutomatically )
				emitterManager.SelectActiveEmitters();
			else
				emitterManager.DeactivateAllEmitters();
		}
	}

	/// <summary>
	/// Enters FadeOut first, so HandleOnFadeComplete sends the next fade completion to
	/// CompleteExitFade; when fades are blocked and no enter fade was started, the transition ends
	/// at once.
	/// </summary>
	private void TryStartExitFade( bool performedLoading )
	{
		state = State.FadeOut;

		if( ShouldFadeDuringTransitions || startedAFadeIn )
		{
			// We have to wait a second before starting the exit fade in case Scene Loading spits events out over two frames
			if( performedLoading )
				StartCoroutine( DelayAndStartExitFade() );
			else
				StartExitFade();
		}
		else
		{
			FinishCameraTransition();
		}
	}

	/// <summary>
	/// Starts the exit fade on a later frame, and only if the state is still FadeOut by then.
	/// </summary>
	private System.Collections.IEnumerator DelayAndStartExitFade()
	{
		yield return 2;
		if( state == State.FadeOut )
			StartExitFade();
	}

	/// <summary>
	/// After the first completed switch, the exit fade reuses the current or last enter fade type,
	/// uses the previous camera's viewport position or the screen center, and passes the current
	/// fade color at full alpha along with COLOR_CLEAR_DARK. Snapshot fades keep the pause until
	/// FinishCameraTransition releases it. The very first switch instead releases the pause and
	/// runs a 0.5 s total fade.
	/// </summary>
	private void StartExitFade()
	{
		if( completedSwitches > 0 )
		{
			Vector3 vpPos;
			if( previousIBioCam != null && previousIBioCam != activeIBioCam )
				vpPos = MainCamera.WorldToViewportPoint( previousIBioCam.Position );
			else
				vpPos = new Vector3( 0.5f, 0.5f, 1.0f );

			ScreenColorFade.FadeType fadeType;
			if( ScreenColorFade.FadeType.NONE == GlobalSingletonWrapper<ScreenColorFade>.Instance.ActiveFadeType )
				fadeType = GlobalSingletonWrapper<ScreenColorFade>.Instance.CurrentFadeType;
			else
				fadeType = lastStartedFadeIn;
			
			Color targetColor = GlobalSingletonWrapper<ScreenColorFade>.Instance.GetCurrentFadeColor();
			targetColor.a = 1f;
			Color originalColor = COLOR_CLEAR_DARK;
			
			float duration;
			if( fadeType == ScreenColorFade.FadeType.STATIC_VPOS )
				duration = 0.2f;
			else if( fadeType == ScreenColorFade.FadeType.DIGITAL_VIDEO )
				duration = 0.1f;
			else
				duration = 0.1f;

			if( !ScreenColorFade.IsSnapshotFade( fadeType ) )
				requestPause.Release();

			ScreenColorFade.StartGameFade( ScreenColorFade.Fade.CLEAR_AFTER_FADE, targetColor, originalColor, duration, fadeType, vpPos );
		}
		else
		{
			requestPause.Release();
			ScreenColorFade.StartTotalFade( ScreenColorFade.Fade.CLEAR_AFTER_FADE, COLOR_CLEAR_DARK, 0.5f, ScreenColorFade.FadeType.STATIC );
		}

		startedAFadeIn = false;
	}

	private void CompleteExitFade()
	{
		FinishCameraTransition();
	}

	/// <summary>
	/// Returns the state to Idle, moves the network mode from CAMERA_JUMP to MENU when a menu
	/// request is held or to IDLE otherwise, releases the pause, raises OnSwitchComplete and counts
	/// the switch.
	/// </summary>
	private void FinishCameraTransition()
	{
		state = State.Idle;

		if( NetworkMode.Instance != null )
		{
			if( NetworkMode.Instance.MenuCounter.HasRequests() )
				NetworkMode.Instance.Transition( NetworkMode.State.CAMERA_JUMP, NetworkMode.State.MENU );
			else
				NetworkMode.Instance.Transition( NetworkMode.State.CAMERA_JUMP, NetworkMode.State.IDLE );
		}

		requestPause.Release();

		if( OnSwitchComplete != null )
			OnSwitchComplete();

		if( completedSwitches < uint.MaxValue )
			completedSwitches++;
	}

	/// <summary>
	/// Reads the singleton, so it needs no reference, and it returns the default name when no
	/// manager exists.
	/// </summary>
	public static string GetCurrentCameraBusSnapshot()
	{
		if( instance != null && instance.activeIBioCam != null && !string.IsNullOrEmpty( instance.activeIBioCam.AudioBusSnapshot ) )
			return instance.activeIBioCam.AudioBusSnapshot;
		else
			return PHONE_AUDIO_BUS_SNAPSHOT;
	}

	public List<BioCam> GetCamsWithLineOfSight( GameObject obj, bool skipActiveBioCam, bool skipLineOfSight )
	{
		return camSelector.GetCamsWithLineOfSight( obj, skipActiveBioCam ? null : activeIBioCam, skipLineOfSight );
	}

	public BioCam FrameObject( GameObject obj, bool skipActiveBioCam, bool skipLineOfSight )
	{
		return camSelector.FrameObject( obj, skipActiveBioCam ? null : activeIBioCam, skipLineOfSight );
	}

	/// <summary>
	/// Frames the phone object, which may be null when there is no phone.
	/// </summary>
	public BioCam FrameBioPhone( bool skipCurrentCamera )
	{
		return FrameObject( bioPhone, skipCurrentCamera, false );
	}

	public BioCam GetClosestCameraToObject( GameObject obj, bool needToBeWithinFov )
	{
		return camSelector.GetClosestCameraToObject( obj, needToBeWithinFov );
	}

	/// <summary>
	/// Only a static camera can be reframed; returns false for a phone view or when there is no
	/// player.
	/// </summary>
	public bool FrameHope()
	{
		bool frame;
		Actor player = Actor.GetPlayer();
		if( player != null && activeIBioCam is BioCam )
		{
			( activeIBioCam as BioCam ).ApplyRotationToFramePoint( player.transform.position, false );
			frame = true;
		}
		else
		{
			frame = false;
		}

		return frame;
	}

	public bool FindHope()
	{
		return FindHope( false );
	}

	/// <summary>
	/// With auto set, the same gates as AutoSwitchToBioCam apply. The chest bone is queued for
	/// framing before the switch is attempted, and the switch counts as manual.
	/// </summary>
	public bool FindHope( bool auto )
	{
		bool success;
		if( !auto || AllowAutoSwitches() )
		{
			BioCam cam = GetFindHopeCamera();
			if( cam != null )
			{
				Actor player = Actor.GetPlayer();
				if( player != null )
					QueueAutoFrameTarget( player.GetBoneTransform( HumanBodyBones.Chest ), false );
				success = SwitchToBioCam( cam, false, true );
			}
			else
				success = false;
		}
		else
			success = false;
		return success;
	}

	/// <summary>
	/// With a player that was not partially disabled for a vignette, it prefers the selector's
	/// camera for the player and falls back to LastAutoSwitchCam; otherwise it frames the phone.
	/// </summary>
	public BioCam GetFindHopeCamera()
	{
		Actor player = Actor.GetPlayer();
		return ( player != null && !player.WasPartiallyDisabledForVignette() ) ? camSelector.GetFindNPCCamera( player ) ?? BioCam.LastAutoSwitchCam : FrameBioPhone( false );
	}

	public bool FindNPC( Actor npc, bool auto )
	{
		bool success;
		if( npc != null )
		{
			if( !auto || AllowAutoSwitches() )
			{
				BioCam cam = camSelector.GetFindNPCCamera( npc );
				if( cam != null )
				{
					// The framing target is queued before the switch is attempted, so it stays
					// queued if the switch fails.
					QueueAutoFrameTarget( npc.GetAnimator().GetBoneTransform( HumanBodyBones.Chest ), false );
					success = SwitchToBioCam( cam, false, true );
				}
				else
					success = false;
			}
			else
				success = false;
		}
		else
			success = false;

		return success;
	}
	
	/// <summary>
	/// A phone view sits at the phone, so its distance is 0; without a phone or an active camera
	/// the call fails with infinity. For example, an offset of (3,4,0) gives 25.
	/// </summary>
	public bool GetSquareDistanceFromCurrentCamToPhone( out float sqrDistance )
	{
		bool success;
		if( bioPhone != null && activeIBioCam != null )
		{
			if( activeIBioCam is BioPhone )
				sqrDistance = 0;
			else
				sqrDistance = ( activeIBioCam.Position - bioPhone.transform.position ).sqrMagnitude;
			success = true;
		}
		else
		{
			sqrDistance = float.PositiveInfinity;
			success = false;
		}
		return success;
	}

	/// <summary>
	/// Camera-specific fog is applied when present; otherwise the scene's default fog is applied,
	/// if there is one.
	/// </summary>
	private void ApplyCameraSettingsToMainCamera( IBioCam cam )
	{
		mainCameraScript.ApplyCameraSettingsToMainCamera( cam.AssignedCamera );

		BioCam bioCam = cam as BioCam;
		if( bioCam != null && bioCam.FogSettings != null )
			bioCam.FogSettings.ApplyToMainCamera();
		else if( DefaultFog.Instance != null )
			DefaultFog.Instance.FogSettings.ApplyToMainCamera();
	}

	private void ResetAllBioCamsCurrentActorVisibility()
	{
		for( int i = 0; i < regBioCams.Count; i++ )
		{
			BioCam bioCam = regBioCams[ i ];
			bioCam.ResetCurrentActorVisibility();
		}
	}

	/// <summary>
	/// Lerps each of the 16 entries on its own; for example, an entry going from 0 to 4 at time
	/// 0.25 becomes 1.
	/// </summary>
	private static Matrix4x4 MatrixLerp( Matrix4x4 from, Matrix4x4 to, float time )
	{
		Matrix4x4 ret = new Matrix4x4();
		for( int i = 0; i < 16; i++ )
			ret[ i ] = Mathf.Lerp( from[ i ], to[ i ], time );
		return ret;
	}

	/// <summary>
	/// The curve remaps normalized time before the lerp. Time advances by real-time delta after
	/// each frame, and the destination is set exactly after the loop, so a zero or negative
	/// duration jumps straight to it and then calls back.
	/// </summary>
	private System.Collections.IEnumerator LerpFromToMatrix( Matrix4x4 src, Matrix4x4 dest, float duration, Action callback, AnimationCurve matrixBlendCurve )
	{
		float currentTime = 0.0f;
		while( currentTime < duration )
		{
			float normalizedTime = ( currentTime / duration );
			this.MainCamera.projectionMatrix = BioCamManager.MatrixLerp( src, dest, matrixBlendCurve.Evaluate( normalizedTime ) );
			yield return 1; //Wait 1 frame before checking again
			currentTime += TimeManager.RealtimeDeltaTime;
		}

		this.MainCamera.projectionMatrix = dest;
		if( callback != null )
			callback();
	}
	
	/// <summary>
	/// Stops any smooth zoom, then blends from the camera's current projection matrix.
	/// </summary>
	public Coroutine BlendToMatrix( Matrix4x4 targetMatrix, float duration, Action callback, AnimationCurve matrixBlendCurve )
	{
		StopCoroutine( "LerpFromToMatrix" );
		if( this.SmoothPerspectiveZoom != null ) this.SmoothPerspectiveZoom.StopSmoothZoom();
		return StartCoroutine( LerpFromToMatrix( this.MainCamera.projectionMatrix, targetMatrix, duration, callback, matrixBlendCurve ) );
	}

	/// <summary>
	/// Blends over real time, then snaps to the destination and calls back; LateUpdate also writes
	/// the rotation every frame while in the 3D world camera state.
	/// </summary>
	private System.Collections.IEnumerator LerpFromToRotation(Quaternion source, Quaternion destination, float duration, Action callback)
	{
		float currentTime = 0.0f;
		while (currentTime < duration)
		{
			Quaternion val = Quaternion.Lerp(source, destination, currentTime / duration);
			this.MainCamera.transform.rotation = val;
			yield return 1; //Wait 1 frame before checking again
			currentTime += TimeManager.RealtimeDeltaTime;
		}

		this.MainCamera.transform.rotation = destination;
		if (callback != null)
			callback();
	}

	public Coroutine BlendToRotation(Quaternion t, float duration, Action callback )
	{
		StopCoroutine("LerpFromToRotation");
		return StartCoroutine(LerpFromToRotation(this.MainCamera.transform.rotation, t, duration, callback));
	}

	/// <summary>
	/// Same timing as the rotation blend; LateUpdate's copy from the active camera also writes the
	/// position while in the 3D world camera state.
	/// </summary>
	private System.Collections.IEnumerator LerpFromToPosition( Vector3 source, Vector3 dest, float duration, Action callback )
	{
		float currentTime = 0.0f;
		while( currentTime < duration )
		{
			Vector3 val = Vector3.Lerp( source, dest, currentTime / duration );
			this.MainCamera.transform.position = val;
			yield return 1; //Wait 1 frame before checking again
			currentTime += TimeManager.RealtimeDeltaTime;
		}

		this.MainCamera.transform.position = dest;
		if( callback != null )
			callback();
	}

	public Coroutine BlendToPosition( Vector3 t, float duration, Action callback )
	{
		StopCoroutine( "LerpFromToPosition" );
		return StartCoroutine( LerpFromToPosition( this.MainCamera.transform.position, t, duration, callback ) );
	}
	
	/// <summary>
	/// Moves the camera instantly; LateUpdate may overwrite the position in the same frame.
	/// </summary>
	public void MoveCamera( Vector3 position )
	{
		MainCamera.transform.position = position;
	}

	/// <summary>
	/// Pair each call with UnrequestBlockTransitionFade so that transition fades can resume.
	/// </summary>
	public void RequestBlockTransitionFade()
	{
		blockTransitionFades.Request();
	}

	public void UnrequestBlockTransitionFade()
	{
		blockTransitionFades.Release();
	}

	/// <summary>
	/// The replacement-shader calls are passed on to the main camera script created in Awake.
	/// </summary>
	public void SetReplacementShader( Shader shader, string tag )
	{
		mainCameraScript.SetReplacementShader( shader, tag );
	}

	public void ResetReplacementShader()
	{
		mainCameraScript.ResetReplacementShader();
	}

	public void GetReplacementData( out Shader shader, out string tag )
	{
		mainCameraScript.GetReplacementData( out shader, out tag );
	}
}
