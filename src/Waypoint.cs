using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Node of the cover graph. Its occlusion status is sampled from the influence map's known
/// influencers and cached for at least 0.15 s.
/// </summary>
public class Waypoint : MonoBehaviour
{
	#region static vars

    // The height that the waypoints are placed above the floor they rest upon
    public const float heightAboveFloor = 0.4f;
    // The ideal spacing between adjacent waypoints
    public const float idealCoverSpacing = 0.5f;

    // The character's vertical heigth for vision
    private const float characterRadius = 0.2f;
    // Caps the max error height in placing waypoints
    private const float maxHeightTest = 5.0f;
    // Width of the collider to test for adjacent waypoints
    private const float overlapShereRadius = 2.8f;
    // Range around waypoint to check for possible waypoint connections
    private const float connectionsRadiusCheck = 2.55f;
    // Max distance between two adjacent waypoint Y coordinates
    private const float yDifferenceThreshold = 1.6f;
    // If two waypoints that are within a line's connection check (connectionCheckRadius)
    // of one and other are connected, then we need to check that they are not
    // around a corner. We do this by making sure they are connected
    private const float connectedCornerMaxDistance = 0.55f;
    // The width of the collider used to do line checks for possible waypoint connections
    private const float connectionRadiusTest = 0.1f;

	/// <summary>
	/// Represents the visual status of a waypoint.
	/// </summary>
    public enum OcclusionStatus
    {
        /// <summary>
        /// The order is ascending visibility. Min, Max and every &gt;= comparison depend on it, and
        /// InfluenceValues.All is indexed by it.
        /// </summary>
        CantBeSeen,
        MightBeSeen,
        IsSeen,
        IsClose,
        IsTouching,
    }

    // The default search radius for searches starting at waypoints
    private const float defaultWaypointSearchRadius = 2.0f;
    // The radius of the collider used to create a new connection
    // Assume anything with a radius of 0.25 can fit through connection
    private const float connectionCreationSphereRadius = 0.25f;
	// used for checking whether to keep overlapping connections.
    private const float maxDistanceCornerpointCanBeOffCorner = 0.2f;
	// The max difference quotient between 2 connections with a difference in distance to others from overlapping to stay
    private const float maxQuotientToKeepOverlappingConnection = 1.1f;
	// The inverse quotient value.
    private const float inverseMaxQuotientToKeepOverlappingConnection = 1.0f / maxQuotientToKeepOverlappingConnection;

#region CornerMasks
    public const int NotCoverID = 0;
    public const int nonCornerMask = 0;
    public const int insideCornerMask = 1;
    public const int outsideCornerMask = 2;
    /// <summary>
    /// The flags are bits and may be combined, so corner tests mask out the bit they need.
    /// </summary>
    public const int cornerMask = insideCornerMask | outsideCornerMask;
    public const int outsideCornerNeighborMask = 4;    // Mask of an outside corner neighbor. NOT A VALID CORNER 
    public const int edgeCornerMask = 8;               // Waypoint we want to move onto in crawl mode to peek from the corner
    public const int potentialCornerPeekPointMask = 16;// Waypoint is potential corner peek point in crawl mode (used for threat calculation for enemies)
    public const int Corner_Protrusion = outsideCornerMask; // The cover sticks out here
    public const int Corner_LeftCorner = edgeCornerMask;    // Past the corner, off the cover's edge
	#endregion CornerMasks
    
    public const int notUnderCover = 0;
    public const int isUnderCover = 1;

    // Determines the max amount of game time that can 
    // pass before we want to update our occlusion status
    private const float minTimeToUpdateOcclusionStatus = 0.15f;


    /// <summary>
    /// areaID starts unmarked until a disjoint-set pass assigns it.
    /// </summary>
    public const int UNMARKED = -1;
    private NodeRecord nodeRecord; 
    private DijkstraRecord dijkstraRecord;

    private const float cornerCheckOutDistance = 0.7f;
    private const float cornerCheckReturnDistance = 0.9f;
    private const float cornerCheckAroundDistance = 1.0f;
    private const float cornerCheckWidth = 0.3f;

	#endregion

	#region serialized class members

    [SerializeField]
    private List<Connection> connections;

    [SerializeField]
    private int index;                      // 0 based array index useful for accessing other containers

