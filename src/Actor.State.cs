/*
 * All of the actor's fields, grouped by concern: registries shared by every actor, events,
 * component references, inspector tuning values, and the runtime state its behaviours read and
 * write between frames. Awake fills the component references from the GameObject and its children,
 * reads the standing capsule from the collider, and creates the per-actor helpers. OnSpawned and
 * PostSpawn then set up the per-spawn data. OnEnable and OnDisable maintain the static list of
 * enabled actors, and Awake records the actor marked as the player. The properties at the end
 * expose these fields; most are read-only, and a few can also be set from outside.
 */
using System;
using System.Collections.Generic;
using AI;
using Rewired;
using UnityEngine;

/// <summary>
/// The state of an actor: its components, its tuning values, and what its other pieces keep
/// between frames.
/// </summary>
public partial class Actor : MonoBehaviour
{
    #region Statics
    /// <summary>
    /// Every enabled actor, in the order it was enabled. OnEnable adds an actor without duplicating
    /// it and OnDisable removes it, so disabled actors are absent. HideAllAIActors walks this list.
    /// </summary>
    public static List<Actor> allActors = new List<Actor>();
    /// <summary>
    /// Set in Awake by an actor marked as the player; a later player actor overwrites it. GetPlayer
    /// returns it, and it is null until some player has woken.
    /// </summary>
    private static Actor _playerActor;
    private static List<Door> allRestrictiveDoors;
    public static bool Debug_AllFriendly = false;

    // Lowest the capsule may shrink to, as when lying unconscious.
    private const float minimumColliderHeight = 0.5f;

    // Squared distance at which a path point counts as reached.
    private const float stoppingDistanceSqr = 0.3f * 0.3f;

    private const string BUTTON_RUN = "Run";
    private const string BUTTON_INTERACT = "Interact";
    private const string BUTTON_USE_WEAPON = "UseWeapon";

    /// <summary>
    /// Static, so a single subscription hears smart-object use by every actor.
    /// </summary>
    public static event BeginUsingSmartObjectHandler OnBeginUsingSmartObject;
    public static event EndUsingSmartObjectHandler OnEndUsingSmartObject;
    #endregion

    #region Events
    /// <summary>
    /// Actor-level sight events. Awake subscribes its BubbleUp handlers to the matching change
    /// events on the sensors, so listeners do not need to reach into the sensors.
    /// </summary>
    public event System.Action<float> SightDistanceChanged;
    public event System.Action<float> HorizontalFOVChanged;
    public event System.Action<float> VerticalFOVChanged;
    public event EventDelegateNewDistractionPerceived OnNewDistractionPerceived;
    public event EventDelegateNewDoorStatePerceived OnNewRestrictiveDoorPerceived;
    public event EventDelegateNewDoorStatePerceived OnNewNonRestrictiveDoorPerceived;
    public event System.Action OnRadioJammed;
    public event Action<PatrolRoute> OnPatrolRouteChanged;
    public event EventDelegatePathTraversalStarted OnPathTraversalStarted;
    public event UpdateStatusUI OnUpdateStatusUI;
    #endregion

    #region Components and references
    /// <summary>
    /// Serialized. In Awake it decides whether this actor becomes the static player and gets a held
    /// frame of reference. In Start it triggers registration with the save and progression
    /// managers. GetInventory and GetCurrency also branch on it.
    /// </summary>
    [SerializeField] private bool isPlayer = false;
    /// <summary>
    /// Cached in Awake and returned by the Transform property, so it is null before Awake runs.
    /// </summary>
    private Transform _cachedTransform;
    /// <summary>
    /// Fetched in Awake. When it is missing, both animation state arrays stay empty and no look-at
    /// manager or head transform is set.
    /// </summary>
    private Animator animator;
    /// <summary>
    /// When the GameObject has no collider data, Awake keeps the default capsule values declared in
    /// the Collider region.
    /// </summary>
    private Character.ColliderData colliderData;
    /// <summary>
    /// Taken from a child object. Awake makes this actor its owner, hooks its three change events,
    /// and passes it to awarenessMgr.
    /// </summary>
    private Sensors sensors;
    private AwarenessMgr awarenessMgr;
    private SuspicionGauge suspicionGauge;
    private Influencee influencee;
    private Influencer influencer;
    /// <summary>
    /// Built along with the actor rather than fetched as a component; pathFinderEscape is built the
    /// same way.
    /// </summary>
    private AudibleFeed audibleFeed = new AudibleFeed();
    private Voice voice;
    private CoverDetector coverDetector;
    private PathfindAStar pathFinderAStar;
    private PathfindEscape pathFinderEscape = new PathfindEscape();
    private PersonalRadio _personalRadio;
    private BodyScanHack bodyScanHack;
    private UICharacterIcon characterIcon;
    private Player hopeInput;
    /// <summary>
    /// Created in Awake only when there is an animator, otherwise null.
    /// </summary>
    private LookAtManager lookAtManager;
    /// <summary>
    /// Created in Awake only when breathParticles is assigned, otherwise null.
    /// </summary>
    private BreathEffectController breathEffectController;
    private Outfitter outfitter;
    /// <summary>
    /// The humanoid head bone, looked up in Awake. It is also the first fallback for
    /// visionReference.
    /// </summary>
    private Transform headTransform;
    private AvoidanceTrigger obstacleAvoidanceTrigger;
    private WorkScheduler workScheduler;
    private AudioCueSheetRequester wildDialogSheetRequester = new AudioCueSheetRequester(null);
    private string wildDialogSheet;
    private string analyticsId = string.Empty;
    private GameObject _safeRoom;

