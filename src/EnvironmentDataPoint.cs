/*
 * Drives a scannable data point in the scene, from its on-screen hack widget through unlocking and
 * scanning to playing its audio and opening its content UI. Start and Init create the widget, fill
 * in default cues and set the lock state, either from an already triggered progression event or
 * from a required ability or season-pass purchase. Clicks that fail are handled in OnClicked. A
 * successful open goes through OpenEnvironmentDataPointUI, which starts the audio sequence, builds
 * the content UI and then marks the point discovered. Update advances a small audio state machine
 * every frame, and the camera-switch handlers keep the widget's out-of-range flag current.
 */
using System;
using UnityEngine;
using PlatformVersioningSystem;

/// <summary>
/// Builds on BaseHack, which supplies hackWidget, loopCuePlayer, the hack cue names and the timing
/// fields this class reads and writes, such as timeLeftInCurrentState, hackStartTime and
/// hackLifetime.
/// </summary>
[DoNotSerializePublic]
public class EnvironmentDataPoint : BaseHack
{
	#region Constants
	/// <summary>
	/// The two cue constants replace the first dialog cue the first time dev commentary is opened.
	/// The event ID records that this has happened; see SwapInDevCommentaryIntro.
	/// </summary>
	private const string    FIRST_TIME_DEVCOM_CUESHEET = "CH1_DEV_COM_POI";
	private const string    FIRST_TIME_DEVCOM_CUE      = "CH1_DEV_Intro";
	private const string    FIRST_TIME_PLAYING_DEV_COM_EVENT_ID = "PlayedFirstDevCom";
	#endregion Constants

	//-------------------------------------------------
	// _episode & _dataType
	//-------------------------------------------------
	#region Editor Data
	[SerializeField] private ProgressionDatabase.EChapter               _episode                            = default;
	public  ProgressionDatabase.EChapter                                episode                             { get { return _episode; } }

	/// <summary>
	/// The data type decides which ability gates scanning, which content UI prefab opens, which
	/// default open and close sounds play, and whether stats and the acquired UI are recorded.
	/// </summary>
	[SerializeField] private DataType                                   _dataType                           = default;
	public  DataType                                                    dataType                            { get { return _dataType; } }
	#endregion

	//-------------------------------------------------
	// scanLocked
	//-------------------------------------------------

	private bool scanLocked;
	/// <summary>
	/// Stored inverted, so the default false for scanLocked means a fresh instance is scannable
	/// until SetInitialLockState decides otherwise.
	/// </summary>
	public bool ScanUnlocked { get { return !scanLocked; } set { scanLocked = !value; } }

	//-------------------------------------------------
	// _isDiscovered
	//-------------------------------------------------
	[SerializeThis] private bool                                        _isDiscovered                   = false;
	/// <summary>
	/// Becomes true in Discover, or in SetScanned when the progression event is already triggered.
	/// Nothing shown here sets it back to false.
	/// </summary>
	public  bool                                                        IsDiscovered                    { get { return _isDiscovered; } }

	//-------------------------------------------------
	// _showAcquiredUI
	//-------------------------------------------------

	[SerializeThis] private bool                                        _showAcquiredUI = false;
	/// <summary>
	/// Set in Discover from the data type, and forced to false when an already discovered point is
	/// opened again.
	/// </summary>
	public  bool                                                        ShowAcquiredUI              { get { return _showAcquiredUI; } }

	//-------------------------------------------------
	// ViewableData
	//-------------------------------------------------
	[SerializeField] private Renderer                                  ViewableData                      = default;
	/// <summary>
	/// This renderer's bounds are used as the point's position when it exists, and the renderer is
	/// hidden in Init.
	/// </summary>
	public  Renderer                                                    ViewableDataRenderer              { get { return ViewableData; } }

	//-------------------------------------------------
	// _openingSFX
	//-------------------------------------------------
	[SerializeField] private string                                     _openingSFX                     = default;
	/// <summary>
	/// Audio plays in this order: opening SFX, the _cooperDialog pair, the _historicalDialog pair,
	/// then closing SFX. Empty SFX names get defaults from SetOpenSFX and SetCloseSFX.
	/// </summary>
	[SerializeField] private string                                     _cooperDialogCueSheet           = default;
	[SerializeField] private string                                     _cooperDialogCue                = default;
	[SerializeField] private string                                     _historicalDialogCueSheet       = default;
	[SerializeField] private string                                     _historicalDialogCue            = default;
	[SerializeField] private string                                     _closingSFX                     = default;

	//-------------------------------------------------
	// _dataPointItemID
	//-------------------------------------------------
	[SerializeField] private string                                     _dataPointItemID                = string.Empty;

	public  string                                                      DataPointItemID                 { get { return _dataPointItemID; } }

	//-------------------------------------------------
	// _visibleInventoryItemID
	//-------------------------------------------------
	[SerializeField] private string                                     _visibleInventoryItemID                   = string.Empty;
	public  string                                                      VisibleInventoryItemID                    { get { return _visibleInventoryItemID; } }

	//-------------------------------------------------
	// Appearance Override Stuff
	//-------------------------------------------------
	#region Appearance Override Data
	[SerializeField] private string                                     _dataPointStringID              = string.Empty;
	/// <summary>
	/// An empty value makes InstantiateUI return null without building any UI. LaunchUpsellUI also
	/// passes it as the analytics identifier.
	/// </summary>
	public  string                                                      DataPointStringID               { get { return _dataPointStringID; } }     //This is the identifier of the CSV string for the actual Data Point content.

	/// <summary>
	/// Passed to the widget's SetOffset once, in Init.
	/// </summary>
	[SerializeField] private Vector2                                    widgetOffsetInPixels            = new Vector2(64, 64);


	[SerializeField] private Color                                      _overrideUndiscoveredColor      = new Color(.95f, .78f, .32f);
	public  Color                                                       OverrideUndiscoveredColor       { get { return _overrideUndiscoveredColor; } }