    [SerializeField]
    [HideInInspector]
    private bool brokenWaypoint;
    [SerializeField]
    [HideInInspector]
    private int countWaypointsConnectedToMe;// count of waypoints connected to this waypoint

    [SerializeField]
    private bool extraWeight;          // Obsolete

    [SerializeField]
    private int coverAdjacentID;           // Id that adjacent connected waypoints share

    [SerializeField]
    private int coverSubgroupID;           // Division of the main coverAdjacentID (created by waypoint editor)

    [SerializeField]
    private int cornerType;                // corner types

    [SerializeField]
    private int underCoverStatus;    
	#endregion

    [HideInInspector]
    public Vector3 hitPointOnFloor; // Where this point was put on the floor
    // Dynamic Members
    private float influence;            // Cached threatValue
    private float lastTimeOcclusionStatusUpdated;

    private OcclusionStatus occlusionStatus;

    private Transform cachedTransform;

    [SerializeField]
    private bool skipCornerCheck;

    private bool isDoorConnected;

    private bool usableDuringEscape = true;
    #region class methods

	#region wp gizmo debug members

	// This is an editor only feature, used to debug connection costs
	public static bool DrawConnectionCost { get; set; }

	// This is an editor only feature, used to debug connection costs
	private static bool drawCornerColors = true;
	public static bool DrawCornerColors
	{
		get { return Waypoint.drawCornerColors; }
		set { Waypoint.drawCornerColors = value; }
	}

	// This is an editor only feature, used to debug in editor influence maps
	public static bool DrawCoverGroups { get; set; }

	// This is an editor only feature, used to debug in editor influence maps
	public static bool DrawInfluenceValues { get; set; }

    // waypoints more than a certain distance from the camera will not draw their connections
    private static float distanceToCull	= 15;
	public static float DistanceToCull
	{
		get { return Waypoint.distanceToCull; }
		set { Waypoint.distanceToCull = value; }
	}

    /// <summary>
    /// If true, the waypoints will not draw lines if they are too far away from the camera.
    /// This is very useful for larger sets of waypoints.
    /// </summary>
	private static bool performDistanceCulling = true;
	public static bool PerformDistanceCulling
	{
		get { return Waypoint.performDistanceCulling; }
		set { Waypoint.performDistanceCulling = value; }
	}

	#endregion

    public DijkstraRecord DijkstraRecord
    {
        get
        {
            return dijkstraRecord;
        }
    }

	public List<Connection> Connections
	{
		get { return this.connections; }
	}

    public Transform CachedTransform
    {
        get
        {
            return this.cachedTransform;
        }
    }
	

    public Vector3 Position { get; private set; }

    
    public int Index
    {
        get
        {
            return this.index;
        }
    }
   
	/// <summary>
	/// Used for marking waypoints for finding disjoint sets.
	/// </summary>
    private int areaID = Waypoint.UNMARKED;
    public int AreaID
    {
        get
        {
            return areaID;
        }
        set
        {
            areaID = value;
        }
    }


	/// <summary>
	///  Instead of referencing objects in the scene, were going to just store the name id
	/// in each waypoint to make it easier for the designers to use it.
	/// </summary>
	public int CoverAdjacentID
    {
		get { return this.coverAdjacentID; }
		set { coverAdjacentID = value; }
    }

	/// <summary>
	/// This belongs to a division of the main cover group, created by waypoint editor.
	/// </summary>
	public int CoverSubgroupId
	{
		get { return coverSubgroupID; }
	}

    /// <summary>
    /// Is there an extra movement cost to refer to the connection between waypoints.
    /// </summary>
    public bool ExtraWeight
    {
        // In gamepad mode, crawl cover always reports no extra weight.
        get
        {
            //When in under cover mode, weight changes have no effect so just ignore 
            if (InGameOptions.Instance.GamepadMode && this.underCoverStatus == isUnderCover)
            {
                return false;
            }

            return this.extraWeight;
        }
    }

    public bool IsCover
    {
        get
        {
            return this.coverAdjacentID != Waypoint.NotCoverID;
        }
    }

    public NodeRecord AStarNodeRecord
    {
        get { return this.nodeRecord; }
    }

    public int CornerType
    {
        get { return this.cornerType; }
        set { this.cornerType = value; }
    }

