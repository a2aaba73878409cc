/*
 * Runs one camera's security behaviour from two request counters. With enable requests and no
 * disable requests the camera is active. With both it is blocked, and with no enable requests it
 * is shut down. RefreshState recomputes this when either counter gets its first request or loses
 * its last one, then sets the behaviour's enabled flag and its dependent objects to match. Each
 * active frame, the detector picks a target and the rotation controller tracks it. Group listeners
 * are alerted, and a short call raises the global threat level. While blocked, a meter fills
 * toward the override time. When the meter is full or the camera is out of range, the camera asks
 * BioCamManager.FindHope to move away from it. One UI instance is shared by all cameras.
 */
using UnityEngine;

namespace BioCamSystem
{
    /// <summary>
    /// Controls rotation and detection behavior of a BioCam.
    /// </summary>
    public class BioCamAI : MonoBehaviour
    {
        private const string SFX_CUE_SHEET = "UI_CAMERA";
        private const string ALARM_SFX = "UI_Camera_Alert";

        /// <summary>Color of the "searching" status light.</summary>
        private static readonly Color LIGHT_COLOR_SEARCHING = Color.Lerp(Color.red, Color.yellow, 0.5f);

        /// <summary>Color of the "tracking lost" status light.</summary>
        private static readonly Color LIGHT_COLOR_TRACKING_LOST = Color.Lerp(Color.red, Color.yellow, 0.2f);

        /// <summary>Color of the "tracking active" status light.</summary>
        private static readonly Color LIGHT_COLOR_TRACKING_ACTIVE = Color.red;

        [SerializeField]
        private ParticleSystem particles;

        [Tooltip("Will be set active when this script is enabled and set inactive when this script is disabled.")]
        [SerializeField]
        private GameObject[] dependentObjects;

        [SerializeField]
        private Behaviour[] dependentBehaviours;

        [SerializeField]
        private AutoSearchConfig autoSearchConfig;

        [SerializeField]
        private EvilCameraUI uiPrefab;

        /// <summary>
        /// Static, so every camera shares one UI slot. The first camera to run Start fills it, and
        /// later cameras find it set and reuse it.
        /// </summary>
        private static readonly Ref<EvilCameraUI> uiInstance = new Ref<EvilCameraUI>();

        [SerializeField]
        private Texture2D netScanTexture;

        [SerializeField]
        private float overrideTime = 10f;

        [SerializeField]
        private float overrideTimeAbilityBonus = 5f;

        public event System.Action<Actor, BioCamAI> OnAlertNPC;

        private VisibleState visibleState;
        private BioCam bioCam;
        private AutoSearchController rotationController;
        [SerializeField]
        private BioCamThreatDetector detector = null;

        /// <summary>
        /// Starts at infinity so the first sighting passes the six-second audio gate. RefreshState
        /// sets it back to infinity whenever the camera leaves the active state.
        /// </summary>
        private float timeSinceLastAlerted = float.PositiveInfinity;

        private RequestCounter enableCounter;
        private RequestCounter disableCounter;
        private CueSheetRequester cueSheetRequester;
        /// <summary>
        /// Counts down 1.5 seconds from a sighting that starts a call. Update ends the call with a
        /// threat increase when it expires. OnDisable stops it.
        /// </summary>
        private Util.CountDownTimer timeCallingToRaiseAlert;

        private EnableState state = EnableState.SHUT_DOWN;

        /// <summary>Used to keep track of threat level increase caused by this camera. </summary>
        private bool increasedThreatLevel = false;

        [SerializeField]
        private float lockOutTimeModifier = 1f;

        [SerializeField]
        private float notLockedOutTimeModifier = 1f;

        /// <summary>
        /// While active, each sighting sets this to the full override time and it drains
        /// afterwards. While blocked, it fills toward the override time at one unit per second.
        /// OnEnable and OnDisable reset it to zero.
        /// </summary>
        private float regainControlMeter = 0f;
        /// <summary>
        /// Set by a sighting and kept until the meter drains to zero. Also set when a blocked
        /// camera's meter fills. Cleared by OnEnable and by entering the shut-down state.
        /// </summary>
        private bool locked = false;
        private bool detectingNow = false;
        /// <summary>
        /// True only while RefreshState runs. RefreshState's own change to enabled fires OnEnable
        /// or OnDisable at once, and this flag stops them from refreshing again or updating
        /// dependents twice.
        /// </summary>
        private bool refreshingState = false;