    /// <summary>
    /// The point sight is measured from. When it is unassigned, Awake falls back to the head bone
    /// and then to the root transform. GetFacePosition reads its position.
    /// </summary>
    [SerializeField] private Transform visionReference;
    [SerializeField] private Transform weaponSocket;
    /// <summary>
    /// Where SetupLootPouch creates and places the pouch. Without it, no pouch is made.
    /// </summary>
    [SerializeField] private Transform pouchSocket;
    [SerializeField] private Transform _lootSocket;
    [SerializeField] private Transform pairedAnimationAttachPoint;
    [SerializeField] private GameObject _netviewInventoryObj;
    /// <summary>
    /// Instantiated by SetupLootPouch for a non-player that carries items; the pouch's collider
    /// stays off while it is worn.
    /// </summary>
    [SerializeField] private PickUpInventory lootPouchPrefab;
    [SerializeField] private Collider triggerHelperCollider;
    [SerializeField] private ParticleSystem[] combatEffectParticles;
    /// <summary>
    /// Optional. Awake creates the breath controller only when this is set.
    /// </summary>
    [SerializeField] private ParticleSystem breathParticles;
    [SerializeField] private InteractAnimCollectionSO interactionAnimations;
    /// <summary>
    /// A serialized wrapper around the modulator array. It is created with the actor so it is not
    /// null before deserialization.
    /// </summary>
    [SerializeField] private MoveAnimationModulators moveAnimationMods = new MoveAnimationModulators();
    [SerializeField] private AnimationCurve coverTurn52WorkaroundCurve;
    /// <summary>
    /// Animator tag hashes, stored as ints like AnimationStateInfo.TagHash.
    /// </summary>
    [SerializeField] private List<int> animationTagsToRespectRotationOf = new List<int>();
    #endregion

    #region Animation
    /// <summary>
    /// Empty until Awake resizes both arrays to the animator's layer count, with one entry per
    /// layer. With no animator they stay empty and hold no entry for any layer.
    /// </summary>
    private AnimationStateInfo[] currentAnimationStateInfo = new AnimationStateInfo[0];
    private AnimationStateInfo[] nextAnimationStateInfo = new AnimationStateInfo[0];
    /// <summary>
    /// Null when no match is pending. Its Update starts the match once its conditions are met.
    /// </summary>
    private MatchTargetStarter matchTargetStarter;
    private int targetOneShotTag;
    private int targetOneShotParam;
    /// <summary>
    /// Starts at -1, outside the range of animator layer indices.
    /// </summary>
    private int targetOneShotLayer = -1;
    private OneShotType targetOneShotType;
    private SyncAnimationStatus syncAnimationStatus;
    private Actor pairedAnimationPartner;
    /// <summary>
    /// Created with the actor, so InteractAnimAlignment never returns null. It starts with no
    /// alignment and reports Active as false.
    /// </summary>
    private InteractAlignment interactAnimAlignment = new InteractAlignment();
    private IAnimationPlaybackData itemContainerAnimation;
    private bool forcingAnimatorUpdate;
    private bool ikEnabled;
    private bool reported52Bug;
    private bool respectAnimationRotation;
    private bool becameStartled;
    private bool startedCoverState;
    private bool finishedCoverState;
    private bool startedTurn;
    private bool coverTurn;
    private bool startAnimationTurn;
    private bool startedMatchTargetForTurn;
    private float timeAttemptingAnimationTurn;
    private float timePlayingMovementAnimations;
    private float animationTurnDir;
    private Vector3 animationTurnTargetHeading;
    private float moving;
    private float escortSpeed;
    private float targetMoveSpeed;
    private float walkRunBlend;
    /// <summary>
    /// Starts at 1.0.
    /// </summary>
    private float currentHeightNormalized = 1.0f;
    [SerializeField] private bool visionConeOnlyFollowsHeadPreIK = false;
    [SerializeField] private bool allowWalkStutter = false;
    [SerializeField] private float movingLerpSpeed = 4.0f;
    [SerializeField] private float leanDampTime = 0.2f;
    [SerializeField] private float pickPocketMatchTargetEndTime = 0.5f;
    /// <summary>
    /// The sheet name that Awake passes to movementSoundsRequester.
    /// </summary>
    [SerializeField] private string movementCueSheet = "CHAR_Guard_Movement";
    [SerializeField] private string footstepCue = "CHAR_Guard_Footstep";
    [SerializeField] private float walkFootstepInterval = 0.5f;
    [SerializeField] private float runFootstepInterval = 0.3f;
    /// <summary>
    /// Created in Awake from movementCueSheet, and null before that.
    /// </summary>
    private AudioCueSheetRequester movementSoundsRequester;
    private float timeSinceLastFootstep;
    #endregion

