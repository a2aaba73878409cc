/*
 * Keeps a scene-wide singleton that owns the waypoint list, a bit-packed waypoint-to-waypoint
 * line-of-sight table and a spatial grid of waypoints, and answers exposure queries over them.
 * Awake on the first instance loads the table from an ES2 resource file or keeps or allocates one,
 * then builds the grid, while later instances remove themselves. Static helpers resolve waypoint
 * indices through that instance, so the validating ones return null or zero before it exists.
 * Influence queries read each waypoint's GetInfluence, and two breadth-first searches walk
 * open-door connections within a depth limit to pick less exposed waypoints or cover corners.
 * Known influencers are handed in from outside, and their predictions are refreshed at most once
 * every 0.05 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Debug = UnityEngine.Debug;

public class InfluenceMap : MonoBehaviour
{
	private const float guardHeight = 1.8f;
	private const float sightInfluenceDistanceMultiplier = 1.2f;
	private const float sightInfluenceFOVMultiplier = 1.2f;
	
	private const float dynamicInfluenceCalculationSampleDistance = 0.75f;
	private const float predictionDistance = 3.25f;
	private const float minTimeToUpdatePredictions = 0.05f;

	/// <summary>
	/// Bits packed into each int of the line-of-sight table; the index math below also hard-codes
	/// this as a shift by 5.
	/// </summary>
	private const int entryBits = 32;

    [SerializeField]
    private string losTableFileName; // Loads los table data when set from Unity. Null/empty string will prevent file I/O.
    [HideInInspector]
    [SerializeField]
    private int tableSize;
    [HideInInspector]
    [SerializeField]
    private int[] lineOfSightLookupTable;
    [HideInInspector]
    [SerializeField]
    private int lineOfSightLookupTableRows;
    /// <summary>
    /// Row stride for every bit index. It is only reassigned when InitLoSTable reallocates;
    /// otherwise, including after a file load, the serialized value is used.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private int lineOfSightLookupTableColumns;

    /// <summary>
    /// Connection end indices and the static index lookups resolve waypoints by their position in
    /// this list.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<Waypoint> allWaypoints;
    private SpaceManager spaceManager;

    public List<Waypoint> Waypoints {
        get { return allWaypoints; }
    }

    public List<Influencer> KnownInfluencers {
        get { return knownInfluencers; }
    }

	private static InfluenceMap instance;

    /// <summary>
    /// Only the first instance initialises shared state. A second instance destroys just this
    /// component, not its GameObject, and returns before touching anything.
    /// </summary>
    void Awake()
	{
        if (instance == null)
        {
            instance = this;
            InitLoSTable();

            InitSpaceManager();
            DijkstraDistanceCalculator.ResetCounter();
        }
        else if (instance != this)
		{
			DestroyImmediate(this);
			return;
		}
	}

    /// <summary>
    /// For losTableFileName "Level1" this builds "/Binary/Navigation/Level1.los.bytes", which ES2
    /// loads with the Resources save location set in InitLoSTable.
    /// </summary>
    private string GetLineOfSightFile() {
        return string.Format("{0}/{1}{2}", GetNavigationBinaryDirectory(), losTableFileName, GetLineOfSightTablePostFix());
    }

    public static string GetNavigationBinaryDirectory()
    {
        return "/Binary/Navigation";
    }

    public static string GetLineOfSightTablePostFix()
    {
        return ".los.bytes";
    }

    /// <summary>
    /// A named file wins: if it yields an array, that array replaces the serialized table and must
    /// match the waypoint count or ValidateTable throws. A missing directory falls through to the
    /// fallback, and other load exceptions propagate. Without a usable file, the serialized table
    /// is kept when its length fits, otherwise a zeroed table is allocated, in which no waypoint
    /// pair has line of sight.
    /// </summary>
    private void InitLoSTable() {
        if (!string.IsNullOrEmpty(losTableFileName)) {
            int[] table;
            try {
                // NOTE: The contents of each table are assumed to be smaller than ES2's MAX_FILE_SIZE (10MB by default).
                ES2Settings settings = new ES2Settings {
                    saveLocation = ES2Settings.SaveLocation.Resources // ES2Settings.SaveLocation.File is the default, but doesn't work for folders in the Resources subfolder in Editor
                };
                table = ES2.LoadArray<int>(GetLineOfSightFile(), settings);
            } catch (DirectoryNotFoundException) {
                table = null;
            }
            if (table != null) {
                // Valid file, use it
                lineOfSightLookupTable = table;
                ValidateTable();
                return;
            }
        }

        // Example: 100 waypoints need 10000 bits, so ceil(10000 / 32) = 313 ints.
        int tableLength = CalculateTableLength(allWaypoints.Count, allWaypoints.Count);
        if (lineOfSightLookupTable == null || lineOfSightLookupTable.Length != tableLength) {
            // Ensure table is allocated
            lineOfSightLookupTableRows = lineOfSightLookupTableColumns = allWaypoints.Count;
            lineOfSightLookupTable = new int[tableLength];
        }
    }

    /// <summary>
    /// Compares capacity in bits rather than ints. With 100 waypoints the expected value is
    /// ceil(10000 / 32) * 32 = 10016 bits, so a 313-int table passes and 312 or 314 fails. The
    /// exception leaves Awake, so InitSpaceManager is not reached.
    /// </summary>
    private void ValidateTable() {
        int numWaypoints = allWaypoints.Count;
        int numBitEntries = lineOfSightLookupTable.Length * entryBits;
        int expectedBitEntries = Mathf.CeilToInt(numWaypoints * numWaypoints / (float)entryBits) * entryBits;
        if (numBitEntries != expectedBitEntries) {
            string errorMessage = string.Format("The length of table {0} is invalid for the count of waypoints in scene {1}.", GetLineOfSightFile(), Application.loadedLevelName);
            throw new System.Exception(errorMessage);
        }
    }

    /// <summary>
    /// Builds the cell grid and files every waypoint into it; GetLocalWaypoints depends on this
    /// having run in Awake.
    /// </summary>
    void InitSpaceManager()
    {
        spaceManager = new SpaceManager();
        spaceManager.CalculateCellGrid();
        spaceManager.AddWaypointsToCells(allWaypoints);
    }

    /// <summary>
    /// Resetting the clock to 0 lets the first UpdateKnownInfluencersPrediction run once Time.time
    /// passes 0.05. The scene map built here is cleared in OnDestroy.
    /// </summary>
    void Start()
    {
        timeSinceLastPredictionsUpdate = 0.0f;
        SceneAnalyzer.Instance.BuildSceneMap();
    }

    /// <summary>
    /// Only the registered instance clears the singleton and the scene map, so destroying a
    /// duplicate leaves both intact.
    /// </summary>
    private void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
            
            SceneAnalyzer.Instance.ClearSceneMap();
        }
    }

    public List<Waypoint> GetLocalWaypoints(Vector3 position, float radius)
    {
        return spaceManager.GetLocalWaypoints(position, radius);
    }

    /// <summary>
    /// Scratch list shared by every CalculateInfluenceBetween call; it is cleared at the start of
    /// each call, so its contents only hold within one call.
    /// </summary>
    private static List<Waypoint> _approxWaypoints;
    /// <summary>
    /// Collects the distinct waypoints within 0.7 of both end points and of evenly spaced interior
    /// points, then reports their highest and mean GetInfluence. The maximum starts at the
    /// CantBeSeen value, so it never reports less than that. When no waypoint is found, both
    /// outputs equal that value.
    /// </summary>
    public static void CalculateInfluenceBetween(Vector3 point1, Vector3 point2, out float maxInfluence, out float averageInfluence)
	{
		Vector3 diff = point2 - point1;
		float magnitude = diff.magnitude;

        if (_approxWaypoints != null)
        {
            _approxWaypoints.Clear();
        }
        else
        {
            _approxWaypoints = new List<Waypoint>();
        }
        List<Waypoint> approxWaypoints = _approxWaypoints;

		// Get the waypoints along the line between the two points.
		// NOTE: This needs optimization!

		Waypoint waypoint = Waypoint.LocateNearWaypoint(point1, 0.7f, null, false);

		if (waypoint != null) {
			// Add point1's influence.
			approxWaypoints.Add(waypoint);
		}

		waypoint = Waypoint.LocateNearWaypoint(point2, 0.7f, null, false);

		if (waypoint != null && !approxWaypoints.Contains(waypoint)) {
			// Add point2's influence.
			approxWaypoints.Add(waypoint);
		}

		// Interior samples sit every 1/divisions of the segment, excluding both ends. Example:
		// length 3.0 gives floor(3.0 / 0.75) = 4 divisions and samples at t = 0.25, 0.5 and 0.75.
		// Any length under 1.5 gives at most one division and no interior samples.
		int divisions = Mathf.FloorToInt(magnitude / dynamicInfluenceCalculationSampleDistance);
		for (int i = 1; i <= divisions - 1; i++) {
			Vector3 samplePoint = Vector3.Lerp (point1, point2, (float)i / (float)divisions);
			waypoint = Waypoint.LocateNearWaypoint(samplePoint, 0.7f, null, false);
			if(waypoint != null && !approxWaypoints.Contains(waypoint)) {
				approxWaypoints.Add(waypoint);
			}
		}

		if(approxWaypoints.Count > 0) {
			maxInfluence = InfluenceValues.Get(Waypoint.OcclusionStatus.CantBeSeen);
			float totalInfluence = 0.0f;

			for (int i = 0; i < approxWaypoints.Count; i++) {
				float influence = approxWaypoints[i].GetInfluence();
				totalInfluence += influence;
				if(influence > maxInfluence) {
					maxInfluence = influence;
				}
			}

			// The mean is taken over distinct waypoints, so a waypoint near several samples counts
			// once.
			averageInfluence = totalInfluence / approxWaypoints.Count;
		}
		else {
			maxInfluence = InfluenceValues.Get(Waypoint.OcclusionStatus.CantBeSeen);
			averageInfluence = maxInfluence;
		}
	}

    /// <summary>
    /// Breadth-first search from waypointStart that returns in safestWaypoint the candidate with
    /// the lowest OcclusionStatus found within maxDepth connections. Returns true if the start
    /// already counts as ideal, in which case safestWaypoint is the start, or if a different
    /// waypoint was chosen. Returns false if the search kept the start, and false with a null
    /// output when waypointStart is null.
    /// </summary>
    public bool GetSafeWaypointNearby(Waypoint waypointStart, int maxDepth, bool preferCantBeSeenPath, bool preferToStickInSameCoverObj, bool chooseOnlyWaypointCantBeSeen, bool preferCorners, out Waypoint safestWaypoint)
    {
        // Non-recursive BFS to find the safest waypoint nearby.
        if (waypointStart != null)
        {
            // With preferToStickInSameCoverObj off, the same-cover comparisons below are still
            // computed but their results are ignored.
            int coverAdjacentID = Waypoint.NotCoverID;
            int coverSubGroupID = waypointStart.CoverSubgroupId;
            
            if (preferToStickInSameCoverObj)
            {
                coverAdjacentID = waypointStart.CoverAdjacentID;
                // A start that is not adjacent to cover has no object to stick to, so the
                // preference is turned off for this search.
                if (coverAdjacentID == Waypoint.NotCoverID)
                    preferToStickInSameCoverObj = false;
            }

            Queue<BFS_Struct<Waypoint>> queue = new Queue<BFS_Struct<Waypoint>>();
            // Waypoints are marked visited when they are enqueued, so each one is queued at most
            // once.
            List<Waypoint> checkedWaypoints = new List<Waypoint>();

            BFS_Struct<Waypoint> rootItem = new BFS_Struct<Waypoint>(waypointStart, 0);
            queue.Enqueue(rootItem);
            checkedWaypoints.Add(rootItem.obj);

            safestWaypoint = rootItem.obj;

            // The start counts as ideal when it is at most CantBeSeen, is cover, has no neighbour
            // as visible as IsSeen and is not a left corner. In that case the search is skipped
            // and true is returned.
            bool startWaypoint_PerfectPosition = safestWaypoint.GetOcclusionStatus() <= Waypoint.OcclusionStatus.CantBeSeen &&
                                                 safestWaypoint.IsCover &&
                                                 !safestWaypoint.NeighborsAsVisibleAs(Waypoint.OcclusionStatus.IsSeen) &&
                                                 (safestWaypoint.GetCornerType() & Waypoint.Corner_LeftCorner) == 0;
            
            bool idealPositionFound = startWaypoint_PerfectPosition;

            if (!idealPositionFound)
            {
                while (queue.Count != 0)
                {
                    BFS_Struct<Waypoint> current = queue.Dequeue();

                    // Depths enter the queue in non-decreasing order, so once one item is past
                    // maxDepth, every remaining item is too.
                    if (current.height > maxDepth)
                        break;

                    // The start itself (height 0) and left-corner waypoints are never chosen,
                    // though they are still expanded below.
                    if (current.height > 0 && (current.obj.GetCornerType() & Waypoint.Corner_LeftCorner) == 0)
                    {
                        bool fromSameCoverObject = current.obj.CoverAdjacentID == coverAdjacentID && current.obj.CoverSubgroupId == coverSubGroupID;
                        if (!preferToStickInSameCoverObj || fromSameCoverObject)
                        {
                            bool waypointCantBeSeen = current.obj.GetOcclusionStatus() == Waypoint.OcclusionStatus.CantBeSeen;
                            if (!chooseOnlyWaypointCantBeSeen || waypointCantBeSeen)
                            {
                                bool updateSafeWaypoint = false;

                                // A lower OcclusionStatus wins outright. On a tie, a calmer
                                // neighbourhood wins, but only when the current best has a
                                // neighbour at IsSeen or worse. Failing that, with preferCorners,
                                // a protrusion corner found within 3 steps replaces a
                                // non-protrusion one if its neighbourhood is no more dangerous.
                                if(current.obj.GetOcclusionStatus() < safestWaypoint.GetOcclusionStatus())
                                {
                                    updateSafeWaypoint = true;
                                }
                                else if (current.obj.GetOcclusionStatus() == safestWaypoint.GetOcclusionStatus())
                                {
                                    Waypoint.OcclusionStatus safestWaypointNeighborDanger = safestWaypoint.GetMostDangerousNeighborOcclusion();

                                    if (safestWaypointNeighborDanger >= Waypoint.OcclusionStatus.IsSeen && current.obj.GetMostDangerousNeighborOcclusion() < safestWaypointNeighborDanger)
                                    {
                                        updateSafeWaypoint = true;
                                    }
                                    else if (preferCorners && current.height < 4 && (current.obj.CornerType & Waypoint.Corner_Protrusion) != 0 && ((safestWaypoint.CornerType & Waypoint.Corner_Protrusion) == 0))
                                    {
                                        if (current.obj.GetMostDangerousNeighborOcclusion() <= safestWaypoint.GetMostDangerousNeighborOcclusion())
                                        {
                                            updateSafeWaypoint = true;
                                        }
                                    }
                                }
                                
                                if(updateSafeWaypoint)
                                {
                                    safestWaypoint = current.obj;
                                    // A hidden protrusion corner with no neighbour at IsSeen is
                                    // taken as good enough, and the search stops.
                                    if (safestWaypoint.GetOcclusionStatus() == Waypoint.OcclusionStatus.CantBeSeen && (safestWaypoint.GetCornerType() & Waypoint.Corner_Protrusion) != 0 && !safestWaypoint.NeighborsAsVisibleAs(Waypoint.OcclusionStatus.IsSeen))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Expansion only goes through connections with no door or an open door, and
                    // only within the start's cover object when that is preferred.
                    for (int i = 0; i < current.obj.Connections.Count; i++)
                    {
                        Connection conn = current.obj.Connections[i];
                        if (conn.DoorBetween == null || conn.DoorBetween.IsOpen())
                        {
                            Waypoint connectedWaypoint = IndexToWaypoint(conn.endNodeIndex);
                            bool sameCoverObject = false;
                            if (connectedWaypoint.CoverAdjacentID == coverAdjacentID && connectedWaypoint.CoverSubgroupId == coverSubGroupID)
                            {
                                sameCoverObject = true;
                            }

                            if (!preferToStickInSameCoverObj || sameCoverObject)
                            {
                                // Path rule: a neighbour may be entered if it is CantBeSeen, or if
                                // the start is already IsSeen or worse, or, without
                                // preferCantBeSeenPath, if it is below IsSeen. The next check also
                                // rejects neighbours more exposed than the current node or at
                                // IsTouching and above, so a path never gets more exposed as it
                                // goes.
                                if (connectedWaypoint.GetOcclusionStatus() == Waypoint.OcclusionStatus.CantBeSeen || waypointStart.GetOcclusionStatus() >= Waypoint.OcclusionStatus.IsSeen || (!preferCantBeSeenPath && connectedWaypoint.GetOcclusionStatus() < Waypoint.OcclusionStatus.IsSeen))
                                {
                                    if (connectedWaypoint.GetOcclusionStatus() <= current.obj.GetOcclusionStatus() && connectedWaypoint.GetOcclusionStatus() < Waypoint.OcclusionStatus.IsTouching && !checkedWaypoints.Contains(connectedWaypoint))
                                    {
                                        BFS_Struct<Waypoint> newItem = new BFS_Struct<Waypoint>(connectedWaypoint, current.height + 1);
                                        queue.Enqueue(newItem);
                                        checkedWaypoints.Add(newItem.obj);
                                    }
                                }
                            }
                        }
                    }
                }

                queue.Clear();
                
                // False here means nothing better was found, and safestWaypoint still holds the
                // start.
                return (safestWaypoint != waypointStart);
            }

            return true;
        }

        safestWaypoint = null;
        return false;
    }


    /// <summary>
    /// Breadth-first walk along the start's cover object (same CoverAdjacentID and CoverSubgroupId)
    /// that collects protrusion corners at or below minimumSafety. The walk stops at each
    /// protrusion it reaches and at left corners, so it finds the first corner along each route, up
    /// to maxDepth steps away. The start is always expanded and is included when it qualifies. A
    /// maximumNeighborDanger of IsSeen or above turns off the neighbour test, and the list is empty
    /// when nothing qualifies.
    /// </summary>
    public List<Waypoint> FindCornerNeighborsOnSide(Waypoint waypointStart, int maxDepth, Waypoint.OcclusionStatus minimumSafety, Waypoint.OcclusionStatus maximumNeighborDanger)
    {
        List<Waypoint> foundWaypoints = new List<Waypoint>();

        Queue<BFS_Struct<Waypoint>> queue = new Queue<BFS_Struct<Waypoint>>();
        List<Waypoint> checkedWaypoints = new List<Waypoint>();

        BFS_Struct<Waypoint> rootItem = new BFS_Struct<Waypoint>(waypointStart, 0);
        queue.Enqueue(rootItem);
        checkedWaypoints.Add(rootItem.obj);

        while (queue.Count != 0)
        {
            BFS_Struct<Waypoint> current = queue.Dequeue();

            if (current.height > maxDepth)
                break;

            bool getNeighbors;

            if (current.height == 0)
            {
                getNeighbors = true;
                if ((current.obj.GetCornerType() & Waypoint.Corner_Protrusion) != 0)
                {
                    if (current.obj.GetOcclusionStatus() <= minimumSafety)
                    {
                        if (maximumNeighborDanger >= Waypoint.OcclusionStatus.IsSeen || !current.obj.NeighborsAsVisibleAs(maximumNeighborDanger))
                        {
                            foundWaypoints.Add(current.obj);
                        }
                    }
                }
            }
            else if ((current.obj.GetCornerType() & Waypoint.Corner_Protrusion) != 0)
            {
                getNeighbors = false;

                if (current.obj.GetOcclusionStatus() <= minimumSafety)
                {
                    if (maximumNeighborDanger >= Waypoint.OcclusionStatus.IsSeen || !current.obj.NeighborsAsVisibleAs(maximumNeighborDanger))
                    {
                        foundWaypoints.Add(current.obj);
                    }
                }
            }
            else if ((current.obj.GetCornerType() & Waypoint.Corner_LeftCorner) != 0)
            {
                getNeighbors = false;
            }
            else
            {
                getNeighbors = true;
            }

            if (getNeighbors)
            {
                for (int i = 0; i < current.obj.Connections.Count; i++)
                {
                    Connection conn = current.obj.Connections[i];
                    if (conn.DoorBetween == null || conn.DoorBetween.IsOpen())
                    {
                        // This lookup does no checks, so every connection end index must be a
                        // valid position in allWaypoints.
                        Waypoint connectedWaypoint = IndexToWaypointNoValidation(conn.endNodeIndex);

                        if (connectedWaypoint.CoverAdjacentID == waypointStart.CoverAdjacentID && connectedWaypoint.CoverSubgroupId == waypointStart.CoverSubgroupId)
                        {
                            // The test uses the current node's facing, not the neighbour's.
                            // Expansion continues only from waypoints facing within 10 degrees of
                            // the start, which stops the walk where the cover turns away from the
                            // start's facing.
                            if (Vector3.Angle(waypointStart.transform.forward, current.obj.transform.forward) < 10.0f)
                            {
                                if (!checkedWaypoints.Contains(connectedWaypoint))
                                {
                                    BFS_Struct<Waypoint> newItem = new BFS_Struct<Waypoint>(connectedWaypoint, current.height + 1);
                                    queue.Enqueue(newItem);
                                    checkedWaypoints.Add(newItem.obj);
                                }
                            }
                        }
                    }
                }
            }
        }

        return foundWaypoints;
    }

    /// <summary>
    /// Queue entry that pairs a node with its BFS depth; height 0 is the root.
    /// </summary>
    struct BFS_Struct<T>
    {
        public T obj;
        public int height;

        public BFS_Struct(T p_obj, int p_height)
        {
            obj = p_obj;
            height = p_height;
        }
    }

    /// <summary>
    /// Number of ints needed for a rows x columns bit matrix, rounded up; 100 x 100 gives 313.
    /// </summary>
    private static int CalculateTableLength(int rows, int columns) {
		return Mathf.CeilToInt ((rows * columns) * (1.0f / entryBits));
	}

    //Writes data to the 2D los bit array.
    private void WriteToLineOfSightLookupTable(bool hasLineOfSight, int row, int col)
	{
		// Sets or clears a single bit without changing the other 31 bits of the same int.
		int fullBitIndex = CalculateFullBitIndex(row, col);
		int bitEntryIndex = fullBitIndex >> 5; // Dividing by 32 to get the index for a 32-bit int
		// Same as fullBitIndex % 32 for non-negative indices. Example: with 100 columns, row 3 and
		// col 7 give bit 307, which is int 9 (307 >> 5) and bit 19 (307 - 288).
		int bitInEntryIndex = fullBitIndex - entryBits * bitEntryIndex;

		// For bit 31 the mask is negative; the OR, the AND-with-complement and the != 0 test still
		// work on it.
		int mask = 1 << bitInEntryIndex;

		if (hasLineOfSight) {
            lineOfSightLookupTable[bitEntryIndex] |= mask;
		}
		else {
			mask = ~mask;
            lineOfSightLookupTable[bitEntryIndex] &= mask;
		}
	}

    public bool DebugReadFromLineOfSightLookupTable(int waypointFrom, int waypointTo)
    {
        return ReadFromLineOfSightLookupTable(waypointFrom, waypointTo);
    }

    /// <summary>
    /// Bounds-checked read: an index past the end of the table logs an error and reports no line of
    /// sight instead of throwing.
    /// </summary>
    private bool ReadFromLineOfSightLookupTable(int row, int col)
	{
		int fullBitIndex = CalculateFullBitIndex(row, col);
		int bitEntryIndex = fullBitIndex >> 5;
        
        if (bitEntryIndex < lineOfSightLookupTable.Length)
        {
            int bitInEntryIndex = fullBitIndex - entryBits * bitEntryIndex;

            int mask = 1 << bitInEntryIndex;
            int bitMasked = lineOfSightLookupTable[bitEntryIndex] & mask;
            return bitMasked != 0;
        }
        else
        {
            Debug.LogError("Out of bounds read error in LoS lookup table!", this);
            return false;
        }
	}

    /// <summary>
    /// Unchecked variant used by ThereIsLineOfSight: row and col must be valid waypoint indices for
    /// the current table, or the array access throws.
    /// </summary>
    public bool ReadFromLineOfSightLookupTableFast(int row, int col)
    {
        int fullBitIndex = col + row * lineOfSightLookupTableColumns;
        int bitEntryIndex = fullBitIndex >> 5;

        int bitInEntryIndex = fullBitIndex - entryBits * bitEntryIndex;
        int mask = 1 << bitInEntryIndex;
        int bitMasked = lineOfSightLookupTable[bitEntryIndex] & mask;
        return bitMasked != 0;
    }

    /// <summary>
    /// Calculates the full bit index given an entry index and a bit index.
    /// </summary>
    /// <param name="row">The 2D row into the array</param>
    /// <param name="column">The 2D column into the array</param>
    private int CalculateFullBitIndex(int row, int column)
	{
		return row * lineOfSightLookupTableColumns + column;
	}

	/*
	* This will give the LOS data related to the waypoints passed in ray traced on the y > 0 line
	* So there must be a straight line between the waypoints with both y > 0 whether on ground or not.
	*/
	public bool ThereIsLineOfSight(Waypoint waypointFrom, Waypoint waypointTo)
	{
        // Row is the source waypoint and column the target, so the lookup is directional; the bits
        // for (a, b) and (b, a) are stored separately.
        return ReadFromLineOfSightLookupTableFast(waypointFrom.GetIndex(), waypointTo.GetIndex());
	}

	/// <summary>
	/// Returns null when no map instance exists or when index is at or past the end of the waypoint
	/// list.
	/// </summary>
	public static Waypoint IndexToWaypoint(int index)
	{
		if (instance != null) {
			int numWaypoints = instance.allWaypoints.Count;
			if (numWaypoints > index) {
				return instance.allWaypoints [index];
			}
		}

        return null;
    }

    /// <summary>
    /// Assumes the instance exists and that index is in range.
    /// </summary>
    public static Waypoint IndexToWaypointNoValidation(int index)
    {
        return instance.allWaypoints[index];
    }

    public static List<Waypoint> GetAllWaypoints()
    {
        InfluenceMap influenceMap = InfluenceMap.GetInstance();
		if (influenceMap != null) {
			return GetInstance ().allWaypoints;
		} else {
			return null;
		}
    }

    /// <summary>
    /// Returns 0 both when there is no instance and when the waypoint list is unassigned.
    /// </summary>
    public static int GetWaypointCount()
    {
        InfluenceMap influenceMap = InfluenceMap.GetInstance();
		if (influenceMap != null) {
			return (instance.allWaypoints != null) ? instance.allWaypoints.Count : 0;
		} else {
			return 0;
		}
    }

    /// <summary>
    /// Refreshes predictions first, then calls GetInfluence on every non-null waypoint and discards
    /// the results.
    /// </summary>
    public static void DebugUpdateAllWaypoints()
    {
        if (instance != null)
        {
            instance.UpdateKnownInfluencersPrediction();

            if (instance.allWaypoints != null)
            {
                for (int i = 0; i < instance.allWaypoints.Count; i++)
                {
                    Waypoint w = instance.allWaypoints[i];
                    if (w != null)
                    {
                        w.GetInfluence();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores a reference to the caller's list, not a copy.
    /// </summary>
    public void SetKnownInfluencers(List<Influencer> influencers)
    {
        knownInfluencers = influencers;
    }

	/// <summary>
	/// Holds the Time.time of the last prediction refresh; Start sets it to 0.
	/// </summary>
	private float timeSinceLastPredictionsUpdate;

    private List<Influencer> knownInfluencers;
	/// <summary>
	/// Throttled to at most one refresh per 0.05 s of game time, however many callers ask; null
	/// entries are skipped.
	/// </summary>
	public void UpdateKnownInfluencersPrediction() {
		if (Time.time - timeSinceLastPredictionsUpdate > minTimeToUpdatePredictions) {
			timeSinceLastPredictionsUpdate = Time.time;
			if (knownInfluencers != null) {
				for (int i = 0; i < knownInfluencers.Count; i++) {
					Influencer influencer = knownInfluencers [i];
					if (influencer != null) {
						influencer.UpdatePrediction ();
					}
				}
			}
		}
	}
	
	public static InfluenceMap GetInstance()
	{
		return instance;
	}

}