        /// <summary>
        /// Gets the configuration values for how the camera should behave during non-alert mode.
        /// </summary>
        public AutoSearchConfig AutoSearchConfig { get { return autoSearchConfig; } }

        /// <summary>
        /// Gets or sets the auto-search controller.
        /// </summary>
        public AutoSearchController RotationController { get { return rotationController; } set { rotationController = value; } }

        /// <summary>
        /// Gets the threat detector.
        /// </summary>
        public BioCamThreatDetector Detector { get { return detector; } }

        /// <summary>
        /// Gets the object for tracking requests to enable the BioCamAI.
        /// </summary>
        public RequestCounter EnableCounter { get { return enableCounter; } }

        /// <summary>
        /// Gets the object for tracking requests to keep the BioCamAI disabled.
        /// </summary>
        public RequestCounter DisableCounter { get { return disableCounter; } }

        /// <summary>
        /// Example: with the defaults 10 and 5, the override time is 15 seconds when the ExtraTime
        /// ability is unlocked, and 10 otherwise.
        /// </summary>
        public float FinalOverrideTime { get { return overrideTime + (AbilityManager.IsAbilityUnlocked(AbilityType.ExtraTime) ? overrideTimeAbilityBonus : 0); } }
        public float TimeLeft { get { return regainControlMeter; } }
        /// <summary>
        /// Both drain rates are scaled by the same factor that lengthens the meter, so the drain
        /// time stays overrideTime divided by the modifier. Example: with defaults, 15 × 1 / 10 =
        /// 1.5 per second drains a full meter of 15 in 10 seconds. overrideTime must not be zero.
        /// </summary>
        private float LockoutSpeedModifier { get { return (FinalOverrideTime * lockOutTimeModifier) / overrideTime; } }
        private float NotLockedSpeedModifier { get { return (FinalOverrideTime * notLockedOutTimeModifier) / overrideTime; } }

        public bool Locked { get { return locked; } }
        public bool DetectingNow { get { return detectingNow; } }

        private void Awake()
        {
            visibleState = GetComponent<VisibleState>();
            bioCam = GetComponent<BioCam>();
            enableCounter = new RequestCounter();
            disableCounter = new RequestCounter();
            // Only the step from no requests to some requests, and back again, triggers
            // RefreshState. Extra requests from several owners don't re-run it.
            enableCounter.OnReceiveFirstRequest += RefreshState;
            disableCounter.OnReceiveFirstRequest += RefreshState;
            enableCounter.OnReleaseLastRequest += RefreshState;
            disableCounter.OnReleaseLastRequest += RefreshState;
            cueSheetRequester = new AudioCueSheetRequester(SFX_CUE_SHEET, false);
            state = EnableState.SHUT_DOWN;
            // The camera starts disabled. The first enable request turns it on through
            // RefreshState.
            this.enabled = false;
            NetworkMode.OnChangeControlState += ChangeControlState;
        }

        private void Start()
        {
            cueSheetRequester.Request();
            SpawnUI();
        }

        private void ChangeControlState(NetworkMode.UserControlState ucs)
        {
            // Only an enabled, blocked camera reacts, and it shows the UI only while the network
            // mode is in its 3D world camera state.
            if (this.enabled && state == EnableState.BLOCKED)
            {
                ShowUI(NetworkMode.Instance.IsIn3DWorldCameraState());
            }
        }

        private void ShowUI(bool show)
        {
            if (uiInstance.Value != null)
            {
                if (show)
                {
                    // Passes the time left before the meter fills, out of the full override time.
                    uiInstance.Value.SetTime(FinalOverrideTime - regainControlMeter, FinalOverrideTime);
                }
                uiInstance.Value.Show(show);
            }
        }

        private void SpawnUI()
        {
            if (uiInstance.Value == null)
            {
                EvilCameraUI ui = uiInstance.Value = Object.Instantiate(uiPrefab) as EvilCameraUI;
                if (ui != null)
                {
                    ui.SharedRef = uiInstance;
                    UINetworkBar.Instance.ParentToUI(ui.transform);
                    ui.Hide();
                }
            }
        }

        private void OnDestroy()
        {
            cueSheetRequester.Release();
            NetworkMode.OnChangeControlState -= ChangeControlState;
        }

        private void OnEnable()
        {
            // When RefreshState itself enables the behaviour, it already handles state and
            // dependents. So only enabling from elsewhere triggers a refresh here.
            if (!refreshingState)
            {
                RefreshState();
            }
            regainControlMeter = 0f;
            locked = false;
        }