	[SerializeField] private Color                                      _overrideDiscoveredColor        = new Color(.7f, .7f, .7f);
	public  Color                                                       OverrideDiscoveredColor         { get { return _overrideDiscoveredColor; } }

	[SerializeField] private float                                      _overrideUndiscoveredScale      = 1f;
	public  float                                                       OverrideUndiscoveredScale       { get { return _overrideUndiscoveredScale; } }

	[SerializeField] private float                                      _overrideDiscoveredScale        = 0.5f;
	public  float                                                       OverrideDiscoveredScale         { get { return _overrideDiscoveredScale; } }
	#endregion



	#region Puzzle POI Data
	[SerializeField] private bool                                       _scanOnlyFromPhone              = false;         //Whether the Data Point can only be scanned with the phone, instead of as a two-step hack process from the drone.
	public  bool                                                        ScanOnlyFromPhone               { get { return _scanOnlyFromPhone; } }

	/// <summary>
	/// Tied to the same flag, so phone-only points are also the ones shown with a reticle.
	/// </summary>
	public  bool                                                        UseReticleForScannableIcon      { get { return _scanOnlyFromPhone; } }
	#endregion

	//-------------------------------------------------
	// _progressionEventID
	//-------------------------------------------------
	[SerializeField] private string                                     _progressionEventID             = string.Empty; //The progression event ID on success.

	/// <summary>
	/// Computed only once, in Awake, so moving the object later does not update GetCenter or the
	/// range checks.
	/// </summary>
	private Bounds                                                      _cachedBounds;

	public  Bounds                                                      ViewableDataPointBounds         { get { return _cachedBounds; } }

	//-------------------------

	[SerializeField] private float                                      _maxDistanceFromPhone = 10;

	//-------------------------
	//Audio Control
	//-------------------------

	[SerializeField] private AudioStatus                                _audioStatus                    = AudioStatus.Silent;

	/// <summary>
	/// Kept so OnDestroy can remove the OnUnlock handler that SetInitialLockState_AbilityLocked
	/// added.
	/// </summary>
	private Ability                                                     _associatedAbility;

	/// <summary>
	/// Static, so one subscriber receives thumbnail requests from every data point. InstantiateUI
	/// raises it only when it has a subscriber and the entry has an Image.
	/// </summary>
	public static event UpdateThumbnail                                 OnUpdateThumbnail;

	/// <summary>
	/// For Uncensor points this records whether the Uncensor ability was unlocked, and it picks
	/// Image2 over Image for the thumbnail.
	/// </summary>
	private bool                                                        _uncensorPOI = false;

	/// <summary>
	/// Snapshots of the configured cue taken in Awake, so SwapInDevCommentaryIntro can restore them
	/// after the intro cue has replaced them.
	/// </summary>
	private string                                                      _originalCooperSheet;
	private string                                                      _originalCooperCue;

	private bool                                                        _stayHidden;
	/// <summary>
	/// Only pushes a real change to the widget. The setter reads hackWidget, which exists only
	/// after Init.
	/// </summary>
	public bool StayHidden
	{
		get { return _stayHidden; }

		set
		{
			if (_stayHidden != value)
			{
				_stayHidden = value;
				hackWidget.OverrideDisabled = value;
			}
		}
	}

	/// <summary>
	/// Guards the request in Init so OnDestroy releases cue sheets only when they were requested,
	/// which keeps requests and releases paired.
	/// </summary>
	private bool                                                        _requestedCueSheets             = false;
	/// <summary>
	/// Sleep is blocked during each step of the audio sequence and allowed again in the Finished
	/// state and in OnDestroy.
	/// </summary>
	private SleepBlocker                                                _sleepBlocker;

	/// <summary>
	/// Raised from OnClicked when a phone-only point is clicked while it cannot be scanned.
	/// </summary>
	public static event System.Action                                   OnOmniModeScanFailure;


	#region Unity Functions
	/// <summary>
	/// Captures the original dialog cue before any call to SwapInDevCommentaryIntro can overwrite
	/// it.
	/// </summary>
	void Awake()
	{
		CacheBounds();
		_sleepBlocker = new SleepBlocker();
		_stayHidden = false;

		_originalCooperSheet = _cooperDialogCueSheet;
		_originalCooperCue = _cooperDialogCue;
	}

	/// <summary>
	/// Chooses a source in order: the ViewableData renderer bounds, then this object's collider
	/// bounds, then a 1-unit box at the transform position.
	/// </summary>
	private void CacheBounds()
	{
		Bounds cachedBounds;

		if     (ViewableData != null)    { cachedBounds = ViewableData.bounds;                    }
		else {
			var collider = GetComponent<Collider>();
			if (collider != null)        { cachedBounds = collider.bounds;                        }
			else                         { cachedBounds = new Bounds(transform.position, Vector3.one);  }
		}

		BioObject.FixCollider(gameObject);
		_cachedBounds = cachedBounds;
	}

	/// <summary>
	/// An empty or null event ID returns false, so such points never count as scanned through
	/// progression.
	/// </summary>
	private bool ProgressionIDHasBeenTriggered()
	{
		return     !string.IsNullOrEmpty(_progressionEventID)
		        && GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(_progressionEventID);
	}

	/// <summary>
	/// Only ever moves a point to scanned and never back. Discover calls it on every data point, so
	/// points that share a progression event ID all become discovered together.
	/// </summary>
	private void RefreshScannedState()
	{
		if (ProgressionIDHasBeenTriggered())
		{
			SetScanned();
		}
	}

	private void SetScanned()
	{
		_isDiscovered = true;
		ScanUnlocked = true;
	}

	/// <summary>
	/// When dev commentary icons are turned off in cached options, Init is skipped, so no widget is
	/// created and no cue sheets are requested for that point.
	/// </summary>
	void Start()
	{
		if (   GlobalSingletonWrapper<GlobalAppController>.Instance != null
			&& GlobalSingletonWrapper<GlobalAppController>.Instance.HasCachedGameOptionsSaveData
			&& _dataType == EnvironmentDataPoint.DataType.DevCommentary
			&& !GlobalSingletonWrapper<GlobalAppController>.Instance.CachedGameOptionsSaveData.IsDevCommentaryIconsOn)
		{
			//For dev comms, we don't even spawn the widget if the user has the dev com icons turned off.
			return;
		}

		Init();
	}

