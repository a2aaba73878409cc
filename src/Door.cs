/*
 * Drives an animated door: each frame it gathers intent from its DoorTrigger children, opens the
 * door, and closes it once a countdown runs out. While closing, it pauses whenever a capsule cast
 * or a grapple line shows an actor in the doorway. Lock state is kept twice, as a serialized copy
 * and an authority copy. SetupInitialWorldState seeds both on a first load, OnDeserialized
 * reconciles them after a load, and TrySetLock, ForceLockState and progression event IDs change
 * them later. Unlocking is decided by UsageRestrictions, and a player's success sets a permanent
 * unlock that later lock requests cannot override. A static list registers every awoken door for
 * scene-wide queries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[RequireComponent(typeof(UsageRestrictions))]
[DoNotSerializePublic]
public class Door : MonoBehaviour
{
	public const float EngagementAlignmentDistanceStandard = 0.6f;
	public const float DoorThicknessStandard = 0.05f;
	public const float CrushCheckThicknessModifier = 2.0f;
	public const float GeneralDoorHeight = 2.0f;
	/// <summary>
	/// Half of DoorThicknessStandard (0.05 / 2 = 0.025). IsDoorwayClear uses this as the capsule
	/// radius normally and the full thickness while paused, so a paused door needs a wider
	/// clearance before it resumes closing.
	/// </summary>
	public const float HalfDoorThicknessStandard = 0.0250f;
	public const float EngagementAlignmentDistanceFromCenterStandard = 0.625f;
	
	private const float AutoOpenDistance = 1.5f;
	/// <summary>
	/// Square of AutoOpenDistance (1.5 * 1.5 = 2.25).
	/// </summary>
	private const float AutoOpenDistanceSqr = 2.25f;
	/// <summary>
	/// Real-time seconds a blocked door waits after the doorway clears before it resumes closing.
	/// Every blocked check in IsDoorwayClear resets the countdown to this value.
	/// </summary>
	private const float PausedClosingDownTime = 0.033333333f;
	
	public delegate void EventDelegate(Door door, bool locked);
	
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy; AllDoors is a read-only view over this same list,
	/// so it reflects later additions and removals.
	/// </summary>
	private static readonly List<Door> allDoors;
	
	public static event System.Action<Door,bool> OnDoorAINodeActivated;
	
	/// <summary>
	/// isLocked is the serialized copy and isLockedAuthority the runtime copy that every query
	/// reads. TrySetLock writes both, and OnDeserialized decides which one wins after a load.
	/// </summary>
	[SerializeThis] private bool isLocked;
	private bool isLockedAuthority;
	[SerializeThis] private bool _permanentUnlock = false;
	private bool permanentUnlockAuthority;
	/// <summary>
	/// Independent of the lock: CanBeOpened is false while this is set, and UpdateMap reports the
	/// door as locked.
	/// </summary>
	private bool isHackedShut = false;
	
	[SerializeThis] private bool everSatisfiedByPlayer = false;
	
	[SerializeField] private bool _startsUnlocked = false;
	[SerializeField] private bool _staysOpenWhenUnlocked = false;
	[SerializeField] private bool _doNotUseForEscort = false;
	
	private AINode aiNode = null;
	private OcclusionPortal portal = null;
	private bool _isOneWayDoor = false;
	private bool isConfinementCellDoor = false;
	/// <summary>
	/// Last activation value seen on aiNode; Update compares against it so OnDoorAINodeActivated
	/// fires only on a change.
	/// </summary>
	private bool oldDoorActivatedValue;
	private SecuritySwipe[] panels = null;
	private DoorTrigger[] doorTriggers;
	private DoorHack[] doorHacks;
	private UsageRestrictions usageRestrictions;
	
	[SerializeField] private float speed = 1.0f;
	[SerializeField] private float timeToCloseAfterLastIntention = 1.0f;
	
	// Animation values -----------------------------------
	[SerializeField]
	private string mapObjectID;
	[SerializeField]
	private Animation _doorModelAnimation;
	private AnimationState animationState;
	/// <summary>
	/// Counts down in CheckForCrush while the door is paused; pausedClosingAnimTime holds the clip
	/// time to resume from.
	/// </summary>
	private float pausedClosingDownTime = PausedClosingDownTime;
	private float pausedClosingAnimTime;
	
	[SerializeField] private List<BoxCollider> boxColliders;
	/// <summary>
	/// World-space collider centers captured in Start; IsDoorwayClear casts from each collider's
	/// current center back toward these.
	/// </summary>
	private List<Vector3> boxColliderStartingCenters;
	
	/// <summary>
	/// Two points forming a horizontal segment along the door's span, tested by Intersects2D.
	/// </summary>
	private Vector3[] intersectionTestPoints;
	
	[SerializeField] private BoxCollider hopeBlockerPrefab;
	private BoxCollider hopeBlocker = null;
	
	[SerializeField] private string _onEventIDTriggeredLockDoor = string.Empty;
	[SerializeField] private string _onEventIDTriggeredUnlockDoor = string.Empty;
	/// <summary>
	/// When set, the lock and unlock event IDs also force the UsageRestrictions perma-restricted
	/// flag on or off.
	/// </summary>
	[SerializeField] private bool lockEventsMeanPermaRestricted = true;

	// ----------------------------------------- Animation values
	
	[SerializeField] private DynamicEvent[] activateOnOpen;
	[SerializeField] private DynamicEvent[] deactivateOnOpen;
	[SerializeField] private DynamicEvent[] activateOnClose;
	[SerializeField] private DynamicEvent[] deactivateOnClose;

	[SerializeField] private bool recheckEventsOnInit;
	/// <summary>
	/// Used only when both event IDs have already triggered at init: set means the lock event wins,
	/// unset means the unlock event wins.
	/// </summary>
	[SerializeField] private bool lockEventHasPriorityOnInit;

	[SerializeField] private List<GameObject> standbyPoints;
	
	[Tooltip("If unset, Hope will not attempt to interact with this door when locked.")]
	[SerializeField] private bool isInteractable = true;
	
	public static IList<Door> AllDoors { get; private set; }
	public static IList<Door> NoDoors { get; private set; }

	/// <summary>
	/// Wraps allDoors rather than copying it, so AllDoors stays live; NoDoors is a shared empty
	/// read-only list.
	/// </summary>
	static Door()
	{
		allDoors = new List<Door>();
		AllDoors = new System.Collections.ObjectModel.ReadOnlyCollection<Door>(allDoors);
		NoDoors = new System.Collections.ObjectModel.ReadOnlyCollection<Door>(new List<Door>(0));
	}
	
	public event EventDelegate OnLockStateChanged;
	
	public List<int> ConnectedArea { get { return connectedArea; } set { connectedArea = value; } }
	
	public bool WasEverSatisfiedByPlayer { get { return everSatisfiedByPlayer; } }
	
	/// <summary>
	/// Reads the authority copy, not the serialized isLocked.
	/// </summary>
	public bool IsLocked { get { return isLockedAuthority; } }
	public bool CanBeOpened { get { return !isLockedAuthority && !isHackedShut; } }
	
	public bool IsUsageRestrictive { get { return usageRestrictions && usageRestrictions.IsRestrictive(); } }

	public bool IsHackedShut { get { return isHackedShut; } }

	public bool CanBeLocked { get { return usageRestrictions && usageRestrictions.IsRestrictive(); } }
	
	public List<GameObject> StandbyPoints { get { return standbyPoints; } set { standbyPoints = value; } }
	
	public bool PermanentUnlocked { get { return _permanentUnlock; } }
	public bool DoNotUseForEscort { get { return _doNotUseForEscort; } }
	public bool IsPausedClosing { get { return isPausedClosing; } }
	public bool AutomaticLocking { get { return _automaticLocking; } }
	[SerializeField] private bool _automaticLocking = true;

	public bool ShouldCheckForUnusableInPathfind { get { return _doNotUseForEscort; } }
	
	public UsageRestrictions UsageRestrictions { get { return this.usageRestrictions; } }
	
	public DoorHack[] DoorHacks { get { return doorHacks; } }

	public bool IsInteractable { get { return isInteractable; } }
	
	/// <summary>
	/// Update does nothing while this is true; SetupInitialWorldState or OnDeserialized clears it.
	/// </summary>
	private bool isDeserializing = true;
	
	/// <summary>
	/// Child triggers, panels and hacks are collected once here, so only the children present at
	/// Awake take part in later checks.
	/// </summary>
	private void Awake()
	{
		allDoors.Add(this);
		aiNode = gameObject.GetComponent<AINode>();
		oldDoorActivatedValue = aiNode ? aiNode.IsActivated() : false;
		portal = gameObject.GetComponent<OcclusionPortal>();
		panels = transform.GetComponentsInChildren<SecuritySwipe>();
		doorHacks = transform.GetComponentsInChildren<DoorHack>();
		doorTriggers = gameObject.GetComponentsInChildren<DoorTrigger>();
		usageRestrictions = GetComponent<UsageRestrictions>();
		connectedArea = new List<int>();
		
		InitAnimData();
	}
	
	/// <summary>
	/// Subscriptions come before any state change. The progression recheck runs after first-time
	/// setup so triggered events override the startup lock. Panels are initialized only once the
	/// lock state is final.
	/// </summary>
	private void Start()
	{
		MakeSubscriptions();
		
		if (!SerializationHelper.IsDeserialized(gameObject))		// First-time initialization only!
		{
			SetupInitialWorldState();
		}
		InitLockedStateBasedOnProgresssion();
		
		for (int i = 0; i < panels.Length; ++i)
		{
			if (panels[i] != null) panels[i].Initialize();
		}
		// ---------------------------- Aux -----
		UpdateMap();
		InitIntersectionTestData();
		isPausedClosing = false;
		pausedClosingDownTime = PausedClosingDownTime;
		
	}
	
	/// <summary>
	/// Chooses at most one event to replay. Example: both events triggered and
	/// lockEventHasPriorityOnInit false gives the unlock event; neither triggered gives null and
	/// nothing changes. With recheckEventsOnInit unset, both flags are false, so nothing is ever
	/// replayed.
	/// </summary>
	private void InitLockedStateBasedOnProgresssion()
	{
		bool IsLockedEventTriggered = 
			recheckEventsOnInit &&
			ProgressionMgr.Instance != null &&
			ProgressionMgr.Instance.HasEventIDTriggered(_onEventIDTriggeredLockDoor);
		
		bool IsUnlockedEventTriggered = 
			recheckEventsOnInit &&
			ProgressionMgr.Instance != null &&
			ProgressionMgr.Instance.HasEventIDTriggered(_onEventIDTriggeredUnlockDoor);
		
		string eventID;
		if (IsLockedEventTriggered && (!IsUnlockedEventTriggered || lockEventHasPriorityOnInit)) {
			eventID = _onEventIDTriggeredLockDoor;
		}
		else if (IsUnlockedEventTriggered && (!IsLockedEventTriggered 
			|| !lockEventHasPriorityOnInit)) {
			eventID = _onEventIDTriggeredUnlockDoor;
		}
		else {
			eventID = null;
		}
		
		if (!string.IsNullOrEmpty(eventID)) {
			OnEventIDTriggeredLockState(eventID);
			// Make sure the outcome is not overriden by user restriction system
			usageRestrictions.IgnoreSavedPermaRestrictedSetting = true;
		}
	}
	
	/// <summary>
	/// animationState is looked up by the default clip's name and is used by every later open,
	/// close and crush step.
	/// </summary>
	private void InitAnimData()
	{
		// We are assuming that the animation is a clip with child bones
		// We need to breath some fire into this thing.
		if (_doorModelAnimation != null &&
				_doorModelAnimation.clip != null &&
				!string.IsNullOrEmpty(_doorModelAnimation.clip.name)) {
			animationState = _doorModelAnimation[_doorModelAnimation.clip.name];
		}
		pausedClosingAnimTime = 0;
		timeUntilClose = 0;
	}
	
	/// <summary>
	/// Example: combined extents x = 0.6 and z = 0.05 make x the larger, so the offset is 1.1 along
	/// x. The two points then sit 1.1 on either side of GetDoorCenter along the door's width. The
	/// starting bounds is a tiny box at the door origin, so the origin is always included.
	/// </summary>
	private void InitIntersectionTestData()
	{
		intersectionTestPoints = new Vector3[2];
		
		if (boxColliders != null && boxColliders.Count > 0)
		{
			boxColliderStartingCenters = new List<Vector3>(boxColliders.Count);
			
			Bounds boundsTotal = new Bounds(transform.position, new Vector3(0.01f, 0.01f, 0.01f));
			for (int i = 0; i < boxColliders.Count; ++i)
			{
				BoxCollider inspctBC = boxColliders[i];
				boxColliderStartingCenters.Add(inspctBC.transform.position + inspctBC.center);
				boundsTotal.Encapsulate(inspctBC.bounds);
			}

			Vector3 extentsOrthogonal;
			
			if( boundsTotal.extents.x > boundsTotal.extents.z ) {
				extentsOrthogonal = ( boundsTotal.extents.x + 0.5f ) * Vector3.right;
			}
			else {
				extentsOrthogonal = ( boundsTotal.extents.z + 0.5f ) * Vector3.forward;
			}
			
			intersectionTestPoints[0] = GetDoorCenter() + extentsOrthogonal;
			intersectionTestPoints[1] = GetDoorCenter() - extentsOrthogonal;
		}
		else
		{
			// With no colliders, both points are placed at positive infinity instead of near the
			// door.
			intersectionTestPoints[0] = Vector3.one * float.PositiveInfinity;
			intersectionTestPoints[1] = Vector3.one * float.PositiveInfinity;
		}
	}
	
	/// <summary>
	/// A hope blocker is spawned only while no player has ever satisfied the door and neither test
	/// in CouldBeUnlockedByPlayerOrHope passes. Otherwise the escort restriction is dropped as
	/// well.
	/// </summary>
	private void SetStartupHopeBlockerState()
	{
		if(!everSatisfiedByPlayer && !CouldBeUnlockedByPlayerOrHope())
		{
			CreateHopeBlocker();
		}
		else
		{
			_doNotUseForEscort = false;
			DisableHopeBlocker();
		}
	}
	
	/// <summary>
	/// Speed 0 holds the pose. The door starts fully open only if it stays open when unlocked and
	/// is currently openable; otherwise it starts fully closed.
	/// </summary>
	private void SetStartupAnimationState()
	{
		// Init and go to the correct state when we do this.
		animationState.speed = 0;
		isOpen = _staysOpenWhenUnlocked && CanBeOpened;
		ForceNormalizedTime(isOpen ? 1 : 0);
	}
	
	/// <summary>
	/// Keeps lastNormalizedTime in step, so CheckForCrush resumes from this pose rather than a
	/// stale one.
	/// </summary>
	private void ForceNormalizedTime(float t)
	{
		animationState.normalizedTime = t;
		lastNormalizedTime = t;
		bool wasPlaying = _doorModelAnimation.isPlaying;
		if (wasPlaying) {
			_doorModelAnimation.Sample();
		}
		else {
			//Sample only works if the underlying animation is playing, so force it
			_doorModelAnimation.Play();
			_doorModelAnimation.Sample();
			_doorModelAnimation.Stop();
		}
	}
	
	private void CreateHopeBlocker()
	{
		// Creates at most one instance and parents it to the door so it moves with it.
		if (hopeBlockerPrefab != null && hopeBlocker == null)
		{
			hopeBlocker = Instantiate(hopeBlockerPrefab, transform.position, transform.rotation) as BoxCollider;
			if ( hopeBlocker != null ) {
				hopeBlocker.transform.parent = transform;
			}
		}
	}
	
	private void MakeSubscriptions()
	{
		// Subscribes to progression only when at least one event ID is set.
		if (!string.IsNullOrEmpty(_onEventIDTriggeredLockDoor) ||
				!string.IsNullOrEmpty(_onEventIDTriggeredUnlockDoor)) {
			if (ProgressionMgr.Instance != null) {
				ProgressionMgr.Instance.OnEventSatisfied +=
					new ProgressionMgr.EventSatistifiedHandler(OnEventIDTriggeredLockState);
			}
		}
		
		// Hack handlers are attached only if the restrictions require hacks at Start time.
		if (usageRestrictions != null) {
			bool wasRestrictive = usageRestrictions.IsRestrictive();
			
			if (wasRestrictive && usageRestrictions.IsRestrictive_HacksRequired()) {
				usageRestrictions.OnHacksRequiredSatisfied +=
					new UsageRestrictions.EventHacksRequiredStateChanged(
						HandleUsageRestrictions_OnHacksRequiredSatisfied);
				usageRestrictions.OnHacksRequiredNotSatisfied +=
					new UsageRestrictions.EventHacksRequiredStateChanged(
						HandleUsageRestrictions_OnHacksRequiredNotSatisfied);
			}
		}
	}
	
	/// <summary>
	/// Example: if CanBeLocked is false, the door starts unlocked whatever _startsUnlocked says.
	/// Clearing isDeserializing first lets Update run from the next frame.
	/// </summary>
	private void SetupInitialWorldState()
	{
		isDeserializing = false;
		
		isLocked = isLockedAuthority = (CanBeLocked && !_startsUnlocked);
		everSatisfiedByPlayer = false;
		_permanentUnlock = permanentUnlockAuthority = false;
		
		SetStartupAnimationState();
		SetStartupHopeBlockerState();
	}
	
	/// <summary>
	/// With recheckEventsOnInit set, the runtime authority values overwrite the loaded ones.
	/// Otherwise the loaded values are copied into the authority fields. Animation and hope blocker
	/// are then rebuilt from the reconciled state.
	/// </summary>
	private void OnDeserialized()
	{
		if (recheckEventsOnInit) {
			_permanentUnlock = permanentUnlockAuthority;
			isLocked = isLockedAuthority;
		}
		else {
			permanentUnlockAuthority = _permanentUnlock;
			isLockedAuthority = isLocked;
		}
		
		SetStartupAnimationState();
		SetStartupHopeBlockerState();
		
		VisibleState vState = GetComponent<VisibleState>();
		if (vState != null) {
			vState.AssignDoor(this);
		}
		
		UpdateMap();
		UpdatePanelLockedEffects();
		
		isDeserializing = false;
	}
	
	/// <summary>
	/// Writes two map flags: "Lck" is true when locked or hacked shut, and "Rst" is written only
	/// when a UsageRestrictions component exists.
	/// </summary>
	private void UpdateMap()
	{
		if (!string.IsNullOrEmpty(mapObjectID) && MapMode.SceneMapInformation.IsThereMapForCurrentMasterScene())
		{
			MapMode.ProgressionData.SetBooleanValue(
				MapMode.SceneMapInformation.Instance.GetMapIDForCurrentMasterScene(),
				mapObjectID, "Lck", isLockedAuthority || isHackedShut);
			
			if (usageRestrictions != null) {
				MapMode.ProgressionData.SetBooleanValue(
					MapMode.SceneMapInformation.Instance.GetMapIDForCurrentMasterScene(),
					mapObjectID, "Rst", IsUsageRestrictive);
			}
		}
	}
	
	/// <summary>
	/// Only the progression subscription is removed here. TrimExcess releases the list's capacity
	/// once the last door is gone.
	/// </summary>
	private void OnDestroy()
	{
		if (ProgressionMgr.Instance != null)
		{
			ProgressionMgr.Instance.OnEventSatisfied -= OnEventIDTriggeredLockState;
		}
		
		if (allDoors != null)
		{
			allDoors.Remove(this);
			
			if (allDoors.Count == 0)
			{
				allDoors.TrimExcess();
			}
		}
	}

	/// <summary>
	/// Returns float.MaxValue when there is no player, so distance comparisons treat the door as
	/// far away.
	/// </summary>
	public float GetActualDistanceFromPlayer()
	{
		Actor player = Actor.GetPlayer();
		return player ? (player.transform.position - transform.position).magnitude : float.MaxValue;
	}
	
	private bool isOpen;
	private float timeUntilClose;
	private float lastNormalizedTime;
	private bool gamepadOpenDoorIntent = false;
	private List<int> connectedArea = null;
	
	/// <summary>
	/// Example with timeToCloseAfterLastIntention = 1: while intent lasts, timeUntilClose is held
	/// at 1 or more. Once intent ends, it drops by deltaTime each frame and the door closes when it
	/// falls below epsilon. Intent only opens the door if CanBeOpened, but it keeps the countdown
	/// topped up either way.
	/// </summary>
	private void Update()
	{
		if (!isDeserializing)
		{
			bool playerIntent = false;
			int numActorsCapturing = 0;
			int numActorsStruggling = 0;
			
			// Iter 1. Check for intent.
			//		   Check for num Struggles.
			for (int i = 0; i < doorTriggers.Length; ++i)
			{
				DoorTrigger trigger = doorTriggers[i];
				
				if (trigger != null)
				{
					numActorsCapturing += trigger.NumberActorsInCaptureProcess;
					numActorsStruggling += trigger.NumberActorsInStruggle;
					
					playerIntent |= trigger.IntentToBeUsed;
				}
			}
			
			// Two or more actors in capture, together with a struggle or escort near the door,
			// count as intent, so the door is held open for them.
			playerIntent |= (( numActorsCapturing >= 2 ) && ( StruggleOrEscortInDoorway() ));
			
			if (playerIntent || NeedsToStayOpen())
			{
				timeUntilClose = Mathf.Max(timeUntilClose, this.timeToCloseAfterLastIntention);
				
				if (!isOpen && CanBeOpened) {
					OpenDoor(true);
				}
			}
			else if(isOpen)
			{
				if(timeUntilClose < Mathf.Epsilon) {
					OpenDoor(false);
				}
				else {
					timeUntilClose -= Time.deltaTime;
				}
			}
			
			// Runs every frame, including while opening, so a pause can begin as soon as closing
			// starts.
			CheckForCrush(numActorsStruggling > 0);
			
			if(aiNode)
			{
				var newVexx = aiNode.IsActivated();
				//If our activation state has changed, and someone is listening, inform them.
				if(newVexx != oldDoorActivatedValue 
					&& OnDoorAINodeActivated != null)
				{
					OnDoorAINodeActivated(this,newVexx);
				}
				oldDoorActivatedValue = newVexx;
			}
		}
	}
	
	public bool HasToBeLockedRemotely()
	{
		return isConfinementCellDoor || (usageRestrictions && usageRestrictions.IsRestrictive_HacksRequired());
	}
	
	/// <summary>
	/// Counts actors within 1.4 units of the door origin that are in a capture struggle or an
	/// escort; one such actor alone gives false.
	/// </summary>
	private bool StruggleOrEscortInDoorway()
	{
		Collider[] cols = Physics.OverlapSphere(GetStaticDoorCenter(), 1.4f,
			RepubliqueCollision.ActorLayers);
		
		int escortingCaptureChecker = 0;
		for (int i = 0; i < cols.Length; ++i)
		{
			Actor actor = Actor.GetActorFromHullCollider(cols[i]);
			if (actor != null)
			{
				if (actor.IsInCaptureStruggle() || actor.IsInEscortProcess())
				{
					escortingCaptureChecker++;
				}
			}
		}
		
		return escortingCaptureChecker > 1; // More than 1 is more than Hope, possibly Hope, but not guaranteed.
	}

	/// <summary>
	/// Holds the door open only when it is flagged to stay open when unlocked and is not locked or
	/// hacked shut.
	/// </summary>
	private bool NeedsToStayOpen()
	{
		return CanBeOpened && (_staysOpenWhenUnlocked);
	}
	
	private bool IsMoving()
	{
		bool value = isPausedClosing || _doorModelAnimation.isPlaying;
		
		return value;
	}

	/// <summary>
	/// Closing means the target state is shut and the clip is either playing or paused by
	/// CheckForCrush.
	/// </summary>
	private bool IsClosing()
	{
		return !isOpen && (isPausedClosing || _doorModelAnimation.isPlaying);
	}
	
	public bool IsBeingUnlockedByAI()
	{
		return aiNode != null && aiNode.IsActivated();
	}

	/// <summary>
	/// normalizedTime runs from 0 when closed to 1 when open. Example: 0.25 is true once
	/// normalizedTime is 0.75 or less.
	/// </summary>
	public bool IsPercentClosed(float percentage)
	{
		return animationState.normalizedTime <= 1.0f-percentage;
	}

	public void OpenDoor( bool toOpen )
	{
		this.OpenDoor( toOpen, timeToCloseAfterLastIntention );
	}

	/// <summary>
	/// Opening sets a positive speed. Dynamic events fire only if the clip was stopped, so
	/// reversing a door that is still closing changes direction silently. Closing goes through
	/// CloseDoor and raises timeUntilClose to at least timeToStayOpen. The occlusion portal always
	/// follows the requested state.
	/// </summary>
	public void OpenDoor( bool toOpen, float timeToStayOpen )
	{
		if( toOpen && !isOpen )
		{
			isPausedClosing = false;
			animationState.speed = speed;
			
			if( !_doorModelAnimation.isPlaying ) {
				_doorModelAnimation.Play();
				OnOpenDynamicEvents();
			}
		}
		else if( !toOpen && isOpen )
		{
			CloseDoor();
			timeUntilClose = Mathf.Max( timeUntilClose, timeToStayOpen );
		}
		
		isOpen = toOpen;

		if( portal != null ) {
			portal.open = toOpen;
		}
	}
	
	/// <summary>
	/// Locked: try to unlock, and have the actor react if the door is still locked. Unlocked and
	/// player with a hope blocker present: satisfaction is checked with tryEvenIfOpen, which can
	/// also set the permanent unlock.
	/// </summary>
	public void GamepadInteractWithDoor(Actor hope)
	{
		if( IsLocked ) {
			gamepadOpenDoorIntent |= TryToUnlockBy( hope );
			
			if( IsLocked ) {
				hope.RespondToRestrictiveDoor(gameObject);
			}
		}
		else if( hope.IsPlayer() )
		{
			if( !ShouldStopHopeWhenUnlocked() ) {
				gamepadOpenDoorIntent = true;
			}
			else {
				gamepadOpenDoorIntent |= CanBeUnlockedBy( hope, false, true );
			}
		}
	}
	
	public bool Intersects2D(Vector3 point1, Vector3 point2)
	{
		// Horizontal-plane test of the given segment against intersectionTestPoints, with a 0.1
		// tolerance.
		bool intersectionOccurring = MathAux.LinesIntersectIgnoreY(point1, point2, intersectionTestPoints[0], intersectionTestPoints[1], 0.1f);
		
		return intersectionOccurring;
	}
	
	public bool OnSimilarYPlane(Vector3 otherPosition)
	{
		// Accepts positions strictly between 1 below and 2 above the door. Example: with door y =
		// 0, an actor at 1.9 passes and one at -1 fails.
		float doorY = transform.position.y, actorY = otherPosition.y;
		float minValidActorY = doorY - 1.0f, maxValidActorY = doorY + 2.0f;
		
		return (actorY > minValidActorY && actorY < maxValidActorY);
	}
	
	/// <summary>
	/// A stopped clip whose time reads about 0 (within 0.01) is moved to its last frame, so
	/// playback at negative speed has room to run back to the start.
	/// </summary>
	private void CloseDoor()
	{
		animationState.speed = -speed;
		
		if ( !_doorModelAnimation.isPlaying ) {
			if ( MathAux.Approx(animationState.time, 0, 0.01f)) {
				animationState.time = animationState.length;
			}
			
			_doorModelAnimation.Play();
			OnCloseDynamicEvents();
		}
	}

	public bool IsOpen()
	{
		return isOpen;
	}

	/// <summary>
	/// Unlocking is always accepted; locking is refused while a permanent unlock holds. Example:
	/// permanentUnlockAuthority true and locking true returns false and changes nothing. An
	/// accepted lock also starts closing the door.
	/// </summary>
	public bool TrySetLock( bool locking ) {
		bool locked = locking && permanentUnlockAuthority;

		if(!locked)
		{
			isLocked = isLockedAuthority = locking;
			UpdatePanelLockedEffects();

			ModificationTracker.NotifyChange(this);

			if (locking)
			{
				OpenDoor(false);
			}

			if (OnLockStateChanged != null)
			{
				OnLockStateChanged(this, locking);
			}
			
			UpdateMap();
		}
		
		return !locked;
	}
	
	public bool TryLockAndShutImmediate()
	{
		// The shut is attempted only if the lock was accepted, and it checks for actors in the
		// doorway first.
		return TrySetLock( true ) && TryShutImmediate( true );
	}

	/// <summary>
	/// A clip already at time 0 succeeds without a crush check. Otherwise it snaps to time 0 with
	/// speed 0 only when the doorway is clear. isOpen is left unchanged here.
	/// </summary>
	private bool TryShutImmediate( bool checkCrush )
	{
		bool succeeded;
		if ( !MathAux.Approx(animationState.time, 0, 0.01f)) {
			if ( !checkCrush || IsDoorwayClear(false) ) {
				animationState.speed = 0;
				animationState.time = 0;
				succeeded = true;
			}
			else {
				succeeded = false;
			}
		}
		else {
			succeeded = true;
		}
		
		return succeeded;
	}

	public void SetPermanentUnlock(bool permanentUnlock)
	{
		// Turning it on counts as the player's first satisfaction if that has not happened yet,
		// which removes the hope blocker.
		_permanentUnlock = permanentUnlockAuthority = permanentUnlock;
		
		if (permanentUnlock && !everSatisfiedByPlayer) {
			FirstSatisfactionByPlayer();
		}
	}
	
	public void SetHackedShut(bool hackedShut)
	{
		isHackedShut = hackedShut;
		UpdatePanelLockedEffects();
		
		// Starts closing the door right away so a hacked-shut door does not stay open until its
		// countdown ends.
		if (isHackedShut) { // going the extra mile
			OpenDoor(false);
		}
	}
	
	private void UpdatePanelLockedEffects()
	{
		for (int i = 0; i < panels.Length; ++i)
		{
			if (panels[i] != null) panels[i].UpdateLockedEffect();
		}
	}
	
	public static void UnhackAllShutDoors()
	{
		for (int i = 0; i < allDoors.Count; i++)
		{
			allDoors[i].SetHackedShut(false);
		}
	}

	/// <summary>
	/// Has a side effect: doors the player could unlock lose their escort restriction for good, and
	/// only the remaining doors are returned.
	/// </summary>
	public static List<Door> UpdateDoorsUnusableDuringEscort()
	{
		List<Door> unusableDoors = new List<Door>();
		if (allDoors != null)
		{
			for (int i = 0; i < allDoors.Count; ++i)
			{
				Door door = allDoors[i];
				
				if (door._doNotUseForEscort)
				{
					if (!door.CouldBeUnlockedByPlayerOrHope())
					{
						unusableDoors.Add(door);
					}
					else
					{
						door._doNotUseForEscort = false;
					}
				}
			}
		}
		return unusableDoors;
	}

	public List<BoxCollider> GetBoxColliders()
	{
		return boxColliders;
	}
	
	public bool CouldBeUnlockedByPlayerOrHope()
	{
		// Passes true as the test-only flag to both checks, and only a REGULAR satisfaction
		// counts.
		return (usageRestrictions.DoesActorSatisfy(Actor.GetPlayer(), true)
			== UsageRestrictions.ESatisfaction.REGULAR
			|| usageRestrictions.DoesPlayerSatisfy(true) == UsageRestrictions.ESatisfaction.REGULAR)
				? true : false;
	}
	
	/// <summary>
	/// Trace: hacked shut gives false unless testing a remote player hack. An unlocked door with
	/// tryEvenIfOpen unset gives true. A null actor logs a warning and gives false. Otherwise the
	/// restriction result decides. Only a non-test call by the player, with a result other than
	/// SCENARIO, goes on to messaging and the permanent unlock.
	/// </summary>
	public bool CanBeUnlockedBy(Actor actor, bool testOnly,
		bool tryEvenIfOpen = false, bool testForRemotePlayerHack = false)
	{
		if (!isHackedShut || testForRemotePlayerHack)
		{
			if (isLockedAuthority || tryEvenIfOpen)
			{
				if (actor != null)
				{
					bool helperGotAccess;

					bool shouldAct;
					if (usageRestrictions != null)
					{
						UsageRestrictions.ESatisfaction satisfactionState 
							= UsageRestrictions.ESatisfaction.NOT_SATISFIED;
						
						// We may also need to test whether the door can be unlocked by
						// the owning private host after being remotely hacked by Eli...
						if (!testForRemotePlayerHack)
						{
							satisfactionState = usageRestrictions.DoesActorSatisfy(actor, testOnly);
						}
						else
						{
							satisfactionState = usageRestrictions.DoesPlayerSatisfy(testOnly);
						}
						
						helperGotAccess = UsageRestrictions.IsSatisfied(satisfactionState);
						
						shouldAct = (satisfactionState != UsageRestrictions.ESatisfaction.SCENARIO)
							? true : false;
					}
					else
					{
						shouldAct = true;
						helperGotAccess = false;
					}

					bool tryForPermaUnlock = !testOnly && actor.IsPlayer() && shouldAct;
					
					if ( tryForPermaUnlock ) {
						MessageAndSetPermanentState( actor, helperGotAccess );
					}
					
					return helperGotAccess;
				}
				else
				{
					Debug.LogWarning("[Door] CanActorOpen - Actor is null.", this);
					return false;
				}
			}
			else
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Success notifies the restrictions and makes the unlock permanent; failure only notifies.
	/// </summary>
	private void MessageAndSetPermanentState( Actor actor, bool succeeded )
	{
		if ( succeeded ) {
			if (usageRestrictions != null)
			{
				usageRestrictions.OnUsed(actor);
			}
		
			SetPermanentUnlock(true);
		}
		else if (usageRestrictions != null) {
			usageRestrictions.OnNotSatisfied(actor);
		}
	}
	
	/// <summary>
	/// A satisfied check unlocks through TrySetLock, and a player's success also records the first
	/// satisfaction.
	/// </summary>
	public bool TryToUnlockBy(Actor actor)
	{
		bool wasSatisfied = CanBeUnlockedBy(actor, false);
		if (wasSatisfied)
		{
			TrySetLock(false);
			
			if (!everSatisfiedByPlayer && actor.IsPlayer()) {
				FirstSatisfactionByPlayer();
			}
		}
		
		return wasSatisfied;
	}
	
	private void FirstSatisfactionByPlayer()
	{
		everSatisfiedByPlayer = true;
		_doNotUseForEscort = false;
		
		DisableHopeBlocker();
	}
	
	/// <summary>
	/// The instance is only disabled, not destroyed; clearing the reference is what makes
	/// ShouldStopHopeWhenUnlocked return false.
	/// </summary>
	private void DisableHopeBlocker()
	{
		if (hopeBlocker != null)
		{
			hopeBlocker.enabled = false;
			hopeBlocker = null;
		}
	}
	
	public bool ShouldStopHopeWhenUnlocked()
	{
		return hopeBlocker != null;
	}
	
	public bool IsActorWithinTrigger(Actor actor)
	{
		bool value = false;
		
		// Stops at the first trigger that contains the actor.
		for (int i = 0; (i < doorTriggers.Length) && !value; value |= doorTriggers[i].IsActorWithin(actor), ++i) {}
		
		return value;
	}
	
	// Static, does not respect animation.
	public Vector3 GetStaticDoorCenter()
	{
		return transform.position;
	}
	
	/// <summary>
	/// Averages the world centers of the box colliders, so the result follows the animated door. It
	/// falls back to the animation transform, then to the world origin.
	/// </summary>
	public Vector3 GetDoorCenter()
	{
		if (boxColliders != null && boxColliders.Count > 0)
		{
			Vector3 suma = Vector3.zero;
			for (int i = 0; i < boxColliders.Count; ++i)
			{
				suma += boxColliders[i].center + boxColliders[i].transform.position;
			}
			return suma /= boxColliders.Count;
		}
		else if( _doorModelAnimation != null ){
			return _doorModelAnimation.transform.position;
		}
		else
		{
			return Vector3.zero;
		}
	}
	
	private bool isPausedClosing = false;
	
	/// <summary>
	/// Clear and paused: count down, then restart closing from the saved clip time. Blocked and not
	/// yet paused: resample the last pose, save its time, stop the clip and write the time back,
	/// since Animation.Stop rewinds. A normalizedTime of 0 is read as the end the door was heading
	/// for: 0 when closing, 1 otherwise.
	/// </summary>
	private void CheckForCrush(bool checkForStruggles)
	{
		//Check for crush. That is, there's an Actor in the way of this door.
		if (!IsClosing() || IsDoorwayClear(checkForStruggles))
		{
			//The door is no longer trying to close, or it is, but can.
			if (isPausedClosing)
			{
				if (pausedClosingDownTime < Mathf.Epsilon) {
					isPausedClosing = false;
					CloseDoor();
					animationState.time = pausedClosingAnimTime;
				}
				else {
					pausedClosingDownTime -= TimeManager.RealtimeDeltaTime;
				}
			}
		}
		else if (!isPausedClosing)
		{
			//The door is trying to close, but someone is in the way.
			isPausedClosing = true;
			ForceNormalizedTime(lastNormalizedTime);
			pausedClosingAnimTime = animationState.time;
			_doorModelAnimation.Stop();
			animationState.time = pausedClosingAnimTime;
		}

		if (animationState.normalizedTime > 0) {
			lastNormalizedTime = animationState.normalizedTime;
		}
		else {
			if (IsClosing()) {
				lastNormalizedTime = 0;
			}
			else {
				lastNormalizedTime = 1;
			}
		}
	}
	
	/// <summary>
	/// The grapple check treats the door as blocked when the line between defender and initiator
	/// crosses the door segment. Each box then casts a vertical capsule of box height toward its
	/// starting center. Example: moved 0.5 from the start with size.x 1.2 gives a cast length of
	/// 0.5 + 0.6 = 1.1.
	/// </summary>
	private bool IsDoorwayClear(bool checkForStruggles)
	{
		bool isClear = true;
		
		if( checkForStruggles ) {
			Actor player = Actor.GetPlayer();
			if (player != null)
			{
				GrappleInfo grappleInfo = player.GrappleInformation;
				//Eli might not have to be involved.

				if ( (grappleInfo != null) && (this.Intersects2D(
					grappleInfo.DefenderActor.Transform.position, 
					grappleInfo.InitiatorActor.Transform.position )) ) 
				{
					isClear = false;
					pausedClosingDownTime = PausedClosingDownTime;
				}
				
			}
		}
		
		if( isClear && boxColliders != null && boxColliders.Count > 0 )
		{
			for (int i = 0; i < boxColliders.Count; ++i)
			{
				BoxCollider inspectBox = boxColliders[i];

				Vector3 inspectionCenterPosition = 
					inspectBox.transform.position + inspectBox.center;
				Vector3 boxCenterBasedOnSize = inspectBox.size * 0.5f;
				Vector3 starting = inspectionCenterPosition - Vector3.up * boxCenterBasedOnSize.y;
				Vector3 ending = inspectionCenterPosition + Vector3.up * boxCenterBasedOnSize.y;
				
				float doorMovementRayLength = (boxColliderStartingCenters[i] - inspectionCenterPosition).magnitude
					+ boxCenterBasedOnSize.x;
				Vector3 castDirection = (boxColliderStartingCenters[i] - inspectionCenterPosition);
				
				float radiusForCapsule = ( isPausedClosing ) ? DoorThicknessStandard : HalfDoorThicknessStandard;
				
				if (Physics.CapsuleCast (starting, ending, radiusForCapsule, castDirection,
					doorMovementRayLength, RepubliqueCollision.ActorLayers))
				{
					isClear = false;
					pausedClosingDownTime = PausedClosingDownTime;
					break;
				}
				
			}
		}
		
		return isClear;
	}
	
	/// <summary>
	/// Runs once the restriction's required hacks are satisfied, and opens the door straight away
	/// if the player then unlocks it.
	/// </summary>
	private void HandleUsageRestrictions_OnHacksRequiredSatisfied()
	{
		Actor player = Actor.GetPlayer();
		if (player != null)
		{
			if (TryToUnlockBy(player))
			{
				OpenDoor(true); // assume this is valid since it's the first time unlocking it...
			}
		}
		else
		{
			Debug.LogError("[Door] Couldn't retrieve Player Actor when activating all Toggle Hacks in Usage Restrictions.", this);
		}
	}
	
	public void GetFirstAvailableHacks(out BioHack toggleHack, out BioHack doorHack)
	{
		// Returns the first required toggle hack and the first non-null door hack; either can be
		// null.
		toggleHack = (usageRestrictions != null) ? usageRestrictions.GetFirstHackRequired() : null;
		
		doorHack = null;
		for (int i = 0; i < doorHacks.Length; ++i)
		{
			if (doorHacks[i] != null)
			{
				doorHack = doorHacks[i];
				break;
			}
		}
	}
	
	public void DisableAllHacks(bool disable)
	{
		if (usageRestrictions != null)
		{
			usageRestrictions.HacksRequired_SetOverrideDisabled(disable);
		}
		
		for (int i = 0; i < doorHacks.Length; ++i)
		{
			if (doorHacks[i] != null)
			{
				doorHacks[i].OverrideDisabled = disable;
			}
		}
	}
	
	public void StartSolvingHacks(Actor user)
	{
		for (int i = 0; i < doorHacks.Length; ++i)
		{
			if (doorHacks[i] != null)
			{
				doorHacks[i].BeginSolving(user);
			}
		}
	}
	
	public void SetupAsConfinementCellDoor()
	{
		isConfinementCellDoor = true;
	}

	/// <summary>
	/// The permanent unlock is set first, so a lock request is not refused by TrySetLock. Locking
	/// clears it, and unlocking sets it and records the first satisfaction.
	/// </summary>
	private void ForceLockState( bool locked ) {
		SetPermanentUnlock( !locked );
		ModificationTracker.NotifyChange(this);
		TrySetLock( locked );
	}
	
	private void HandleUsageRestrictions_OnHacksRequiredNotSatisfied()
	{
		// Doors that start unlocked are not relocked when hacks become unsatisfied.
		if(!_startsUnlocked)
		{
			ForceLockState( true );
		}
	}
	
	private void OnEventIDTriggeredLockState(string eventID)
	{
		// Matching ignores case. The lock ID is checked first, so it wins if both IDs are equal.
		if (string.Equals(eventID, _onEventIDTriggeredLockDoor, System.StringComparison.OrdinalIgnoreCase))
		{
			if (lockEventsMeanPermaRestricted) {
				usageRestrictions.ForcePermaRestricted(true);
			}
			ForceLockState( true );
		}
		else if (string.Equals(eventID, _onEventIDTriggeredUnlockDoor, System.StringComparison.OrdinalIgnoreCase))
		{
			if (lockEventsMeanPermaRestricted) {
				usageRestrictions.ForcePermaRestricted(false);
			}
			ForceLockState( false );
		}
	}

	/// <summary>
	/// Open and close each start one set of dynamic events and stop another.
	/// </summary>
	private void OnOpenDynamicEvents() {
		DynamicEvent.StartEvents(activateOnOpen);
		DynamicEvent.StopEvents(deactivateOnOpen);
	}

	private void OnCloseDynamicEvents() {
		DynamicEvent.StartEvents(activateOnClose);
		DynamicEvent.StopEvents(deactivateOnClose);
	}
}