    #region Collider
    /// <summary>
    /// Defaults used only when Awake finds no collider data; otherwise Awake replaces the height,
    /// center and radius with the prefab's capsule. GetFacePosition also uses this height above the
    /// root when visionReference is missing.
    /// </summary>
    private float initialColliderHeight = 1.8f;
    private float initialColliderCenterY = 0.9f;
    private float standingCapsuleRadius = 0.3f;
    private float desiredCapsuleHeight;
    private float sqrDistanceToUpdatePath;
    [SerializeField] private float gamepadCapsuleRadius = 0.25f;
    [SerializeField] private float minCrouchHeightGamepad = 0.9f;
    [SerializeField] private float kneeHeight = 0.5f;
    #endregion

    #region Rotation and heading
    /// <summary>
    /// Both headings start as world forward.
    /// </summary>
    private Vector3 targetHeading = Vector3.forward;
    private Vector3 requestedHeading = Vector3.forward;
    private bool hasRequestedHeading;
    private bool snapRotation;
    private float maxAngleToMatchRequestedHeading;
    private RotationDirection rotationDirection;
    private RotationDirection requestedRotationDirection;
    private RotationDirection previousRotationDirection;
    private float previousRotationSpeed;
    private Vector3 taseFallDirection;
    [SerializeField] private float angleToUseNonCoverTurnAnimations = 60.0f;
    [SerializeField] private float angleToUseNonCoverTurnAnimationsGamepad = 90.0f;
    [SerializeField] private float angleToUse180NonCoverTurnAnimation = 150.0f;
    [SerializeField] private float traversalRotationSpeedMax = 360.0f;
    [SerializeField] private float traversalRotationSpeedGamepadMax = 540.0f;
    [SerializeField] private bool allowTurnsDuringTraversal = false;
    [SerializeField] private float maxAngleToRotateCapturer = 90.0f;
    [SerializeField] private float maxAngleToRotateCapturee = 45.0f;
    [SerializeField] private float smartObjectAlignmentAngle = 10.0f;
    #endregion

    #region Movement and pathfinding
    private TraversablePath currentPath;
    private PathPoint nextDestination;
    /// <summary>
    /// Starts as COMPLETE rather than the enum's default value.
    /// </summary>
    private TraversalStatus traversalStatus = TraversalStatus.COMPLETE;
    private AvoidanceStatus avoidanceStatus;
    private PathFindOptions pathfindOptions;
    private Waypoint currentWaypoint;
    private Vector3 _lastWaypointUpdatePosition;
    private Waypoint tooFarWaypointSource;
    private Waypoint tooFarWaypointDestination;
    private List<GameObject> tooFarObstructions;
    private Character.DestinationMatch destinationMatch;
    private bool decelerateToDestination = true;
    private bool intentionToRun;
    private bool blockRun;
    private bool idle;
    private Actor actorRequestingPause;
    /// <summary>
    /// Starts at positive infinity, as if no pathfind had ever run, so a test against
    /// minIntervalTimeToDoPathfind passes the first time.
    /// </summary>
    private float timeSinceLastPathfind = float.PositiveInfinity;
    private float timeWaitingForPathClearance;
    private float pursuitWaitingDistanceSqr;
    private float pursuitWaitingDistanceWithHysteresisSqr;
    private Transform doorAlignmentTransform;
    private bool alignedToOpenDoor;
    private AirDuct currentAirDuct;
    private AirDuct.AirDuctUsageState _airDuctUsageState;
    private float timeTraversingAirduct;
    private GameObject obstructionToWalkTo;
    private Vector3 obstructionAlignmentPosition;
    [SerializeField] private float distanceToStartAccelerating = 2.0f;
    [SerializeField] private float walkRunRampUpTimeGamepad = 0.5f;
    [SerializeField] private float minIntervalTimeToDoPathfind = 0.5f;
    [SerializeField] private int pathfindingSearchLimit = 2000;
    [SerializeField] private int pathfindingSearchLimitEscort = 500;
    [SerializeField] private float timeToRememberStoredPosition = 10.0f;
    #endregion

