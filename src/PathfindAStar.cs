using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(Influencee))]
class PathfindAStar : MonoBehaviour {
    const float heuristicWeight = 1.0f;  // controls -how far you are willing to go to find a better path.
    const float distanceToSnapToCover = 0.6f;
    const float extraWeightPointDistanceCostModifier = 2.0f;
    const float extraWeightPointEnterCost = 2.0f;
    Heuristic heuristic;
    HeapPriorityQueue<AStarPriorityQueueNode> openQueue;

    /// <summary>
    /// Static because the NodeRecords live on the shared waypoints, so every instance's search must
    /// get a distinct stamp.
    /// </summary>
    static uint pathfindCounter = 0;
    Influencee influencee;

    bool isAbleToCover = true; // determines if we should be heeding Cover tags or not.

    public float Radius { set { radius = value; } }
    public float catmullRomSmooth = 0.15f;
    float radius = 0.2f;


    void Awake() {
        heuristic = new Heuristic();
        openQueue = new HeapPriorityQueue<AStarPriorityQueueNode>(512);
        influencee = GetComponent<Influencee>();
    }

    public void SetAbleToCover(bool ableToCover) {
        isAbleToCover = ableToCover;
    }

    /// <summary>
    /// Returns 0 when the goal was reached, 1 when it was not and some node was cut off by
    /// maxSearchDistance, 2 when known locked doors blocked it, and 4 otherwise. path runs from the
    /// goal back toward the start and never includes the start waypoint.
    /// </summary>
    int CalculateWaypointPathWithAStar(Waypoint start, Waypoint goal,
                                        float maxSearchDistance,
                                        ref float dangerRatio, out float roughDistance,
                                        bool forceShortestPath, bool useInfluencee,
                                        IList<Door> lockedDoorsKnown,
                                        IList<Door> unusableDoors,
                                        out List<Door> doorsInPath,
                                        out List<GameObject> obstructingObjects,
                                        out List<Waypoint> path) {

        UpdatePathfindCounter();
        heuristic.goal = goal.transform.position;

        obstructingObjects = null;

        float dangerSum = 0.0f;
        float searchedDistance = 0.0f;
        roughDistance = 0.0f;
        path = new List<Waypoint>();
        doorsInPath = new List<Door>();
        obstructingObjects = new List<GameObject>();

        // The start record is reset in place and stamped so it counts as visited in this search.
        NodeRecord node = start.AStarNodeRecord;
        node.connection = null;
        node.costSoFar = 0.0f;
        node.totalDistance = 0.0f;
        node.estimatedTotalCost = heuristic.Estimate(start);
        node.open = true;
        node.lastUpdated = pathfindCounter;

        openQueue.Clear();
        openQueue.Push(node, node.estimatedTotalCost);

        NodeRecord current = null;
        bool outsideMaxSearch = false;

        while (openQueue.Size() > 0) {
            // After the loop ends without reaching the goal, current is the last popped node, so
            // the goal check below fails.
            current = openQueue.First()._obj;
            openQueue.Pop();

            // An older queue entry for a record already expanded at a lower cost is skipped.
            if (!current.open) {
                continue;
            }

            //get out early if we've already found our goal.
            if (current.node == goal) {
                break;
            }

            for (int i = 0; i < current.node.Connections.Count; i++) {

                Connection connection = current.node.Connections[i];
                Waypoint endNode = InfluenceMap.IndexToWaypointNoValidation(connection.endNodeIndex);

                if (!isAbleToCover && endNode.GetIsCrawlCover()) {
                    continue;
                }

                // If there is a door between these two, make sure it's not locked/a hack node!
                // Or baddies will just cheat
                if (connection.DoorBetween != null) {
                    bool canPass = true;
                    if (connection.DoorBetween.ShouldCheckForUnusableInPathfind && unusableDoors != null && unusableDoors.Contains(connection.DoorBetween)) {
                        canPass = false;
                    }
                    // lockedDoorsKnown must be non-null here; the public CalculatePath substitutes
                    // Door.NoDoors. Only known locked doors are reported as obstructing, each at
                    // most once; unusable doors are just skipped.
                    if (!connection.DoorBetween.CanBeOpened && lockedDoorsKnown.Contains(connection.DoorBetween)) {
                        canPass = false;
                        if (!obstructingObjects.Contains(connection.DoorBetween.gameObject))
                            obstructingObjects.Add(connection.DoorBetween.gameObject);
                    }

                    if (!canPass) {
                        continue;
                    }
                }

                float edgeDistanceCost = connection.GetDistanceCost();
                float stepCost;

                // There are two ways to path find,
                // a crow flies pseudo djikstra that takes into regard only distance
                // or a pathfind that uses factors like influence, cover status, and path smoothing.
                if (!forceShortestPath) {
                    if (useInfluencee) {
                        // Influence is scaled by edge length, so dangerSum is danger per unit
                        // walked.
                        stepCost = connection.GetInfluenceCost() * edgeDistanceCost;
                        dangerSum += stepCost;
                    }
                    else {
                        stepCost = 0.0f;
                    }
                    Waypoint startNode = InfluenceMap.IndexToWaypointNoValidation(connection.fromNodeIndex);
                    // extraWeight are points cost more as you want to try to minimize using them unless nessesary.
                    // We want to minimize going into this point as watching camera's feeds is probably the
                    // preferrable option. You also want to penalize staying in them as harder than passing through.
                    if (endNode.ExtraWeight ) {
                        if (startNode.ExtraWeight) {
                            stepCost += edgeDistanceCost * extraWeightPointDistanceCostModifier;
                        }
                        else {
                            stepCost += (edgeDistanceCost * extraWeightPointDistanceCostModifier) + extraWeightPointEnterCost;
                        }
                    }
                }
                else {
                    stepCost = 0.0f;
                }
 
                // This counts every edge examined, including ones rejected below, so dangerRatio
                // averages over the searched area rather than the chosen path.
                searchedDistance += edgeDistanceCost;

                float costSoFar = current.costSoFar + edgeDistanceCost + stepCost;

                NodeRecord successorNode = endNode.AStarNodeRecord;
                float heuristicCost;
                // A stamp from an earlier search means stale data, and the node is treated as
                // unvisited.
                if (successorNode.lastUpdated == pathfindCounter) // node was already visited
                {
                    if (successorNode.costSoFar <= costSoFar) {
                        // This node is already a better route, skip writing to it.
                        continue;
                    }
                    // Reuses the stored heuristic part instead of estimating again.
                    heuristicCost = successorNode.estimatedTotalCost - successorNode.costSoFar;
                }
                else {
                    // Marked closed first so a node beyond the search range keeps its record but
                    // is never queued.
                    successorNode.open = false;
                    successorNode.lastUpdated = pathfindCounter;
                    heuristicCost = heuristic.Estimate(endNode) * heuristicWeight;
                }
                successorNode.costSoFar = costSoFar;
                successorNode.connection = connection;
                successorNode.estimatedTotalCost = costSoFar + heuristicCost;
                successorNode.totalDistance = current.totalDistance + edgeDistanceCost;

                // totalDistance is raw edge length, not cost, so the limit is on walking distance
                // whatever the danger weights. A record is pushed again with its new cost; any
                // older entry for it is skipped when popped.
                if (successorNode.totalDistance < maxSearchDistance) {
                    successorNode.open = true;
                    openQueue.Push(successorNode, successorNode.estimatedTotalCost);
                }
                else {
                    outsideMaxSearch = true;
                }
            }
            current.open = false;
        }

        // if the output path is legit, the whole path is added properly.
        if (current != null && current.node == goal) {
            path.Add(current.node);
            // connection is null only when the goal is the start. The path then holds just the
            // goal, and roughDistance stays 0.
            if (current.connection != null) {
                Waypoint startNode = InfluenceMap.IndexToWaypointNoValidation(current.connection.fromNodeIndex);
                while (startNode.Index != start.Index) {
                    path.Add(startNode);
                    if (current.connection.DoorBetween != null)
                        doorsInPath.Add(current.connection.DoorBetween);

                    roughDistance += current.connection.GetDistanceCost();
                    current = startNode.AStarNodeRecord;
                    startNode = InfluenceMap.IndexToWaypointNoValidation(current.connection.fromNodeIndex);
                }

                // The loop stops before the edge that leaves the start, so that edge's door and
                // length are added here.
                if (current.connection.DoorBetween != null)
                    doorsInPath.Add(current.connection.DoorBetween);
                roughDistance += current.connection.GetDistanceCost();
            }
        }

        // DangerRatio is used to react to how dirty the path is.
        if (searchedDistance != 0) {
            // Example: a dangerSum of 6 over a searched distance of 12 gives 0.5. When nothing was
            // searched, the caller's value is kept.
            dangerRatio = dangerSum / searchedDistance;
        }

        if (path != null && path.Count > 0) {
            // On success no obstructions are reported, even if locked doors were met along the
            // way.
            obstructingObjects = null;
            return 0;
        }
        else {
            if (obstructingObjects.Count < 1)
                obstructingObjects = null;

            if (outsideMaxSearch)
                return 1;
            else if (obstructingObjects != null && obstructingObjects.Count > 0)
                return 2;
            else
                return 4;
        }
    }