    public bool IsDoorConnected
    {
        get {return this.isDoorConnected; }
    }

    /// <summary>
    /// This waypoint can be used as a target during escape
    /// </summary>
    public bool UsableDuringEscape
    {
        get { return this.usableDuringEscape; }
        set { this.usableDuringEscape = value; }
    }

	#endregion

    /* Member Methods */
	#region messages

    private void Awake()
    {
        // Runs in Awake, so the records and Position exist before any Start. Position is read once
        // and does not follow later moves of the transform.
        this.nodeRecord = new NodeRecord(this);
        this.dijkstraRecord = new DijkstraRecord();
		this.cachedTransform = this.transform;
        this.Position = this.cachedTransform.position;

        // &= only clears the flag: crawl cover starts out unusable during escape. The setter can
        // change it afterwards.
        usableDuringEscape &= !GetIsCrawlCover();
    }

    private void Start()
    {
        this.occlusionStatus = OcclusionStatus.CantBeSeen;
        this.influence = 0f;

        // brokenWaypoint marks a waypoint with no incoming connections. Together with the outgoing
        // count, it selects one of three errors.
        bool hasConnections = this.connections.Count >= 1;
        if (this.brokenWaypoint)
        {
            if (!hasConnections)
            {
                Debug.LogError("Waypoint (" + name 
                    + ") has no connections to or from it. This will cause characters to "
                    + "get stuck around it. Something is blocking connections to and from "
                    + "this waypoint, or it is not configured.", this);
            }
            else
            {
                Debug.LogError("Waypoint (" + name
					+ ") has no connections to it. This will cause characters to "
					+ "get stuck around it. Something is blocking this waypoint from "
                    + "being connected to, or it is not configured.", this);
            }
        }
        else if (!hasConnections)
        {
            Debug.LogError("Waypoint (" + name
                + ") has no connections from it. This will cause characters to "
                + "get stuck around it. Something is blocking this waypoint from making "
                + "connections, or it is not configured.", this);
        }
        
        // Refreshes need more than 0.15 s since this time. During the first 0.15 s of game time,
        // the status stays CantBeSeen with influence 0.
        this.lastTimeOcclusionStatusUpdated = 0f;

        //Gamepad only: does this waypoint connect to a door waypoint? (not cover!)
        if (InGameOptions.Instance.GamepadMode)
        {
            // Computed only in gamepad mode; otherwise IsDoorConnected stays false.
            // GetDoorsConnected returns null when there are no doors.
            var doors = GetDoorsConnected();
            this.isDoorConnected = doors != null && doors.Count > 0;
        }
    }

    private void OnDestroy()
    {
        // AStarNodeRecord is null after destruction.
        nodeRecord.node = null;
        nodeRecord = null;
    }

	#endregion

    #region static methods
    /// <summary>
    /// Casts down up to 5 units from position on the navigation layers. A floor hit at y = 1 gives
    /// y = 1.4. With no hit, position is returned unchanged.
    /// </summary>
    public static Vector3 AlignPositionToWaypointHeight(Vector3 position)
    {
        // Testing waypoint height
        RaycastHit floorHit;
        Vector3 toReturn;
        if (Physics.Raycast(position, -Vector3.up, out floorHit, maxHeightTest, RepubliqueCollision.NavigationCollisionLayers))
        {
            toReturn = floorHit.point + Vector3.up * Waypoint.heightAboveFloor;
        }
        else
        {
            toReturn = position;
        }

        return toReturn;
    }

    /// <summary>
    /// Tests only the outside-corner bit. cornerType 3 fails, while 1, 4, 8 and 16 pass.
    /// </summary>
    public static bool IsNotOutsideCorner(Waypoint waypointToTest)
    {
        // Inside corners are safe (cannot normally be seen around), but outside corners are dangerous.
        bool returnValue = ((waypointToTest.cornerType & Waypoint.outsideCornerMask) == Waypoint.nonCornerMask);
        return returnValue;
    }

    public static bool IsNotOutsideCornerOrCrawlCover(Waypoint waypointToTest)
    {
        return Waypoint.IsNotOutsideCorner(waypointToTest) && Waypoint.NotCrawlCover(waypointToTest);
    }