    #region Patrol
    private PatrolRouteCollection patrolRoutes = new PatrolRouteCollection();
    /// <summary>
    /// Both patrol indices start at -1, before the first valid index 0.
    /// </summary>
    private int lastCompletedPatrolPointIndex = -1;
    private int targetPatrolPointIndex = -1;
    private int patrolDirection = 1;
    private int currentWaitDirectionIndex = -1;
    private float timeOnCurrentWaitDirection;
    private bool playRadioAnimOnPatrolPoint;
    private bool playedAnimOnPatrolIdle;
    #endregion

    #region Cover, corners and hiding
    private CoverStatus coverStatus;
    private CrawlCoverStatus crawlCoverStatus;
    private Facing coverFacing = Facing.RIGHT;
    private PathPoint nextCover;
    private PathPoint mostRecentCoverPoint;
    private Vector3 mostRecentCoverNormal;
    private float nextCoverHeight;
    private float angleToCover;
    private float coverHeightEvaluationTimer;
    private int coverHeightMeasurementCountDifference;
    private float timeSinceLastCoverEvaluation;
    private float timeSinceLastCornerFacingCheck;
    private bool wasPreviouslySafe = true;
    private bool automaticCoverSelection;
    private bool onAutoCoverMovement;
    private bool enableAutoCoverMovement;
    private bool blockCovering;
    private bool canNavCover = true;
    private Waypoint nearestQuickEscapeCoverPoint;
    private NavMeshHit lastCoverHit;
    private bool headingAwayFromCover;
    private bool isEnteringCoverAtNearPerpendicular;
    private bool isEnteringFalseCornerCover;
    private bool isTraversingInsideCornerCover;
    private bool isTraversingOutsideCornerCover;
    private bool isHopeInCornerTrigger;
    private GamepadCornerTrigger cornerTrigger;
    private List<GamepadCornerTrigger> corners = new List<GamepadCornerTrigger>();
    private NavMeshPath coverCornerNavMeshPath;
    /// <summary>
    /// Starts at 1, skipping corner 0, which in a NavMeshPath is the path's start point.
    /// </summary>
    private int currentCornerCoverNavMeshPathIndex = 1;
    private Vector3 cornerCoverTraversalDestination;
    private Vector3 cornerCoverTraversalDestNormal;
    /// <summary>
    /// A preallocated buffer, so a cast that fills it can report at most 8 hits.
    /// </summary>
    private RaycastHit[] cachedCornerSearchResults = new RaycastHit[8];
    private UltratechState ultratechState;
    private float timeinUltratechState;
    private bool ultratechSawGuardTooFar;
    private bool peekScheduled;
    private bool peekEnabled = true;
    private float timeSinceLastPeek;
    private float timeBetweenPeeks = 8.0f;
    /// <summary>
    /// Squared, so 100 is a distance of 10 units.
    /// </summary>
    private float maxPeekDistanceSqr = 100.0f;
    private HidingSpotState hidingSpotState;
    private PointOfInterest currentHidingSpot;
    [SerializeField] private float coverHeightEvaluationInterval = 0.2f;
    [SerializeField] private int coverSelectionSearchDepth = 3;
    /// <summary>
    /// Squared, so 16 is a distance of 4 units.
    /// </summary>
    [SerializeField] private float distToCareAboutNextCoverWithHysteresisSqr = 16.0f;
    /// <summary>
    /// Squared, so 0.49 is a distance of 0.7 units.
    /// </summary>
    [SerializeField] private float maximumEnterCoverDistanceWithHysteresisSqr = 0.49f;
    [SerializeField] private float coverRange = 1.0f;
    [SerializeField] private float coverDist = 0.4f;
    [SerializeField] private float coverDistLerp = 5.0f;
    [SerializeField] private float coverRangeStoppingDistance = 0.5f;
    [SerializeField] private float coverStickinessAngle = 30.0f;
    [SerializeField] private float coverInputHeadingDeadzone = 10.0f;
    [SerializeField] private float cornerCoverAnimatorSpeed = 1.0f;
    [SerializeField] private bool canStandInCover = true;
    [SerializeField] private float ultratechMinimumCornerPeekDistnance = 0.5f;
    [SerializeField] private float ultratechMaximumCornerPeekDistnance = 3.0f;
    #endregion