    /// <summary>
    /// On wrap the counter restarts at 1 and every stamp is zeroed, so old records from before the
    /// wrap cannot match a new stamp. 0 is never a live stamp.
    /// </summary>
    void UpdatePathfindCounter() {
        if (pathfindCounter < uint.MaxValue) {
            ++pathfindCounter;
        }
        else {
            pathfindCounter = 1;
            List<Waypoint> allWaypoints = InfluenceMap.GetAllWaypoints();
            for (int i = 0; i < allWaypoints.Count; ++i) {
                allWaypoints[i].AStarNodeRecord.lastUpdated = 0;
            }
        }
    }

    /// <summary>
    /// The start uses the nearest suitable waypoint; the goal waypoint must pass
    /// goalWaypointFilter.
    /// </summary>
    public int CalculatePath(Transform startTransform, Vector3 finalPointDestination,
                             bool noCoverPreference, bool snapDestinationToCover,
                             bool rubberbandPath, bool smoothPath, bool forceShortestPath,
                             float maxSearchDistance,
                             List<Door> lockedDoorsKnown,
                             List<Door> unusableDoors,
                             out List<GameObject> obstructingObjects,
                             out TraversablePath aStarPath,
                             Func<Waypoint, bool> goalWaypointFilter) {

        Waypoint startWaypoint = Waypoint.LocateNearWaypoint(startTransform.position, true);
        Waypoint goalWaypoint = Waypoint.LocateNearWaypoint(finalPointDestination, goalWaypointFilter);

        return CalculatePath(startTransform, finalPointDestination,
                             startWaypoint, goalWaypoint,
                             noCoverPreference, snapDestinationToCover,
                             rubberbandPath, smoothPath, forceShortestPath,
                             maxSearchDistance, lockedDoorsKnown, unusableDoors, out obstructingObjects, out aStarPath);
    }