	/// <summary>
	/// Creates the widget, fills in empty hack cues with defaults, requests cue sheets once, and
	/// then either marks the point scanned or works out its lock state.
	/// </summary>
	private void Init()
	{
		if( ViewableData != null )
		{
			ViewableData.enabled = false;
		}

		// The widget must exist before the lock setup below runs, because UngateDevCom and
		// StayHidden both use it.
		hackWidget              = UINetworkBar.Instance.GenerateLabel(this);
		hackWidget.SetOffset( widgetOffsetInPixels );

		if (string.IsNullOrEmpty(hackFailCue))
		{
			hackFailCue = defaultFailCue;
		}

		if (string.IsNullOrEmpty(hackSuccessCue))
		{
			hackSuccessCue = "UI_Hack_Computer_Success";
		}

		if (string.IsNullOrEmpty(hackSuccessLoopCue))
		{
			hackSuccessLoopCue = defaultSuccessLoopCue;
		}

		if( !_requestedCueSheets )
		{
			CueSheetManager.RequestCueSheet(hackSoundCueSheet);
			DialogManager.RequestCueSheet(_cooperDialogCueSheet);
			DialogManager.RequestCueSheet(_historicalDialogCueSheet);
			_requestedCueSheets = true;
		}

		// A point whose event has already triggered skips SetInitialLockState, so it never
		// subscribes to ability unlocks or purchase callbacks.
		if( ProgressionIDHasBeenTriggered() )
		{
			SetScanned();
		}
		else
		{
			SetInitialLockState();
		}

		if (hackWidget != null)
		{
			hackWidget.OnClicked += OnClicked;
		}
	}

	/// <summary>
	/// The order of the checks matters. Uncensor and FakePOI are also matched by IsGeneralPOI, so
	/// the Uncensor branch has to come before it to take effect.
	/// </summary>
	private void SetInitialLockState()
	{
		if (IsComputerMonitorPOI())
		{
			SetInitialLockState_AbilityLocked(AbilityType.Read);
		}
		else if (_dataType == DataType.Voice)
		{
			SetInitialLockState_AbilityLocked(AbilityType.Wiretap);
		}
		else if (_dataType == DataType.DevCommentary)
		{
			IsGatedByInAppPurchase();
			if (scanLocked)
			{
				PlatformIndependentStoreManager.RegisterSeasonPassPurchasedCallback(UngateDevCom);
			}
		}
		else if (_dataType == DataType.Uncensor)
		{
			// Uncensor points are always scannable. The ability's state only goes into
			// _uncensorPOI, which chooses between the censored and uncensored thumbnail.
			SetInitialLockState_AbilityLocked(AbilityType.Uncensor);
			_uncensorPOI = ScanUnlocked;
			ScanUnlocked = true;
		}
		else if (IsGeneralPOI())
		{
			SetInitialLockState_AbilityLocked(AbilityType.Scan);
		}
		else
		{
			// Any type that none of the branches above matches is left unlocked.
			scanLocked = false;
		}
	}