    public static bool NotCrawlCover(Waypoint waypointToTest)
    {
        return !waypointToTest.GetIsCrawlCover();
    }

    public static bool OnCoverNotOutsideCorner(Waypoint waypointToTest)
    {
        return waypointToTest.IsCover && ((waypointToTest.cornerType & Waypoint.outsideCornerMask) == Waypoint.nonCornerMask);
    }

    /// <summary>
    /// GetOcclusionStatus may refresh the cached status as a side effect.
    /// </summary>
    public static bool OnSafeCoverNotOutsideCorner(Waypoint waypointToTest)
    {
        return waypointToTest.IsCover
            && ((waypointToTest.cornerType & Waypoint.outsideCornerMask) == Waypoint.nonCornerMask)
            && (waypointToTest.GetOcclusionStatus() == OcclusionStatus.CantBeSeen);
    }

    public static bool IsWaypointCover(Waypoint waypointToTest)
    {
        return waypointToTest.IsCover;
    }

	/// <summary>
	/// Returns the nearest waypoint from the provided position.
	/// </summary>
	public static Waypoint LocateNearWaypoint(Vector3 testPosition)
    {
        return Waypoint.LocateNearWaypoint(testPosition, defaultWaypointSearchRadius, null);
    }

    public static Waypoint LocateNearWaypoint(Vector3 testPosition, bool requireDirectPath)
    {
        ProfileHelper.BeginiOSSample("LocateNearWaypoint");
	    var result = Waypoint.LocateNearWaypoint(testPosition, defaultWaypointSearchRadius, null, requireDirectPath);
        ProfileHelper.EndiOSSample();
        return result;
    }

    public static Waypoint LocateNearWaypoint(Vector3 pos, Func<Waypoint, bool> testMethod)
    {
        return Waypoint.LocateNearWaypoint(pos, defaultWaypointSearchRadius, testMethod);
    }

    public static Waypoint LocateNearWaypoint(Vector3 pos, Func<Waypoint, bool> testMethod, bool requireDirectPath)
    {
        return Waypoint.LocateNearWaypoint(pos, defaultWaypointSearchRadius, testMethod, requireDirectPath);
    }

    public static Waypoint LocateNearWaypoint(Vector3 pos, float radius, Func<Waypoint, bool> testMethod) 
    {
        return Waypoint.LocateNearWaypoint(pos, radius, testMethod, false);
    }

    /// <summary>
    /// Picks the local waypoint closest by squared distance that passes testMethod. Returns null if
    /// there is no influence map, no local list or no match.
    /// </summary>
    public static Waypoint LocateNearWaypoint(Vector3 pos, float radius, Func<Waypoint, bool> testMethod, bool requireDirectPath)
    {
        Waypoint returnWaypoint = null;

        if (InfluenceMap.GetInstance() != null)
        {
            List<Waypoint> localWaypoints = InfluenceMap.GetInstance().GetLocalWaypoints(pos, radius);
            if (localWaypoints != null)
            {
                float minDistance = Mathf.Infinity;

                // Scan over the local waypoints, looking for valid ones
                for (int i = 0; i < localWaypoints.Count; i++)
                {
                    Waypoint testWaypoint = localWaypoints[i];

                    if (testMethod != null && !testMethod(testWaypoint))
                    {
                        continue;
                    }

                    if (testWaypoint != null && testWaypoint.cachedTransform != null)
                    {
                        // If it's the closest one we've seen yet, keep it.
                        float distance = (pos - testWaypoint.cachedTransform.position).sqrMagnitude;
                        if (distance < minDistance)
                        {
                            // Only candidates that beat the current best are raycast. A blocked
                            // one leaves the best unchanged, and farther candidates are still
                            // checked.
                            if (requireDirectPath)
                            {
                                NavMeshHit hit;
                                bool blocked = NavMesh.Raycast(pos, testWaypoint.cachedTransform.position, out hit, RepubliqueNavmesh.AllNavigableLayers);
                                
                                if (!blocked)
                                {
                                    returnWaypoint = testWaypoint;
                                    minDistance = distance;
                                }
                            }
                            else
                            {
                                returnWaypoint = testWaypoint;
                                minDistance = distance;
                            }
                        }
                    }
                }
            }
        }

        return returnWaypoint;
    }