        private void OnDisable()
        {
            if (!refreshingState)
            {
                UpdateStateOfDependantObjects();
            }
            // Ends this camera's call only if the threat manager exists. The pending countdown is
            // stopped whatever the outcome, so it cannot fire after disabling.
            if (GlobalThreatLevelManager.Instance != null)
            {
                GlobalThreatLevelManager.Instance.CallCenter.EndCall(this);
            }
            timeCallingToRaiseAlert.Running = false;
            regainControlMeter = 0f;
        }

        private void Update()
        {
            if (state == EnableState.ACTIVE)
            {
                Update_Active();
            }
            else if (state == EnableState.BLOCKED)
            {
                Update_Blocked();
            }

            // The countdown runs in both the active and the blocked state. When it expires, the
            // call ends with the camera threat context. Setting increasedThreatLevel stops new
            // calls until the global level drops back to default.
            if (timeCallingToRaiseAlert.Update(Time.deltaTime))
            {
                GlobalThreatLevelManager.Instance.CallCenter.EndCall(this, 1, true, GlobalThreatLevelSystem.ThreatContext.CAMERA);
                increasedThreatLevel = true;
            }
        }

        private void Update_Active()
        {
            detector.Update(Time.deltaTime);
            Actor target = detector.GetHighestPriorityTargetInView();
            // The flag clears once the global threat level is back to default, so a later sighting
            // can start a new call.
            increasedThreatLevel &= GlobalThreatLevelManager.Instance.CurrentThreatLevelIsHigherThanDefault();

            if (target != null)
            {
                // Track the target.
                if (rotationController != null)
                {
                    rotationController.Track(target.HeadTransform.position);
                }

                // Listeners are alerted, and the threat reconfirmed, on every frame the target
                // stays in view, not only on first sight.
                if (OnAlertNPC != null)
                {
                    OnAlertNPC(target, this);
                }

                GlobalThreatLevelManager.Instance.ReconfirmThreat();
                // Only play audio if it's been six seconds since last time
                if (this.timeSinceLastAlerted > 6)
                {
                    AudioCuePlayer.PlayAudioCue(SFX_CUE_SHEET, ALARM_SFX, this.transform.position, AudioCuePlayer.PlaySpeedMatch.MatchPause);
                }

                // A call starts only when no countdown is pending and this camera hasn't already
                // raised the level. The tripped-camera statistic counts each call started.
                if (!increasedThreatLevel && !timeCallingToRaiseAlert.Running)
                {
                    timeCallingToRaiseAlert.TimeLeft = 1.5f;
                    timeCallingToRaiseAlert.Running = true;
                    GlobalThreatLevelManager.Instance.CallCenter.StartCall(this);
                    ProgressionMgr.StatTracker.CurrentEpisode.EvilCamerasTripped++;
                }

                // Each sighting refills the meter to the full override time and locks the camera.
                // Draining starts only once the target is gone.
                regainControlMeter = FinalOverrideTime;
                locked = true;
                detectingNow = true;
                timeSinceLastAlerted = 0;
            }
            else
            {
                // Drains at the locked rate while the lock from a sighting holds, and at the
                // unlocked rate otherwise.
                regainControlMeter = Mathf.MoveTowards(regainControlMeter, 0f, Time.deltaTime * (locked ? LockoutSpeedModifier : NotLockedSpeedModifier));
                detectingNow = false;
                timeSinceLastAlerted += Time.deltaTime;
            }

            // The lock lifts on the frame the meter reaches zero.
            locked &= regainControlMeter > 0f;

            if (particles != null && rotationController != null)
            {
                UpdateLights(target != null, rotationController.Status == AutoSearchController.State.Track);
            }
        }

        private void Update_Blocked()
        {
            bool end = false;
            // The meter fills at one unit per second, with no modifiers. The step from active to
            // blocked keeps its value, while the step from shut down resets it to zero through
            // OnEnable. Example: a camera that was just tracking has a full meter, so it ends on
            // its first blocked frame. Starting from zero with a 15-second override time, it takes
            // 15 seconds.
            regainControlMeter = Mathf.MoveTowards(regainControlMeter, FinalOverrideTime, Time.deltaTime);

            if (regainControlMeter >= FinalOverrideTime)
            {
                locked = true;
                end = true;
            }

            if (visibleState != null && bioCam != null)
            {
                // Moving out of range also ends the blocked period, but only when both components
                // exist.
                end |= visibleState.IsOutOfRange;
            }

            if (uiInstance.Value != null)
            {
                uiInstance.Value.SetTime(FinalOverrideTime - regainControlMeter, FinalOverrideTime);
            }

            // Only the camera BioCamManager currently has active acts, and not while a switch is
            // in progress. Without a switch, FindHope may be called on each frame.
            if (end && BioCamManager.Instance.ActiveIBioCam == bioCam && !BioCamManager.Instance.IsSwitching)
            {
                BioCamManager.Instance.FindHope();
            }
        }