	/// <summary>
	/// If AbilityManager has no instance, the lock state stays as it was. While the ability is
	/// locked, OnAbilityUnlock is subscribed so the point unlocks later.
	/// </summary>
	private void SetInitialLockState_AbilityLocked(AbilityType abilityType)
	{
		var abilityMgr = AbilityManager.Instance;
		if (abilityMgr      != null) 
		{
			_associatedAbility = abilityMgr.GetAbility(abilityType);
			ScanUnlocked       = _associatedAbility.Unlocked;
			if (scanLocked) 
			{
				_associatedAbility.OnUnlock += OnAbilityUnlock;
			}
		}
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable, so a disabled point stops receiving camera updates.
	/// </summary>
	void OnEnable()
	{
		BioCamManager.OnCameraSwitch += OnCameraSwitch;
		SecurityScreens.OnBeastMenuExit += OnBeastExit;
	}

	void OnDisable()
	{
		BioCamManager.OnCameraSwitch -= OnCameraSwitch;
		SecurityScreens.OnBeastMenuExit -= OnBeastExit;
	}

	/// <summary>
	/// After save data is restored, re-checks the progression event so that loaded points show as
	/// scanned.
	/// </summary>
	private void OnDeserialized()
	{
		RefreshScannedState();
	}

	void OnCameraSwitch(BioCam previous, BioCam active)
	{
		UpdateActiveCamera(active);
	}

	void OnBeastExit()
	{
		if (BioCamManager.Instance != null)
		{
			UpdateActiveCamera(BioCamManager.Instance.ActiveBioCam);
		}
	}

	/// <summary>
	/// In phone view the point is in range when it is within _maxDistanceFromPhone of the main
	/// camera and nothing on the blocking layers lies between them. Otherwise it must be in the
	/// active camera's visible list. With no active camera and no phone, it is out of range.
	/// </summary>
	void UpdateActiveCamera(BioCam active)
	{
		bool isInRange             = false;

		if (BioCamManager.Instance.UsingCameraPhone) {
			var distanceCalc = BioCamManager.Instance.MainCamera.transform.position;
			// Compares squared values to avoid a square root. With the default 10, a point 8 units
			// away gives 64 < 100, so the linecast decides the result.
			if (Vector3.SqrMagnitude(GetCenter() - distanceCalc) < MathAux.Square(_maxDistanceFromPhone)) {
				isInRange = !Physics.Linecast(distanceCalc, GetCenter(), RepubliqueCollision.BlockPlayerSightLayers);
			}
		} else if (active != null) {
			isInRange = CamoArrayUtil.Contains(active.VisibleEnvironmentDataPoints, this);
		}

		if (hackWidget != null)
		{
			hackWidget.IsOutOfRange = !isInRange;
		}
	}

	public Vector3 GetCenter()
	{
		return ViewableDataPointBounds.center;
	}

	/// <summary>
	/// Stops any audio, allows sleep again, releases the cue sheets requested in Init, and removes
	/// every callback this point registered.
	/// </summary>
	void OnDestroy()
	{
		StopPOIAudio();
		_sleepBlocker.AllowSleep();
		if( _requestedCueSheets )
		{
			CueSheetManager.ReleaseCueSheet(hackSoundCueSheet);
			DialogManager.ReleaseCueSheet(_cooperDialogCueSheet);
			DialogManager.ReleaseCueSheet(_historicalDialogCueSheet);
		}

		// Unregistering happens unconditionally, even for points that never registered.
		PlatformIndependentStoreManager.UnregisterSeasonPassPurchasedCallback(UngateDevCom);
		if (hackWidget != null)
		{
			hackWidget.OnClicked -= OnClicked;
		}

		if (_associatedAbility != null)
		{
			_associatedAbility.OnUnlock -= OnAbilityUnlock;
		}

	}

	/// <summary>
	/// Logs an error for an invalid progression event ID and for item IDs that are set but not
	/// recognized. Empty item IDs are not checked.
	/// </summary>
	private void ValidateProperties()
	{
		if (!ProgressionDatabase.Instance.ValidateEventID(_progressionEventID))
		{
			Debug.LogError(string.Format("[ScannablePOI] ValidateParameters - '{0}' has invalid Progression Event ID: '" + _progressionEventID + "'.", name), this);
		}

		if( !string.IsNullOrEmpty(_dataPointItemID) && !ItemDatabase.Instance.ValidateBaseItem(_dataPointItemID) )
		{
			Debug.LogError("[ScannablePOI] ValidateParameters - Data Point Item '" + _dataPointItemID + "' is non-null and non-empty indicating that it should be valid but is invalid / unrecognized.", this);
		}

		if( !string.IsNullOrEmpty(_visibleInventoryItemID) && !ItemDatabase.Instance.ValidateBaseItem(_visibleInventoryItemID) )
		{
			Debug.LogError("[ScannablePOI] ValidateParameters - Data Point Item '" + _visibleInventoryItemID + "' is non-null and non-empty indicating that it should be valid but is invalid / unrecognized.", this);
		}


	}
	#endregion

	/// <summary>
	/// Requires the point to be unlocked and the player to be in the matching control state:
	/// PhoneView for phone-only points and Network for all others.
	/// </summary>
	public bool IsScannableNow()
	{
		return ScanUnlocked && (_scanOnlyFromPhone ? NetworkMode.GetUserControlState() == NetworkMode.UserControlState.PhoneView : NetworkMode.GetUserControlState() == NetworkMode.UserControlState.Network);
	}

	/// <summary>
	/// buttonPressed is what the StartupSFX state in Update reads to advance or abort the hack.
	/// Touch-and-hold is turned on only outside phone view.
	/// </summary>
	public void Pressed(bool pressed)
	{
		if (pressed)
		{
			buttonPressed = true;

			if (NetworkMode.GetUserControlState() != NetworkMode.UserControlState.PhoneView && AbcController.Instance != null)
			{
				AbcController.Instance.SetGUITouchAndHoldActive(true);
			}
			buttonPressRegisteredAsHold = true;
		}
		else
		{
			if (buttonPressed)
			{
				if (AbcController.Instance != null)
				{
					AbcController.Instance.SetGUITouchAndHoldActive(false);
				}
				buttonPressed = false;
			}

			buttonPressRegisteredAsHold = false;
		}
	}

	/// <summary>
	/// The normal sequence is OpenSFX, FirstDialog, SecondDialog, ClosingSFX, Finished and back to
	/// Silent. StartupSFX covers the hold-to-hack phase that PlayStartUp begins.
	/// </summary>
	enum AudioStatus { Silent, OpenSFX, FirstDialog, SecondDialog, Finished, ClosingSFX, StartupSFX }
	/// <summary>
	/// Each audio step waits until loopCuePlayer is null or finished, then starts the next one. A
	/// null player therefore moves the sequence on at the next frame.
	/// </summary>
	void Update()
	{
		switch (_audioStatus)
		{
			case AudioStatus.Silent:
			{
				// In gamepad mode an idle point whose widget is the active one is held in a reset
				// state every frame, with the timer cleared and the widget shown as SCAN_READY.
				if (InGameOptions.Instance.GamepadMode && hackWidget != null && UIHackWidget.ActiveHackWidget == hackWidget)
				{
					hackLifetime = originalHackLifeTime;
					timeLeftInCurrentState = float.PositiveInfinity;
					StopHackLoop();
					hackWidget.UpdateProgress(0);
					hackWidget.Transition(UIHackWidget.WidgetState.SCAN_READY);
				}
			}
			break;

			// While the player holds the button, the start timer counts down. Reaching zero moves
			// the widget to SCAN_START.
			case AudioStatus.StartupSFX:
			{
				if (CanActivate())
				{
					if (timeLeftInCurrentState > 0)
					{
						if (buttonPressed)
						{
							UpdateProgressTimer(TimeManager.RealtimeDeltaTime, hackStartTime, false);
						}
						else
						{
							//This is a little ugly, but aborting needs to take some time
							if (timeLeftInCurrentState < hackStartTime)
							{
								// After release, a partly counted timer is fed a negative delta of
								// three times the frame time until it is back at hackStartTime or
								// above. Only then does the else branch reset the widget.
								UpdateProgressTimer(TimeManager.RealtimeDeltaTime * -3, hackStartTime, false);
							}
							else
							{
								// Restores the hack lifetime, plays the fail sound and returns to
								// Silent, so the point can be started again.
								hackLifetime = originalHackLifeTime;
								timeLeftInCurrentState = float.PositiveInfinity;
								StopHackLoop();
								PlayFailSound();
								hackWidget.Transition(UIHackWidget.WidgetState.SCAN_READY);
								if (hackWidget != null)
								{
									hackWidget.UpdateProgress(0);
								}
								_audioStatus = AudioStatus.Silent;
								hackWidget.UpdateTimer(0);
							}
						}
					}
					else
					{
						StopHackLoop();
						hackWidget.Transition(UIHackWidget.WidgetState.SCAN_START);
					}
				}
				else
				{
					// If the hack can no longer be activated, jumping to Finished stops the audio
					// and allows sleep on the next frame.
					_audioStatus = AudioStatus.Finished;
				}
			}
			break;

			case AudioStatus.OpenSFX:
			{
				//Wait for the SFX to finish
				if (loopCuePlayer == null  || loopCuePlayer.IsFinishedOrStopped())
				{
					// Sleep is blocked again at each step, so it stays blocked for the whole
					// sequence.
					PlayFirstDialog();

					_sleepBlocker.BlockSleep();
				}
			}
			break;

			case AudioStatus.FirstDialog:
			{
				//Wait for the First Dialog to finish
				if ( loopCuePlayer == null || loopCuePlayer.IsFinishedOrStopped() )
				{
					PlaySecondDialog();

					_sleepBlocker.BlockSleep();
				}
			}
			break;

			case AudioStatus.SecondDialog:
			{
				//Wait for the Second Dialog to finish
				if (loopCuePlayer == null || loopCuePlayer.IsFinishedOrStopped())
				{
					PlayClosingSFX();

					_sleepBlocker.BlockSleep();
				}
			}
			break;

			case AudioStatus.ClosingSFX:
			{
				//Wait for the SFX to Finish
				if (loopCuePlayer == null || loopCuePlayer.IsFinishedOrStopped())
				{
					_audioStatus = AudioStatus.Finished;
				}
			}
			break;

			// Stops any remaining cue and allows sleep, returning to Silent so a later open can
			// start a fresh sequence.
			case AudioStatus.Finished:
			{
				StopPOIAudio();
				_sleepBlocker.AllowSleep();

				_audioStatus = AudioStatus.Silent;
			}
			break;
		}
	}

	/// <summary>
	/// The intro swap runs before the opening SFX so the swapped dialog cue is in place when
	/// FirstDialog starts. The UI is built before Discover, so the first open shows the content
	/// while the point is being marked discovered.
	/// </summary>
	public GameObject OpenEnvironmentDataPointUI()
	{
		if( dataType == DataType.DevCommentary )
		{
			SwapInDevCommentaryIntro();
		}

		PlayOpeningSFX();

		var type = InstantiateUI();

		// Discovery runs only on the first open. Later opens only clear the acquired-UI flag.
		if( !_isDiscovered )
		{
			ModificationTracker.NotifyChange( this );

			Discover();
		}
		else
		{
			// We typically don't want to show the acquired UI if its already found.
			_showAcquiredUI = false;
		}

		return type;
	}

	private void Discover()
	{
		_isDiscovered = true;
		// Tutorial posters, dev commentary, fake points, NoStats points and all MBO types never
		// show the acquired UI.
		_showAcquiredUI = dataType != EnvironmentDataPoint.DataType.TutPoster && dataType != EnvironmentDataPoint.DataType.DevCommentary
		                  && dataType != EnvironmentDataPoint.DataType.FakePOI && dataType != EnvironmentDataPoint.DataType.NoStats && !IsMBOnline();

		if( !string.IsNullOrEmpty(_progressionEventID) && !GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(_progressionEventID) )
		{
		}

		// so this is really the ideal place to dirty them because we know the state is saved.
		EnvironmentDataPoint[] envDataPoints = FindObjectsOfType( typeof(EnvironmentDataPoint) ) as EnvironmentDataPoint[];
		if( envDataPoints != null )
		{
			// The progression event set above is what makes other points with the same event ID
			// pass RefreshScannedState.
			for( int pointIndex = 0; pointIndex < envDataPoints.Length; ++pointIndex )
			{
				envDataPoints[pointIndex].RefreshScannedState();
			}
		}

		// Stats are skipped for NoStats and MBO types, the same types that never show the acquired
		// UI.
		if (dataType != EnvironmentDataPoint.DataType.NoStats && !IsMBOnline())
		{
			ProgressionMgr.StatTracker.OnPOIScanned(this);
		}

		// Both the data item and the visible inventory item are granted. Empty IDs are skipped
		// inside GrantItem.
		GrantItem( _dataPointItemID );

		GrantItem( _visibleInventoryItemID );
	}

	//-------------------------------------------------
	// dev commentary intro
	//-------------------------------------------------
	private void SwapInDevCommentaryIntro()
	{
		// The event is triggered the first time regardless of the outcome, so the intro cue gets
		// only one chance, on mobile and while IsCooperAvailable is true. Every other case
		// restores the original cue.
		if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(FIRST_TIME_PLAYING_DEV_COM_EVENT_ID))
		{
			GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(FIRST_TIME_PLAYING_DEV_COM_EVENT_ID);

			if (IsCooperAvailable() && BuildPlatformUtil.IsMobilePlatform())
			{
				_cooperDialogCue = FIRST_TIME_DEVCOM_CUE;
				_cooperDialogCueSheet = FIRST_TIME_DEVCOM_CUESHEET;
			}
			else
			{
				_cooperDialogCue = _originalCooperCue;
				_cooperDialogCueSheet = _originalCooperSheet;
			}
		}
		else
		{
			_cooperDialogCue = _originalCooperCue;
			_cooperDialogCueSheet = _originalCooperSheet;
        }
	}