    /// <summary>
    ///         Returns a nearby safe waypoint, or null if none is better than the start.
    /// </summary>
    public static Waypoint CheckSafeWaypointNearby(Waypoint waypointStart,
													float considerableInfluenceDiff, int searchDepth,
													bool preferOccludedPath, bool stayInSameCover,
													bool acceptOnlyOccludedWaypoint, bool compareToCurrent,
													bool preferCorners)
    {
        Waypoint safeWaypoint;
        Waypoint returnWaypoint;

        InfluenceMap influenceMap = InfluenceMap.GetInstance();

        // The first search passes true as its fifth argument.
        bool foundSafeNearby = influenceMap.GetSafeWaypointNearby(waypointStart, searchDepth,
                                                                  preferOccludedPath, stayInSameCover,
                                                                  true, preferCorners, out safeWaypoint);
                             
        // Retries with preferOccludedPath and the fifth argument false. This runs only when the
        // first search failed, unoccluded results are accepted, and the start itself is visible.
        if (!foundSafeNearby && !acceptOnlyOccludedWaypoint && !waypointStart.IsOccluded())
        {
            foundSafeNearby = influenceMap.GetSafeWaypointNearby(waypointStart, searchDepth, false,
                                                                 stayInSameCover,
                                                                 false, preferCorners, out safeWaypoint);
        }

        if (foundSafeNearby)
        {
            // Accepts a different waypoint only if it is safer than the start. A CantBeSeen target
            // beats a visible start. When both are CantBeSeen, the target wins only if the start
            // has same-group neighbours at MightBeSeen (or else IsSeen) or above and the target
            // has none. A MightBeSeen target needs a start at IsSeen or worse. Anything else
            // yields null.
            if (compareToCurrent && safeWaypoint != waypointStart)
            {
                Waypoint.OcclusionStatus safeOccluded = safeWaypoint.GetOcclusionStatus();
                Waypoint.OcclusionStatus startOccluded = waypointStart.GetOcclusionStatus();

                if (safeOccluded == Waypoint.OcclusionStatus.CantBeSeen)
                {
                    if (startOccluded != Waypoint.OcclusionStatus.CantBeSeen)
                    {
                        returnWaypoint = safeWaypoint;
                    }
                    else // Keep going to safe waypoint if there is a completely unoccluded path to it!
                        if (waypointStart.NeighborsAsVisibleAs(Waypoint.OcclusionStatus.MightBeSeen) &&
                            (!safeWaypoint.NeighborsAsVisibleAs(Waypoint.OcclusionStatus.MightBeSeen)))
                        {
                            returnWaypoint = safeWaypoint;
                        }
                        else if (waypointStart.NeighborsAsVisibleAs(Waypoint.OcclusionStatus.IsSeen) &&
                            (!safeWaypoint.NeighborsAsVisibleAs(Waypoint.OcclusionStatus.IsSeen)))
                        {
                            returnWaypoint = safeWaypoint;
                        }
                        else
                        {
                            returnWaypoint = null;
                        }
                }
                else
                    if (safeOccluded == Waypoint.OcclusionStatus.MightBeSeen && startOccluded >= Waypoint.OcclusionStatus.IsSeen)
                    {
                        returnWaypoint = safeWaypoint;
                    }
                    else
                    {
                        returnWaypoint = null;
                    }
            }
            else
            {
                // Also reached when the search returns the start itself.
                returnWaypoint = safeWaypoint;
            }
        }
        else
        {
            returnWaypoint = null;
        }

        return returnWaypoint;
    }
	#endregion

	#region private/protected

    public bool IsBroken()
    {
        return this.brokenWaypoint;
    }
    /// <summary>
    /// A null target gives null; otherwise the first connection whose end index matches is
    /// returned.
    /// </summary>
    public Connection GetConnectionTo(Waypoint targetWaypoint)
    {
        Connection toReturn;
        if (targetWaypoint != null)
        {
            toReturn = GetConnectionTo(targetWaypoint.index);

        }
        else
        {
            toReturn = null;
        }

        return toReturn;
    }

    public Connection GetConnectionTo(int targetIndex)
    {
        Connection returnConnection = null;

        for (int i = 0; i < this.connections.Count; i++)
        {
            if (this.connections[i].endNodeIndex == targetIndex)
            {
                returnConnection = this.connections[i];
                break;
            }
        }

        return returnConnection;
    }

