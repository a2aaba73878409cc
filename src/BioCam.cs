/*
 * A switchable scene camera that rotates around a pivot and scores how well it can see actors and
 * objects. Awake builds one rotation joint and one servo-sound MovementLoop, which three
 * controllers share: cinematic, player-driven and optional AI auto-search. Update runs at most one
 * of them per frame, in that priority order. Start turns the serialized GUID lists into the
 * visible-object arrays. OnSwitchedTo and OnSwitchedFrom must be called as a pair, because they
 * request and release the AI disable counter and the auto-switch block. The scoring methods mix
 * viewport tests, rotation-limit tests, pivot linecasts and a close-range bonus into one integer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;
using ShaderVersioningSystem;
using PlatformVersioningSystem;

[DoNotSerializePublic]
public class BioCam : BioObject, IBioCam
{
	//---------------------
	//---- CONSTANTS ------
	//---------------------
	public const int minVisibilityScoreToSeeActor = 10;

	//----------------
	//---- FIELDS ----
	//----------------
	[SerializeField]
	private List<SerializableGUID> _visibleBioObjectGuids;
	/// <summary>
	/// These GUIDs are merged into the visible set after the main list and face the same exclusion
	/// filters.
	/// </summary>
	[SerializeField]
	private List<SerializableGUID> _extraBioObjectGuids;
	/// <summary>
	/// Any GUID here is dropped from both the visible and extra lists, whatever the input mode.
	/// </summary>
	[SerializeField]
	private List<SerializableGUID> _excludedBioObjectGuids;
	/// <summary>
	/// In gamepad mode these are dropped from the visible set, but HookUpVisibleObjects always
	/// collects them, unfiltered, into the non-interactive array.
	/// </summary>
	[SerializeField]
	private List<SerializableGUID> _gamepadExcludedBioObjectGuids;
	[SerializeField]
	private Camera assignedCamera;
	[SerializeField]
	private bool excludeFromAutoswitch;
	[SerializeField]
	private RepubliqueTrigger[] triggerOnView;
	[SerializeField]
	public Transform pivot;
	[SerializeField]
	private PlayerFreeAxisSettingsSO keyboardFreeAxisSettings;
	[SerializeField]
	private PlayerFreeAxisSettingsSO gamepadFreeAxisSettings;
	[SerializeField]
	private bool autoFixExempt;
	/// <summary>
	/// Built in Start. It is null when nothing resolves or the global GUID table is not ready,
	/// which IsInVisibleSet tolerates.
	/// </summary>
	private BioObject[] _visibleBioObjects;
	/// <summary>
	/// Once the GUID table is ready this is always an array, though it may have length zero, never
	/// null.
	/// </summary>
	private BioObject[] _nonInteractiveBioObjects;
	[SerializeField]
	private EnvironmentDataPoint[] _visibleEnvironmentDataPoints;
	/// <summary>
	/// In gamepad mode Init removes these entries from _visibleEnvironmentDataPoints, so the public
	/// property then returns the filtered array.
	/// </summary>
	[SerializeField]
	private EnvironmentDataPoint[] _gamepadExcludedEnvironmentDataPoints;
	/// <summary>
	/// Persisted discovery flag. _discoveredNoSave records a view made while a save load is
	/// pending, and TransferDiscoveredStat later copies it across.
	/// </summary>
	[SerializeThis]
	private bool _discovered;
	private bool _discoveredNoSave;
	[SerializeField]
	private RotationType _rotationType;
	/// <summary>
	/// Chooses whether the joint's limit frame, and the Forward and Right references, come from the
	/// pivot or from this transform.
	/// </summary>
	[SerializeField]
	private bool angleLimitsAroundPivot;
	/// <summary>
	/// When set, and auto-search is not active, OnSwitchedTo turns the view toward the BioPhone
	/// position.
	/// </summary>
	[SerializeField]
	private bool setInitialViewLookAtHope;
	[SerializeField]
	private Texture2D colorRamp;
	[SerializeField]
	[Tooltip("If true, will use the mobile vibrance on mobile mode.  Otherwise, will use the normal vibrance on mobile.")]
	private bool _overrideVibranceOnMobile;
	[SerializeField]
	private FogSettings fogSettings;
	/// <summary>
	/// Created in Awake and shared by every rotater, then stopped in OnDestroy.
	/// </summary>
	private MovementLoop movementLoop;
	[SerializeField]
	[HideInInspector]
	private string backgroundSoundscape;
	[HideInInspector]
	[SerializeField]
	private string musicToPlay;
	[SerializeField]
	private string[] musicsToPlay;
	[HideInInspector]
	[SerializeField]
	private string audioBusSnapshot;
	private BioCamSystem.BioCamJoint joint;
	private CueSheetRequester sheetRequester;
	private BioCamSystem.CinematicController cinematicControl;
	private BioCamSystem.PlayerController playerControl;
	private BioCamSystem.Controller autoSearchControl;
	private SafeRequester disableAutoSwitches;
	private BioCamSystem.BioCamAI ai;
	/// <summary>
	/// Static, so it is shared by all BioCams. OnDisable clears it when this camera is the one
	/// stored.
	/// </summary>
	private static BioCam lastAutoSwitchCam;
	/// <summary>
	/// The method-group delegates are cached once in Awake, so the scoring methods avoid allocating
	/// a new delegate for every TestVisibility call.
	/// </summary>
	private Func<Vector3, bool> withinViewportTest;
	private Func<Vector3, bool> withinRotationLimitTest;
	/// <summary>
	/// OnSwitchedTo may fill this while framing, but resets it before returning.
	/// </summary>
	private ObjectVisibility currentObjectVisibility;
	[SerializeField]
	private string[] sceneRoot;
	[SerializeField]
	private ConditionalSceneRequestGroupMB[] conditionalSceneRoots;
	[SerializeField]
	private bool whenEmptyUnloadPrevious;
	/// <summary>
	/// Read only once, in Awake, when the joint is built.
	/// </summary>
	[SerializeField]
	public Vector4 rotationLimit = new Vector4(-45f, 45f, -10f, 10f);
	/// <summary>
	/// Used only in the manual-switch branch of OnSwitchedTo, when neither auto-search nor
	/// setInitialViewLookAtHope applies.
	/// </summary>
	[SerializeField]
	private bool _frameHopeOnManualSwitch = true;
	[SerializeField]
	private float colorVibrance = -1f;
	[SerializeField]
	private float _colorVibranceMobile = -1f;
	/// <summary>
	/// Lazy cache for GetDisplayName. While it is still empty, every call retries the localization
	/// lookup.
	/// </summary>
	private string xmlName = string.Empty;
	
	//--------------------
	//---- PROPERTIES ----
	//--------------------
	public List<SerializableGUID> VisibleBioObjectGuids => _visibleBioObjectGuids;
	public List<SerializableGUID> ExtraBioObjectGuids => _extraBioObjectGuids;
	public List<SerializableGUID> ExcludedBioObjectGuids => _excludedBioObjectGuids;
	public List<SerializableGUID> GamepadExcludedBioObjectGuids => _gamepadExcludedBioObjectGuids;
	public bool ExcludeFromAutoswitch => excludeFromAutoswitch;
	public bool AutoFixExempt => autoFixExempt;
	public BioObject[] VisibleBioObjects => _visibleBioObjects;
	public BioObject[] NonInteractiveBioObjects => _nonInteractiveBioObjects;
	public EnvironmentDataPoint[] VisibleEnvironmentDataPoints { get { return _visibleEnvironmentDataPoints; } set { _visibleEnvironmentDataPoints = value; } }
	public Texture2D ColorCorrectionRamp => colorRamp;
	public float ColorVibrance => colorVibrance;
	/// <summary>
	/// The mobile value is used only when emulation is not physically based and the override is on.
	/// Every other case returns colorVibrance.
	/// </summary>
	public float ActiveColorVibrance =>
		(PlatformVersioningSystemUtil.GetPlatformEmulationMode().ShaderType == ShaderVersion.PhysicallyBased || !_overrideVibranceOnMobile) ? colorVibrance : _colorVibranceMobile;
	public FogSettings FogSettings => fogSettings;
	protected virtual string CameraCueSheetName => "UI_CAMERA";
	protected virtual string CameraMoveStartAudioCue => "UI_Camera_ServoStart";
	protected virtual string CameraMoveStopAudioCue => "UI_Camera_ServoEnd";
	protected virtual string CameraMoveLoopAudioCue => "UI_Camera_Loop";
	protected virtual float MinPitchModifier => 0f;
	protected virtual float MaxPitchModifer => 500f;
	protected virtual float MinVolumeModifier => 0.6f;
	protected virtual float MaxVolumeModifier => 1f;
	public BioCamSystem.BioCamJoint Joint => joint;
	//horizontal/vertical input axes, interacts with user controls:
	public IBioCamInput PlayerInput => playerControl;
	//ai component, optional, allows auto-search
	public BioCamSystem.BioCamAI Ai => ai;
	//used for checking auto-switching range
	public static BioCam LastAutoSwitchCam { get { return lastAutoSwitchCam; } set { lastAutoSwitchCam = value; } }
	public string AudioBusSnapshot { get { return audioBusSnapshot; } set { audioBusSnapshot = value; } }
    public Camera AssignedCamera { get { return assignedCamera; } set { assignedCamera = value; } }

	public string[] SceneRoots => sceneRoot;
	public ConditionalSceneRequestGroupMB[] ConditionalSceneRoots => conditionalSceneRoots;
	public string BackgroundSoundscape { get { return backgroundSoundscape; } set { backgroundSoundscape = value; } }
	public string MusicToPlay { get { return musicToPlay; } set { musicToPlay = value; } }
	public string[] MusicsToPlay { get { return musicsToPlay; } set { musicsToPlay = value; } }
    public ObjectVisibility CurrentObjectVisibility { get { return currentObjectVisibility; } set { currentObjectVisibility = value; } }

	public bool WhenEmptyUnloadPrevious => whenEmptyUnloadPrevious;
	public bool ZoomCapable => _rotationType != RotationType.Fixed;
	/// <summary>
	/// Falls back to this object's own transform when no camera has been assigned.
	/// </summary>
	public Vector3 Position => assignedCamera ? assignedCamera.transform.position : this.transform.position;

	/// <summary>
	/// Picks the same frame that Awake passes to the joint as its limit transform.
	/// </summary>
	private Vector3 ForwardReference => angleLimitsAroundPivot ? pivot.forward : transform.forward;
	private Vector3 RightReference => angleLimitsAroundPivot ? pivot.right : transform.right;

	//---------------------
	//---- INITIALIZATION --
	//---------------------
	public override void OnEnable() {
		//so audio groups work OK:
		base.OnEnable();

		// A camera enabled before the manager exists is not registered here.
		if(BioCamManager.Instance != null) {
			BioCamManager.Instance.RegisterBioCam(this);
		}
	}
	public override void OnDisable() {
		base.OnDisable();
		if(BioCamManager.Instance != null) {
			BioCamManager.Instance.UnregisterBioCam(this);
		}
		// Stops the static auto-switch reference from pointing at a disabled camera.
		if(this == lastAutoSwitchCam) {
			lastAutoSwitchCam = null;
		}
	}
	//---------------------

	public bool IsInVisibleSet(BioObject obj) {
		// A null visible set means no object is in it.
		return VisibleBioObjects != null && CamoArrayUtil.Contains(VisibleBioObjects, obj);
	}
	public Vector2 GetRotationPercentage() {
		return joint.GetRotationPercentage();
	}
	/// <summary>
	/// Order matters here. The delegates and the joint must exist before the controllers that wrap
	/// them, and SetUpAssignedCamera may disable this component. base.Awake runs last, after all
	/// controllers exist.
	/// </summary>
	protected override void Awake() {
		withinViewportTest = WithinCameraViewport;
		withinRotationLimitTest = RoughlyCanSeeWithinRotationLimits;
		
		if(fogSettings == null){
			fogSettings = GetComponent<FogSettings>();
		}

		//placed in Awake() to ensure visibleBioObjects array is properly initialized upon entering
		//play mode even if camera starts disabled...
		joint = new BioCamSystem.BioCamJoint(pivot, angleLimitsAroundPivot ? pivot : transform, rotationLimit);
		
		// Uses the pivot, so the pivot must be assigned before Awake.
		OffsetSphereCollider();
		SetUpAssignedCamera();
		// One loop is shared by the cinematic, manual and auto-search rotaters, so all camera
		// motion drives the same audio cues named by the virtual properties.
		movementLoop = new MovementLoop(0.03f,
			0.01f,
			0.1f,
			CameraCueSheetName,
			CameraMoveLoopAudioCue,
			CameraMoveStartAudioCue,
			CameraMoveStopAudioCue,
			AudioCuePlayer.PlaySpeedMatch.AlwaysContinue,
			MinVolumeModifier,
			0f,
			1f,
			MinPitchModifier,
			MaxPitchModifer,
			0f,
			1f);
		
		BioCamSystem.CinematicController cinematicController = new BioCamSystem.CinematicController(new BioCamSystem.LookAtRotater(joint, movementLoop));
		cinematicControl = cinematicController;
		BioCamSystem.ManualRotater manualRotater;
		// The rotater type and free-axis settings are chosen once, at Awake. A missing settings
		// asset falls back to a default PlayerFreeAxisSettings.
		if(BuildPlatformUtil.IsMobilePlatform()){
			manualRotater = new BioCamSystem.SwipeAndHoldRotater(joint, movementLoop);
		}
		else {
			BioCamSystem.IFreeAxisSettings freeAxisSettings;
			if(InGameOptions.Instance.GamepadMode) {
				freeAxisSettings = (gamepadFreeAxisSettings != null) ? gamepadFreeAxisSettings.Data : new BioCamSystem.PlayerFreeAxisSettings();
			}
			else {
				freeAxisSettings = (keyboardFreeAxisSettings != null) ? keyboardFreeAxisSettings.Data : new BioCamSystem.PlayerFreeAxisSettings();
			}

			BioCamSystem.FreeAxisRotater freeAxisRotater = new BioCamSystem.FreeAxisRotater(joint, movementLoop, freeAxisSettings);
			manualRotater = freeAxisRotater;
		}
		BioCamSystem.PlayerController playerController = new BioCamSystem.PlayerController(manualRotater);
		playerControl = playerController;

		//make ai controller if we have a BioCamAI
		ai = GetComponent<BioCamSystem.BioCamAI>();
		// With a BioCamAI, the AI and Update share one auto-search controller. Otherwise the
		// shared DummyController instance is used and kept disabled.
		if(ai != null){
			BioCamSystem.AutoSearchController controlerOfAutoSearch = new BioCamSystem.AutoSearchController(new BioCamSystem.LookAtRotater(joint, movementLoop), pivot, ai.AutoSearchConfig);
			autoSearchControl = controlerOfAutoSearch;
			ai.RotationController = controlerOfAutoSearch;
			autoSearchControl.Enabled = true;
		}
		else {
			autoSearchControl = BioCamSystem.DummyController.Instance;
			autoSearchControl.Enabled = false;
		}
		
		// Wraps BioCamAutoSwitch.DisableAutoSwitch. OnSwitchedTo requests it and OnSwitchedFrom or
		// OnDestroy releases it.
		disableAutoSwitches = new SafeRequester(BioCamAutoSwitch.DisableAutoSwitch);
		
		base.Awake();
	}
	protected override void Start() {
		base.Start();
		// Runs in Start rather than Awake, after other objects' Awake calls, when linked
		// components can more likely be resolved through their GUIDs.
		HookUpVisibleObjects();
		
		BioCamSystem.Localization.LoadLocalizedNames();
	}
	
	/// <summary>
	/// Unlike the other three lookups, this discards the match index.
	/// </summary>
	public bool ExistsInVisibleObjectsList(int[] guidAsIntArray) {
		int index;
		return SerializableGUID.Exists(_visibleBioObjectGuids, guidAsIntArray, out index);
	}
	public bool ExistsInExtraObjectsList(int[] guidAsIntArray, out int index){
		return SerializableGUID.Exists(_extraBioObjectGuids, guidAsIntArray, out index);
	}
	public bool ExistsInExcludedObjectsList(int[] guidAsIntArray, out int index) {
		return SerializableGUID.Exists(_excludedBioObjectGuids, guidAsIntArray, out index);
	}
	public bool ExistsInGamepadExcludedObjectsList(int[] guidAsIntArray, out int index) {
		return SerializableGUID.Exists(_gamepadExcludedBioObjectGuids, guidAsIntArray, out index);
	}
	
	/// <summary>
	/// Visible objects come from the main list followed by the extra list. The result becomes null
	/// when it is empty, and non-interactive objects come from the gamepad list with exclusions
	/// ignored.
	/// </summary>
	void HookUpVisibleObjects() {
		if(GUID.GlobalGUIDTableIsInitializedAndHasEntries) {
			var linkedObjects = new List<BioObject>();
			
			AddVisibleBioObjects(_visibleBioObjectGuids, linkedObjects);
			AddVisibleBioObjects(_extraBioObjectGuids, linkedObjects);
			
			if(linkedObjects != null && linkedObjects.Count > 0) {
				_visibleBioObjects = new BioObject[linkedObjects.Count];
				linkedObjects.CopyTo(_visibleBioObjects);
			}
			else {
				_visibleBioObjects = null;
			}
			
			var nonInteractiveObjects = new List<BioObject>();
			AddVisibleBioObjects(_gamepadExcludedBioObjectGuids, nonInteractiveObjects, true);
			
			_nonInteractiveBioObjects = new BioObject[nonInteractiveObjects.Count];
			nonInteractiveObjects.CopyTo(_nonInteractiveBioObjects);
		}

		// Also fires when the GUID table was not ready and the array was never built.
		if(_visibleBioObjects == null || _visibleBioObjects.Length < 1) {
			skipVisibleBioObjects = true;
		}
	}
	
	/// <summary>
	/// Each valid GUID is resolved to its BioObject, and invalid or unresolved entries are skipped.
	/// Duplicates are not removed, so a GUID listed in both the main and extra lists is added
	/// twice.
	/// </summary>
	void AddVisibleBioObjects(List<SerializableGUID> guids, List<BioObject> visible, bool ignoreExclusions = false)
	{
		int unused1, unused2;
		if(guids != null && guids.Count > 0) {
			for(var i = 0; i < guids.Count; i++) {
				if(SerializableGUID.IsValid(guids[i])) {
					var linkedBioObject = guids[i].GetLinkedComponent<BioObject>();
					if(linkedBioObject != null) {
						if(ignoreExclusions ||
						   ((!ExistsInExcludedObjectsList(guids[i].GuidAsIntArray, out unused1)) &&
						    (!InGameOptions.Instance.GamepadMode || !ExistsInGamepadExcludedObjectsList(guids[i].GuidAsIntArray, out unused2))))
						{
							visible.Add(linkedBioObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads the camera cue sheet. In gamepad mode it strips gamepad-excluded environment points
	/// from the visible array.
	/// </summary>
	public override void Init() {
		base.Init();
		sheetRequester = new AudioCueSheetRequester(CameraCueSheetName, true);
		if(InGameOptions.Instance.GamepadMode){
			// In gamepad mode, both environment-point arrays must be non-null here.
			var dataPoints = new List<EnvironmentDataPoint>(_visibleEnvironmentDataPoints);
			for(var i = 0; i < _gamepadExcludedEnvironmentDataPoints.Length; i++) {
				// Remove takes out one occurrence per excluded entry.
				if(dataPoints.Contains(_gamepadExcludedEnvironmentDataPoints[i])) {
					dataPoints.Remove(_gamepadExcludedEnvironmentDataPoints[i]);
				}
			}
			_visibleEnvironmentDataPoints = dataPoints.ToArray();
		}
	}

	//-----------------
	//---- MECHANICS --
	//-----------------	
	//we need the visibility sphere collider to be centered around the pivot but editing the center in every scene will
	//not always work all the time, so we do it at runtime if possible
	void OffsetSphereCollider() {
		Vector3 offset = transform.InverseTransformPoint(pivot.position);
		SphereCollider sphereToCenter = GetComponent<SphereCollider>();
		if(sphereToCenter != null) {
			sphereToCenter.center = offset;
		}
	}
	
	/// <summary>
	/// Releasing here balances any request left open if the camera is destroyed while switched to.
	/// </summary>
	protected virtual void OnDestroy() {
		movementLoop.Stop(true);
		
		disableAutoSwitches.Release();
		if(sheetRequester != null){
			sheetRequester.Dispose();
			sheetRequester = null;
		}
	}
	
	//only self rotate (work rotation) while in quickaim/etc
	protected virtual void Update() {
		// Rotation runs only in the 3D world camera state while idle. Cinematic control beats
		// player control, which beats auto-search. The player controller uses
		// TimeManager.CappedRealtimeDeltaTime, the others Time.deltaTime.
		if(NetworkMode.Instance.IsIn3DWorldCameraState() && NetworkMode.Instance.state == NetworkMode.State.IDLE) {
			if(cinematicControl.Enabled){
				cinematicControl.Update(Time.deltaTime);
			}
			else if(playerControl.Enabled) {
				playerControl.Update(TimeManager.CappedRealtimeDeltaTime);
			}
			else if(autoSearchControl.Enabled) {
				autoSearchControl.Update(Time.deltaTime);
			}
		}
		else if(playerControl.Enabled) {
			playerControl.StopRotation();
		}
	}
	/// <summary>
	/// Returns a new list on each call. Static roots are copied as-is, while conditional groups are
	/// merged through AddUniqueRange and null groups are skipped.
	/// </summary>
	public List<string> GetRequestedSceneNames(bool respectProgression) {
		var result = (SceneRoots != null) ?
			new List<string>(SceneRoots) : new List<string>();
		if(conditionalSceneRoots != null) {
			for(var i = 0; i < conditionalSceneRoots.Length; i++) {
				IConditionalSceneRequestGroup request = conditionalSceneRoots[i];
				if(request != null) {
					result.AddUniqueRange(request.GetScenes(respectProgression));
				}
			}
		}
		return result;
	}
	
	public void BeginCinematicRotation(Vector3 worldPosition, float speedRads = 2.0f){
		// The direction is measured from the pivot, not from the camera.
		Vector3 dir = worldPosition - pivot.transform.position;
		BeginCinematicRotationTowardDirection(dir, speedRads);
	}
	public void BeginCinematicRotationTowardDirection(Vector3 direction, float speedRads = 2.0f){
		// Zero or negative speeds and directions within 0.01 of zero are ignored. Speed is
		// converted to degrees, so the default 2 rad/s becomes about 114.6 deg/s.
		if(speedRads > 0f && !MathAux.Approx(direction, Vector3.zero, 0.01f)){
			cinematicControl.Enable(direction, speedRads * Mathf.Rad2Deg);
		}
	}
	
	public override bool CanAccess(bool useInRange) {
		// A locked AI blocks access even when the base check passes.
		return base.CanAccess(useInRange) && (ai == null || !ai.Locked);
	}
	////called when we switch to this camera from one of the inactive types
	public virtual void OnSwitchedTo(bool isManualSwitch){
		// Manual control is switched on here and switched off only by OnSwitchedFrom(true).
		if(_rotationType != RotationType.Fixed){
			playerControl.Enabled = true;
		}

		if(ai != null) {
			// Requested on every switch-to and released in OnSwitchedFrom, so the two calls must
			// stay paired.
			ai.DisableCounter.Request();
		}
		// When auto-search is active, auto-switching is blocked and no initial framing happens.
		bool autoSearchEnabled = (ai != null) && ai.EnableCounter.HasRequests();
		if(autoSearchEnabled) {
			disableAutoSwitches.Request();
		}
		else if(setInitialViewLookAtHope) {
			BioPhone bioPhone = BioCamManager.Instance.BioPhoneComponent;
			if(bioPhone != null){
				ApplyRotationToFramePoint(bioPhone.Position, false);
			}
		}
		else if(isManualSwitch && _frameHopeOnManualSwitch) {
			var actor = Actor.GetPlayer();
			if(actor != null && !actor.WasPartiallyDisabledForVignette()){
				// Scored against the autoswitch blocking layers, with rotation limits tested and
				// linecasts skipped. If turning would reveal more, the view turns toward the chest
				// position.
				currentObjectVisibility = ScoreActorVisibility(actor, RepubliqueCollision.BlockAutoswitchLayers, true, true);
				if(currentObjectVisibility.rotateNeeded){
					ApplyRotationToFrameHope(currentObjectVisibility.target);
				}
			}
			else if(BioCamManager.Instance.bioPhone != null){
				currentObjectVisibility = ScoreTransformVisibility(BioCamManager.Instance.bioPhone.transform, RepubliqueCollision.BlockAutoswitchLayers, true);
				if(currentObjectVisibility.rotateNeeded){
					ApplyRotationToFramePoint(currentObjectVisibility.target, false);
				}
			}
		}

		if(triggerOnView != null) {
			for(var i = 0; i < triggerOnView.Length; ++i) {
				RepubliqueTrigger target = triggerOnView[i];
				if(target != null) {
					target.ExternalTrigger(gameObject);
				}
			}
		}

		//reset visibile actor vars
		currentObjectVisibility.Reset();

		// While a save load is waiting or running, only the session flag is set. The stat is
		// counted only outside cinematic mode.
		if(!_discovered & !_discoveredNoSave) {
			_discoveredNoSave = true;
			if(!WorldStateSaveData.LoadWaitingOrInProgress) {
				_discovered = true;
				ModificationTracker.NotifyChange(this);
				if(!CinematicReader.IsOnCinematicMode()) {
					ProgressionMgr.StatTracker.HandleNewCameraViewed();
				}
			}
		}
	}

	public void TransferDiscoveredStat() {
		// Promotes a session-only discovery to the saved flag and counts the stat if that has not
		// happened yet.
		if(!_discovered & _discoveredNoSave) {
			ModificationTracker.NotifyChange(this);
			_discovered = true;
			if(!CinematicReader.IsOnCinematicMode()) {
				ProgressionMgr.StatTracker.HandleNewCameraViewed();
			}
		}
	}

	//called when we switch away from this camera
	public virtual void OnSwitchedFrom(bool toDifferent){
		// Rotation always stops, but manual control stays enabled when switching back to the same
		// camera.
		playerControl.StopRotation();
		if(toDifferent) {
			playerControl.Enabled = false;
		}
		
		if(ai != null){
			ai.DisableCounter.Release();
		}
		// Balances the request made in OnSwitchedTo.
		disableAutoSwitches.Release();
	}
	
	public void ResetCurrentActorVisibility() {
		currentObjectVisibility.Reset();
	}

	public void SetUpAssignedCamera(){
		if(assignedCamera != null){
			// The Camera component is always left disabled. With no camera found in play mode this
			// BioCam disables itself, which also unregisters it through OnDisable.
			assignedCamera.enabled = false;
		}
		else {
			Camera cam = gameObject.GetComponent<Camera>();
			if(cam != null){
				assignedCamera = cam;
				assignedCamera.enabled = false;
			}
			else {
				if(Application.isPlaying){
					enabled = false;	//if no assignedCamera found, disable this cam
				}
			}
		}
	}

	public void ApplyRotationToFrameHope(Vector3 targetWorldPosition){
		// Always rotates on both axes, even if the point is already on screen.
		ApplyRotationToFramePoint(targetWorldPosition, false);
	}
	/// <summary>
	/// Computes the joint's target angle toward the point, then rotates by the difference from the
	/// current angle. For example, a viewport point of (0.5, 1.2, 5) gives hOk true and vOk false,
	/// so only the vertical axis rotates. A negative z, behind the camera, rotates both axes.
	/// </summary>
	public void ApplyRotationToFramePoint(Vector3 worldPoint, bool onlyOutOfView){
		Vector3 dirToTarget = (worldPoint - pivot.position).normalized;
		Vector2 pivotAngle = joint.GetPivotAngle(dirToTarget);
		
		bool hOk, vOk;
		if(onlyOutOfView){
			//first: are we already within the viewport?
			Vector3 portPoint = assignedCamera.WorldToViewportPoint(worldPoint);
			if(portPoint.z >= 0.0f){
				hOk = portPoint.x > 0.0f && portPoint.x < 1.0f;
				vOk = portPoint.y > 0.0f && portPoint.y < 1.0f;
			}
			else {
				hOk = false;
				vOk = false;
			}
		}
		else {
			hOk = false;
			vOk = false;
		}

		if(!hOk){
			joint.RotateHorizontal(pivotAngle.x - joint.CurrentPivotAngle.x);
		}
		if(!vOk){
			joint.RotateVertical(pivotAngle.y - joint.CurrentPivotAngle.y);
		}
	}

	/// <summary>
	/// A fully visible actor scores 6 + 7 + 3 + 3 = 19 before the close-range bonus. The squared
	/// distance constant is 10 squared, matching the plain distance.
	/// </summary>
	private class VisibilityScores {
		public const int headScore = 6;
		public const int chestScore = 7;
		public const int legScore = 3;
		public const int inViewportBonus = 3;
		public const float maxCloseRangeScoreBonus = 8f;
		public const float maxCloseRangeBonusDistance = 10f;
		public const float maxCloseRangeBonusDistanceSqr = 100f;
	}

	public enum RotationType {
		Fixed,	//no rotation, quickaim
		Free	//free360
	}

	/// <summary>
	/// A value type, so the copy stored in currentObjectVisibility is independent of the one
	/// returned.
	/// </summary>
	public struct ObjectVisibility {
		public Vector3 target;
		public int score;
		public bool rotateNeeded;

		public void Reset() {
			rotateNeeded = false;
			score = 0;
			target = Vector3.zero;
		}
	}

	/// <summary>
	/// A simple wrapper to check base visibility conditions.  Will exclude from the direct viewport check if rotationTest
	/// returns false.  It will then perform a linecast to check for occlusions if necessary.
	/// </summary>
	/// <param name="targetPosition">The position to check for visibility</param>
	/// <param name="rotationTest">A test function to perform extra direct visibility checks</param>
	/// <param name="testedLinecast">A flag which indicates whether we have performed the linecast yet</param>
	/// <param name="linecastClear">A flag which indicates whether we have passed the linecast or not</param>
	/// <returns></returns>
	bool TestVisibility(Vector3 targetPosition, Func<Vector3, bool> rotationTest, ref bool testedLinecast, ref bool linecastClear, int blockingLayers) {
		if(rotationTest(targetPosition)){
			if(!testedLinecast) {	//if we didn't do the pivot-to-target linecast
				linecastClear = !Physics.Linecast(pivot.position, targetPosition, blockingLayers);
				testedLinecast = true;
				return linecastClear;
			}
			else {	//we already did the pivot-to-target linecast
				return linecastClear;
			}
		}

		return false;	
	}
	
	public bool TestIsActorOccluded(Actor targetActor) {
		// Uses the player-sight blocking layers, no rotation test, and real linecasts.
		var visibility = ScoreActorVisibility(targetActor, RepubliqueCollision.BlockPlayerSightLayers, false, false);
		return visibility.score < minVisibilityScoreToSeeActor;
	}

	public bool CanSeeObject(GameObject target, int layer){
		// A positive score means the viewport test and linecast passed, because the bonus is added
		// only to a score that is already positive.
		return target != null ? ScoreTransformVisibility(target.transform, layer, false).score > 0 : false;
	}

	float PixelsToAngleX(float pixels){
		float fov = assignedCamera.fieldOfView;
		// For example, a 60-degree field of view on a screen 1920 pixels wide gives 0.03125
		// degrees per pixel, so 100 pixels equals 3.125 degrees.
		float pixelAnglePercent = fov / Screen.width;
		return pixels * pixelAnglePercent;
	}
	float PixelsToAngleY(float pixels){
		float fov = assignedCamera.fieldOfView;
		// With a 60-degree field of view and a height of 1080, 100 pixels equals about 5.56
		// degrees.
		float pixelAnglePercent = fov / Screen.height;
		return pixels * pixelAnglePercent;
	}
	public RotationType GetRotationType() {
		return _rotationType;
	}

	public string GetDisplayName() {
		if(string.IsNullOrEmpty(xmlName)) {
			// Looked up through this object's GUID, and only while the cache is empty.
			BioCamSystem.Localization.TryFindName(GetComponent<GUID>(), out xmlName);
		}
		return xmlName;
	}
	
	public bool RoughlyCanSeeWithinRotationLimits(Vector3 worldPoint) {
		// Half the field of view is passed as the margin, so a point can count as reachable
		// without being centered.
		return joint.WithinRotationLimit(worldPoint, assignedCamera.fieldOfView * 0.5f);
	}

	public bool WithinCameraViewport(Vector3 worldPoint) {
		return CameraUtils.Viewport.IsWithinViewport(assignedCamera, worldPoint, true);
	}
	
	//a helper for now that should only really be used at runtime
	public ObjectVisibility ScoreActorVisibility(Actor targetActor, int blockingLayers, bool testRotationLimits, bool skipLineOfSight){
		// Scores head, chest and both lower legs in the current viewport. It may score them again
		// within the rotation limits and keep the higher total, then add a close-range bonus. For
		// example, head and chest on screen give 13, while all four reachable by rotating give 19,
		// so rotateNeeded is set with the chest as target. At 5 units, 25/100 = 0.25, and
		// RoundToInt(0.75 × 8) = 6, so the total is 25.
		ProfileHelper.BeginiOSSample("ScoreActorVisibility");
		
		var retval = new ObjectVisibility();	//returned struct, because you cannot have multiple outputs returned from a function
		retval.Reset();

		int bestScore;	//returned by function as score
		bool rotationNeeded;	//set if the best target needs a rotation, else keep false
		Vector3 bestTarget = Vector3.zero;

		if(targetActor != null){
			// Without bone transforms, or without a camera, the score is 0 with no rotation.
			if(targetActor.CanAccessBoneTransforms()){
				if(assignedCamera != null){
	
					bestScore = 0;
		
					Vector3 headPosition = targetActor.GetBoneTransform(HumanBodyBones.Head).position;
					Vector3 chestPosition = targetActor.GetBoneTransform(HumanBodyBones.Chest).position;
					Vector3 rightLegPosition = targetActor.GetBoneTransform(HumanBodyBones.RightLowerLeg).position;
					Vector3 leftLegPosition = targetActor.GetBoneTransform(HumanBodyBones.LeftLowerLeg).position;
					
					// With skipLineOfSight, every point starts as already tested and clear, so no
					// linecast runs.
					bool headTestedLinecast = skipLineOfSight;
					bool headLinecastClear = skipLineOfSight;
					bool chestTestedLinecast = skipLineOfSight;
					bool chestLinecastClear = skipLineOfSight;
					bool rightLegTestedLinecast = skipLineOfSight;
					bool rightLegLinecastClear = skipLineOfSight;
					bool leftLegTestedLinecast = skipLineOfSight;
					bool leftLegLinecastClear = skipLineOfSight;

					//first get the normal visibility score without any rotation consideration
					if(TestVisibility(headPosition, withinViewportTest, ref headTestedLinecast, ref headLinecastClear, blockingLayers)){
						bestScore += VisibilityScores.headScore;
					}
					if(TestVisibility(chestPosition, withinViewportTest, ref chestTestedLinecast, ref chestLinecastClear, blockingLayers)){
						bestScore += VisibilityScores.chestScore;
					}
					if(TestVisibility(rightLegPosition, withinViewportTest, ref rightLegTestedLinecast, ref rightLegLinecastClear, blockingLayers)){
						bestScore += VisibilityScores.legScore;
					}
					if(TestVisibility(leftLegPosition, withinViewportTest, ref leftLegTestedLinecast, ref leftLegLinecastClear, blockingLayers)){
						bestScore += VisibilityScores.legScore;
					}
					
					//if we need to wiggle this camera to find if we can see the in rotation limits, then do so
					if(testRotationLimits){ 

						//helper values to store what's the score if we'd rotate before scoring
						int rotationScore = 0;
						
						if(TestVisibility(headPosition, withinRotationLimitTest, ref headTestedLinecast, ref headLinecastClear, blockingLayers)){
							rotationScore += VisibilityScores.headScore;
						}
						if(TestVisibility(chestPosition, withinRotationLimitTest, ref chestTestedLinecast, ref chestLinecastClear, blockingLayers)){
							rotationScore += VisibilityScores.chestScore;
						}
						if(TestVisibility(rightLegPosition, withinRotationLimitTest, ref rightLegTestedLinecast, ref rightLegLinecastClear, blockingLayers)){
							rotationScore += VisibilityScores.legScore;
						}
						if(TestVisibility(leftLegPosition, withinRotationLimitTest, ref leftLegTestedLinecast, ref leftLegLinecastClear, blockingLayers)){
							rotationScore += VisibilityScores.legScore;
						}
						
						//store this result if it's better
						if(rotationScore > bestScore) {
							rotationNeeded = true;
							bestTarget = chestPosition;
							bestScore = rotationScore;
						}
						else {
							rotationNeeded = false;
						}
					}
					else {
						rotationNeeded = false;
					}

					//the closer the actor is, the more points we give it because it's more likely to be in the way of our puzzle
					if(bestScore > 0){
						// Distance is measured from the camera to the chest, even when the best
						// target came from the viewport pass.
						float sqrDistToActor = Vector3.SqrMagnitude(chestPosition - assignedCamera.transform.position);
						if(sqrDistToActor < VisibilityScores.maxCloseRangeBonusDistanceSqr){
							float min0max1 = sqrDistToActor / VisibilityScores.maxCloseRangeBonusDistanceSqr;
							min0max1 = 1.0f - min0max1;
							bestScore += Mathf.RoundToInt(min0max1 * VisibilityScores.maxCloseRangeScoreBonus);
						}
					}
				}
				else {
					bestScore = 0;
					rotationNeeded = false;
				}
			}
			else {
				bestScore = 0;
				rotationNeeded = false;
			}
		}
		else {
			bestScore = 0;
			rotationNeeded = false;
		}
		
		ProfileHelper.EndiOSSample();
		
		retval.score = bestScore;
		retval.rotateNeeded = rotationNeeded;
		retval.target = bestTarget;
		
		return retval;
	}

	public ObjectVisibility ScoreTransformVisibility(Transform target, int blockingLayers, bool testRotationLimits){
		// Scores a single point at exactly 10 if visible and 0 otherwise, then adds up to 8 for
		// closeness, so a visible transform scores between 10 and 18. At 10 units or more there is
		// no bonus. At 5 units RoundToInt(0.75 × 8) adds 6.
		ProfileHelper.BeginiOSSample("ScoreTransformVisibility");
		
		var retval = new ObjectVisibility();	//returned struct, because you cannot have multiple outputs returned from a function
		retval.Reset();

		int bestScore;	//returned by function as score
		bool rotationNeeded;	//set if the best target needs a rotation, else keep false
		Vector3 bestTarget = Vector3.zero;

		if(target != null){
			if(assignedCamera != null){

				//first, uncheatable check. If we don't have line of sight anyway, we're not gonna see it
				bool unused_is_visible_test = false;
				bool unused_is_behind_test = false;
				if(TestVisibility(target.transform.position, withinViewportTest, ref unused_is_visible_test, ref unused_is_behind_test,
										blockingLayers))
				{
					bestScore = minVisibilityScoreToSeeActor;
				}
				else {
					bestScore = 0;
				}

				//if we need to wiggle this camera to find if we can see the in rotation limits, then do so
				if(testRotationLimits){
					//helper values to store what's the score if we'd rotate before scoring
					int rotationScore;
	
					if(TestVisibility(target.transform.position, withinRotationLimitTest, ref unused_is_visible_test, ref unused_is_behind_test,
									  blockingLayers))
					{
						rotationScore = minVisibilityScoreToSeeActor;
					}
					else {
						rotationScore = 0;
					}
					
					//store this result if it's better
					if(rotationScore > bestScore) {
						rotationNeeded = true;
						bestTarget = target.transform.position;
						bestScore = rotationScore;
					}
					else {
						rotationNeeded = false;
					}
				}
				else {
					rotationNeeded = false;
				}
				
				//the closer the actor is, the more points we give it because it's more likely to be in the way of our puzzle
				if(bestScore > 0) {
					float sqrDistToActor = Vector3.SqrMagnitude(target.transform.position - assignedCamera.transform.position);
					if(sqrDistToActor < VisibilityScores.maxCloseRangeBonusDistanceSqr){
						float min0max1 = sqrDistToActor / VisibilityScores.maxCloseRangeBonusDistanceSqr;
						min0max1 = 1.0f - min0max1;
						bestScore += Mathf.RoundToInt(min0max1 * VisibilityScores.maxCloseRangeScoreBonus);
					}
				}
			}
			else {
				bestScore = 0;
				rotationNeeded = false;
			}
		}
		else {
			bestScore = 0;
			rotationNeeded = false;
		}
		
		ProfileHelper.EndiOSSample();
		
		retval.score = bestScore;
		retval.rotateNeeded = rotationNeeded;
		retval.target = bestTarget;
		return retval;
	}
}
