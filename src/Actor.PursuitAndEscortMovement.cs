using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public partial class Actor : MonoBehaviour
{
    //engagement
    public enum EngagementStatus
    {
        NONE,           //not assigned to an engagement, going about business normally
        WAITING,        //assigned but not in the engagement alignment yet
        ENGAGING        //in the engagement alignment
    }

    /// <summary>
    /// Advances along currentPath for one frame and sets traversalStatus. For a desktop player it
    /// also updates the walk/run blend.
    /// </summary>
    public void UpdatePathfindingMovement()
    {
        ProfileHelper.BeginiOSSample("UpdatePathfindingMovement");

        if (currentPath != null)
        {
            if (traversalStatus == TraversalStatus.TRAVERSING)
            {
                // Get the destination if we don't already have it.
                if (nextDestination == null)
                {
                    currentPath.PopNextPathPoint(out nextDestination);
                }

                if (nextDestination != null)
				{
                    bool doOnTraverseUpdate = false;
                    traversalStatus = TraversalStatus.TRAVERSING;   // Keep going until we know we shouldn't.
                    // Several waypoints can be consumed in one frame when the actor is already
                    // within stopping distance of them. The loop only ends when a waypoint is not
                    // yet reached, or when the status leaves TRAVERSING.
                    while (traversalStatus == TraversalStatus.TRAVERSING && !doOnTraverseUpdate)
                    {
                        if (UpdatePathfindingMovement_TestReachedNext())
                        {
                            if (CanTakeCover())
                            {
                                SetMostRecentCoverPoint(nextDestination.IsCover ? nextDestination : null);
                            }

                            // When the path is empty, nextDestination is left as the final point.
                            // UpdatePathfindingMovementFinishedPath reads it, and it is cleared
                            // only on a later call, once the status is no longer TRAVERSING or
                            // WAITING.
                            if (!currentPath.Empty())
                            {
                                // Read before the pop below, because the pop overwrites
                                // nextDestination.
                                bool wasAvoidanceWaypoint = nextDestination.avoidancePoint;

                                // We reached a waypoint, try to get the next one, otherwise, finish.
                                if (currentPath.PopNextPathPoint(out nextDestination))
                                {
                                    traversalStatus = TraversalStatus.TRAVERSING;
                                    if (CanTakeCover())
                                    {
                                        FindNextCoverPoint();
                                    }

                                    // The avoidance status is only re-evaluated when leaving an
                                    // avoidance waypoint. Stepping onto one from an ordinary
                                    // waypoint leaves the status as it was.
                                    if (wasAvoidanceWaypoint)
                                    {
                                        avoidanceStatus = nextDestination.avoidancePoint ? AvoidanceStatus.ACTIVELY_AVOIDING : AvoidanceStatus.NOT_AVOIDING;
                                    }
                                }
                                else
                                {
                                    // The path reported itself non-empty but yielded no point, so
                                    // traversal stops as INVALID.
                                    traversalStatus = TraversalStatus.INVALID;
                                }
                            }
                            else
                            {
                                UpdatePathfindingMovementFinishedPath();
                                traversalStatus = TraversalStatus.COMPLETE;
                            }
                        }
                        else
                        {
                            traversalStatus = TraversalStatus.TRAVERSING;
                            if(mostRecentCoverPoint != null)
                            {
                                // The height is matched to the cover point so that only horizontal
                                // distance counts. Leaving by more than 1 unit (squared distance
                                // above 1) drops the remembered cover point.
                                Vector3 upMatchedPosition = new Vector3(transform.position.x, mostRecentCoverPoint.position.y, transform.position.z);
                                float actorDistanceFromCoverPoint = Vector3.SqrMagnitude(upMatchedPosition - mostRecentCoverPoint.position);
                                if (actorDistanceFromCoverPoint > 1)
                                {
                                    SetMostRecentCoverPoint(null);
                                }
                            }
                            doOnTraverseUpdate = true;
                        }
                    }
                }
                else
                {
                    traversalStatus = TraversalStatus.INVALID;
                }
            }
            else if (traversalStatus == TraversalStatus.WAITING)
            {
                // A WAITING traversal is left untouched.
                traversalStatus = TraversalStatus.WAITING;
            }
            else
            {
                // Any other status with a path is treated as finished.
                traversalStatus = TraversalStatus.COMPLETE;

                nextDestination = null; // Clear out ths destination because we're done.
            }
        }
        else
        {
            // With no path the status is always NO_PATH.
            traversalStatus = TraversalStatus.NO_PATH;
        }


        moving = IsMoving() ? 1.0f : 0.0f;
        
        // The argument is always false here, so only the desktop branch runs from this call.
        if (isPlayer && !overGamepadControl)
        {
            UpdateMovementSpeed(overGamepadControl);
        }

        ProfileHelper.EndiOSSample();
    }

    /// <summary>
    /// A waypoint counts as reached when it is within horizontal stopping distance and not cut off
    /// on the navmesh.
    /// </summary>
    bool UpdatePathfindingMovement_TestReachedNext()
    {
        Vector3 actorPosition = transform.position;
        Vector3 nextPosition = nextDestination.GetApproximatePositionOnFloor();
        Vector3 toNext = nextPosition - actorPosition;
        toNext.y = 0.0f;

        float nextDistanceSqr = toNext.sqrMagnitude;
        // Crawl cover needs the actor within 0.1 units, a squared distance of 0.01. Other points
        // use stoppingDistanceSqr.
        float distanceToNextSqr = nextDestination.crawlCover ? .1f * .1f : stoppingDistanceSqr;

        bool reachedNextDestination = nextDistanceSqr < distanceToNextSqr;

        if (reachedNextDestination)
        {
            // If we're close, we should also check if there's anything between our two points.
            NavMeshHit hit;
            bool isCurrentAndNextPositionOnNavmesh = RepubliqueNavmesh.OnNavmesh(actorPosition) && RepubliqueNavmesh.OnNavmesh(nextPosition);
            // NavMesh.Raycast returns true when something blocks the ray. If either point is off
            // the navmesh, the ray is skipped and being close is enough to count as reached.
            reachedNextDestination = !isCurrentAndNextPositionOnNavmesh || !NavMesh.Raycast(actorPosition, nextPosition, out hit, RepubliqueNavmesh.AllNavigableLayers);

            // test for switched spaces
            if (!reachedNextDestination)
            {
                // When the navmesh ray is blocked, the point still counts as reached if
                // SpaceManager treats both positions as the same place.
                reachedNextDestination = SpaceManager.ApproxAtPosition(actorPosition, nextPosition, 0.0001f, minimumColliderHeight);
            }
        }

        return reachedNextDestination;
    }

    void UpdatePathfindingMovementFinishedPath()
    {
        avoidanceStatus = AvoidanceStatus.NOT_AVOIDING;

        onAutoCoverMovement = false;

        if (CanTakeCover())
        {
            pathfindOptions.ignoreCover = false;

            //only ultratech peek
            bool peek = nextDestination.IsCover && (nextDestination.cornerType & CoverDetector.CornerFlags.CAN_PEEK_AROUND) != 0 && !GetIsBeingPursued();
            if (peek)
            {
                StartUltratechPeek();
            }
            else
            {
                CancelPeek();
            }

            if (nextDestination.IsCover)
            {
                destinationMatch = new Character.DestinationMatch(nextDestination.position, this.transform.position, 0.30f, 0.30f);   
            }
        }

        // A waiting engagement turns to face along the observation alignment once its path ends.
        if (engagementStatus == EngagementStatus.WAITING && observationAlignment != null)
        {
            SetRequestedHeading(observationAlignment.transform.forward, true);
        }
    }

    void SetMostRecentCoverPoint(PathPoint coverPoint)
    {
        mostRecentCoverPoint = coverPoint;

        // Clearing the cover point keeps the previous normal.
        if (mostRecentCoverPoint != null)
        {
            mostRecentCoverNormal = coverPoint.coverNormal;
        }
    }

    /// <summary>
    /// Moves walkRunBlend from 0 (walk) to 1 (run). The desktop branch ramps by distance to the
    /// destination, and the gamepad branch follows the run button.
    /// </summary>
    void UpdateMovementSpeed(bool gamepadActive)
    {
        if (gamepadActive == false) //desktop
        {
            if (intentionToRun)
            {
                float distToDest;
                Vector3 dest;
                // The rate is 1/0.3 per second, so a blend goes from 0 to 1 in 0.3 s.
                const float walkRunRampUpTimeDesktop = 0.3f; //time from walk to run

                if (GetCurrentDestination(out dest))
                {
                    if (SpaceManager.ApproxOnSameFloor(_cachedTransform.position, dest))
                    {
                        distToDest = MathAux.SqrMagnitudeIgnoreY(transform.position, dest);
                    }
                    else
                    {
                        // If we're on a different floor to the target, disallow walking...
                        distToDest = Mathf.Infinity;
                    }

                }
                else
                {
                    // With no destination and deceleration on, the distance is 0, so the blend
                    // ramps down toward walking.
                    distToDest = 0.0f;
                }
            
                // The blend rises while far from the destination or when deceleration is off.
                // Between 1 unit and distanceToStartAccelerating it holds its value, and below 1
                // unit it falls.
                if (!decelerateToDestination || distToDest > MathAux.Square(distanceToStartAccelerating))
                {
                    walkRunBlend = Mathf.MoveTowards(walkRunBlend, 1.0f, Time.deltaTime * (1.0f / walkRunRampUpTimeDesktop));
                }
                else if (distToDest < MathAux.Square(1.0f))
                {
                    // It falls at 2 per second, so a full run drops to a walk in 0.5 s.
                    walkRunBlend = Mathf.MoveTowards(walkRunBlend, 0.0f, Time.deltaTime * 2.0f);
                }
            }
            else
            {
                const float walkRunRampDownTimeDesktop = 0.5f; //time from run to walk
                // The rate is 1/0.5 per second, so full run to walk takes 0.5 s.
                walkRunBlend = Mathf.MoveTowards(walkRunBlend, 0.0f, Time.deltaTime * (1.0f / walkRunRampDownTimeDesktop));
            }
        }
        else //gamepad
        {
            if (hopeInput != null)  //if null, is the player root, which doesn't support gamepad. is the prefab root.
            {
                float walkRunBlendTarget = 0.0f;

                if (traversalStatus == TraversalStatus.MOVING_BY_GAMEPAD)
                {
                    //restore the prior behavior of requiring shift to keep running.
                    if (hopeInput.GetButton(BUTTON_RUN))
                    {
                        // This can only switch the cover detector off, and it does so while
                        // running outside crawl cover. It never switches it back on.
                        coverDetector.enabled &= crawlCoverStatus != CrawlCoverStatus.NotInCrawlCover;
                        walkRunBlendTarget = (!blockRun) ? 1.0f : 0.0f;
                    }
                    else
                    {
                        walkRunBlendTarget = 0.0f;
                    }
                }
                else
                {
                    walkRunBlendTarget = 0.0f;
                }

                //to smooth transitions, move to target speed multiplier. need to consider there are four states:
                //1. ramping down into run.
                //2. ramping up to run.
                //3. steady state running.
                //4. lingering in walk state, which makes it unresponsive to control if the player is abruptly tilting the stick back up.
                float walkRunBlendDelta = walkRunBlendTarget - walkRunBlend;    //>0 is up, <0 is down
                const float SMALL_CHANGE_IN_BLEND_VALUE = 0.11f;
                // The gap is above 0.11, so the blend ramps up at twice the base gamepad rate.
                if (walkRunBlendDelta > SMALL_CHANGE_IN_BLEND_VALUE)    //ramp up, more aggressively
                {
                    walkRunBlend += Time.deltaTime * (1.0f / walkRunRampUpTimeGamepad) * 2f;
                }
                else if (walkRunBlendDelta < -SMALL_CHANGE_IN_BLEND_VALUE)  //ramp down, much more aggressively
                {
                    // The blend ramps down at 2 per second, so full run to walk takes 0.5 s.
                    walkRunBlend -= Time.deltaTime * 2f;
                }
                else //instant in and out of run to recover from scenario in which player tilts stick back up but still considered walking.
                {
                    // Within 0.11 of the target the blend snaps to it. For example, 0.95 toward 1
                    // becomes 1 at once.
                    walkRunBlend = walkRunBlendTarget;
                }

                // The additive steps above can overshoot 0 or 1, so the result is clamped.
                walkRunBlend = Mathf.Clamp(walkRunBlend, 0, 1);

            }
        }
    }

    /// <summary>
    /// True when this actor can move straight to the target with nothing on the navmesh or in the
    /// capsule cast in the way.
    /// </summary>
    bool IsPathToTargetDirect(GameObject target)
    {
        Character.ColliderData colliderData = Character.ColliderData.GetFrom(target);
        if (colliderData != null)
        {
            // This is the contact distance of the two capsules plus 0.01. For example, radii of
            // 0.4 and 0.3 give a threshold of 0.71, which is 0.5041 squared.
            float totalRadius = colliderData.GetRadius() + GetCapsuleRadius();
            float radImpl = totalRadius + 0.01f;
            float implicitRadiusSqr = radImpl * radImpl;

            float squaredDist = MathAux.SqrMagnitudeIgnoreY(_cachedTransform.position, colliderData.GetRootPositionWorld());
            
            if (squaredDist >= implicitRadiusSqr)
            {
                Vector3 dirRadImpl = MathAux.DirectionIgnoreY(colliderData.GetRootPositionWorld(), _cachedTransform.position);
                // The test point is moved off the target's root by the combined radius, along the
                // horizontal line between the two actors.
                Vector3 posImpl = colliderData.GetRootPositionWorld() - dirRadImpl * totalRadius;

                return IsPathToPositionDirect(posImpl, colliderData.GetAxis());
            }
            else
            {
                // When the capsules already overlap, the path counts as direct only if both roots
                // are at a similar height within initialColliderHeight.
                return MathAux.OnSimilarYPlane(colliderData.GetRootPositionWorld(), _cachedTransform.position, initialColliderHeight);
            }
            
        }
        else
        {
            return IsPathToPositionDirect(target.transform.position, target.transform.up);
        }
    }

    bool IsPathToPositionDirect(Vector3 targetPos, Vector3 targetUp)
    {
        const bool allowPointsOffNavmesh = false;
        return IsPathToPositionDirect(targetPos, targetUp, allowPointsOffNavmesh);
    }

    bool IsPathToPositionDirect(Vector3 targetPos, Vector3 targetUp, bool allowPointsOffNavmesh)
    {
        // Do a raycast to find any obstacles on the navmesh (architecture, doors, breakers, etc.)
        bool navRaycastOK = !allowPointsOffNavmesh || (RepubliqueNavmesh.OnNavmesh(targetPos) && RepubliqueNavmesh.OnNavmesh(transform.position));

        NavMeshHit hit;
        if ( !navRaycastOK || !NavMesh.Raycast(targetPos, transform.position, out hit, RepubliqueNavmesh.AllNavigableLayers) )
        {
            // The capsule cast is raised 0.8 along each end's up vector.
            const float capsuleHeight = 0.8f;
            Vector3 capsuleBase = transform.position + transform.up * capsuleHeight;
            Vector3 capsuleBaseTarget = targetPos + targetUp * capsuleHeight;

            int cullingLayerBits = RepubliqueCollision.GetActorStraightPathTestLayers(isPlayer);

            // Do another check on anything that is not accounted for in the Navmesh (dynamic objects, characters, etc.)
            bool capsuleOK = !FreeMovementMotor.ThereIsObstacleCheckWithCapsuleCast(capsuleBase, capsuleBaseTarget, transform.up, GetCapsuleRadius(), cullingLayerBits);

            return capsuleOK;
        }
        // The navmesh ray was blocked.
        return false;
    }

    //gather the list of actors and check if any are capturing a friendly actor. once in a while may pause because of this.
    bool ShouldPausePursuitDueToAllies()
    {
        bool shouldPauseDueToCaptureAlly = false;

        if (engagementStatus == EngagementStatus.ENGAGING)
        {
            // An actor already engaging never pauses for allies.
            return false;
        }

        //this indicates some allies are in position and filling up available alignments. all other actors should stop at corners.
        for (int i = 0; i < allActors.Count; i++)
        {
            if (allActors[i] != this)
            {
                if (IsTargetFriendly(allActors[i]))
                {
                    Actor actor = allActors[i];
                    if (actor.attemptingCapture)
                    {
                        const float distanceToPause = 0.5f;
                        const float capsuleRadius = 0.4f;
                        // A waiting actor uses the larger 0.5 radius, so it stays paused until the
                        // capturing ally is farther away than the 0.4 that started the pause.
                        float dist = traversalStatus == TraversalStatus.WAITING ? distanceToPause : capsuleRadius;

                        // An ally that is itself waiting does not cause a pause, so two allies
                        // cannot hold each other in place.
                        if ((actor.transform.position - transform.position).sqrMagnitude < (dist * dist) && actor.traversalStatus != TraversalStatus.WAITING)
                        {
                            shouldPauseDueToCaptureAlly = true;
                        }
                    }
                }
            }
        }

        return shouldPauseDueToCaptureAlly;
    }

    /// <summary>
    /// A null target cancels all movement.
    /// </summary>
    public void PursuitUpdate(GameObject target)
    {
        AI.PursuitActionData data = this.GetActionData<AI.PursuitActionData>();

        if (target != null)
        {
            Vector3 dirToTarget = target.transform.position - transform.position;
            float distSqrToTarget = dirToTarget.sqrMagnitude;

            // The order of these branches matters. Being close with a direct path wins first, then
            // allies, then resuming, then direct movement, and only then a throttled repath.
            if (traversalStatus != TraversalStatus.COMPLETE && distSqrToTarget < pursuitWaitingDistanceSqr && IsPathToTargetDirect(target))
            {
                PauseMovement();
                SetRequestedHeadingIfWillPlayTurn(dirToTarget);
            }
            else if (ShouldPausePursuitDueToAllies())
            {
                PauseMovement();
                SetRequestedHeadingIfWillPlayTurn(dirToTarget);
            }
            else if (traversalStatus == TraversalStatus.WAITING && distSqrToTarget > pursuitWaitingDistanceWithHysteresisSqr)
            {
                ResumeMovement();
            }
            else if (coverStatus == CoverStatus.NotInCover && IsPathToPositionDirect(target.transform.position, Vector3.up))
            {
                // There's still a direct line of sight to target;
                // just follow it (skip cover, skip walls).
                MoveDirectlyToDestination(Waypoint.AlignPositionToWaypointHeight(target.transform.position), 1f);
            }
            else
            {
                float deltaPosition = (data.PathfindTargetPosition - target.transform.position).sqrMagnitude;

                // A repath happens only once the target has moved more than
                // sqrDistanceToUpdatePath (squared) since the last request. It also needs the
                // minimum interval to have passed or the path to be spent.
                if (deltaPosition > sqrDistanceToUpdatePath)
                {
                    if (Time.time - data.PathfindTime > minIntervalTimeToDoPathfind
                        || currentPath == null
                        || currentPath.Empty())
                    {
                        // The timestamp is set before the request, so a failed request is
                        // throttled as well.
                        data.PathfindTime = Time.time;

                        if (CanTakeCover())
                        {
                            // If we get within typical weapon range, consider allowing the actor to cover.
                            // It's theoretically possible for the actor to be pinned down in a wide doorway
                            // where neither cover nor direct line of sight to the target is possible.
                            // The system still needs to be conservative to avoid actor getting stuck in a corner
                            // indefinitely.
                            MoveToDestination(target.transform.position, forceShortestPath: true);
                            float dist = (target.transform.position - transform.position).sqrMagnitude;
                            // Beyond the weapon's stay-in-cover range, both values are squared,
                            // cover is turned off for pathfinding and covering is blocked. This is
                            // set after the request has been issued.
                            if (activeWeapon != null && dist > activeWeapon.MaxSqrDistanceToStayInCover)
                            {
                                pathfindOptions.ignoreCover = true;
                                blockCovering = true;
                            }
                        }
                        else
                        {
                            MoveToDestination(target.transform.position, forceShortestPath: false);
                        }
                        // This is updated only when a request is made, so the distance check above
                        // measures movement since the last repath.
                        data.PathfindTargetPosition = target.transform.position;
                    }
                }
            }
        }
        else
        {
            CancelMovement();
        }
    }

    /// <summary>
    /// Starts an escort with a pending follow handshake and cleared door and alignment data.
    /// </summary>
    public void StartEscortProcess(ConfinementCell cell)
    {
        needsFollowHandshake = true;
        firstWaitForFollower = true;
        followHandshakeDelayTimer = timeToDelayFollowHandshake;
        currentPerception.restrictiveDoors.Clear();
        ClearStoredAlignmentTests();

        // The respawn skip is tried when this actor is already in the cell. It is also tried when
        // the captive is in the room or cell and an escort cinematic can start.
        if (cell != null && captive != null)
        {
            if (cell.IsActorWithinConfinementCell(this))
            {
                PlayerRespawnSequencer.TryPerformSkip();
            }
            else if (cell.IsActorWithinConfinementRoom(captive) || cell.IsActorWithinConfinementCell(captive))
            {
                if (EscortCinematic.CanStartAny(this, cell))
                {
                    PlayerRespawnSequencer.TryPerformSkip();
                }
            }
        }
    }

    public void GoToTargetUpdate()
    {
        if (needsFollowHandshake)
        {
            // A non-player leader stands still and counts down the handshake delay until its own
            // needsFollowHandshake is cleared. A player leader skips the handshake.
            if (isPlayer == false)
            {
                PauseMovement();
                escortSpeed = 1f;
                followHandshakeDelayTimer -= Time.deltaTime;
            }
            else
            {
                needsFollowHandshake = false;
            }
        }
        else if (NeedsToWaitOnFollowers())
        {
            escortSpeed = 0f;
            // Only the first wait pauses the leader. Later waits keep its movement running with
            // escortSpeed at 0.
            if (firstWaitForFollower)
            {
                PauseMovement();
            }
            else
            {
                ResumeMovement();
            }
        }
        else
        {
            escortSpeed = 1f;
            // This is cleared so later waits do not pause. ResetEscortInterruptions sets it back
            // to true.
            firstWaitForFollower = false;

            if (!IsEscortInterrupted())
            {
                //first time, getting out of handshake.
                //every other resume comes out of waiting and continues with the loop.
                if (traversalStatus == TraversalStatus.WAITING)
                {
                    // if the guard was previously shoved, then a new path must be computed. is abundant enough that it's only done
                    // for gamepad. shoving during desktop shooting sections would also trigger this.
                    if (InGameOptions.Instance.GamepadMode && IsEscorting() && shovedDuringEscort)
                    {
                        // The flag is cleared before repathing, so only one repath runs per shove.
                        shovedDuringEscort = false; //reset once path is recomputed
                        EscortPrisoner_RepathToConfinement();
                    }
                    else
                    {
                        ResumeMovement();
                    }
                }
            }
            else
            {
                escortInterruptions.UpdateInterruptions();
            }
        }
    }

    public void GoToTargetEscortDeactivate()
    {
        ResetEscortInterruptions();
    }

    public bool CanCompleteGoToTarget()
    {
        return !IsEscortInterrupted();
    }

    public bool IsEscortInterrupted()
    {
        return escortInterruptions.GetIsEscortInterrupted();
    }

    bool IsEscortLeader()
    {
        // Every non-player counts as the escort leader, and the player never does.
        bool isPlayerEscourted = !isPlayer;
        return isPlayerEscourted;
    }

    void StartEscortInterruptByRadio()
    {
        bool isEscortLeader = IsEscortLeader();
        bool shouldStartInterruption;

        if ( isEscortLeader )
        {
            //uhh curious escorts boolean logic
            shouldStartInterruption = (IsInCaptureStruggle() || IsEscorting()) && !IsEscortInterrupted();
        }
        else
        {
            //only one escort active at a time so we ok here
            shouldStartInterruption = true;
        }

        if ( shouldStartInterruption )
        {
            escortInterruptions.Radio.BeginInterruption();
        }
    }

    void BreakEscortOnPrisonerEscaped()
    {
        // The captive and the last known position are recorded before
        // ClearEscortAndConfinementData runs.
        currentPerception.lostTarget = captive.gameObject;
        currentPerception.lastKnownTargetPosition = escortInterruptions.LastKnownPrisonerPosition;
        ClearEscortAndConfinementData();
        CancelMovement();
        AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.HIGH);
        ProgressionMgr.StatTracker.CurrentEpisode.EscapedCount++;
        AnalyticsManager.NewEvent("Design:Combat:EscapedEscort:Distraction:" + analyticsId);
    }

    void StartEscortInterruptByDistraction(Distraction distraction)
    {
        bool isEscortLeader = IsEscortLeader();
        bool shouldStartInterruption;

        if ( isEscortLeader )
        {
            //uhh curious escorts boolean logic
            shouldStartInterruption = (IsInCaptureStruggle() || IsEscorting()) && !IsEscortInterrupted();
        }
        else
        {
            //only one escort active at a time so we ok here
            shouldStartInterruption = true;
        }

        if ( shouldStartInterruption )
        {
            escortInterruptions.Distraction.Distraction = distraction;
            escortInterruptions.Distraction.BeginInterruption();
        }
    }

    bool TryResumePreEscortInterruptPath( TraversablePath preInterruptEscortPath )
    {
        // The current path is cleared first, so every failure below leaves the actor without a
        // path.
        ClearCurrentPath();

        bool success;

        if ( preInterruptEscortPath != null )
        {
            PathPoint nextPoint = preInterruptEscortPath.PeekNextPoint();
            if ( nextPoint != null )
            {
                NavMeshHit hit;
                // The stored path is resumed only if nothing on the navmesh lies between the actor
                // and its next point.
                if ( !NavMesh.Raycast( _cachedTransform.position, nextPoint.position, out hit, RepubliqueNavmesh.AllNavigableLayers ) )
                {
                    //clone the path for two reasons:
                    //1. we don't want to modify the original pre-interrupt path later if we modify our path (such as ResetInterruptions)
                    //2. we already have a popped path point with nextDestination. if we cloned the *popped* path, we would lose one path point.
                    //   so we instead clone the path here and safely copy the path regardless of the current destination.
                    currentPath = (TraversablePath)preInterruptEscortPath.Clone();

                    if ( currentPath.PopNextPathPoint( out nextDestination ) )
                    {
                        traversalStatus = TraversalStatus.TRAVERSING;
                        success = true;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }
        }
        else
        {
            success = false;
        }

        return success;
    }

    void EscortPrisoner_RepathToConfinement()
    {
        // leader post-escape behavior

        ClearCurrentPath();
        GotoDestination(confinedCell.gameObject);

        // With no path, the captive escapes and the captor is forced to replan.
        if ( currentPath == null )  //occurs if path is abnormally long.
        {
            captive.EscapeEscort( true );
        }
        else
        {
            //have the captive copy the authoritative path from their escorter. if for some reason it fails (which is highly improbable), we try to generate
            //our own path.
            if ( !captive.CopyLeaderPathfindingData( this ) )
            {
                captive.MoveToDestination( confinedCell.transform.position );
            }
            // Both sides' interruptions are reset only once the captive has a path to follow.
            ResetEscortInterruptions();
            captive.ResetEscortInterruptions();
        }
    }

    void OnShoved()
    {
        if (IsEscorting())
        {
            shovedDuringEscort = true;
        }
    }

    /// <summary>
    /// True when the horizontal distance to obj is close to the 1.5-unit follow distance.
    /// </summary>
    bool IsFollowDistanceWithinBuffer(GameObject obj)
    {
        const float idealDistanceSqr = 1.5f * 1.5f;
        float squaredDist = MathAux.SqrMagnitudeIgnoreY(transform.position - obj.transform.position);
        // Squared distances are compared, so the band is not symmetric in plain distance. |d² -
        // 2.25| < 0.25 holds for d between about 1.414 (sqrt 2.0) and 1.581 (sqrt 2.5).
        float diffFromIdealDist = Mathf.Abs(squaredDist - idealDistanceSqr);

        const float distBuffer = 0.25f;
        return distBuffer > diffFromIdealDist;
    }

    bool GetNeedsLeaderToWait(GameObject target)
    {
        bool res;

        //this value should be set already in the 'FollowHandshake' in pursuit generator that this is called from

        if ( traversalStatus == TraversalStatus.COMPLETE ||
             (confinedCell != null && confinedCell.IsActorAtInsideAlignment(this)) )         //guard escaped
        {
            // The leader does not wait if this actor has no traversal or is already at the cell's
            // inside alignment.
            res = false;
        }
        else
        {
            Vector3 dirGuardToLeader = this.transform.position - target.transform.position;
            dirGuardToLeader.y = 0f;
            float squaredDist = dirGuardToLeader.sqrMagnitude;

            const float maxDistance = 1.5f;

            if ( squaredDist > maxDistance * maxDistance )
            {
                //squared distance is over leader-follow normal distance, return false.
                //    _____
                //   |     |       no need to wait
                //   | ....| L
                //    ——▷—— F
                res = false;
            }
            else
            {
                // dirFrom is just the leader's forward, since Mathf.Sign(1.5f) is 1. A dot above
                // 0.7 puts this actor within about 45.6 degrees of the leader's facing. If the two
                // positions coincide, the normalized zero vector gives a dot of 0, so the result
                // is to wait.
                Vector3 dirFrom = target.transform.forward * Mathf.Sign( maxDistance );
                Vector3 dirTo = dirGuardToLeader.normalized;
                float dotResult = Vector3.Dot( dirTo, dirFrom );

                //if the guard is colinear within a small degree of direction.
                //
                //      ‖
                //    __‖__
                //   |  ‖  |
                //   |  ▼  |
                // F —▶L◀— F
                //    — —
                //

                //if the guard hasn't reached their normal position follow distance from the leader
                //
                //      
                //    _____
                //   |  ‖  |
                //   | F▼..|
                //   —— L ——
                //       
                //

                //then the follower should wait for the leader. meanwhile the leader is just continuing on the normal path to the destination.
                //
                //      
                //    _____
                //   |     |
                //   |  F▷ |
                //   ——‖L——
                //      ‖

                res = !( dotResult > 0.7f && IsFollowDistanceWithinBuffer( target ) );
            }
        }

        return res;
    }

    bool GetNeedsToWaitForLeader(Actor targetActor)
    {
        bool res;

        //this value (Actor::needsToWaitForLeader) should be set already in the 'FollowHandshake' in pursuit generator that this is called from

        if ( targetActor.traversalStatus == TraversalStatus.COMPLETE || IsConfined() )
        {
            // The follower does not wait when the leader has no traversal or this actor is already
            // confined.
            res = false;
        }
        else
        {
            //need to stelspd during room vertical traversal a special case to handle. using altitude adaptation via water surface
            // seems to kick in and have the case where the pursuing actors need to wait for the leader.
            if ( targetActor.traversalStatus == TraversalStatus.TRAVERSING && !targetActor.IsPlayingTraversalAnimation(false) )
            {
                res = true;
            }
            else
            {
                Vector3 dirGuardToLeader = this.transform.position - targetActor.transform.position;
                dirGuardToLeader.y = 0f;
                float squaredDist = dirGuardToLeader.sqrMagnitude;

                const float maxDistanceToDecelerate = 2f;
                const float maxDistance = 1.5f;

                if ( squaredDist > maxDistanceToDecelerate * maxDistanceToDecelerate )
                {
                    Vector3 dirFrom = targetActor.transform.forward * Mathf.Sign( maxDistance );
                    // dirFrom is just the leader's forward, because Mathf.Sign of the positive
                    // maxDistance is 1. A dot above 0.7 means the follower is within about 45.6
                    // degrees of straight ahead of the leader.
                    Vector3 dirTo = dirGuardToLeader.normalized;
                    float dotResult = Vector3.Dot( dirTo, dirFrom );

                    //if the guard is colinear within a small degree of direction.
                    //         
                    //      ‖
                    //    __‖__
                    //   |  ‖  |
                    //   |  ▼  |
                    // F —▶L◀— F
                    //    — —
                    //         

                    //if the guard hasn't reached their normal position follow distance from the leader
                    //         
                    //      
                    //    _____
                    //   |  ‖  |
                    //   | F▼..|
                    //   —— L ——
                    //       
                    //

                    //then the follower should wait for the leader. meanwhile the leader is just continuing on the normal path to the destination.
                    //         
                    //      
                    //    _____
                    //   |     |
                    //   |  F▷ |
                    //   ——‖L——
                    //      ‖
                    if ( dotResult > 0.7f && IsFollowDistanceWithinBuffer( targetActor.gameObject ) )
                    {
                        res = false;
                    }
                    //calculate whether the prof is already in front of the follower
                    else
                    {
                        bool isMyDestinationOnLeaderPath = false;

                        if ( nextDestination != null && targetActor.currentPath != null )
                        {
                            //iterate the leader's path backwards to check that we're in the same location as any step.
                            for ( int iter = targetActor.currentPath.GetNodeCount() - 1; iter >= 0; --iter )
                            {
                                //there are other things to compare: position within the room, cover, etc. but the position is the only thing we really need right now.
                                if ( MathAux.Approx( targetActor.currentPath.Path[ iter ].position, nextDestination.position, 0.1f ) )
                                {
                                    isMyDestinationOnLeaderPath = true;
                                    break;
                                }
                            }
                        }

                        if ( isMyDestinationOnLeaderPath )
                        {
                            res = true;
                        }
                        else
                        {
                            //get lengths of the paths and then check
                            //if our path length is not greater than the leader path length,
                            //I am at least as close to my destination as the leader is to their destination, wait.

                            //this works for two important scenarios:
                            //leader is now peeking a corner, instead of continuing the path to their destination.
                            //leader stays at the destination, such as destroying a camera, waiting for console J when alone, or meaning for more than a couple of seconds.

                            //get the lengths
                            int myPathNodeCount = currentPath != null ? currentPath.GetNodeCount() : 0;
                            int leaderPathNodeCount = targetActor.currentPath != null ? targetActor.currentPath.GetNodeCount() : 0;

                            //compare
                            res = ( myPathNodeCount - leaderPathNodeCount ) <= 0;
                        }
                    }
                }
                else
                {
                    // Within 2 units of the leader the follower never waits.
                    res = false;
                }
            }
        }

        return res;
    }

    bool NeedsToRePathfindFollowPath()
    {
        // This reads captor.ConfinedCell, so a captor must be present. FollowUpdate_RegularEscort
        // checks this before calling.
        return  //condition 1: escorting actor path is borked (next destination and current path empty, and not traversing).
                (
                    traversalStatus == TraversalStatus.INVALID
                    || traversalStatus == TraversalStatus.NO_PATH
                    || traversalStatus == TraversalStatus.COMPLETE
                    || currentPath == null
                    || ( currentPath.Empty() && nextDestination == null )
                ) &&
                //condition 2: the actor is NOT in their designated escort cell.
                (
                    captor.ConfinedCell != null && !captor.ConfinedCell.IsActorWithinConfinementCell( this )
                )
            ;
    }

    public void FollowUpdate(GameObject target)
    {
        if (target != null)
        {
            if (!IsEscortInterrupted())
            {
                FollowUpdate_RegularEscort( target );
            }
            else
            {
                FollowUpdate_InterruptedEscort();
            }
        }
    }

    void FollowUpdate_RegularEscort(GameObject target)
    {
        Actor targetActor = target.GetComponent<Actor>();
        bool needsToCopyLeaderPath = targetActor != null;
        bool anyCaptorPresent = captor != null;

        // This needs both a leader Actor on the target and a captor. Otherwise nothing is updated.
        if (needsToCopyLeaderPath && anyCaptorPresent)
        {
            // This actor's handshake flag is cleared as soon as the leader is still in its
            // handshake.
            if (needsFollowHandshake && targetActor.NeedsFollowHandshake)
            {
                needsFollowHandshake = false;
            }

            // Nothing else runs until the leader reports its handshake complete.
            if (targetActor.IsLeaderFollowHandshakeComplete())
            {
                if ( NeedsToRePathfindFollowPath() )
                {
                    if ( targetActor != null )
                    {
                        bool success = CopyLeaderPathfindingData( targetActor );
                        if ( success )
                        {
                            AINode node = target.GetComponent<AINode>();
                            if ( node != null )
                            {
                                // The engagement node is taken from the target only when the copy
                                // succeeded.
                                SetEngagementNode( node );
                            }
                        }
                        else
                        {
                            MoveToDestination( target.transform.position );
                        }
                    }
                }

                //do not allow covering because it adds in a lot of instability when following the prisoner.
                pathfindOptions.ignoreCover = true;
                needsToWaitForLeader = GetNeedsToWaitForLeader( targetActor );

                if ( needsToWaitForLeader )
                {
                    //don't always reset this because we don't want to reset the leader because the follower should not always be processing this part of code.
                    escortSpeed = 0f;
                    // While the follower waits, the leader is never also asked to wait, so the two
                    // cannot block each other.
                    needsLeaderToWait = false;
                }
                else
                {
                    escortSpeed = 1.0f;
                    ResumeMovement();
                    needsLeaderToWait = GetNeedsLeaderToWait( target );
                }
            }
        }
    }

    void FollowUpdate_InterruptedEscort()
    {
        escortInterruptions.UpdateInterruptions();
    }

    void ResetEscortInterruptions()
    {
        escortInterruptions.ResetInterruptions();

        // time to do a *repath* handshake
        firstWaitForFollower = true;
    }

    public bool IsFollowComplete()
    {
        bool isFollowComplete;

        // A follow is complete when there is no captor. It is also complete when the actor is
        // confined, at the inside alignment and not interrupted.
        if ((IsConfined() && confinedCell.IsActorAtInsideAlignment(this) && !IsEscortInterrupted()) || captor == null)
        {
            isFollowComplete = true;
        }
        else
        {
            isFollowComplete = false;
        }

        return isFollowComplete;
    }

    public bool IsEscortable()
    {
        // An unconscious actor, or one already confined or locked in, cannot be escorted.
        return (!IsUnconscious()) && captor != null && !IsConfined() && !IsLockedInConfinement();
    }

    bool IsAbleToEscapeEscort()
    {
        // Escape is possible only while no combat effect is acting on this actor.
        bool isNoAttacksAgainstMe = currentPerception.primaryCombatEffect == null;
        return isNoAttacksAgainstMe;
    }

    public bool IsInEscortEscapeWindow()
    {
        bool isInEscapeWindow;
        
        // The escape window is only checked while interrupted and not under attack.
        if ( IsEscortInterrupted() && IsAbleToEscapeEscort() )
        {
            isInEscapeWindow = escortInterruptions.GetIsInEscapeWindow();
        }
        else
        {
            isInEscapeWindow = false;
        }

        return isInEscapeWindow;
    }

    public void StartEscapeEscort()
    {
        if (IsInEscortEscapeWindow())
        {
            ResetEscortInterruptions();
            ClearEscortAndConfinementData();
        }
    }

    public void EscapeEscort()
    {
        if (isPlayer && !IsEscortLeader())
        {
            PlayDialog("Escape");
        }

        ResetEscortInterruptions();
        ClearEscortAndConfinementData();
    }

    public void EscapeEscort(bool forceCaptorReplan)
    {
        if (captor != null)
        {
            // The captor's escort data is cleared before this actor's own.
            captor.ClearEscortAndConfinementData();

            if (forceCaptorReplan)
            {
                captor.ForceReplan();//need to wait for captor to find their cell again
            }
        }
        ClearEscortAndConfinementData();
    }

    bool IsActorOnOtherSideOfDoorFromMe(Actor otherActor, Door door)
    {
        // True when the line between the two actors crosses the door in 2D.
        if (otherActor != null && door != null)
            return door.Intersects2D(_cachedTransform.position, otherActor._cachedTransform.position);
        else
            return false;
    }

    void HandleEscortDoorLocked(Door door)
    {
        if (IsInEscortProcess() && !IsEscortInterrupted())
        {
            Actor otherParticipant = IsEscortLeader() ? captive : captor;

            // If the other participant is across the locked door, the escort ends for both.
            if (IsActorOnOtherSideOfDoorFromMe(otherParticipant, door))
            {
                //the player is behind the locked door
                otherParticipant.EscapeEscort();
                EscapeEscort();
                return;
            }
            else
            {
                // Otherwise both participants start the same door interruption.
                escortInterruptions.Door.Door = door;
                escortInterruptions.Door.BeginInterruption();
                otherParticipant.escortInterruptions.Door.Door = door;
                otherParticipant.escortInterruptions.Door.BeginInterruption();
            }
        }
    }

    public bool ReceivedCommand()
    {
        return inputInformation != null && inputInformation.ReceivedAnyCommand;
    }

    void UpdateEngagementStatus()
    {
        if (targetAINode != null)
        {
            if (targetAINode.IsActivated())
            {
                if (engagementStatus == EngagementStatus.NONE)
                {
                    Vector3 targetPos = targetAINode.transform.position;

                    // Unless we have line of sight to an actor, we'll check the player's current destination
                    // before confirming engagement status.
                    if (targetAINode.GetComponent<Actor>() == null)
                    {
                        // Non-actor nodes are judged by where this actor is heading. That is the
                        // path's goal point, or failing that the next waypoint, or failing both
                        // the closest alignment.
                        if (currentPath == null || !currentPath.GetGoalPoint(ref targetPos))
                        {
                            // If the actor is still walking, use the position it's walking towards
                            // rather than clamping to a valid alignment, which could move them backwards.
                            // This handles situations like guards walking past cameras (blue range circle)
                            // as they're walking into a room to their eventual destination.
                            if (nextDestination != null)
                            {
                                targetPos = nextDestination.position;
                            }
                            else
                            {
                                // We don't have any more destinations. Clamping to a valid alignment is our
                                // best estimate. It's possible the actor will still be standing in-range
                                // when they stop walking though.
                                Vector3 pos = _cachedTransform.position;
                                targetPos = targetAINode.GetClosestAlignmentPositionUsingDirectDistance(pos);
                            }
                        }
                    }

                    // Engagement is decided only once that position is within the node's
                    // EngagementRadius.
                    if (SpaceManager.ApproxAtPosition(_cachedTransform.position, targetPos, targetAINode.EngagementRadius))
                    {
                        bool haveValidVisionInfo;
                        Door door = targetAINode.GetComponent<Door>();
                        if (door == null)
                        {
                            GameObject align = GetEngagementAlignment(targetAINode.gameObject);

                            if (align != null)
                            {
                                float testResult = float.NaN;
                                haveValidVisionInfo = CanSeeTarget(align, ref testResult);
                            }
                            else
                            {
                                haveValidVisionInfo = false;
                            }
                        }
                        else
                        {
                            // For a door, vision means a clear navmesh ray both ways between the
                            // actor and the door's center.
                            haveValidVisionInfo = !RepubliqueNavmesh.RaycastBothWays(_cachedTransform.position, door.GetStaticDoorCenter(), RepubliqueNavmesh.AllNavigableLayers);
                        }

                        if (haveValidVisionInfo)
                        {
                            if (targetAINode.IsReservedForEngagement())
                            {
                                Distraction distraction = targetAINode.GetComponent<Distraction>();
                                if (distraction != null)
                                {
                                    // The list stays free of duplicates.
                                    if (!currentPerception.distractionsEngaged.Contains(distraction))
                                    {
                                        currentPerception.distractionsEngaged.Add(distraction);
                                    }
                                }

                                // A reserved node gives this actor an observation alignment to
                                // wait at. If there is none and the node requires one, the actor
                                // drops the node and replans.
                                observationAlignment = targetAINode.ReserveObservationAlignment(this);
                                if (observationAlignment != null)
                                {
                                    engagementStatus = EngagementStatus.WAITING;
                                    MoveToDestination(observationAlignment.transform.position);
                                }
                                else if (!targetAINode.RequireObservationAlignmentsToWait)
                                {
                                    engagementStatus = EngagementStatus.WAITING;
                                    PauseMovement();
                                }
                                else
                                {
                                    SetEngagementNode(null);
                                    ForceReplan();
                                }
                            }
                            else
                            {
                                engagementStatus = EngagementStatus.ENGAGING;

                                if (deprioritized)
                                {
                                    SelectSingleExtraDeprioritizedGuard();
                                }

                                targetAINode.ReserveEngagementAlignment(this);
                            }
                        }
                    }
                }
                else
                {
                    // A waiting actor is promoted once the node's reservation is released.
                    if (engagementStatus == EngagementStatus.WAITING && !targetAINode.IsReservedForEngagement())
                    {
                        engagementStatus = EngagementStatus.ENGAGING;

                        if (deprioritized)
                        {
                            SelectSingleExtraDeprioritizedGuard();
                        }

                        // The old reservation is released before the engagement alignment is
                        // reserved.
                        targetAINode.ClearReservation(this);

                        {
                            AlignmentNode node = targetAINode.ReserveEngagementAlignment(this);
                            if (node != null)
                            {
                                MoveToDestination(node.transform.position);
                            }
                        }
                    }
                }
            }
            else
            {
                // The node is deactivated. The actor replans unless it was already engaging, and
                // the node is always dropped.
                if (engagementStatus != EngagementStatus.ENGAGING)
                {
                    ForceReplan();
                }
                SetEngagementNode(null);
            }
        }
    }

    public EngagementStatus GetEngagementStatus()
    {
        return engagementStatus;
    }

    bool CanDoQuickEscapeToCoverInIdle()
    {
        // A quick escape is allowed only when idle, free of escort and confinement, not moving,
        // out of cover and not in danger.
        bool canDoQuickEscapeToCoverInIdle = idle
            && !IsBeingEscorted()
            && !IsConfined()
            && (traversalStatus == TraversalStatus.COMPLETE || traversalStatus == TraversalStatus.NO_PATH)
            && coverStatus == CoverStatus.NotInCover
            && GetThreatLevel() != PerceivedSafetyLevel.IN_DANGER;

        return canDoQuickEscapeToCoverInIdle;
    }

    private void UpdateQuickEscapeToCover()
    {
        ProfileHelper.BeginiOSSample("UpdateQuickEscapeToCover");

        //only quick escape in non-rushed situations. this means there won't be quick escapes if exiting a scripted dialogue or walkthrough, etc.
        if ( CanDoQuickEscapeToCoverInIdle() )
        {
            //in this first test, always quickly escape when a new influencer appears in the jumpy influencee.
            //whether someones approaching to talk to us or to hit us, it doesn't necessarily matter - get to cover quickly.
            int influencers = influencee.GetNumberOfKnownInfluencers();
            // This runs only when the count of known influencers grows. Only the first influencer
            // actor that can see this actor triggers it, and only once.
            if ( influencers > previousNumberOfInfluencers )
            {
                List<Influencer> listInfluencers = influencee.GetKnownInfluencers();
                if ( listInfluencers != null )
                {
                    for ( int i = 0; i < listInfluencers.Count; ++i )
                    {
                        Influencer influencer = listInfluencers[ i ];
                        Actor influencerActor = influencer.GetComponent<Actor>();
                        if ( influencerActor != null && influencerActor.Sensors.IsTargetVisible( gameObject ) )
                        {
                            BecameStartled();
                            DoQuickEscapeToCover( maxAttemptDistance: 1.5f );
                            break;
                        }
                    }
                }
            }
        }

        ProfileHelper.EndiOSSample();
    }
}