    #region Perception
    /// <summary>
    /// Two perception snapshots. PathfindObstructions reads restrictiveDoors from the current one.
    /// </summary>
    private Perception currentPerception = new Perception();
    private Perception previousPerception = new Perception();
    private bool hasPerceptionChanged;
    private bool forceReplan;
    private bool justEquippedPhone;
    private Mood mood;
    private Mood minimumMood;
    private PerceivedSafetyLevel minimumPerceivedSafetyLevel;
    private float timeSafeInCautious;
    private float countdownOnLocalSearch;
    /// <summary>
    /// Negative infinity, as if the last remark were infinitely long ago.
    /// </summary>
    private float lastTimeCommentedOnBeingSpotted = float.NegativeInfinity;
    private bool hasRaisedGlobalThreatLevelAfterLastStimuli;
    private bool investigatedWhileUnconscious;
    private bool awareOfAllPointsOfInterest;
    private int previousNumberOfInfluencers;
    private PointOfInterest explicitPOI;
    private DynamicDistraction triggeredDistraction;
    private GameObject currentDistractionObject;
    private bool lookAtDistractionBeforeGoto;
    /// <summary>
    /// Measures from RefPosition, so set that before each sort that uses it.
    /// </summary>
    private CompareDistanceToPosition cachedDistanceComparer;
    /// <summary>
    /// One cooldown record per point of interest, each keeping its own last-use time and cooldown.
    /// </summary>
    private Dictionary<PointOfInterest, POI_Info> pointsOfInterestInfos = new Dictionary<PointOfInterest, POI_Info>();
    [SerializeField] private float normalSightDistance = 15.0f;
    [SerializeField] private float normalHorizontalFOV = 120.0f;
    [SerializeField] private float normalVerticalFOV = 60.0f;
    [SerializeField] private float closeRangeSightDistance = 3.0f;
    [SerializeField] private float closeRangeHorizontalFOV = 200.0f;
    [SerializeField] private float closeRangeVerticalFOV = 120.0f;
    [SerializeField] private float maximumHearingDistance = 20.0f;
    [SerializeField] private float gamepadSightDistanceAdjustment = 0.0f;
    [SerializeField] private float gamepadHorizontalFOVAdjustment = 0.0f;
    [SerializeField] private float gamepadVerticalFOVAdjustment = 0.0f;
    [SerializeField] private float gamepadCloseHorizontalFOVAdjustment = 0.0f;
    [SerializeField] private float gamepadCloseVerticalFOVAdjustment = 0.0f;
    [SerializeField] private float guardedThreatSightDistancePenalty = -2.0f;
    [SerializeField] private float guardedThreatHorizontalFOVPenalty = -10.0f;
    [SerializeField] private float guardedThreatVerticalFOVPenalty = 0.0f;
    [SerializeField] private float highThreatSightDistanceBonus = 3.0f;
    [SerializeField] private float highThreatHorizontalFOVBous = 20.0f;
    [SerializeField] private float highThreatVerticalFOVBonus = 10.0f;
    [SerializeField] private float visionConeVerticalOffset = -10.0f;
    [SerializeField] private float soundEventResetThreshold = 0.1f;
    #endregion

    #region Smart objects and points of interest
    private List<Component> smartObjectsInRange = new List<Component>();
    private GameObject smartObjectBeingUsed;
    private PointOfInterest usedPointOfInterest;
    /// <summary>
    /// Positive infinity, so a fresh actor counts as long past its last point-of-interest use.
    /// </summary>
    private float timeSinceLastPoiUse = float.PositiveInfinity;
    private float intervalBetweenPoiUses;
    private bool _unlockedItemContainer;
    private bool pickedUpItemsOnContainer;
    private AINode targetAINode;
    private EngagementStatus engagementStatus;
    private AlignmentNode observationAlignment;
    private AlignmentSelectionTestData alignmentSelectionTestData = new AlignmentSelectionTestData();
    private Dictionary<Type, ActionData> actionDataCollection;
    private float[] timeActionsUsed = new float[38];
    private bool deprioritized;
    [SerializeField] private float minTimeBetweenPoiUses = 20.0f;
    [SerializeField] private float maxTimeBetweenPoiUses = 40.0f;
    /// <summary>
    /// Squared, so 4 is a distance of 2 units.
    /// </summary>
    [SerializeField] private float minSquareDistanceToPlayCue = 4.0f;
    #endregion