	/// <summary>
	/// Does nothing for an empty ID or when the item database cannot build an instance.
	/// </summary>
	private void GrantItem( string itemId )
	{
		BaseItemInstance item;

		if( !string.IsNullOrEmpty( itemId ) && ItemDatabase.Instance.ConstructBaseItemInstance( null, itemId, out item, false ) )
		{
			if( GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory.AddItem(item) )
			{
			}
		}
	}

	/// <summary>
	/// The hack loop sound plays only when the start time exceeds 0.1 seconds. The timer is then
	/// loaded with hackStartTime for the StartupSFX state to count down.
	/// </summary>
	public void PlayStartUp()
	{
		hackWidget.Transition(UIHackWidget.WidgetState.SCAN_PRESTART);

		if( hackStartTime > 0.1f)
		{
			PlayHackLoop();
		}
		
		timeLeftInCurrentState = hackStartTime;
		_audioStatus = AudioStatus.StartupSFX;
	}

	/// <summary>
	/// Fills in the default opening SFX, then reuses the existing cue player when there is one
	/// instead of creating a new one.
	/// </summary>
	public void PlayOpeningSFX()
	{
		StopPOIAudio();

		SetOpenSFX();

		if (!string.IsNullOrEmpty(_openingSFX))
		{
			if (loopCuePlayer != null)
			{
				loopCuePlayer.RestartNewCue(_openingSFX);
			}
			else
			{
				loopCuePlayer = AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, _openingSFX, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
			}
		}

		if (loopCuePlayer != null)
		{
			loopCuePlayer.Hold();
		}

		_audioStatus = AudioStatus.OpenSFX;
	}