    private void UpdateOcclusionStatus()
    {
        // Throttled with a strict comparison: within 0.15 s of the last update, the cached status
        // and influence are returned.
        if (Time.time - this.lastTimeOcclusionStatusUpdated > minTimeToUpdateOcclusionStatus)
        {
            OcclusionStatus newOcclusion = OcclusionStatus.CantBeSeen;

            List<Influencer> knownInfluencers = InfluenceMap.GetInstance().KnownInfluencers;
            if (knownInfluencers != null)
            {
                int curInfluenceIndex;
                // Stops early once IsTouching, the highest status, is reached.
                for (curInfluenceIndex = 0; 
                     curInfluenceIndex < knownInfluencers.Count && newOcclusion < Waypoint.OcclusionStatus.IsTouching; 
                     curInfluenceIndex++)
                {
                    // The most visible sample among all influencers wins.
                    newOcclusion = Waypoint.Max(newOcclusion, knownInfluencers[curInfluenceIndex].SampleInfluence(this));
                }
            }

            SetOcclusionStatus(newOcclusion);
        }
    }

	/// <summary>
	/// The cached influence value for the current occlusion status.
	/// </summary>
    public float GetInfluence()
    {
        this.UpdateOcclusionStatus();
        return this.influence;
    }

    private void SetOcclusionStatus(Waypoint.OcclusionStatus newOcclusion)
    {
        this.occlusionStatus = newOcclusion;
        // Needs one table entry per OcclusionStatus, five in all, in enum order.
        this.influence = InfluenceValues.All[(int)this.occlusionStatus];
        this.lastTimeOcclusionStatusUpdated = Time.time;
    }


    /// <summary>
    /// Both helpers compare by enum order. On a tie they return newStatus, which holds the same
    /// value.
    /// </summary>
    public static Waypoint.OcclusionStatus Min(Waypoint.OcclusionStatus oldStatus, Waypoint.OcclusionStatus newStatus)
    {
        if (oldStatus < newStatus)
        {
            newStatus = oldStatus;
        }

        return newStatus;
    }

    public static Waypoint.OcclusionStatus Max(Waypoint.OcclusionStatus oldStatus, Waypoint.OcclusionStatus newStatus)
    {
        if (oldStatus > newStatus)
        {
            newStatus = oldStatus;
        }

        return newStatus;
    }

    public OcclusionStatus GetOcclusionStatus()
    {
        this.UpdateOcclusionStatus();
        return this.occlusionStatus;
    }

    public bool IsOccluded()
    {
        this.UpdateOcclusionStatus();
        return this.occlusionStatus == Waypoint.OcclusionStatus.CantBeSeen;
    }

    /// <summary>
    /// Coverpoints stativ forward direction is used to orient the character.
    /// </summary>
    public Vector3 GetCoverNormal()
    {
        return this.transform.forward;
    }

    public int GetCornerType()
    {
        return this.cornerType;
    }

    private void SetCoverNormal(Vector3 normal)
    {
        this.transform.localRotation = Quaternion.LookRotation(normal);
    }

    /// <summary>
    /// Dangerous if this waypoint is visible, or any same-group neighbour is MightBeSeen or worse.
    /// </summary>
    public bool IsPotentiallyDangerous()
    {
        ProfileHelper.BeginiOSSample("IsPotentiallyDangerous");

        this.UpdateOcclusionStatus();

        bool returnValue;
        if (this.occlusionStatus != Waypoint.OcclusionStatus.CantBeSeen)
        {
            returnValue = true;
        }
        else
        {
            returnValue = false;
        }

        if (returnValue == false)
        {
            returnValue = NeighborsAsVisibleAs(Waypoint.OcclusionStatus.MightBeSeen);
        }

        ProfileHelper.EndiOSSample();
        return returnValue;
    }