    #region Combat
    private GrappleInfo grappleInfo;
    private Character.AttackInfo attackInfo;
    private AttackingStatus attackingStatus;
    private CombatStance combatStance;
    private float combatStanceExitTimer;
    private AttackFromHidingData attackFromHiding = new AttackFromHidingData();
    /// <summary>
    /// Keyed by string, and null until filled. UnloadWeapon destroys each weapon's GameObject and
    /// then clears the dictionary, skipping entries that are already null.
    /// </summary>
    private Dictionary<string, Weapon> weapons;
    /// <summary>
    /// UnloadWeapon clears the unholstered weapon first, then sets this and activeWeapon to null.
    /// </summary>
    private Weapon equippedWeapon;
    private Weapon activeWeapon;
    private Weapon unholsteredWeapon;
    private bool playHolsterAnimation;
    private bool finishingHolsterAnimation;
    private bool shouldKeepWeaponHolstered;
    private float timeEquippingWeapon;
    private float incapacitationTimer;
    private bool attemptingCapture;
    private float timeAttemptingCapture;
    private float nextTimeToReconsiderCapture;
    private NonInventoryLoadout nonInventoryLoadout = new NonInventoryLoadout();
    [SerializeField] private CombatEffect.EffectType unarmedDamageType = CombatEffect.EffectType.NoEffect;
    // Also the ceiling on path length when choosing the closest alignment, and the distance a
    // collision sensor reports when it hits nothing.
    [SerializeField] private float maxTimeToEquipWeapon = 10.0f;
    [SerializeField] private float timeToConsiderGrenadeThrowOnCapture = 3.0f;
    [SerializeField] private float minTimeBetweenThrows = 10.0f;
    [SerializeField] private bool shouldAttackIfCommanded = true;
    [SerializeField] private float attackRange = 2.0f;
    #endregion

    #region Capture and escort
    private Actor captive;
    private Actor captor;
    private Actor confinedPerson;
    private ConfinementCell confinedCell;
    private bool isConfinedToCell;
    private EConfiningStatus confiningStatus;
    /// <summary>
    /// Starts empty, never null.
    /// </summary>
    private List<Actor> followers = new List<Actor>();
    private bool needsFollowHandshake;
    private bool needsToWaitForLeader;
    private bool needsLeaderToWait;
    private bool firstWaitForFollower;
    private float followHandshakeDelayTimer;
    private bool shovedDuringEscort;
    private float escapeCooldownTimer;
    /// <summary>
    /// Created in Awake with this actor as its owner.
    /// </summary>
    private EscortInterruptions escortInterruptions;
    [SerializeField] private float timeToDelayFollowHandshake = 0.5f;
    [SerializeField] private float escapeCooldownTime = 5.0f;
    [SerializeField] private float escapeSearchRadius = 15.0f;
    #endregion

    #region Radio and dialog
    private RadioStatus radioStatus;
    private int scheduledRadioCall;
    private bool triedToPlayDialogOnRadioAnimation;
    private HopeIdleVOEvent.HopeIdleVO overrideIdleVO;
    /// <summary>
    /// Squared, so 400 is a distance of 20 units.
    /// </summary>
    [SerializeField] private float radioSqrRadius = 400.0f;
    #endregion

    #region Inventory and stealing
    /// <summary>
    /// Used only for non-players; SetInventory writes it. The player's inventory is taken from the
    /// progression manager instead.
    /// </summary>
    private MasterInventory _nonPlayerInventory;
    /// <summary>
    /// The worn pouch, or null when there is none. DetachPouch unparents it and then forgets it.
    /// SetupLootPouch destroys it when the inventory has no items.
    /// </summary>
    private PickUpInventory spawnedPouch;
    private GameObject _uiInventoryObj;
    private EStealingStatus _stealingStatus;
    /// <summary>
    /// Negative infinity until the first theft, as if this actor had never been stolen from.
    /// </summary>
    private float _lastTimeStoleFrome = float.NegativeInfinity;
    private bool _forcedUnequipForSteal;
    private string _passportName;
    private string _passportXmlName = UILoadPassportXML.hopePassportXmlName;
    /// <summary>
    /// SetNearPickup adds entries without duplicates and removes them. When it removes the nearest
    /// pickup, it also clears nearestPickupInteraction.
    /// </summary>
    private List<PickUpItem> pickupsInRange = new List<PickUpItem>();
    private PickUpItem nearestPickupInteraction;
    /// <summary>
    /// SetNearPickup recomputes this after every add or remove, as whether pickupsInRange has any
    /// entries.
    /// </summary>
    private bool nearPickup;
    #endregion