	/// <summary>
	/// Called from the OpenSFX state once the opening sound has ended.
	/// </summary>
	public void PlayFirstDialog()
	{
		PlayDialog(_cooperDialogCueSheet, _cooperDialogCue);
		_audioStatus = AudioStatus.FirstDialog;
	}

	/// <summary>
	/// Returns false once the progression event "Cooper_AFK" has triggered. PlayDialog and
	/// SwapInDevCommentaryIntro check this.
	/// </summary>
	private bool IsCooperAvailable()
	{
		return !GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("Cooper_AFK");
	}

	private void PlaySecondDialog()
	{
		PlayDialog(_historicalDialogCueSheet, _historicalDialogCue);
		_audioStatus = AudioStatus.SecondDialog;
	}

	/// <summary>
	/// When IsCooperAvailable is false and the sheet is a Cooper dialog sheet, nothing plays and
	/// the player is set to null, so Update skips straight to the next step.
	/// </summary>
	private void PlayDialog( string cueSheet, string cueName )
	{
		StopPOIAudio();

		if( IsCooperAvailable() || !DialogCueSheetNames.IsCooperDialog(cueSheet) )
		{
			// Dialog goes through the camera's voice when one exists. Otherwise it plays
			// positionally at this object.
			var voice = BioCamManager.Instance.CameraVoice;
			if( voice != null )
			{
				loopCuePlayer = voice.PlayDialog( cueSheet, cueName, true );
			}
			else
			{
				loopCuePlayer = DialogManager.PlayDialog( cueSheet, cueName, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue );
			}

			if( loopCuePlayer != null )
			{
				loopCuePlayer.Hold();
			}
		}
		else
		{
			loopCuePlayer = null;
		}
	}

	/// <summary>
	/// Stops whatever is playing first. If the closing SFX name were empty, the player would stay
	/// null after the stop and the ClosingSFX state would end on the next frame.
	/// </summary>
	private void PlayClosingSFX()
	{
		StopPOIAudio();

		SetCloseSFX();

		if (!string.IsNullOrEmpty(_closingSFX))
		{
			loopCuePlayer = AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, _closingSFX, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		}
		if (loopCuePlayer != null)
		{
			loopCuePlayer.Hold();
		}

		_audioStatus = AudioStatus.ClosingSFX;
	}

	/// <summary>
	/// Skips any remaining dialog by going straight to the closing sound, which Update then waits
	/// for before Finished.
	/// </summary>
	public void StopDialogOnExit()
	{
		if(_audioStatus != AudioStatus.Silent)
		{
			PlayClosingSFX();
		}
	}

	private void StopPOIAudio()
	{
		AudioCuePlayer.StopAndRelease(ref loopCuePlayer);
	}

	/// <summary>
	/// Only fills in a default when the field is empty. The chosen name is written back to the
	/// field, so later calls keep it.
	/// </summary>
	private void SetOpenSFX()
	{
		if( string.IsNullOrEmpty(_openingSFX) )
		{
			if (IsComputerMonitorPOI())
			{
				_openingSFX = "UI_POI_ComputerStart";
			}
			else if (_dataType == DataType.Voice)
			{
				_openingSFX = "UI_VoicemailStart";
			}
			else
			{
				_openingSFX = "UI_POI_PlaybackStart";
			}
		}
	}

	private void SetCloseSFX()
	{
		if(string.IsNullOrEmpty(_closingSFX))
		{
			if (IsComputerMonitorPOI())
			{
				_closingSFX = "UI_POI_ComputerStop";
			}
			else if (_dataType == DataType.Voice)
			{
				_closingSFX = "UI_VoicemailStop";
			}
			else
			{
				_closingSFX = "UI_POI_PlaybackStop";
			}
		}
	}

	/// <summary>
	/// Removes itself from the purchase callback right away, so a later purchase notification does
	/// not run it again.
	/// </summary>
	private void UngateDevCom()
	{
		PlatformIndependentStoreManager.UnregisterSeasonPassPurchasedCallback(UngateDevCom);
		ScanUnlocked = true;
		hackWidget.Transition(UIHackWidget.WidgetState.SCAN_READY);
	}

	/// <summary>
	/// Unlocks only when the ability matches this point's type. An Uncensor unlock changes only
	/// _uncensorPOI, because Uncensor points are already scannable.
	/// </summary>
	private void OnAbilityUnlock( Ability abilityUnlocked ) 
	{ 
		if (abilityUnlocked.AbilityType == AbilityType.Read && IsComputerMonitorPOI())
		{
			ScanUnlocked = true;
		}
		else if (abilityUnlocked.AbilityType == AbilityType.Wiretap && _dataType == DataType.Voice)
		{
			ScanUnlocked = true;
		}
		else if (abilityUnlocked.AbilityType == AbilityType.DevAudio && _dataType == DataType.DevCommentary)
		{
			ScanUnlocked = true;
		}
		else if ( abilityUnlocked.AbilityType == AbilityType.Scan && IsGeneralPOI() )
		{
			ScanUnlocked = true;
		}

		if (abilityUnlocked.AbilityType == AbilityType.Uncensor && _dataType == DataType.Uncensor)
		{
			_uncensorPOI = true;
		}
	}

