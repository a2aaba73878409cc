/*
 * Handles several parts of an actor's life: escaping along a copy of a leader's path, tracking
 * followers, finishing or cancelling movement, moving items between inventories, reserving
 * engagement nodes, idle look-around, gamepad control flags, choosing patrol points, stealing from
 * other actors, and pausing movement on another actor's request. Movement methods share
 * traversalStatus and currentPath: CancelMovement sets INVALID and drops the path,
 * CompleteMovement empties the path and sets COMPLETE, and the pause methods switch between
 * WAITING and TRAVERSING. Stealing runs as a small state machine on _stealingStatus:
 * BeginAttemptingToSteal first, StealUpdate each tick until the animation ends, then StealEnd to
 * undo the setup. Every item transfer goes through AddItem, which sends the added-item
 * notification and refreshes the networked inventory object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
      

public partial class Actor : MonoBehaviour
{
	//=========================************************===========************************============================//
	// ESCAPING
	//=========================************************===========************************============================//
	public void EscapeUpdate()
    {
        // Replans only after more than a second since the last pathfind, and only when there is no
        // usable route: the status is invalid, no path was found, or the actor is traversing a
        // path that has run out of points.
        if (timeSinceLastPathfind > 1.0f)
        {
            if (traversalStatus == TraversalStatus.INVALID ||
                traversalStatus == TraversalStatus.NO_PATH ||
                (traversalStatus == TraversalStatus.TRAVERSING && currentPath.Empty()))
            {
                PlanEscapePath();
            }
        }
    }
    
    public void EscapeExit()
    {
        // Pathfinding respects cover again and the actor slows on arrival; CompleteMovement then
        // empties the path and sets COMPLETE if a path exists.
        pathfindOptions.ignoreCover = false;
        decelerateToDestination = true;
        CompleteMovement();
    }

    public void AddFollower(Actor follower)
    {
        // The duplicate check keeps each follower in the list at most once, so a single
        // RemoveFollower call is enough to drop it.
        if(!followers.Contains(follower))
        {
            followers.Add(follower);
        }
    }
    
    public void RemoveFollower(Actor follower)
    {
        followers.Remove(follower);
    }
    
    public bool NeedsToWaitOnFollowers()
    {
        // The leader waits only while it is not avoiding and the escort is not interrupted.
        bool needsToWaitOnFollowers = false;
        if(avoidanceStatus == AvoidanceStatus.NOT_AVOIDING && !IsEscortInterrupted())
        {
            // Stops at the first follower that wants the leader to wait but is not itself waiting
            // for the leader, so two actors never hold each other up; e.g. a follower with both
            // flags true is skipped, one with true and false makes the result true.
            for(int i = 0; i < followers.Count && !needsToWaitOnFollowers; ++i)
            {
                needsToWaitOnFollowers = followers[i].NeedsLeaderToWait && !followers[i].needsToWaitForLeader;
            }
        }
        return needsToWaitOnFollowers;
    }

    //=========================================================================
    // MOVEMENT
    //=========================================================================
    private void ClearCurrentPath()
    {
        
        // The null check lets this run when there is no path; the path is emptied before the
        // reference is dropped.
        if(currentPath != null)
        {
            currentPath.Clear();
            currentPath = null;
        }
    }

    public void CancelMovement()
    {
        // Unlike CompleteMovement, this marks the route INVALID and discards the path object,
        // which EscapeUpdate treats as a reason to replan.
        traversalStatus = TraversalStatus.INVALID;
        ClearCurrentPath();
    }

    Vector3 OffsetAlignmentTowardsDoor(Vector3 alignment, Door door)
    {
        // The direction is flattened to the horizontal plane so the offset never changes the
        // point's height.
        Vector3 direction = door.transform.position - alignment;
        direction.y = 0.0f;
        direction.Normalize();

        return OffsetAlignmentTowardsDoor(alignment, direction);
    }

    Vector3 OffsetAlignmentTowardsDoor(Vector3 alignment, Vector3 direction)
    {
        const float kDistToPlaceCharacterIdealSearchSpace = 0.1f;
        const float kDoorFootprintWidth = 0.625f;
        float radius = GetCapsuleRadius() + 0.15f; // an extra little bit of buffer

        // Worked example: a capsule radius of 0.3 gives radius 0.45 and a distance of 0.625 - (0.1
        // + 0.45) = 0.075 toward the door; a capsule radius above 0.375 makes the distance
        // negative and moves the point away from the door.
        float minimumDistanceIdealSearchSpace = kDoorFootprintWidth - (kDistToPlaceCharacterIdealSearchSpace + radius);
        return alignment + direction * minimumDistanceIdealSearchSpace;
    }

    bool CopyLeaderPathfindingData(Actor leader)
    {
        // Any previous path is cleared first, so a failed copy leaves the follower with no path
        // rather than a stale one.
        ClearCurrentPath();
        
        bool hasNextDestination;
        if (leader.currentPath != null)
        {
            currentPath = (TraversablePath)leader.currentPath.Clone();
            if(currentPath.Path != null && leader.nextDestination != null)
            {
                // Appends a point built from the leader's current destination, with its cover and
                // corner data, to the end of the copied list.
                currentPath.Path.Add(new PathPoint(leader.nextDestination.position, leader.nextDestination.coverAdjacentID, leader.nextDestination.coverNormal, leader.nextDestination.cornerType));
            }
            // The copy's start point is moved to this actor's own position, aligned to waypoint
            // height, so the route begins where the follower stands.
            currentPath.FixUpPathStartPoint(Waypoint.AlignPositionToWaypointHeight(transform.position));

            // Doors are read from the leader's path before the next line trims that path, so the
            // list still holds doors the trim may remove.
            List<Door>  doors = leader.currentPath.GetDoors();
            // This modifies the leader's own path, not the copy.
            leader.currentPath.TrimPathToOutsideFarthestDoor(leader);

            PathPoint nextPoint = currentPath.PeekNextPoint();
            if (nextPoint != null)
            {
                // Uses the next point's waypoint, or else a waypoint near its position, as the
                // start of a door-ignoring path whose doors are gathered with the copy's doors
                // into a local list.
                Waypoint wp = nextPoint.waypointBase;
                if (wp == null)
                {
                    wp = Waypoint.LocateNearWaypoint(nextPoint.position);
                }

                if (wp != null)
                {
                    TraversablePath reversedPath;
                    CalculatePathIgnoringDoors(wp, out reversedPath);
                    if (reversedPath != null)
                    {
                        List<Door> currentDoors = currentPath.GetDoors();
                        List<Door> reversedDoors = reversedPath.GetDoors();

                        if (reversedDoors != null)
                        {
                            if (currentDoors != null)
                            {
                                currentDoors.AddRange(reversedDoors);
                            }
                            else
                            {
                                currentDoors = reversedDoors;
                            }
                        }
                    }
                }
            }

            // When the leader's path crosses doors, the leader's goal point is nudged toward the
            // first door by the offset computed above.
            if (doors != null && doors.Count > 0)
            {
                Door firstDoor = doors.First();
                PathPoint goalPoint;
                if (leader.currentPath.GetGoalPathpoint(out goalPoint) && goalPoint != null)
                {
                     goalPoint.position = OffsetAlignmentTowardsDoor(goalPoint.position, firstDoor);
                }
            }
            
            // The first point of the copy becomes nextDestination; traversal starts only if such a
            // point exists.
            hasNextDestination = currentPath.PopNextPathPoint(out nextDestination);
            
            if(hasNextDestination)
            {
                traversalStatus = TraversalStatus.TRAVERSING;
                
                // Restrictive doors and stored alignment tests are cleared so results gathered for
                // an earlier route do not apply to the new one.
                currentPerception.restrictiveDoors.Clear();
                ClearStoredAlignmentTests();
            }
        }
        else
        {
            // With no leader path to copy, the escort is escaped and false is returned, so callers
            // must handle a follower that did not start moving.
            Debug.LogError("CopyLeaderPathfindingData - MAJOR ERROR - Leader has no path to copy. " +
                "This is usually caused when:\n" +
                "1) there's no Confinement Cell in the level,\n" +
                "2) the Waypoints leading to the Confinement Cell are not setup properly (connections broken, etc.),\n" +
                "3) the World Geo is not setup properly or is blocking the path to the Confinement Cell.\n" +
                "4) something has gone HORRIBLY wrong.\n" +
                        "", this);
            EscapeEscort(true);
            hasNextDestination = false;
        }
        return hasNextDestination;
    }

    //=========================
    // FOLLOWING
    //=========
    public void FollowStart(GameObject target)
    {
        if (target != null)
        {
            // The handshake flag is raised and the path cleared, so the follower does not move on
            // an old route before its leader data arrives.
            needsFollowHandshake = true;
            ClearCurrentPath();

            // The actor looks at the leader only when the target has both an AINode and an Actor
            // component.
            AINode aiNode = target.GetComponent<AINode>();
            if (aiNode != null)
            {
                Actor leader = target.GetComponent<Actor>();
                if (leader)
                {
                    LookAt(leader.VisionReference.gameObject, false);
                }
            }
        }
    }

    public void FollowEnd(GameObject target)
    {
        if (target != null)
        {
            // Removes this actor from the leader's follower list; StopLookAt runs even when the
            // target is null.
            Actor leader = target.GetComponent<Actor>();
            if (leader != null)
            {
                leader.RemoveFollower(this);
            }
        }
        StopLookAt();
    }

    //=========================
    // INVENTORY
    //=========
    public void SetupMasterInventory(MasterInventory inventory)
    {
        SetInventory(inventory);
    }

    public bool HasItem(BaseItem item)
    {
        // An actor with no inventory has no items.
        MasterInventory activeInventory = GetInventory();
        return activeInventory != null && activeInventory.HasItem(item);
    }

    public bool HasItems(List<string> baseItemIDs)
    {
        BaseItem firstItemNotInInventory;
        return HasItems(baseItemIDs, out firstItemNotInInventory);
    }

    public bool HasItems(List<string> baseItemIDs, out BaseItem firstItemNotInInventory)
    {
        // With no inventory the result is false and the out item stays null, so a null item alone
        // does not mean every item is present.
        firstItemNotInInventory = null;
        bool hasItems;
        MasterInventory activeInventory = GetInventory();
        if (activeInventory != null)
        {
            hasItems = activeInventory.HasItems(baseItemIDs, out firstItemNotInInventory);
        }
        else
        {
            hasItems = false;
        }
        return hasItems;
    }

    public bool AddItem(BaseItemInstance item)
    {
        bool swappedItemQuantities;
        return AddItem(item, out swappedItemQuantities);
    }

    public bool AddItem(BaseItemInstance item, out bool swappedItemQuantities)
    {
        bool added;
        MasterInventory activeInventory = GetInventory();
        if (activeInventory != null)
        {
            added = activeInventory.AddItem(item, out swappedItemQuantities);
        }
        else
        {
            added = false;
            swappedItemQuantities = false;
        }

        // The added-item notification fires only on success.
        if (added)
        {
            ItemNotifier.NotifyOnItemAdded(item);
        }

        // Runs even when nothing was added, so the networked object always matches the current
        // item count.
        UpdateNetviewInventoryObject();
        return added;
    }

    public bool AddInventory(MasterInventory inventory)
    {
        // Transfers every item with dialog off; inside AttemptStealAllItemsFrom the looting flag
        // only selects dialog cues, so here it has no effect beyond the transfer.
        return AttemptStealAllItemsFrom(inventory, true, false);
    }

    public void AddItems_Debug(string[] baseItemIDs)
    {
        // Nothing is added when the actor has no inventory or the ID list is null or empty.
        if (GetInventory() == null)
        {
            Debug.LogWarning("AddItems_Debug - Actor has no active inventory for the items to be added to.", this);
            return;
        }

        if (baseItemIDs == null || baseItemIDs.Length == 0)
        {
            Debug.LogError("AddItems_Debug - Items list specified is null or empty.", this);
            return;
        }

        // Failures are collected into one string and reported as a single warning after the loop,
        // rather than stopping at the first bad ID.
        string errors = string.Empty;
        for (int i = 0; i < baseItemIDs.Length; i++)
        {
            string baseItemID = baseItemIDs[i];
            if (!string.IsNullOrEmpty(baseItemID))
            {
                BaseItemInstance itemInstance;
                if (ItemDatabase.Instance.ConstructBaseItemInstance(this, baseItemID, out itemInstance, true))
                {
                    if (!AddItem(itemInstance))
                    {
                        errors = errors + "Could not add item: '" + baseItemID + "'.\n";
                    }
                }
                else
                {
                    errors = errors + "Could not constructed item: '" + baseItemID + "'.\n";
                }
            }
            else
            {
                // This message has no trailing newline, so it runs into the next message in the
                // warning text.
                errors += "ItemID specified is null or empty.";
            }
        }

        if (string.IsNullOrEmpty(errors))
        {
            Debug.Log("AddItems_Debug - Complete success!", this);
        }
        else
        {
            Debug.LogWarning("AddItems_Debug - " + errors, this);
        }
    }

    public void AddItems_Debug(bool onlyToolsAndGears)
    {
        // A null list from the filter adds nothing and logs nothing.
        List<string> baseItemIDs = CommonItemFilters.Debug_GetBaseItemIDs(onlyToolsAndGears);
        if (baseItemIDs != null)
        {
            string[] baseItemIDArray = baseItemIDs.ToArray();
            AddItems_Debug(baseItemIDArray);
        }
    }

    public void CompleteMovement()
    {
        // The path object is kept but emptied, and the status becomes COMPLETE only when a path
        // exists.
        if(currentPath != null)
        {
            currentPath.Clear();
            traversalStatus = TraversalStatus.COMPLETE;
            onAutoCoverMovement = false;    
        }

        AI.PursuitActionData pursuitActionData = GetActionData<AI.PursuitActionData>();
        // Pursuit is marked completed only when pursuit data with a target exists; avoidance is
        // reset in every case.
        if(pursuitActionData != null && pursuitActionData.Target != null)
        {
            pursuitActionData.Completed = true;
        }
        avoidanceStatus = AvoidanceStatus.NOT_AVOIDING;
    }
    
    private void PauseMovement()
    {
        traversalStatus = TraversalStatus.WAITING;
    }
    
    private bool ResumeMovement()
    {
        // While another actor holds a pause, the status stays WAITING and false is returned.
        bool canResume = actorRequestingPause == null;
        if(canResume)
        {
            traversalStatus = TraversalStatus.TRAVERSING;
        }
        return canResume;
    }
    
    //=========================================================================
    // ENGAGING
    //=========================================================================
    public void DeactivateEngagementNode(AINode aiNode)
    {
        if (aiNode != null)
        {
            // Clears every reservation on the node, not only this actor's, before deactivating it.
            aiNode.ClearAllReservations();
            aiNode.SetActivated(false);
        }
    }
    
    public void SetEngagementNode(AINode aiNode)
    {
        // Reservation handling runs only when the node changes; calling again with the same node
        // leaves reservations and status as they are.
        if(aiNode != targetAINode)
        {
            if(engagementStatus != EngagementStatus.NONE)
            {
                if (targetAINode != null)
                {
                    // An engaging actor holds an engagement reservation and may have engaged the
                    // node's distraction, so both are released; in any other status only a plain
                    // reservation is cleared.
                    if (engagementStatus == EngagementStatus.ENGAGING)
                    {
                        targetAINode.ClearEngagementReservation(this);
                        Distraction  distraction = targetAINode.GetComponent<Distraction>();
                        if(distraction != null)
                        {
                            currentPerception.distractionsEngaged.Remove(distraction);
                        }
                    }
                    else
                    {
                        targetAINode.ClearReservation(this);
                    }
                }

                // Status returns to NONE, so the actor must engage the new node again.
                engagementStatus = EngagementStatus.NONE;
            }
            targetAINode = aiNode;
            
            if(targetAINode != null)
            {
                targetAINode.SetActivated(true);
            }
        }

        // Keep this separated so we can handle the case of pursuit following a distraction.
        if (targetAINode != null)
        {
            // The distraction object is recomputed on every call, even for the same node, so it
            // always matches the node currently held.
            if (targetAINode.GetComponent<Distraction>() != null)
            {
                currentDistractionObject = targetAINode.gameObject;
            }
            else
            {
                currentDistractionObject = null;
            }
        }
        else
        {
            currentDistractionObject = null;
        }
    }
    
    private void ForceEngagementStatus(EngagementStatus status)
    {
        // Sets the status directly, with none of the reservation bookkeeping SetEngagementNode
        // does.
        engagementStatus = status;
    }

    //=========================************************===========************************============================//
	// LOOKING
	//=========************************************************************************************************==========//
	public void LookAround()
	{
        // Default sway is 20 degrees of yaw and -16 degrees of pitch around the body's forward
        // direction.
        float horizontalLookAmount = 20.0f;
        float verticalLookAmount = -16.0f;
        
        Vector3 facingDirection;
        if(isPlayer && sensors != null)
        {
            Vector3 cameraPosition = BioCamManager.Instance.MainCamera.transform.position;
            float squaredDistance = (transform.position - cameraPosition).sqrMagnitude;
			// Comparing squared distances skips a square root; if the camera is within sight range
			// and inside the horizontal sight angle, the player looks toward it with half the
			// sway.
			if(squaredDistance < sensors.SightDistanceSqr &&
               global::Sensors.IsFacingTargetPosition(cameraPosition, visionReference.position, visionReference.forward, sensors.HorizontalSightAngle))
			{
                horizontalLookAmount = 10.0f;
                verticalLookAmount = -8.0f;
                facingDirection = cameraPosition - visionReference.position;
            }
            else
            {
                facingDirection = transform.forward;
            }
        }
        else
        {
            facingDirection = transform.forward;
        }
        
        // Yaw follows sin(t), one cycle about every 6.28 seconds; pitch follows cos(0.5t + 1.73),
        // about every 12.57 seconds, so the two axes never line up into a fixed loop. At t = pi/2
        // the yaw is the full 20 degrees.
        facingDirection = Quaternion.AngleAxis(horizontalLookAmount * Mathf.Sin(Time.time), transform.up) * facingDirection;
        facingDirection = Quaternion.AngleAxis(verticalLookAmount * Mathf.Cos(Time.time * 0.5f + 1.73f), transform.right) * facingDirection;
        
        // The look target is a point offset from the vision reference along the swayed direction,
        // not a fixed distance away.
        animator.SetLookAtPosition(visionReference.position + facingDirection);
	}			

    //=========================
    // GAMEPAD CONTROL
    //=========
    public void BeginPlayerControl()
    {
        // Taking gamepad control starts idle and out of cover; UpdatePlayerControl then recomputes
        // idle from movement every tick.
        idle = true;
        overGamepadControl = true;
        coverStatus = CoverStatus.NotInCover;
    }
    
    public void UpdatePlayerControl()
    {
        idle = !IsMoving();
    }
    
    public void EndPlayerControl()
    {
        idle = false;
        overGamepadControl = false;
        coverStatus = CoverStatus.NotInCover;

        // Only gamepad-driven movement is marked complete; any other traversal status is left as
        // it is.
        if (traversalStatus == TraversalStatus.MOVING_BY_GAMEPAD)
        {
            traversalStatus = TraversalStatus.COMPLETE;
        }

        if(isPlayer)
        { 
            // The player's capsule radius goes back to the standing value when gamepad control
            // ends.
            colliderData.SetRadius(standingCapsuleRadius);
        }
    }
    
    //=========================================================================
    // BEHAVIORS
    //=========================================================================
    public void BeginIdle()
    {
        idle = true;
    }
        
    public void EndIdle()
    {
        idle = false;
    }

    public void LookAt(GameObject target, bool requireLineOfSight)
    {
        // Without a look-at manager both LookAt and StopLookAt do nothing.
        if (lookAtManager != null)
        {
            lookAtManager.LookAt(target, requireLineOfSight);    
        }
    }

    public void StopLookAt()
    {
        if (lookAtManager != null)
        {
            lookAtManager.StopLookAt();
        }
    }
        
    public float GetMaxLookAtTime()
    {
        // A fixed limit of 2 seconds.
        return 2.0f;
    }
    
    
    public TraversalStatus GetTraversalStatus()
    {
        return traversalStatus;
    }
    
    //=========================
    // PATROLLING
    //=========
    public void SetCurrentPatrolRoute(PatrolRoute newPatrolRoute)
    {
        currentPerception.assignedPatrol = newPatrolRoute;
        // Index -1 means no point completed or targeted yet, and direction 1 walks the route
        // forward; the change event fires even when the route is null.
        lastCompletedPatrolPointIndex = -1;
        targetPatrolPointIndex = -1;
        patrolDirection = 1;
        if(OnPatrolRouteChanged != null)
        {
            OnPatrolRouteChanged(currentPerception.assignedPatrol);
        }
    }

    public PatrolRoute GetCurrentPatrolRoute()
    {
        return currentPerception.assignedPatrol;
    }

    public void SetPatrolRoutesForGlobalThreatLevels(IPatrolRoutes routes)
    {
        patrolRoutes = new PatrolRouteCollection();

        // If a given threat level patrol route is not assigned for a level
        // use the previous threat level(closer to the default setting)
        // as a default
        patrolRoutes.patrolRoute = routes.PatrolRouteElevated;
            
        // Each level falls back to the resolved level below; e.g. with only Elevated and High
        // assigned, Guarded uses Elevated, High stays High and Severe uses High.
        patrolRoutes.patrolRouteOnGuarded = routes.PatrolRouteGuarded ?? routes.PatrolRouteElevated;
        patrolRoutes.patrolRouteOnHigh = routes.PatrolRouteHigh ?? patrolRoutes.patrolRouteOnGuarded;
        patrolRoutes.patrolRouteOnSevere = routes.PatrolRouteSevere ?? patrolRoutes.patrolRouteOnHigh;

        patrolRoutes.gamepadPatrolRoute = routes.GamepadPatrolRouteElevated;

        patrolRoutes.gamepadPatrolRouteOnGuarded = routes.GamepadPatrolRouteGuarded ?? routes.GamepadPatrolRouteElevated;
        patrolRoutes.gamepadPatrolRouteOnHigh = routes.GamepadPatrolRouteHigh ?? patrolRoutes.gamepadPatrolRouteOnGuarded;
        patrolRoutes.gamepadPatrolRouteOnSevere = routes.GamepadPatrolRouteSevere ?? patrolRoutes.gamepadPatrolRouteOnHigh;

        // The current route is re-chosen at once so the new collection takes effect without
        // waiting for a threat change.
        UpdateCurrentPatrolRoute();                    
    }
    
    public bool HasPatrolRoute()
    {
        return currentPerception.assignedPatrol != null;
    }
    
    public bool WantsToPatrol()
    {
        if (currentPerception.assignedPatrol != null)
        {
            if (currentPerception.assignedPatrol.Sentry)
            {
                // If the assigned route is a sentry, always just start the behavior regardless where we are.
                return true;
            }
            else if (currentPerception.assignedPatrol.PatrolPoints.Count > 1)
            {
                 // If this is not a sentry and has more than one patrol point, start the behavior regardless where we are
                return true;
            }
            else if (currentPerception.assignedPatrol.PatrolPoints.Count == 1)
            {
                 // If this is not a sentry and only has one patrol point, only start the behavior if we are not already there
                return !IsOnPatrolPoint(0);
            }
        }
        // No route, or a non-sentry route with no points, means no patrol.
        return false;
    }

    public bool IsOnPatrolPoint(int patrolPointIndex)
    {
        if (currentPerception.assignedPatrol != null)
        {
            return currentPerception.assignedPatrol.OnPatrolPoint(transform.position, patrolPointIndex);
        }

        // Logs an error and returns false when called with no route assigned.
        Debug.LogError("[ACTOR] Checking if " + name + " is on a patrol point, but there is no patrol route.", this);
        return false;
    }

    public void OnPatrolGoalComplete()
    {
        // The reached point becomes the last completed one, and the wait direction index returns
        // to -1, the value CompletedPatrolPointDirections checks for.
        lastCompletedPatrolPointIndex = targetPatrolPointIndex;
        currentWaitDirectionIndex = -1;
    }
    
    public int GetTargetPatrolPointIndex()
    {
        return targetPatrolPointIndex;
    }
    
    public bool CompletedPatrolPointDirections()
    {
        return currentWaitDirectionIndex == -1;
    }
    
    public bool AssignedPatrolIsSentry()
    {
        return currentPerception.assignedPatrol != null && currentPerception.assignedPatrol.Sentry;
    }
    
    public bool OnAnyAssignedPatrolPoint()
    {
        return currentPerception.assignedPatrol != null && currentPerception.assignedPatrol.OnAnyPatrolPoint(transform.position);
    }
    
    public GameObject SelectNextPatrolPoint()
    {
        if (currentPerception.assignedPatrol != null)
        {

           
            // Returns null when there is no route, the route has no points, or the last completed
            // index is not below the point count.
            if (currentPerception.assignedPatrol.PatrolPoints != null && currentPerception.assignedPatrol.PatrolPoints.Count > 0)
            {
                
                // make sure we haven't completed the last patrol point already
                if (lastCompletedPatrolPointIndex < currentPerception.assignedPatrol.PatrolPoints.Count)
                {
                    int nextPatrolPointIndex;
                    
                    
                    if (!currentPerception.assignedPatrol.Sentry)
                    {
                        // If we've already completed a patrol point, and we are on either of those patrol points, 
                        // select the next point index for us to go to.
                        if (lastCompletedPatrolPointIndex >= 0 && IsOnPatrolPoint(lastCompletedPatrolPointIndex))
                        {
                            // The route computes the next index from the completed one, and may
                            // change patrolDirection through the ref argument, e.g. reversing at
                            // an end.
                            nextPatrolPointIndex = currentPerception.assignedPatrol.CalculateNextPatrolPointIndex(lastCompletedPatrolPointIndex, ref patrolDirection);
                        }
                        else
                        {
                            // If we haven't been along this patrol route (yet or anymore?) then attempt to navigate to it first
                            nextPatrolPointIndex = currentPerception.assignedPatrol.GetClosePatrolPoint(transform.position, lastCompletedPatrolPointIndex);

                            // If the closest point is the one just completed, stepping along the
                            // route keeps the actor from walking back to it.
                            if (nextPatrolPointIndex == lastCompletedPatrolPointIndex) // ensure we dont go back to the last patrol vp we were at, if they're both far
                            {
                                nextPatrolPointIndex = currentPerception.assignedPatrol.CalculateNextPatrolPointIndex(lastCompletedPatrolPointIndex, ref patrolDirection);;
                            }

                        }
                    }
                    else 
                    {
                        // A sentry with one point always goes to point 0; with more points it
                        // keeps the point it stands on, or else moves to the closest one.
                        if (currentPerception.assignedPatrol.PatrolPoints.Count < 2)
                        {
                            nextPatrolPointIndex = 0;
                        }
                        else
                        {
                            if (!currentPerception.assignedPatrol.TryGetPatrolPointOn(transform.position, out nextPatrolPointIndex))
                            {
                                nextPatrolPointIndex = currentPerception.assignedPatrol.GetClosePatrolPoint(transform.position, lastCompletedPatrolPointIndex);
                            }                            
                        }
                    }
                    
                    // The point object is read before the index is stored; SetNextPatrolIndex then
                    // resets wait directions only when the target changes.
                    GameObject nextPatrolPointObj = currentPerception.assignedPatrol.PatrolPoints[nextPatrolPointIndex].gameObject;
                    SetNextPatrolIndex(nextPatrolPointIndex);
                    
                    return nextPatrolPointObj;
                }
                
            }
        }
        return null;
    }
    
    private void SetNextPatrolIndex(int nextIndex)
    {
        // Reselecting the same point keeps the current wait direction progress instead of starting
        // over.
        if (targetPatrolPointIndex != nextIndex)
        {   
            targetPatrolPointIndex = nextIndex;
            currentWaitDirectionIndex = -1;
        }
    }

    //=========================************************===========************************============================//
    // INTERACTION
    //=========**************************************************************************===============//

    public void BeginAttemptingToSteal(GameObject target, bool looting)
    {
        // The pickpocket or loot line plays only when the actor is traversing a path toward the
        // target.
        if (traversalStatus == TraversalStatus.TRAVERSING)
        {
            // Pickpocket sounds
            PlayDialog(looting ? "LootBody" : "PickPock", true);
        }

        // Perceived danger and a holstered weapon stay in force until StealEnd sets them back.
        minimumPerceivedSafetyLevel = PerceivedSafetyLevel.POTENTIAL_DANGER;
        shouldKeepWeaponHolstered = true;
        
        AttemptToStartStealing(target, looting);

        LookAt(target, true);
    }

    private void AttemptToStartStealing(GameObject target, bool looting)
    {

        if (target != null)
        {
            // A missing target or one without an Actor sets NOT_STEALING; a target out of position
            // sets TOO_FAR, which StealUpdate retries each tick.
            Actor targetActor = target.GetComponent<Actor>();
            if (targetActor != null)
            {
                // The pickpocket walk starts once the target is visible and close; StealEnd clears
                // it.
                if (!looting && InRangeToPlayPickpocketWalk(targetActor))
                {
                    // Play the pickpocket walk if we are close
                    animator.SetBool(AnimHashes.pickpocketWalk, true);
                }
                
                if (CheckInPositionToSteal(targetActor, looting))
                {
                    StealStart(targetActor, looting);
                }
                else
                {
                    _stealingStatus = EStealingStatus.TOO_FAR;
                }
            }
            else
            {
                _stealingStatus = EStealingStatus.NOT_STEALING;
            }
        }
        else
        {
            _stealingStatus = EStealingStatus.NOT_STEALING;
        }
    }

    bool InRangeToPlayPickpocketWalk(Actor targetActor)
    {
        // Starts at infinity and is filled in by CanSeeTarget, so an unseen target can never count
        // as in range.
        float sqrDist = Mathf.Infinity;
        
        // We only need to be close enough to play the walk if we can also see them
        if (CanSeeTarget(targetActor.gameObject, ref sqrDist)) 
        {
            // 1.5 squared is 2.25, so the walk plays within 1.5 units.
            const float playPickpocketWalkDistanceSqr = 1.5f * 1.5f;
            return sqrDist < playPickpocketWalkDistanceSqr;
        }
        return false;
    }
    
    public Vector3 GetStealPosition(bool looting)
    {
        if (looting)
        {
            return GetLootPosition();
        }
        else
        {
            return GetPickPocketPosition();
        }
    }

    Vector3 GetPickPocketPosition()
    {
        return transform.position;
    }
    
    Vector3 GetLootPosition()
    {
        // Uses the loot socket, else the hips bone, else the actor's root position.
        Transform lootTarget = _lootSocket != null ? _lootSocket : GetBoneTransform(HumanBodyBones.Hips);

        if (lootTarget != null)
        {
            return lootTarget.position;
        }
        else
        {
            return transform.position;
        }
    }

    bool CheckInPositionToSteal(Actor targetActor, bool looting)
    {
        Vector3 stealPosition = targetActor.GetStealPosition(looting);

        // Looting needs the thief within 0.5 units of the loot point; pickpocketing allows 1.0
        // units.
        float maxApproachDistance = looting ? 0.5f : 1.0f;

        bool facingStealTargetPos;
        if (!looting)
        {
            Vector3 directionToTarget = (stealPosition - transform.position);
            directionToTarget.y = 0.0f;
            directionToTarget.Normalize();

            // For pickpocketing the point is pulled back toward the thief by the target's capsule
            // radius, so distance is measured to the target's edge, and the thief must face it
            // within 30 degrees.
            stealPosition -= directionToTarget * targetActor.GetCapsuleRadius();

            facingStealTargetPos = IsFacingHeading(directionToTarget, 30.0f);         
        }
        else
        {
            facingStealTargetPos = true;
        }

        float maxApproachDistanceSqr = maxApproachDistance * maxApproachDistance;
        float sqrDistanceToGoal = MathAux.SqrMagnitudeIgnoreY(stealPosition, transform.position);

        // If we are pickpocketing then we increase the max allowed distance to account for the target still moving
        if (!looting)
        {
            // 0.4f ^ 2 = 0.16f 
            const float kPickPocketMinDistanceAssumingMoving = 0.4f;
            const float kPickPocketMinDistanceAssumingMovingSqrd = kPickPocketMinDistanceAssumingMoving * kPickPocketMinDistanceAssumingMoving;
            // Very close, under 0.4 units (0.16 squared), the facing test is waived; e.g. 0.3
            // units away while facing sideways passes, but at 0.9 units the thief must face the
            // target.
            facingStealTargetPos |= sqrDistanceToGoal < kPickPocketMinDistanceAssumingMovingSqrd;
        }

        // Besides facing and distance, both actors must be roughly on the same floor, and a
        // pickpocket also needs a direct path to the target.
        return facingStealTargetPos && sqrDistanceToGoal < maxApproachDistanceSqr && SpaceManager.ApproxOnSameFloor(transform.position, stealPosition) && (looting || IsPathToTargetDirect(targetActor.gameObject));
    }

    public void StealStart(Actor targetActor, bool looting)
    {
        if(targetActor != null)
        {
            // Movement completes and both weapons are cleared before the animation, so no walk or
            // weapon pose plays over the steal.
            _stealingStatus = EStealingStatus.ACTIVELY_STEALING;

            // Stopping all other animations.
            CompleteMovement();
            SetActiveWeapon(null);
            SetUnholsteredWeapon(null, false);

            Vector3 lootPosition = targetActor.GetStealPosition(looting);
            
            // Orient towards steal target
            Vector3 directionToTarget = lootPosition - transform.position;
            directionToTarget.y = 0.0f;
            // Heading is set from a flattened direction so the thief turns toward the steal point
            // without tilting.
            SetRequestedHeading(directionToTarget, true);

            // Start loot.
            int stealAnim = looting ? AnimHashes.loot : AnimHashes.pickpocket;
            // The animation's tag hash equals the same value, which StealUpdate uses to tell
            // whether the steal state is current.
            PlayOneShotAnimationBool(stealAnim, stealAnim, 0);
        }
        else
        {
            _stealingStatus = EStealingStatus.NOT_STEALING;
        }
    }

    public void StealUpdate(GameObject target, bool looting)
    {
        // We shouldnt do a cancelable animation until we determine we cant be aggroed
        // there is a delay on being pursued and we dont want to cancel out
        // before we find out we are being pursued.
        if (!GetIsBeingPursued())
        {
            // Only TOO_FAR and NOT_STEALING are retried; COMPLETED_STEALING stays until StealEnd,
            // so items are taken at most once per attempt.
            if (_stealingStatus == EStealingStatus.TOO_FAR || _stealingStatus == EStealingStatus.NOT_STEALING)
            {
                AttemptToStartStealing(target, looting);
            }

            if (_stealingStatus == EStealingStatus.ACTIVELY_STEALING)
            {
                int stealAnim = looting ? AnimHashes.loot : AnimHashes.pickpocket;

                // While layer 0's current state carries the steal tag, a transition on that layer
                // means the animation is leaving, so the items are transferred at its end.
                if (currentAnimationStateInfo[0].TagHash == stealAnim)
                {
                    if (animator.IsInTransition(0))
                    {
                        CompleteStealing(target, looting);
                    }
                    else if(!looting )
                    {
                        // This value affects how long the match target will be allowed to scale the remaining time. A value of 0.1 will extend the 
                        // remaining time by 10% and thus allow for smaller time ownership by the target while they mostly continue in their normal 
                        // motion under their own direction and power - we want that extra time window for them to leave the pickpocket reach.
                        float normalizedTime = currentAnimationStateInfo[0].NormalizedTime;

                        // The matchEnd animator float can override the end time we want to match to.
                        // Match targeting is useful so that steal or lifting up of the body does not
                        // have a noticeable pop in position if the actors are not in just the right position 
                        // (which is actually not common as the two brains are very different)
                        float matchEndScale = animator.GetFloat(AnimHashes.matchEnd);
                        // An animator value above 0.1 overrides the end time; otherwise the
                        // pickPocketMatchTargetEndTime field is used.
                        float matchEnd = matchEndScale > 0.1f ? matchEndScale : pickPocketMatchTargetEndTime;
                            
                        // Matching starts only when none is running and the clip has not yet
                        // passed the end time.
                        if (!animator.isMatchingTarget && normalizedTime < matchEnd)
                        {
                            StartPickpocketMatchTarget(target, normalizedTime, matchEnd);
                        }
                    }
                }
                else if (nextAnimationStateInfo[0].TagHash != stealAnim && !animator.GetBool(stealAnim))
                {
                    _stealingStatus = EStealingStatus.NOT_STEALING;
                }
            }
        }
        else
        {
            // Once pursuit is detected stealing stops and the escape cooldown restarts.
            _stealingStatus = EStealingStatus.NOT_STEALING;
            ResetEscapeCooldownTimer();
        }
    }

    void StartPickpocketMatchTarget(GameObject target, float normalizedTime, float matchTargetEndTime)
    {
        Actor actor = target.GetComponent<Actor>();
        if(actor != null)
        {
            Vector3 pickPocketPosition = actor.GetPickPocketPosition();
            Vector3 directionToTarget = pickPocketPosition - transform.position;
            directionToTarget.y = 0.0f;
            directionToTarget.Normalize();
            Quaternion pickPocketDirection = Quaternion.LookRotation(directionToTarget);
            float clipLength = currentAnimationStateInfo[0].Length;
            // Converts the remaining normalized time to seconds; e.g. end 0.6, now 0.2 and a 2
            // second clip give 0.8 seconds.
            float matchTime = (matchTargetEndTime - normalizedTime) * clipLength;
            // The target point is moved ahead by where the target is predicted to be after that
            // time, so the thief meets it rather than the place it was.
            pickPocketPosition += actor.GetPredictedMovementOffset(matchTime);
            // The target receives the predicted center point; the thief's own match point is
            // pulled back by the target's radius on the next line.
            actor.destinationMatch = new Character.DestinationMatch(pickPocketPosition, actor.transform.position, matchTime, 0.0f);
            pickPocketPosition -= directionToTarget * actor.GetCapsuleRadius();

            // Clearing the requested heading lets the match target's rotation steer the body
            // instead of the heading logic.
            ClearRequestedHeading();
            // The mask weights only horizontal position, with rotation weight 0, so height comes
            // from the animation.
            animator.MatchTarget(pickPocketPosition, pickPocketDirection, AvatarTarget.Body, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), normalizedTime, matchTargetEndTime);
        }
        else
        {
            _stealingStatus = EStealingStatus.COMPLETED_STEALING;
        }
    }

    void CompleteStealing(GameObject target, bool looting)
    {
        Actor actor = target.GetComponent<Actor>();
        if(actor != null)
        {
            // Transfers the target's items and records the time on the target; the status becomes
            // COMPLETED_STEALING even when the target has no Actor.
            AttemptStealAllItemsFrom(actor.GetInventory(), looting);

            actor._lastTimeStoleFrome = Time.time;
        }
        
        _stealingStatus = EStealingStatus.COMPLETED_STEALING;
    }

    bool AttemptStealAllItemsFrom(MasterInventory targetInventory, bool looting, bool playDialog = true)
    {
        if (targetInventory != null)
        {
            bool attemptedAtLeatOnce = false;
            bool pickUpSuccessful = false;
            bool pickUpFailed = false;

            List<BaseItem> itemsToRemove = new List<BaseItem>();
            LinkedList<BaseItemInstance> itemsPickedUp = new LinkedList<BaseItemInstance>();
            LinkedList<BaseItemInstance> itemsFailedToPickUp = new LinkedList<BaseItemInstance>();
            // Items to discard are only collected here and removed after the loop, because
            // changing the dictionary while enumerating its values throws
            // InvalidOperationException.
            foreach (BaseItemInstance itemInstance in targetInventory.Items.Values)
            {
                attemptedAtLeatOnce = true;
                bool swappedItemQuantities;
                if (AddItem(itemInstance, out swappedItemQuantities))
                {
                    pickUpSuccessful = true;

                    // When quantities were swapped the item stays in the target inventory and is
                    // not stat-tracked, though it still counts as picked up.
                    if (swappedItemQuantities)
                    {
                    }
                    else
                    {
                        itemsToRemove.Add( itemInstance.BaseItem);
                        if (isPlayer)
                        {
                            ProgressionMgr.StatTracker.OnItemAddedToInventory(itemInstance.BaseItem.DisplayName, itemInstance);
                        }
                    }
                    itemsPickedUp.AddLast(itemInstance);
                }
                else
                {
                    pickUpFailed = true;
                    itemsFailedToPickUp.AddLast(itemInstance);
                }
            }

            if(isPlayer)
            {
                // The player's pickup toast gets the picked-up list, which may be empty.
                ItemPickUpToast.Instance.OnItemsPickUp(itemsPickedUp);
            }
            
            for (int i = 0; i < itemsToRemove.Count; i++)
            {
                BaseItem item = itemsToRemove[i];
                targetInventory.DiscardItem(item);
            }

            // The owner refreshes its networked object and loot pouch after the transfer.
            if(targetInventory.Owner != null)
            {
                targetInventory.Owner.OnAttemptStealAllItemsFrom();
            }

            if (playDialog)
            {
                string unknownCue;
                string complexCue;
                string simpleCue;

                if (looting)
                {
                    unknownCue = "LootFail";
                    complexCue = "LootSuccess";
                    simpleCue = "LootSuccess";
                }
                else
                {
                    unknownCue = "PickPockFail";
                    complexCue = "PickPockSuccess";
                    simpleCue = "PickPockSuccess";
                }

                string dialogCue = null;
                // No items at all gives the failure cue; a mix of successes and failures and full
                // success each give a success cue; only failures give a per-item or generic
                // failure cue.
                if(!attemptedAtLeatOnce)
                {
                    dialogCue = unknownCue;
                }
                else if(pickUpSuccessful && pickUpFailed)
                {
                    if (looting)
                    {
                        // When looting, one picked-up item can map to its own cue; more than one
                        // falls back to the generic cue.
                        dialogCue = GetCueForItems(itemsPickedUp, ItemCueMapping.GetLootCueFromItem, complexCue);
                    }
                    else
                    {
                        dialogCue = complexCue;
                    }
                }
                else if(pickUpSuccessful)
                {
                    if (looting)
                    {
                        dialogCue = GetCueForItems(itemsPickedUp, ItemCueMapping.GetLootCueFromItem, simpleCue);
                    }
                    else
                    {
                        dialogCue = simpleCue;
                    }
                }
                else if(pickUpFailed)
                {
                    dialogCue = GetCueForItems(itemsFailedToPickUp, ItemCueMapping.GetPickUpFailureCueFromItem, "PickUpItem_Failure_Generic");
                }

                if (!string.IsNullOrEmpty(dialogCue))
                {
                    PlayDialog(dialogCue, true);
                }
            }
            
            // True when at least one item was added; a null inventory returns false and plays no
            // dialog.
            return pickUpSuccessful;
        }
        return false;
    }

    void OnAttemptStealAllItemsFrom()
    {
        UpdateNetviewInventoryObject();

        // A spawned actor's loot pouch is rebuilt so it matches the reduced inventory.
        Spawnee spawnee = GetComponent<Spawnee>();
        if(spawnee != null)
        {
            SetupLootPouch(spawnee);
        }
    }

    void UpdateNetviewInventoryObject()
    {
        if (_netviewInventoryObj != null)
        {
            MasterInventory activeInventory = GetInventory();
            if (activeInventory != null)
            {
                // The object is shown only while the inventory holds items; with no inventory it
                // is left unchanged.
                _netviewInventoryObj.SetActive(activeInventory.Items.Count != 0);
            }
        }
    }
 
    string GetCueForItems(LinkedList<BaseItemInstance> items, ItemToCueMappingFunction itemToCue, string genericCue)
    {
        string dialogCue;
        // Callers pass only non-empty lists, because each call sits behind a flag set when its
        // list received an entry.
        if (items.Count > 1)
        {
            dialogCue = genericCue;
        }
        else
        {
            dialogCue = itemToCue(items.First.Value);
            // A mapped cue missing from this actor's dialog sheet is replaced by the generic cue.
            if(!DialogManager.DoesCueExist(GetWildDialogSheet(), dialogCue))
            {
                // If cue doesn't exist, fall back to the generic cue
                dialogCue = genericCue;
            }
        }
        return dialogCue;
    }

    public void StealEnd(GameObject target)
    {
        _stealingStatus = EStealingStatus.NOT_STEALING;

        // Undoes everything the stealing setup changed: the walk flag, both one-shot animations,
        // the danger level and the holster lock.
        animator.SetBool(AnimHashes.pickpocketWalk, false);

        CancelOneShotAnimation(AnimHashes.loot);
        CancelOneShotAnimation(AnimHashes.pickpocket);

        minimumPerceivedSafetyLevel = PerceivedSafetyLevel.SAFE;
        shouldKeepWeaponHolstered = false;
    }

    //=========================
    // PAUSING AND RESUMING
    //=========
    private void RequestPause(Actor requestingActor)
    {
        // Only one requester is stored, so a new request replaces the earlier one.
        if(requestingActor != null)
        {
            actorRequestingPause = requestingActor;
            PauseMovement();
        }
    }
    
    private bool ClearRequestedPause(Actor requestingActor)
    {
        // Only the actor that holds the pause can clear it; movement then resumes as TRAVERSING
        // and the return value says whether this caller held the pause.
        bool actorCanceledPause = actorRequestingPause == requestingActor;
        if(actorCanceledPause)
        {
            actorRequestingPause = null;
            ResumeMovement();
        }
        
        return actorCanceledPause;
    }
    
    private bool IsPauseMovementRequested()
    {
        return actorRequestingPause != null;
    }
}