    #region Player input
    /// <summary>
    /// Created in Awake.
    /// </summary>
    private InputInformation inputInformation;
    private bool overGamepadControl;
    private bool isGamepadCrouched;
    private bool isGamepadRunning;
    private bool stopForwardMovement;
    private bool waitingToConfirmWalkCommand;
    private bool holdingInputAfterCameraSwitch;
    private Transform transformReferenceForCharacterControl;
    /// <summary>
    /// Created in Awake for the player only, with no parent; null for every other actor.
    /// </summary>
    private Transform heldFrameOfReference;
    private Vector2 heldMoveInput;
    private Vector3 heldHeading;
    private float slideProgress;
    private float thumbstickLastPressed;
    private float timeSinceMoveStarted;
    /// <summary>
    /// UnRegisterDelegates unregisters this actor from UINetworkBar only while this flag is set,
    /// then clears it.
    /// </summary>
    private bool guardTracked;
    private List<GamepadInteractiveTrigger> gamepadInteractions = new List<GamepadInteractiveTrigger>();
    private GamepadInteractiveTrigger nearestGamepadInteraction;
    private Sensors.CachedObjectComponents nearestObjectInRangeForInteraction;
    private UIStatus.Action interactionTypeInRange;
    private UIStatus.Action secondInteractTypeInRange;
    private UIStatus.Action lastInteractionTypeInRange;
    private bool hasSecondaryInteraction;
    /// <summary>
    /// One slot for each CollisionSensor value, sized from the enum's value count.
    /// </summary>
    private RaycastHit[] collisionSensorHitInfo = new RaycastHit[Enum.GetValues(typeof(CollisionSensor)).Length];
    private int collisionSensorHits;
    private string[] cachedCollisionNames;
    [SerializeField] private float analogDeadZone = 0.2f;
    [SerializeField] private float moveStopVariance = 0.1f;
    [SerializeField] private float lookAheadDistance = 1.0f;
    [SerializeField] private float lookAheadHorizOffsets = 0.1f;
    [SerializeField] private float slideRate = 90.0f;
    [SerializeField] private float holdingLineDistanceThreshold = 0.3f;
    [SerializeField] private float maxLeanAngle = 30.0f;
    [SerializeField] private float interactiveRange = 1.5f;
    [SerializeField] private bool iconsEnabled = true;
    #endregion

    #region Properties
    public Transform Transform
    {
        // Null before Awake.
        get { return _cachedTransform; }
    }

    public Transform HeadTransform
    {
        get { return headTransform; }
    }

    public Transform VisionReference
    {
        get { return visionReference; }
    }

    public Sensors Sensors
    {
        get { return sensors; }
    }

    public Transform SensorsTransform
    {
        // Null when the actor has no sensors.
        get { return sensors != null ? sensors.transform : null; }
    }

    /// <summary>
    /// 0 when the actor has no sensors.
    /// </summary>
    public float CurrentSightDistance
    {
        get { return sensors != null ? sensors.SightDistance : 0.0f; }
    }

    /// <summary>
    /// Doubles the stored value, so a half-angle of 60 reports 120; with no sensors it reports 0.
    /// </summary>
    public float CurrentHorizontalFOV
    {
        // The sensors hold half-angles.
        get { return sensors != null ? sensors.HorizontalSightAngle * 2f : 0.0f; }
    }

    /// <summary>
    /// Doubled the same way, so a half-angle of 30 reports 60.
    /// </summary>
    public float CurrentVerticalFOV
    {
        get { return sensors != null ? sensors.VerticalSightAngle * 2f : 0.0f; }
    }

    public CoverStatus CoverStatus
    {
        get { return coverStatus; }
    }

    public AwarenessMgr AwarenessMgr
    {
        get { return awarenessMgr; }
    }

    public SuspicionGauge SuspicionGauge
    {
        get { return suspicionGauge; }
    }