	/// <summary>
	/// Handles only clicks that cannot scan, playing the fail cue. Phone-only points also signal
	/// the failure, and purchase-gated points open the upsell screen.
	/// </summary>
	void OnClicked()
	{
		if (!IsScannableNow())
		{
			AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, AbilityLockedScanFailCueName, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue );

			if (ScanOnlyFromPhone)
			{
				if (NetworkMode.IsCorrupt())
				{
					CorruptOMNIPostEffectManager.AttemptAddNegativeFeedbackSpike();
				}

				if( OnOmniModeScanFailure != null )
				{
					OnOmniModeScanFailure();
				}
			}
			else if (IsGatedByInAppPurchase())
			{
				LaunchUpsellUI();
			}
		}
	}

	public const string AbilityLockedScanFailCueName = "UI_Hack_Fail";

	/// <summary>
	/// The upsell screen is tagged with this point's string ID when both the screen object and its
	/// component exist.
	/// </summary>
	private void LaunchUpsellUI()
	{
		var typeObject = UINetworkBar.Instance.InstantiateEnvDataUI( UINetworkBar.EnvDataUI.DEVCOMUPSELL );

		if( typeObject != null )
		{
			var upsellScreen = typeObject.GetComponent<UIInGameUpsellScreen>();
			if( upsellScreen != null )
			{
                upsellScreen.ThirdTierAnalyticsIdentifier = DataPointStringID;
			}
		}
	}

	/// <summary>
	/// Gating applies only to dev commentary on mobile platforms while the season pass has not been
	/// bought.
	/// </summary>
	private bool IsGatedByInAppPurchase()
	{
		return BuildPlatformUtil.IsMobilePlatform() && _dataType == DataType.DevCommentary && !PlatformIndependentStoreManager.SeasonPassIsPurchased;
	}

	/// <summary>
	/// Returns null when the string ID is empty, the string database is missing or the entry is not
	/// found. Otherwise it builds the UI that matches the data type, sends the thumbnail request,
	/// and populates the string entry.
	/// </summary>
	GameObject InstantiateUI()
	{
		if (!string.IsNullOrEmpty(_dataPointStringID))
		{
			if (EnvDataStringDatabase.Instance != null)
			{
				var envDataString = EnvDataStringDatabase.Instance.GetEnvDataString(_dataPointStringID);

				if (envDataString != null)
				{
					GameObject type;
					if (_dataType == DataType.Email)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.EMAIL);
					}
					else if (_dataType == DataType.ImageMonitor)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.IMAGEMONITOR);
					}
					else if (_dataType == DataType.HoustonData)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.HOUSTONDATA);
					}
					else if (_dataType == DataType.PassportMonitor)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.PASSPORTMONITOR);
					}
					else if (_dataType == DataType.Newspaper)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS);
					}
					else if (_dataType == DataType.Newspaper2)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS2);
					}
					else if (_dataType == DataType.Newspaper3)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS3);
					}
					else if (_dataType == DataType.Newspaper4)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS4);
					}
					else if (_dataType == DataType.Newspaper5)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS5);
					}
					else if (_dataType == DataType.Newspaper6)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS6);
					}
					else if (_dataType == DataType.Newspaper7)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS7);
					}
					else if (_dataType == DataType.Newspaper8)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS8);
					}
					else if (_dataType == DataType.Newspaper9)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS9);
					}
					else if (_dataType == DataType.Newspaper10)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS10);
					}
					else if (_dataType == DataType.Newspaper11)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS11);
					}
					else if (_dataType == DataType.Newspaper12)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS12);
					}
					else if (_dataType == DataType.Newspaper13)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWS13);
					}
					else if (_dataType == DataType.Letter)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.LETTER);
					}
					else if (_dataType == DataType.NewsClip1)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWSCLIP1);
					}
					else if (_dataType == DataType.NewsClip2)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWSCLIP2);
					}
					else if (_dataType == DataType.NewsClip3)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWSCLIP3);
					}
					else if (_dataType == DataType.NewsClip4)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.NEWSCLIP4);
					}
					else if (_dataType == DataType.TSAMonitor)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.TSAMONITOR);
					}
					else if (_dataType == DataType.EvilCamMonitor)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.EVILCAMMONITOR);
					}
					else if (_dataType == DataType.TutPoster)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.TUTPOSTER);
					}
					else if (_dataType == DataType.DevCommentary)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.DEVCOMMENTARY);
					}
					else if (_dataType == DataType.Default
							|| _dataType == DataType.Enhance
							|| _dataType == DataType.FakePOI
					        || _dataType == DataType.Uncensor
					        || _dataType == DataType.NoStats)
					{
						// Five types share the ENHANCE layout.
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.ENHANCE);
					}
					else if (_dataType == DataType.General_4x3)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.GENERAL_4X3);
					}
					else if (_dataType == DataType.VacancyNotice)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.VACANCYNOTICE);
					}
					else if (_dataType == DataType.StickNote)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.STICKYNOTE);
					}
					else if (_dataType == DataType.Voice || _dataType == DataType.MattieVoicemail)

					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.VOICEMAIL);
					}
					else if (_dataType == DataType.MBO_Part_1)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_1);
					}
					else if (_dataType == DataType.MBO_Part_2_contagion)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_2_contagion);
					}
					else if (_dataType == DataType.MBO_Part_2_contraband)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_2_contraband);
					}
					else if (_dataType == DataType.MBO_Part_2_criticism)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_2_criticism);
					}
					else if (_dataType == DataType.MBO_Part_3_contagion)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_3_contagion);
					}
					else if (_dataType == DataType.MBO_Part_3_contraband)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_3_contraband);
					}
					else if (_dataType == DataType.MBO_Part_3_criticism)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_3_criticism);
					}
					else if (_dataType == DataType.MBO_Part_4)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.MBOnline_Part_4);
					}
					else if (_dataType == DataType.Photo)
					{
						type = UINetworkBar.Instance.InstantiateEnvDataUI(UINetworkBar.EnvDataUI.PHOTO);
					}
					else
					{
						// Types with no mapped layout still get the thumbnail request and the
						// populate call below, but return null.
						type = null;
					}

					if (!string.IsNullOrEmpty(envDataString.Image) && OnUpdateThumbnail != null)
					{
						var isCore = string.IsNullOrEmpty(envDataString.ResourceAssetBundle);
						// An empty ResourceAssetBundle marks a core asset and keeps Chapter2. A
						// name that is not a Products member is logged and also falls back to
						// Chapter2.
						Products resourceProduct = Products.Chapter2;

						if( !isCore )
						{
							if( Enum.IsDefined( typeof(Products), envDataString.ResourceAssetBundle) )
							{
								resourceProduct = (Products)Enum.Parse(typeof(Products), envDataString.ResourceAssetBundle);
							}
							else
							{
								Debug.LogError("Could not parse \"" + envDataString.ResourceAssetBundle + "\" as an enum");
							}
						}
						
						// An uncensored POI uses Image2 only when that field is set, and otherwise
						// falls back to Image.
						if( _uncensorPOI && !string.IsNullOrEmpty(envDataString.Image2) )
						{
							OnUpdateThumbnail( envDataString.Image2, resourceProduct, isCore );
						}
						else
						{
							OnUpdateThumbnail( envDataString.Image, resourceProduct, isCore );
						}
					}
						
					EnvDataStringDatabase.Instance.PopulateEnvDataString(envDataString);

					return type;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Unity stores this serialized enum field as its integer value. New members are added at the
	/// end, because inserting one earlier would shift the type of every saved data point after it.
	/// </summary>
	public enum DataType
	{
		Default,
		Email,
		Voice,
		Newspaper,
		Letter,
		Enhance,
		ImageMonitor,
		NewsClip1,
		NewsClip2,
		TSAMonitor,
		EvilCamMonitor,
		TutPoster,
		Newspaper2,
		Newspaper3,
		DevCommentary,
		PassportMonitor,
		General_4x3,
		VacancyNotice,
		StickNote,
		Newspaper4,
		Newspaper5,
		FakePOI,
		Newspaper6,
		Newspaper7,
		Newspaper8,
		Newspaper9,
		Newspaper10,
		NewsClip3,
		Uncensor,
		NoStats,
		Newspaper11,
		Newspaper12,
		Newspaper13,
		NewsClip4,
		HoustonData,
		MattieVoicemail,		//OUTLIER CASE! used by Mattie's Voicemail
		MBO_Part_1,
		MBO_Part_2_contraband,
		MBO_Part_2_criticism,
		MBO_Part_2_contagion,
		MBO_Part_3_contraband,
		MBO_Part_3_criticism,
		MBO_Part_3_contagion,
		MBO_Part_4,
		Photo,
	}

	/// <summary>
	/// These types need the Read ability and get the computer-style default sounds.
	/// </summary>
	bool IsComputerMonitorPOI()
	{
		return _dataType == DataType.Email
				|| _dataType == DataType.ImageMonitor
				|| _dataType == DataType.TSAMonitor
				|| _dataType == DataType.EvilCamMonitor
				|| _dataType == DataType.PassportMonitor
		        || _dataType == DataType.HoustonData;
	}

	/// <summary>
	/// MBO types skip stats and the acquired UI. They also count as general points for the Scan
	/// ability.
	/// </summary>
	bool IsMBOnline()
	{
		return     _dataType == DataType.MBO_Part_1
				|| _dataType == DataType.MBO_Part_2_contagion
				|| _dataType == DataType.MBO_Part_2_contraband
				|| _dataType == DataType.MBO_Part_2_criticism
				|| _dataType == DataType.MBO_Part_3_contagion
				|| _dataType == DataType.MBO_Part_3_contraband
				|| _dataType == DataType.MBO_Part_3_criticism
				|| _dataType == DataType.MBO_Part_4;
	}

	/// <summary>
	/// These types unlock with the Scan ability. The list includes all MBO types through
	/// IsMBOnline.
	/// </summary>
	bool IsGeneralPOI()
	{
		return _dataType == DataType.Default
				|| _dataType == DataType.Newspaper
				|| _dataType == DataType.Newspaper2
				|| _dataType == DataType.Newspaper3
				|| _dataType == DataType.Newspaper4
				|| _dataType == DataType.Newspaper5
				|| _dataType == DataType.Newspaper6
				|| _dataType == DataType.Newspaper7
				|| _dataType == DataType.Newspaper8
				|| _dataType == DataType.Newspaper9
				|| _dataType == DataType.Newspaper10
				|| _dataType == DataType.Newspaper11
				|| _dataType == DataType.Newspaper12
				|| _dataType == DataType.Newspaper13
				|| _dataType == DataType.Letter
				|| _dataType == DataType.NewsClip1
				|| _dataType == DataType.NewsClip2
				|| _dataType == DataType.NewsClip3
				|| _dataType == DataType.NewsClip4
				|| _dataType == DataType.TutPoster
                || _dataType == DataType.General_4x3
                || _dataType == DataType.VacancyNotice
                || _dataType == DataType.StickNote
				|| _dataType == DataType.FakePOI
				|| _dataType == DataType.Uncensor
				|| _dataType == DataType.NoStats
				|| _dataType == DataType.MattieVoicemail
				|| _dataType == DataType.Photo
				|| IsMBOnline();
	}

	/// <summary>
	/// InstantiateUI passes isCore as useResources, so it is true exactly when the entry has no
	/// ResourceAssetBundle.
	/// </summary>
	public delegate void UpdateThumbnail( string textureName, Products resourceProduct, bool useResources );
}