        private void RefreshState()
        {
            refreshingState = true;

            EnableState newState;
            // Example: enable 1 and disable 0 gives ACTIVE. Enable 1 and disable 2 gives BLOCKED.
            // Enable 0 gives SHUT_DOWN whatever the disable count is.
            if (enableCounter.HasRequests())
            {
                if (disableCounter.HasRequests())
                {
                    newState = EnableState.BLOCKED;
                }
                else
                {
                    newState = EnableState.ACTIVE;
                }
            }
            else
            {
                newState = EnableState.SHUT_DOWN;
            }
            bool stateChanged = state != newState;
            // Any change to BLOCKED or SHUT_DOWN clears the detector and sighting state, so an old
            // target isn't carried into the next active period.
            if (stateChanged && newState != EnableState.ACTIVE)
            {
                detector.Reset();
                detectingNow = false;
                timeSinceLastAlerted = float.PositiveInfinity;
            }
            // detector and rotationController are used here without null checks. Both must be
            // assigned before the first counter request reaches RefreshState.
            rotationController.Enabled = newState == EnableState.ACTIVE;
            state = newState;

            bool activeEnabled = state != EnableState.SHUT_DOWN;
            locked &= state != EnableState.SHUT_DOWN;

            // This is recorded before the assignment. Setting enabled fires OnEnable or OnDisable
            // at once, and those see refreshingState and skip their own refresh.
            bool behaviourEnabledChanged = enabled != activeEnabled;
            if (enabled != activeEnabled)
            {
                this.enabled = activeEnabled;
            }

            // Dependents are updated once, after the state and the enabled flag agree.
            if (stateChanged | behaviourEnabledChanged)
            {
                UpdateStateOfDependantObjects();
            }

            refreshingState = false;
        }

        private void ShowBlockedVisuals(bool show)
        {
            ShowUI(show);
            if (show)
            {
                if (netScanTexture != null)
                {
                    // Blocked visuals swap the global net-scan texture. Unblocking restores the
                    // world's default texture.
                    Shader.SetGlobalTexture("_NetWorldScanTex", netScanTexture);
                }
            }
            else
            {
                if (WorldProperties.Instance != null)
                {
                    Shader.SetGlobalTexture("_NetWorldScanTex", WorldProperties.Instance.netWorldScanTex);
                }
            }
        }

        private void UpdateStateOfDependantObjects()
        {
            // Dependents are live only while the camera is active and enabled. Blocked visuals
            // show only while blocked and enabled. Shut down hides both.
            SetActiveStateOfDependentObjects(state == EnableState.ACTIVE && this.enabled);
            ShowBlockedVisuals(state == EnableState.BLOCKED && this.enabled);
        }

        private void SetActiveStateOfDependentObjects(bool active)
        {
            if (particles != null)
            {
                particles.enableEmission = active;
            }
            if (dependentObjects != null)
            {
                for (int i = 0; i < dependentObjects.Length; i++)
                {
                    if (dependentObjects[i] != null)
                    {
                        dependentObjects[i].SetActive(active);
                    }
                }
            }

            if (dependentBehaviours != null)
            {
                for (int i = 0; i < dependentBehaviours.Length; i++)
                {
                    if (dependentBehaviours[i] != null)
                    {
                        dependentBehaviours[i].enabled = active;
                    }
                }
            }
        }

        private void UpdateLights(bool seesTarget, bool inTrackingMode)
        {
            // A target in view gives solid red at double speed. A target lost while still tracking
            // gives a colour 20% toward yellow at 1.5× speed. Searching gives the red–yellow
            // midpoint at normal speed.
            if (seesTarget)
            {
                particles.startColor = LIGHT_COLOR_TRACKING_ACTIVE;
                particles.playbackSpeed = 2f;
            }
            else if (inTrackingMode)
            {
                particles.startColor = LIGHT_COLOR_TRACKING_LOST;
                particles.playbackSpeed = 1.5f;
            }
            else
            {
                particles.startColor = LIGHT_COLOR_SEARCHING;
                particles.playbackSpeed = 1.0f;
            }
        }

        private enum EnableState
        {
            SHUT_DOWN, ACTIVE, BLOCKED
        }
    }
}