    public Character.ColliderData ColliderData
    {
        get { return colliderData; }
    }

    public Actor Captive
    {
        get { return captive; }
    }

    public Actor Captor
    {
        get { return captor; }
    }

    /// <summary>
    /// Settable from outside, unlike Captive and Captor.
    /// </summary>
    public ConfinementCell ConfinedCell
    {
        get { return confinedCell; }
        set { confinedCell = value; }
    }

    public PointOfInterest CurrentHidingSpot
    {
        get { return currentHidingSpot; }
    }

    public Weapon EquippedWeapon
    {
        get { return equippedWeapon; }
    }

    public Weapon ActiveWeapon
    {
        get { return activeWeapon; }
    }

    public Weapon UnholsteredWeapon
    {
        get { return unholsteredWeapon; }
    }

    public GrappleInfo GrappleInformation
    {
        get { return grappleInfo; }
    }

    public InputInformation InputInformation
    {
        get { return inputInformation; }
    }

    public WorkScheduler WorkScheduler
    {
        get { return workScheduler; }
        set { workScheduler = value; }
    }

    public EStealingStatus StealingStatus
    {
        get { return _stealingStatus; }
    }

    public float LastTimeStoleFrom
    {
        get { return _lastTimeStoleFrome; }
    }

    public bool ForcedUnequipForSteal
    {
        get { return _forcedUnequipForSteal; }
        set { _forcedUnequipForSteal = value; }
    }

    public string PassportXMLName
    {
        get { return _passportXmlName; }
    }

    /// <summary>
    /// Read from currentPerception each time it is called.
    /// </summary>
    public IList<Door> PathfindObstructions
    {
        get { return currentPerception.restrictiveDoors; }
    }

    public bool AwareOfAllPointsOfInterest
    {
        get { return awareOfAllPointsOfInterest; }
    }

    public bool AlignedToOpenDoor
    {
        get { return alignedToOpenDoor; }
    }

    public GameObject ObstructionToWalkTo
    {
        get { return obstructionToWalkTo; }
    }

    public Vector3 ObstructionAlignmentPosition
    {
        get { return obstructionAlignmentPosition; }
    }

    public bool ShouldGoToObstruction
    {
        get { return obstructionToWalkTo != null; }
    }

    public float EscapeCooldownTimer
    {
        get { return escapeCooldownTimer; }
    }

    public bool Idle
    {
        get { return idle; }
    }

    public bool IntentionToRun
    {
        get { return intentionToRun; }
    }

    public bool OverGamepadControl
    {
        get { return overGamepadControl; }
    }

    public bool Deprioritized
    {
        get { return deprioritized; }
    }

    public bool BlockRun
    {
        get { return blockRun; }
        set { blockRun = value; }
    }

    public bool BlockCovering
    {
        get { return blockCovering; }
        set { blockCovering = value; }
    }

    public bool NeedsFollowHandshake
    {
        get { return needsFollowHandshake; }
        set { needsFollowHandshake = value; }
    }

    public bool NeedsLeaderToWait
    {
        get { return needsLeaderToWait; }
        set { needsLeaderToWait = value; }
    }

    public bool LookAtDistractionBeforeGoto
    {
        get { return lookAtDistractionBeforeGoto; }
        set { lookAtDistractionBeforeGoto = value; }
    }

    public bool ShouldKeepWeaponHolstered
    {
        get { return shouldKeepWeaponHolstered; }
        set { shouldKeepWeaponHolstered = value; }
    }

    public bool AIEnableAutoCoverMovement
    {
        get; set;
    }

    public bool KeepRunFlag
    {
        get; set;
    }

    public bool EnableRootMotion
    {
        get; set;
    }

    /// <summary>
    /// Can only be set inside Actor.
    /// </summary>
    public bool HighlyAwareOfAnyThreat
    {
        get; private set;
    }

    public float TimeUsingPoi
    {
        get; set;
    }

    public bool Disguised
    {
        get; set;
    }

    public InteractAlignment InteractAnimAlignment
    {
        get { return interactAnimAlignment; }
    }

    /// <summary>
    /// Null unless the attack-from-hiding data is active, even if a target is still stored.
    /// </summary>
    public Actor AttackFromHidingTarget
    {
        get { return attackFromHiding.active ? attackFromHiding.targetActor : null; }
    }

    public bool ShouldAttackIfCommanded
    {
        get { return shouldAttackIfCommanded; }
    }

    public float MinTimeBetweenThrows
    {
        get { return minTimeBetweenThrows; }
    }
    #endregion
}