    /// <summary>
    /// Danger is weighed only when this actor's Influencee is enabled, influencers exist and the
    /// debug all-friendly mode is off.
    /// </summary>
    private bool ShouldUseInfluence() {
        return influencee != null &&
               influencee.enabled &&
               Influencer.AllInfluencers != null &&
               Influencer.AllInfluencers.Count > 0 &&
               !Actor.Debug_AllFriendly;
    }

    // This function will attempt to calculate a path using waypoint objects.
    public int CalculatePath(Transform startTransform, Vector3 finalPointDestination,
                             Waypoint startWaypoint, Waypoint goalWaypoint,
                             bool ignoreCover, bool snapDestinationToCover,
                             bool rubberbandPath, bool smoothPath, bool forceShortestPath,
                             float maxSearchDistance,
                             IList<Door> lockedDoorsKnown,
                             IList<Door> unusableDoors,
                             out List<GameObject> obstructingObjects,
                             out TraversablePath aStarPath) {

        // This is our path prior to rubberbanding and neat smoothing, including final point, all waypoints, and the starting position.
        List<PathPoint> precalculatedPath = new List<PathPoint>();

        // Stays null unless ExistPath or the A* search fills it.
        obstructingObjects = null;

        if (lockedDoorsKnown == null) {
            lockedDoorsKnown = Door.NoDoors;
        }

        // 0 found, 1 out of search range, 2 blocked by doors, 3 start or goal waypoint missing, 4
        // no route. aStarPath is null unless a waypoint path was found.
        int pathfindResultCode;
        if (startWaypoint != null && goalWaypoint != null) {

            if (influencee != null) {
                InfluenceMap.GetInstance().UpdateKnownInfluencersPrediction();
            }

            float dangerRatio = 0.0f;

            // Area-level connectivity with the given doors is checked first; A* runs only when the
            // areas connect.
            if (SceneAnalyzer.Instance.ExistPath(startWaypoint.AreaID, goalWaypoint.AreaID, lockedDoorsKnown, unusableDoors, ref obstructingObjects)) {

                float roughDistance;
                List<Door> doorsInPath;
                List<Waypoint> waypointPath;
                pathfindResultCode = CalculateWaypointPathWithAStar(startWaypoint, goalWaypoint,
                                                                    maxSearchDistance,
                                                                    ref dangerRatio, out roughDistance,
                                                                    forceShortestPath, ShouldUseInfluence(),
                                                                    lockedDoorsKnown,
                                                                    unusableDoors,
                                                                    out doorsInPath,
                                                                    out obstructingObjects,
                                                                    out waypointPath);

                // precalculatedPath is built from the goal end: an optional exact destination
                // point, then waypoints goal to start, then the actor's own position.
                if (waypointPath.Count > 0) {
                    bool getCoverVal;
                    bool actorCanUseSnappingCoverAtFinalDestination;

                    // Certain actors won't take cover into account when pathing, and
                    // or might not want to snap to cover.
                    if (!isAbleToCover || forceShortestPath) {
                        // These actors skip the cover test and always try to add the exact
                        // destination point.
                        actorCanUseSnappingCoverAtFinalDestination = true;
                        getCoverVal = false;
                    }
                    else {
                        if (goalWaypoint.IsCover) { // Crates, flat cover, corners, ect
                            // The squared horizontal distance is compared to 0.6, so the
                            // destination counts as at the cover when it lies within about 0.77
                            // units.
                            getCoverVal = (MathAux.SqrMagnitudeIgnoreY(goalWaypoint.transform.position, finalPointDestination) < distanceToSnapToCover);
                        }
                        else {
                            getCoverVal = false;
                        }

                        if (snapDestinationToCover) {
                            // When snapping is requested, the exact destination is added only if
                            // the goal is neither being snapped to as cover nor crawl cover.
                            actorCanUseSnappingCoverAtFinalDestination = !getCoverVal && !goalWaypoint.GetIsCrawlCover();
                        }
                        else {
                            actorCanUseSnappingCoverAtFinalDestination = true;
                        }
                    }

                    if (actorCanUseSnappingCoverAtFinalDestination) {

                        // If the actual last waypoint is not exactly where the AI is planning to go, and the path state is still wearing cover,
                        // We want to make sure the Actor can still see the target destination. If so, we have a visual only point that is not
                        // origionally planned by the waypoint system, but adds fidelity to the IK system.
                        // Wee use Waypoint.AlignPositionToWaypointHeight in order to make sure that the check for standing is without any issue.
                        if (!MathAux.Approx(finalPointDestination.x, goalWaypoint.transform.position.x) || !MathAux.Approx(finalPointDestination.z, goalWaypoint.transform.position.z)) {
                            Vector3 alignedPosition = Waypoint.AlignPositionToWaypointHeight(finalPointDestination + new Vector3(0, 0.01f, 0));

                            NavMeshHit hit;
                            bool navmeshHitScenery = NavMesh.Raycast(goalWaypoint.transform.position, alignedPosition, out hit, RepubliqueNavmesh.AllNavigableLayers);

                            // Testing to check if we're allowed to move from Waypoint to Actual Position deisred.
                            bool linecasted = Physics.Linecast(goalWaypoint.transform.position, alignedPosition, RepubliqueCollision.GetActorStraightPathTestLayers(true));

                            // The exact destination is used only when both the navmesh and the
                            // physics layers show a clear straight line from the goal waypoint.
                            // Otherwise the path ends at the goal waypoint.
                            if (!navmeshHitScenery && !linecasted) {
                                // Add this point using the settings from the last Waypoint, just making the position more accurate to the goal location.
                                int coverAdjacentID = getCoverVal ? goalWaypoint.CoverAdjacentID : 0;
                                precalculatedPath.Add(new PathPoint(alignedPosition, coverAdjacentID, waypointPath[0].GetCoverNormal(), goalWaypoint.GetCornerType()));
                            }
                        }
                    }

                    // Add the final path into the PathPoints list after this.
                    // Note: Waypoints are added from beginning of path to end.
                    for (int pathPointIdx = 0; pathPointIdx < waypointPath.Count; ++pathPointIdx) {
                        precalculatedPath.Add(new PathPoint(waypointPath[pathPointIdx]));
                    }

                    // From the start transform point to the waypoint is not nessesarily a straight point, so we add this point to the end of the path (it's actually the start once reversed)
                    // Note that we want to make sure that the position is realative to the changed relative height (crouching/standing or on a waypoint whos relative height is different than transform position height)
                    Vector3 startTransformRelativePosition = new Vector3(startTransform.position.x, startWaypoint.transform.position.y, startTransform.position.z);
                    precalculatedPath.Add(new PathPoint(startTransformRelativePosition, startWaypoint.CoverAdjacentID, startWaypoint.GetCoverNormal(), startWaypoint.GetCornerType()));

                    if (rubberbandPath) {
                        PathRubberbander.ApplyRubberbanding(ref precalculatedPath, radius, !ignoreCover, ShouldUseInfluence());
                    }

                    if (smoothPath) {
                        precalculatedPath = PathSmoother.GetPathWithCatmullRom(precalculatedPath, catmullRomSmooth);
                    }

                    aStarPath = new TraversablePath();
                    aStarPath.RoughDistance = roughDistance;
                    aStarPath.SetPath(precalculatedPath, dangerRatio);
                    aStarPath.SetDoors(doorsInPath);
                    // ignoreCover drives rubberbanding and this flag, while the snapping above is
                    // driven by isAbleToCover.
                    aStarPath.CaredAboutCover = !ignoreCover;
                }
                else {
                    aStarPath = null;
                }
            }
            else {
                aStarPath = null;

                // Connected when door knowledge is ignored means doors were the obstacle, hence
                // code 2.
                if (SceneAnalyzer.Instance.ExistPath(startWaypoint, goalWaypoint)) {
                    pathfindResultCode = 2;
                }
                else {
                    pathfindResultCode = 4;
                } 
            }
        }
        else {
            pathfindResultCode = 3;
            aStarPath = null;
        }

        return pathfindResultCode;
    }