    /// <summary>
    /// Returns whether a neighbouring waypoint in the same cover group is visible (or more
    /// occluded).
    /// </summary>
    public bool NeighborsAsVisibleAs(Waypoint.OcclusionStatus leastDangerToConsider)
    {
        bool returnValue;

        if (this.connections != null)
        {
            returnValue = false;
            
            for(int connIndex = 0;
                    connIndex < this.connections.Count;
                    connIndex++)
            {
                Connection curConn = this.connections[connIndex];
                Waypoint potentialFriend;
                potentialFriend = InfluenceMap.IndexToWaypointNoValidation(curConn.endNodeIndex);
                // NotCoverID is 0, so two non-cover waypoints pass this group test.
                if (this.CoverAdjacentID == potentialFriend.CoverAdjacentID
                    && potentialFriend.GetOcclusionStatus() >= leastDangerToConsider)
                {
                    returnValue = true;
                    break;
                }

            }
        }
        else
        {
            Debug.LogError("Waypoint connections are NULL", this);
            returnValue = false;
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the lowest occlusion value of its neighbours
    /// </summary>
    /// <returns></returns>
    public Waypoint.OcclusionStatus GetMostDangerousNeighborOcclusion()
    {
        Waypoint.OcclusionStatus mostOccludedNeighbor = Waypoint.OcclusionStatus.CantBeSeen;

        if (this.connections != null)
        {
            for (int connIndex = 0; connIndex < this.connections.Count; connIndex++)
            {
                Connection curConn = this.connections[connIndex];
                Waypoint potentialFriend;
                potentialFriend = InfluenceMap.IndexToWaypointNoValidation(curConn.endNodeIndex);
                if (this.CoverAdjacentID == potentialFriend.CoverAdjacentID
                    && potentialFriend.GetOcclusionStatus() >= mostOccludedNeighbor)
                {
                    mostOccludedNeighbor = potentialFriend.GetOcclusionStatus();
                    if (mostOccludedNeighbor == OcclusionStatus.IsTouching)
                    {
                        // can't get any worse, no need to continue looking.
                        break;
                    }
                }

            }
        }

        return mostOccludedNeighbor;
    }

    public void CheckCornerSides(out bool cornerLeft, out bool cornerRight)
    {
        // Only waypoints with the outside-corner or outside-corner-neighbour bit are probed, along
        // -right and +right. The measured distances are discarded.
        if ((GetCornerType() & Waypoint.outsideCornerNeighborMask) != 0
		    || (GetCornerType() & Waypoint.outsideCornerMask) != 0)
        {
            float cornerLeftDist;
            RaycastHit cornerCheckLeftHitInfo;
            cornerLeft = CoverDetector.GetDistanceToNearestOutsideCorner(transform.position, 
                                                                         -transform.right,
                                                                         Waypoint.cornerCheckOutDistance,
                                                                         Waypoint.cornerCheckReturnDistance,
                                                                         -transform.forward,
                                                                         Waypoint.cornerCheckAroundDistance, 
                                                                         Waypoint.cornerCheckWidth,
                                                                         RepubliqueCollision.NavigationCollisionLayers 
                                                                         , out cornerLeftDist, out cornerCheckLeftHitInfo, true);

            float cornerRightDist;
            RaycastHit cornerCheckRightHitInfo;
            cornerRight = CoverDetector.GetDistanceToNearestOutsideCorner(transform.position, 
                                                                          transform.right,
                                                                          Waypoint.cornerCheckOutDistance, 
                                                                          Waypoint.cornerCheckReturnDistance,
                                                                          -transform.forward,
                                                                          Waypoint.cornerCheckAroundDistance,
                                                                          Waypoint.cornerCheckWidth,
                                                                          RepubliqueCollision.NavigationCollisionLayers, 
                                                                          out cornerRightDist, out cornerCheckRightHitInfo, true);

        }
        else
        {
            cornerLeft = false;
            cornerRight = false;
        }
    }

    /// <summary>
    /// looks to see if any of the connections at this waypoint have a door, and if so, returns them
    /// </summary>
    public List<Door> GetDoorsConnected()
    {
        // Stays null, not an empty list, when no connection has a door.
        List<Door> doorsConnected = null;

        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].DoorBetween != null)
            {
                if (doorsConnected == null)
                    doorsConnected = new List<Door>();

                doorsConnected.Add(connections[i].DoorBetween);
            }
        }

        return doorsConnected;
    }

    public bool GetIsCrawlCover()
    {
        return underCoverStatus == isUnderCover;
    }

    public int GetIndex()
    {
        return this.index;
    }

	#endregion
}