    // Given a list of waypoints to follow and doors inbetween, create a Traversable path from that knowledge
    public TraversablePath CreateTraversablePath(List<Waypoint> waypoints, List<Door> doors, bool applyRubberBanding, bool applySmoothing) {
        TraversablePath path = new TraversablePath();

        List<PathPoint> precalculatedPath = new List<PathPoint>();

        for (int pathPointIdx = waypoints.Count-1; pathPointIdx >= 0; --pathPointIdx) {
            precalculatedPath.Add(new PathPoint(waypoints[pathPointIdx]));
        }
        
        if (applyRubberBanding) {
            PathRubberbander.ApplyRubberbanding(ref precalculatedPath, radius, false, false);
        }
        if (applySmoothing) {
            precalculatedPath = PathSmoother.GetPathWithCatmullRom(precalculatedPath, catmullRomSmooth);
        }

        // Assemble the path and distance too
        path.SetPath(precalculatedPath);
        path.SetDoors(doors);
        path.CaredAboutCover = false; 
        return path;
    }

    public void RubberbandPath(TraversablePath path, bool careAboutCover) {
        if (path != null && path.Path != null) {
            // The points are copied and swapped in whole. CaredAboutCover stays true only if both
            // the old path and this pass cared.
            List<PathPoint> points = new List<PathPoint>(path.Path);
            PathRubberbander.ApplyRubberbanding(ref points, radius, careAboutCover, ShouldUseInfluence());
            path.Path = points;
            path.CaredAboutCover = path.CaredAboutCover && careAboutCover;
        }
    }
}
