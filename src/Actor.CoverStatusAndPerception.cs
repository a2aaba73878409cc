/*
 * Tracks the actor's cover state and builds its perception each update. UpdateCoverStatus moves
 * coverStatus between NotInCover, EnteringCover, InCover and ExitingCover using distance and angle
 * tests against nextDestination and mostRecentCoverPoint, and sets coverFacing as it goes.
 * FixedUpdate samples velocity and then resizes the obstacle-avoidance trigger; LateUpdate aims
 * the sensors, consumes input and keeps attached objects in place. UpdatePerception runs a fixed
 * sequence: timers, door knowledge, target scanning (which refills smartObjectsInRange), awareness
 * data, hiding spot and interests. Each step can set hasPerceptionChanged, and the final
 * comparison of previousPerception with currentPerception also feeds that flag.
 */
using UnityEngine;
using System.Collections.Generic;
using AI;


public partial class Actor : MonoBehaviour {

    /// <summary>
    /// Dispatches on the current coverStatus while the actor is moving, so each state only runs the
    /// tests that can move it to a neighbouring state. When the actor is not moving, it counts as
    /// in cover only if it stands on a cover waypoint and has a latched mostRecentCoverPoint;
    /// otherwise it is reset to NotInCover.
    /// </summary>
    private void UpdateCoverStatus()
    {
        if (IsMoving())
        {
            if (nextDestination != null)
            {
                if (coverStatus == CoverStatus.NotInCover)
                {
                    if (nextDestination.IsCover)
                    {
                        EnterCoverTest();
                    }
                }
                else if (coverStatus == CoverStatus.ExitingCover)
                {
                    // NotCoverTest keeps ExitingCover only while the actor is still within one
                    // unit of the last cover point. The re-check below stops an actor that has
                    // just dropped to NotInCover from being pulled straight back into entering.
                    NotCoverTest();
                    if (coverStatus == CoverStatus.ExitingCover && nextDestination.IsCover)
                    {
                        EnterCoverTest();
                    }
                }
                else if (coverStatus == CoverStatus.EnteringCover)
                {
                    if (nextDestination.IsCover)
                    {
                        // EnterCoverTest clears mostRecentCoverPoint, and InCoverTest does nothing
                        // without it. While it stays null, the entry test (with its hysteresis
                        // distance) keeps being repeated instead.
                        if (mostRecentCoverPoint == null)
                            EnterCoverTest();
                        else
                            InCoverTest();
                    }
                    else
                    {
                        NotCoverTest();
                    }
                }
                else if (coverStatus == CoverStatus.InCover)
                {
                    // A gamepad-driven actor is not dropped out of cover when the segment check
                    // fails. It keeps InCover until the segment becomes valid again.
                    if (nextDestination.IsCover && ValidCoverSegment())
                        InCoverTest();
                    else if (traversalStatus != TraversalStatus.MOVING_BY_GAMEPAD)
                        NotCoverTest();
                }
            }
            else
            {
                Debug.LogError("[Actor] Actor is traversing but nextDestination is null!", this);
            }
        }
        else if (currentWaypoint != null && currentWaypoint.IsCover && mostRecentCoverPoint != null)
        {
            coverStatus = CoverStatus.InCover;
            // The sign of the projection of the actor's right vector onto the cover normal picks
            // the side. For example, a dot of 0.8 gives LEFT and a dot of -0.3 gives RIGHT;
            // exactly 0 also gives RIGHT.
            float side = Vector3.Dot(transform.right, GetCoverNormal());
            SetCoverFacing((side > 0.0f) ? Facing.LEFT : Facing.RIGHT);
        }
        else
        {
            coverStatus = CoverStatus.NotInCover;
        }
    }

    /// <summary>
    /// Decides whether moving on to nextDestination continues the current cover run. Gamepad
    /// control skips the same-cover ID match but still needs the two points to be close.
    /// </summary>
    private bool ValidCoverSegment()
    {
        if (mostRecentCoverPoint != null && nextDestination != null && nextDestination.IsCover)
        {
            // Both points must belong to the same cover and be close to each other.
            if (nextDestination.coverAdjacentID == mostRecentCoverPoint.coverAdjacentID || overGamepadControl)
            {
                // This check uses full 3D distance including height, unlike the horizontal tests
                // elsewhere here. Points 1 unit or more apart always fail.
                return (nextDestination.position - mostRecentCoverPoint.position).sqrMagnitude < 1.0f;
            }
        }
        return false;
    }

    /// <summary>
    /// Leaving cover uses a one-unit band around the last cover point. Inside it the actor stays
    /// ExitingCover and can still re-enter; outside it the cover point is forgotten and the state
    /// becomes NotInCover.
    /// </summary>
    private void NotCoverTest()
    {
        if (mostRecentCoverPoint != null)
        {
            // The squared distance returned here is compared against 1.0, so the band's radius is
            // one unit.
            float sqrDistance = MathAux.SqrMagnitudeIgnoreY(mostRecentCoverPoint.position, transform.position);
            if (sqrDistance < 1.0f)
            {
                coverStatus = CoverStatus.ExitingCover;
            }
            else
            {
                coverStatus = CoverStatus.NotInCover;
                SetMostRecentCoverPoint(null);
            }
        }
        else
        {
            coverStatus = CoverStatus.NotInCover;
        }
    }

    /// <summary>
    /// Any facing other than LEFT maps to +1.
    /// </summary>
    public float CoverFacingToFloat()
    {
        return (coverFacing == Facing.LEFT) ? -1.0f : 1.0f;
    }

    /// <summary>
    /// Any facing other than RIGHT maps to -1, so this is not the same mapping as
    /// CoverFacingToFloat for values other than LEFT and RIGHT.
    /// </summary>
    private float LeftRightFacingToFloat(Facing facing)
    {
        return (facing == Facing.RIGHT) ? 1.0f : -1.0f;
    }

    private Facing ReverseLeftRightFacing(Facing facing)
    {
        return (facing == Facing.RIGHT) ? Facing.LEFT : Facing.RIGHT;
    }

    private void Turn180()
    {
        SetRequestedHeading(transform.forward * -1.0f, true);
    }

    private void SetCoverFacing(Facing newFacing)
    {
        coverFacing = newFacing;
    }

    /// <summary>
    /// Starts cover entry when the actor is close enough horizontally to a cover destination, and
    /// picks a facing from the signed angle between the approach direction and the point's cover
    /// normal. Entry always sets EnteringCover and clears mostRecentCoverPoint, whatever the angle.
    /// </summary>
    private void EnterCoverTest()
    {
        Vector3 dif = nextDestination.position - transform.position;
        dif.y = 0;
        float dist = dif.sqrMagnitude;
        // From outside cover the radius is 0.6 units (0.36 squared). Once entry has begun, the
        // squared value in maximumEnterCoverDistanceWithHysteresisSqr is used instead, so repeated
        // calls don't flicker at a single boundary.
        float maxDistance = (coverStatus == CoverStatus.EnteringCover) ? maximumEnterCoverDistanceWithHysteresisSqr : 0.36f;
        if (dist < maxDistance)
        {
            dif.Normalize();
            angleToCover = MathAux.AngleSignedInDegrees(dif.normalized, nextDestination.coverNormal, Vector3.up);

            // Angles under 10 degrees leave the current facing unchanged. From 10 to under 155
            // degrees the sign decides: for example, +60 gives LEFT and -40 gives RIGHT.
            if (Mathf.Abs(angleToCover) >= 10.0f)
            {
                Facing desiredFacing = (angleToCover > 0.0f) ? Facing.LEFT : Facing.RIGHT;

                // At 155 degrees or more, an actor that is already entering keeps its facing. Only
                // a fresh entry picks one here.
                if (Mathf.Abs(angleToCover) < 155.0f)
                    SetCoverFacing(desiredFacing);
                else if(coverStatus != CoverStatus.EnteringCover)
                {
                    //If we have an outer corner and the path is not empty, search for an appropiate facing on the next position.
                    if (nextDestination.IsCornerType(2) && currentPath != null && !currentPath.Empty())
                    {
                        // Uses the upcoming path point's cover normal instead of the current one,
                        // so the facing matches the side the actor will continue along.
                        // PeekNextPoint is only reached after the path was checked to be
                        // non-empty.
                        float anglePreview = MathAux.AngleSignedInDegrees(dif, currentPath.PeekNextPoint().coverNormal, Vector3.up);
                        SetCoverFacing((anglePreview > 0.0f) ? Facing.LEFT : Facing.RIGHT);
                    }
                    else
                    {
                        //Else no corner, directly enter at the facing required
                        SetCoverFacing(desiredFacing);
                    }
                }
            }

            coverStatus = CoverStatus.EnteringCover;
            SetMostRecentCoverPoint(null);
        }
        else
        {
            coverStatus = CoverStatus.NotInCover;
        }
    }

    /// <summary>
    /// Keeps InCover while moving along cover. It requires the next point to be horizontally within
    /// about 1.4 units (1.96 squared) and its cover normal to differ from the last point's by under
    /// 100 degrees. Without a latched mostRecentCoverPoint it changes nothing.
    /// </summary>
    private void InCoverTest()
    {
        if (mostRecentCoverPoint != null)
        {
            // Check if the actor is close enough to the next segment cover to consider it to still be in cover.
            Vector3 difWithHeight = nextDestination.position - transform.position;
            Vector3 dif = difWithHeight;
            dif.y = 0;
            if (dif.sqrMagnitude < 1.9599999f)
            {
                // Now check if the segment shares the same cover normal.
                coverStatus = CoverStatus.InCover;
                // For example, two points on opposite faces of a wall have normals about 180
                // degrees apart, which fails this test. A 90-degree turn passes.
                float segmentAngle = Vector3.Angle(mostRecentCoverPoint.coverNormal, nextDestination.coverNormal);

                // Check how different their cover directions are.
                if (segmentAngle < 100.0f)
                {
                    dif.Normalize();
                    angleToCover = MathAux.AngleSignedInDegrees(dif, nextDestination.coverNormal, Vector3.up);

                    //Test if the point is a corner, if it is take the direction of the mostReceent cover point as priority

                    if (mostRecentCoverPoint.IsCornerType(1) && nextDestination.IsCornerType(1))
                    {
                        // For two corner points, the turn direction between their normals decides
                        // facing; a zero or clockwise-signed angle gives RIGHT.
                        float angleBetweenPoints = MathAux.AngleSignedInDegrees(mostRecentCoverPoint.coverNormal, nextDestination.coverNormal, Vector3.up);
                        SetCoverFacing((angleBetweenPoints <= 0) ? Facing.RIGHT : Facing.LEFT);
                    }
                    else if (angleToCover > 10.0f && angleToCover < 170.0f)
                    {
                        // Angles between 10 and 170 degrees in magnitude set facing by sign.
                        // Angles near 0 or 180, such as 5 or 175 degrees, leave the previous
                        // facing in place.
                        SetCoverFacing(Facing.LEFT);
                    }
                    else if (angleToCover < -10.0f && angleToCover > -170.0f)
                    {
                        SetCoverFacing(Facing.RIGHT);
                    }
                }
                else
                {
                    // The cover nornals are too different, we consider the actor as not in cover right away.
                    coverStatus = CoverStatus.NotInCover;
                }
            }
            else
            {
                // The actor is too far from the segment position to consider it covered.
                coverStatus = CoverStatus.NotInCover;
            }
        }
    }

    void FixedUpdate()
    {
        // Velocity is sampled once per physics step from the cached transform. It runs before the
        // trigger update so AverageSpeed already includes this step's sample.
        colliderData.VelocityCalculator.UpdateVelocities(_cachedTransform.position, Time.fixedDeltaTime);

        UpdateAvoidanceTrigger();
    }

    /// <summary>
    /// Resizes the obstacle-avoidance trigger from current speed and heading. It reports zero speed
    /// when idle or when close to the path's goal, so the trigger shrinks as the actor arrives.
    /// </summary>
    private void UpdateAvoidanceTrigger()
    {
        if (obstacleAvoidanceTrigger != null)
        {
            float speed;
            Vector3 dir;
            if (traversalStatus == TraversalStatus.TRAVERSING && nextDestination != null)
            {
                Vector3 goal = nextDestination.position;
                if (currentPath != null)
                {
                    // goal starts as nextDestination's position and is passed by ref, so the path
                    // may replace it with its overall goal point.
                    currentPath.GetGoalPoint(ref goal);
                }
                float distanceFromDestinationSqr = (goal - transform.position).sqrMagnitude;
                // This is 3D squared distance against the squared pivot radius. For example, a
                // MaxDistanceFromPivot of 2 with the goal 1.5 away gives 2.25 < 4, so speed is
                // zero.
                if (distanceFromDestinationSqr < obstacleAvoidanceTrigger.MaxDistanceFromPivot * obstacleAvoidanceTrigger.MaxDistanceFromPivot)
	            {
                    speed = 0;
	            }
	            else
	            {
                    speed = colliderData.VelocityCalculator.AverageSpeed;
	            }
                // Direction points at the immediate next destination, not the path goal, and is
                // flattened to the horizontal plane.
                dir = (nextDestination.position - transform.position);
                dir.y = 0;
            }
            else
            {
                speed = 0;
                dir = transform.forward;
            }
            obstacleAvoidanceTrigger.UpdateTriggerBasedOnSpeed(speed, transform.position, dir);
        }
    }

    void LateUpdate()
    {
        // The vision cone is re-aimed here unless both the head-only flag and IK are on.
        if(!visionConeOnlyFollowsHeadPreIK || !ikEnabled)
            UpdateVisionPositioning();

        if (ReceivedCommand())
        {
            onAutoCoverMovement = false;
            // A received command ends any automatic cover movement, and its input is consumed at
            // the end of the frame so it is acted on only once.
            inputInformation.ConsumeInput();
        }

        // Store the current number of known influencers in a Previous variable.
        if (isPlayer && influencee != null)
        {
            // Snapshotting the influencer count here lets the next frame compare against this
            // frame's value.
            previousNumberOfInfluencers = influencee.GetNumberOfKnownInfluencers();
        }

		audibleFeed.UpdateWindows();

        if (pairedAnimationPartner != null)
        {
            UpdatePairedAnimations();
        }

        if (spawnedPouch != null)
        {
            // The pouch is moved after animation each frame so it stays locked to the socket's
            // pose.
            spawnedPouch.transform.position = pouchSocket.position;
            spawnedPouch.transform.rotation = pouchSocket.rotation;
        }
    }

    /// <summary>
    /// Places the sensors at visionReference and builds a cone direction. It tilts the horizontal
    /// forward by visionConeVerticalOffset degrees, then blends back toward the true forward as the
    /// two diverge. For example, with a 10 degree offset and a level head, the angle is 10, the
    /// weight is 10/45 ≈ 0.22, and the cone sits 22% of the way from tilted to true forward. At 45
    /// degrees or more it follows the true forward exactly.
    /// </summary>
    private void UpdateVisionPositioning()
    {
        sensors.transform.position = visionReference.position;
        Vector3 forward = visionReference.forward;
        Quaternion forwardLookRotation = Quaternion.LookRotation(forward, Vector3.up);

        Vector3 newVisionCone;
        // When forward is almost straight up or down, its horizontal projection cannot be
        // normalized, so the raw forward is used.
        if (!MathAux.Approx(forward.x, 0.0f) || !MathAux.Approx(forward.z, 0.0f))
        {
            Vector3 horizontalForward = new Vector3(forward.x, 0.0f, forward.z).normalized;
            // Crossing horizontal forward with world up gives the horizontal axis perpendicular to
            // the view, which the tilt rotates around.
            Vector3 leftVector = Vector3.Cross(horizontalForward, Vector3.up);
            Vector3 tiltedForward = Quaternion.AngleAxis(visionConeVerticalOffset, leftVector) * horizontalForward;
            Quaternion tiltedLookRotation = Quaternion.LookRotation(tiltedForward, Vector3.up);

            float verticalForwardAngle = Vector3.Angle(forward, tiltedForward);
            float blendWeight = Mathf.InverseLerp(0.0f, 45.0f, verticalForwardAngle);
            newVisionCone = (Quaternion.Lerp(tiltedLookRotation, forwardLookRotation, blendWeight) * Vector3.forward);
        }
        else
        {
            newVisionCone = forward;
        }

        sensors.SetForward(newVisionCone);
    }

    /// <summary>
    /// Rebuilds smartObjectsInRange and picks an automatic target from the sensor detections. The
    /// nearest aware threat wins. Failing that, the nearest unconscious actor wins, then the
    /// investigation target, then the work scheduler's next job. The list is cleared even when
    /// incapacitated, so interests empty out then.
    /// </summary>
    private void UpdateTargetManagement()
    {
        smartObjectsInRange.Clear();

        //Cannot scan anything if incapacitated
        if (!IsIncapacitated() && sensors != null)
        {
            List<Sensors.CachedObjectComponents> detectedObjects = sensors.GetObjectsDetected();

            float minUnconsciousActorSqrDistance = float.PositiveInfinity;
            float minConsciousActorThreatSqrDistance = float.PositiveInfinity;
            GameObject unconsciousTarget = null;
            GameObject autoTarget = null;
            // detectedMood starts at minimumMood and only ever rises, based on the Mood enum's
            // ordering.
            Actor.Mood detectedMood = minimumMood;

            if (detectedObjects != null)
            {
                for (int e = detectedObjects.Count - 1; e >= 0; e--)
                {
                    var objComps = detectedObjects[e];
                    GameObject go = objComps.gameObject;

                    if (go != null)
                    {
                        Distraction distraction = objComps.distraction;
                        Actor target = objComps.actor;
                        PointOfInterest poiOfInterest = objComps.poi;

                        if (IsDistractionPerceptable(distraction))
                        {
                            smartObjectsInRange.Add(distraction);
                            if (CanBeAffectedByDistractions() && distraction.MoodType > detectedMood)
                            {
                                detectedMood = distraction.MoodType;
                            }
                        }

                        if (poiOfInterest != null)
                        {
                            smartObjectsInRange.Add(poiOfInterest);
                        }

                        if (target != null)
                        {
                            //Current objects attention oracle aware
                            if (awarenessMgr == null || awarenessMgr.GetObjectAwarenessLevel(objComps.gameObject) > AwarenessLevel.None)
                            {
                                //Measure distance from target
                                float sqrDistance = (objComps.transform.position - _cachedTransform.position).sqrMagnitude;

                                // Check if the target is a threat
                                if (IsTargetAThreat(target))
                                {
                                    if (sqrDistance < minConsciousActorThreatSqrDistance)
                                    {
                                        minConsciousActorThreatSqrDistance = sqrDistance;
                                        // unconsciousTarget holds the nearest threat here. Once
                                        // set, it blocks the unconscious-actor branch, so any
                                        // threat outranks unconscious actors regardless of list
                                        // order.
                                        unconsciousTarget = go;
                                        autoTarget = go;
                                    }
                                }
                                else if (unconsciousTarget == null && target.IsUnconscious())
                                {
                                    if (sqrDistance < minUnconsciousActorSqrDistance)
                                    {
                                        minUnconsciousActorSqrDistance = sqrDistance;
                                        autoTarget = go;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The fallbacks apply only when the scan found neither a threat nor an unconscious
            // actor.
            if (autoTarget == null && currentPerception.investigationTarget != null)
            {
                autoTarget = currentPerception.investigationTarget.gameObject; 
            }

            if (autoTarget == null && workScheduler != null)
            {
                GameObject optionalTarget = workScheduler.GetNextWork();
                if (optionalTarget != null)
                {
                    autoTarget = optionalTarget;
                }
            }

            if (PointOfInterest.PassiveUsePointOfInterests != null)
            {
                for (int i = 0; i < PointOfInterest.PassiveUsePointOfInterests.Count; i++)
                {
                    PointOfInterest poi = PointOfInterest.PassiveUsePointOfInterests[i];
                    if (poi != null && poi.IsActorInRange(this))
                    {
                        // AddUnique stops a passive point of interest that was also detected by
                        // the sensors from being listed twice.
                        smartObjectsInRange.AddUnique(poi);
                    }
                }
            }

            if (!isPlayer)
            {
                UpdateMood(detectedMood); // Aggresiveness
            }

            // autoTarget may be null here, which clears the perception target.
            SetPerceptionTarget(autoTarget);
        }
    }

    /// <summary>
    /// Sets mood from the highest-priority condition. The external global minimum can raise the
    /// scanned minimum. AGRO minimum, an attempted capture or a known occupied hiding spot force
    /// AGRO. A lost target or a threatening target forces at least SUSPICIOUS. Only when none apply
    /// does the minimum itself become the mood.
    /// </summary>
    private void UpdateMood(Actor.Mood minimum)
    {
        if (GlobalThreatLevelManager.Instance != null)
        {
            Actor.Mood externalMinimum = GlobalThreatLevelManager.Instance.GetMinimumMood();
            if (externalMinimum > minimum)
            {
                minimum = externalMinimum;
            }
        }

        if (minimum == Actor.Mood.AGRO)
        {
            mood = Actor.Mood.AGRO;
        }
        else if(attemptingCapture)
        {
            mood = Actor.Mood.AGRO;
        }
        else if (currentPerception.hidingSpotWithTargetInside != null)
        {
            mood = Actor.Mood.AGRO;
        }
        else if (currentPerception.lostTarget != null)
        {
            // Already SUSPICIOUS or higher: mood drops to SUSPICIOUS only if the waypoint nearest
            // the last known position is visible; otherwise it is left as it was.
            if (mood >= Actor.Mood.SUSPICIOUS)
            {
                Waypoint estimate = Waypoint.LocateNearWaypoint(currentPerception.lastKnownTargetPosition);
                if (estimate != null && CanSeeTarget(estimate.gameObject))
                {
                    mood = Actor.Mood.SUSPICIOUS;
                }
            }
            else
            {
                mood = Actor.Mood.SUSPICIOUS;
            }
        }
        else if (currentPerception.target != null && IsTargetAThreat(currentPerception.target))
        {
            // A threat rated High or above gives AGRO. Without an awareness manager it stays
            // SUSPICIOUS.
            if (awarenessMgr != null && awarenessMgr.GetObjectAwarenessLevel(currentPerception.target) >= AwarenessLevel.High)
            {
                mood = Actor.Mood.AGRO;
            }
            else
            {
                mood = Actor.Mood.SUSPICIOUS;
            }
        }
        else
        {
            mood = minimum;
        }
    }

    public Actor.Mood GetMood()
    {
        return mood;
    }

    /// <summary>
    /// Sorts by closest... I swear!
    /// </summary>
    public void SortByDistance(List<Component> objList)
    {
        // One comparer is created on first use and reused. Its reference position is refreshed on
        // every call so the sort measures from the actor's current position.
        if (cachedDistanceComparer == null)
        {
            cachedDistanceComparer = new CompareDistanceToPosition();
        }
        cachedDistanceComparer.RefPosition = _cachedTransform.position;
        objList.Sort(cachedDistanceComparer);
    }

    private void SetPerceptionTarget(GameObject newTarget)
    {

        if (currentPerception.target != newTarget)
        {
            currentPerception.target = newTarget;
        }
    }

    public bool TargetIsFarToPursue()
    {
        bool isFarAway=false;
        if (currentPerception.target != null)
        {
            // Squared distance is compared, so no square root is taken.
            isFarAway = (currentPerception.target.transform.position - this.transform.position).sqrMagnitude > 36f; //this is a 6 meter distance which we found to be the point of no-return for the actor AI
        }
        else
            isFarAway = true;

        return isFarAway;
    }

    /// <summary>
    /// Drops known restrictive doors that have since become passable. Iterating backwards keeps
    /// indices valid across RemoveAt, and each removal clears stored alignment tests and fires
    /// OnNewNonRestrictiveDoorPerceived.
    /// </summary>
    private void UpdateKnownLockedDoors()
    {
        for (int i = currentPerception.restrictiveDoors.Count - 1; i >= 0; i--)
        {
            Door door = currentPerception.restrictiveDoors[i];
            if (IsDoorConsideredNonRestrictive(door))
            {
                currentPerception.restrictiveDoors.RemoveAt(i);
                ClearStoredAlignmentTests();

                if (OnNewNonRestrictiveDoorPerceived != null)
                {
                    OnNewNonRestrictiveDoorPerceived(door);
                }
            }
        }
    }

    /// <summary>
    /// For a player and a door flagged to stop hope when unlocked, only being able to unlock it
    /// counts, and an open door does not. Other cases pass if the door can be opened or unlocked.
    /// </summary>
    private bool IsDoorConsideredNonRestrictive(Door restrictiveDoor)
    {
        if (isPlayer && restrictiveDoor.ShouldStopHopeWhenUnlocked())
        {
            return restrictiveDoor.CanBeUnlockedBy(this, true);
        }
        return restrictiveDoor.CanBeOpened || restrictiveDoor.CanBeUnlockedBy(this, true);
    }

    // Returns true if the path has restrictive doors
    public bool AnyDoorOnPathIsRestrictive()
    {
        // Returns false when not traversing or without a path, and the loop stops at the first
        // restrictive door.
        bool restrictive = false;
        if (traversalStatus == TraversalStatus.TRAVERSING)
        {
            if (currentPath != null)
            {
                List<Door> doors = currentPath.GetDoors();
                if (doors != null)
                {
                    for (int doorIdx = 0; doorIdx < doors.Count && !restrictive; doorIdx++)
                    {
                        restrictive = !IsDoorConsideredNonRestrictive(doors[doorIdx]);
                    }
                }
            }
        }
        return restrictive;
    }

    /// <summary>
    /// Gets all locked doors existing in the map that are locked, for the considerations of the actor.
    /// WARNING: This is not cheap, it goes through all the doors of the game testing if the actor can pass throguh them
    /// </summary>
    /// <returns>The restrictive doors.</returns>
    public List<Door> GetAllRestrictiveDoors()
    {
        // The same list instance is cleared and refilled on every call. A caller that keeps the
        // returned list will see it change on the next call.
        allRestrictiveDoors.Clear();
        for (int i = 0; i < Door.AllDoors.Count; i++)
        {
            if (!IsDoorConsideredNonRestrictive(Door.AllDoors[i]))
            {
                allRestrictiveDoors.Add(Door.AllDoors[i]);
            }
        }
        return allRestrictiveDoors;
    }

    /// <summary>
    /// Order matters here. Door knowledge is updated first, then UpdateTargetManagement refills
    /// smartObjectsInRange before UpdatePerceptionInterests reads it. Overrides from the explicit
    /// POI, distractions and commands are applied before the final comparison captures any target
    /// change. One-shot flags from other components are consumed and reset so each counts only
    /// once.
    /// </summary>
    private void UpdatePerception()
    {
        if (awarenessMgr != null)
        {
            if (confinedPerson != null)
            {
                UpdateKnownConfinedPerson();
            }
        }

        // The flag is rebuilt from scratch each pass by OR-ing in every source below.
        hasPerceptionChanged = false;

        UpdatePerceptionTimers();

        // Clear information if some doors have been unlocked
        if (!IsIncapacitated())
        {
            UpdateKnownLockedDoors();
            hasPerceptionChanged |= CheckForNewRestrictiveDoors();
        }

        // This runs even when incapacitated so the in-range list gets cleared.
        UpdateTargetManagement();

        if (!IsIncapacitated())
        {
            if (currentPerception.target != null && awarenessMgr != null)
            {
                UpdatePerceptionTargetAwarenessData();
            }

            UpdateHidingSpotWithTargetInside();

            UpdatePerceptionInterests();
        }

        if (!IsIncapacitated() && grappleInfo == null)
        {
            // Reaching High awareness of a threat forces a replan, adds high suspicion and records
            // where the target was spotted.
            if (awarenessMgr != null && currentPerception.target != null && awarenessMgr.HasTargetAwarenessLevelJustReachedHigh(currentPerception.target))
            {
                if (IsTargetAThreat(currentPerception.target))
                {
                    hasPerceptionChanged = true;
                    AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.HIGH);
                    AnalyticsManager.NewEvent("Design:Stealth_SpottedWhere", currentPerception.target.transform.position);
                }
            }

            // The explicit POI is applied only on a pass where nothing else changed; otherwise it
            // stays pending for a later pass.
            if (!hasPerceptionChanged && explicitPOI != null)
            {
                SetPerceptionTarget(explicitPOI.gameObject);
                hasPerceptionChanged = true;
                explicitPOI = null;
            }

            if (isPlayer && triggeredDistraction != null && GetPlaybackData(triggeredDistraction.AnimationWorkId) != null)
            {
                if (triggeredDistraction.ActivatorAnimHighPriority || !GetIsBeingPursued() || Idle || (!IntentionToRun && !IsGamepadRunning))
                {
                    SetPerceptionTarget(triggeredDistraction.gameObject);
                    hasPerceptionChanged = true;
                }
            }
            // The triggered distraction lasts one pass whether or not it was used.
            triggeredDistraction = null;

            if (attemptingCapture)
            {
                // Reconsideration is periodic: with a 3 second interval and the next time at 3, a
                // timer of 3.1 flags a change and moves the next time to 6.
                if (timeAttemptingCapture > nextTimeToReconsiderCapture)
                {
                    hasPerceptionChanged = true;
                    nextTimeToReconsiderCapture += timeToConsiderGrenadeThrowOnCapture;
                }
            }

            if (inputInformation != null)
            {
                if (inputInformation.ReceivedClick)
                {
                    // Commands aimed at the actor itself are ignored, and a click takes precedence
                    // over other commands.
                    if (inputInformation.ClickCommand.gameObject != gameObject)
                    {
                        hasPerceptionChanged = true;
                        SetPerceptionTarget(inputInformation.ClickCommand.gameObject);
                    }
                }
                else if (inputInformation.ReceivedOtherCommand)
                {
                    if (inputInformation.WorldStateCommand.gameObject != gameObject)
                    {
                        hasPerceptionChanged = true;
                        SetPerceptionTarget(inputInformation.WorldStateCommand.gameObject);
                    }
                }
            }
        }

        // The component is looked up on every call; its plan's target-changed flag is consumed
        // here.
        SpawnPointTraverser sp = GetComponent<SpawnPointTraverser>();
        if (sp != null)
        {
            hasPerceptionChanged |= sp.Plan.TargetChangedFlag;
            sp.Plan.TargetChangedFlag = false;
        }

        hasPerceptionChanged |= justEquippedPhone;
        justEquippedPhone = false;

        if (workScheduler != null)
        {
            hasPerceptionChanged |= workScheduler.Changed;
            workScheduler.Changed = false;
        }

        // Compares against the previous snapshot after all target changes above, so any change
        // made this pass is caught.
        hasPerceptionChanged |= CompareAndUpdatePerceptions(ref previousPerception, ref currentPerception);
        hasPerceptionChanged |= forceReplan;
        forceReplan = false;
    }

    private void UpdatePerceptionTimers()
    {
        // The timer only advances while a target counts as recently lost.
        if (currentPerception.HasLostTargetRecently())
        {
            // Advance the time since the target was lost
            currentPerception.timeSinceTargetLost += Time.deltaTime;
        }
    }

    /// <summary>
    /// Once the confined person is out of their cell, they are forgotten as soon as awareness of
    /// them rises or reaches High, or if the manager has no rating for them.
    /// </summary>
    private void UpdateKnownConfinedPerson()
    {
        if (!confinedPerson.isConfinedToCell)
        {
            TargetAwarenessRating rating = awarenessMgr.GetTargetAwarenessRating(confinedPerson.gameObject);
            if (rating != null)
            {
                if (rating.HasAwarenessLevelIncreased() || rating.CurrentAwarenessLevel >= AwarenessLevel.High)
                {
                    confinedPerson = null;
                }
            }
            else
            {
                confinedPerson = null;
            }
        }
    }

    /// <summary>
    /// Refreshes the last known position of a threatening target every pass. At High awareness it
    /// drops lost-target data and records the target's hiding spot unless the target is leaving or
    /// already outside. Falling from High with no known hiding spot makes the target lost.
    /// </summary>
    private void UpdatePerceptionTargetAwarenessData()
    {
        if (IsTargetAThreat(currentPerception.target))
        {
            TargetAwarenessRating awarenessData = awarenessMgr.GetTargetAwarenessRating(currentPerception.target);
            currentPerception.lastKnownTargetPosition = awarenessData.LastIncreasePosition;
            if (awarenessData.CurrentAwarenessLevel >= AwarenessLevel.High)
            {
                ForgetLostTarget();

                Actor targetActor = currentPerception.target.GetComponent<Actor>();
                if (targetActor != null)
                {
                    // The hiding spot becomes irrelevant if the target is about to leave it or is just out
                    if (targetActor.hidingSpotState != Actor.HidingSpotState.ABOUT_TO_LEAVE && targetActor.hidingSpotState != Actor.HidingSpotState.LEAVING && targetActor.hidingSpotState != Actor.HidingSpotState.OUTSIDE)
                    { 
                        currentPerception.hidingSpotWithTargetInside = targetActor.currentHidingSpot;
                    }
                    else
                    {
                        currentPerception.hidingSpotWithTargetInside = null;
                    }
                }
            }
            else if (awarenessData.PreviousAwarenessLevel == AwarenessLevel.High && currentPerception.hidingSpotWithTargetInside == null)
            {
                LosePerceptionTarget();
            }
        }
    }

    /// <summary>
    /// A known hiding spot is dropped only when it is empty, its estimated displacement exceeds
    /// 0.5, and it is currently visible.
    /// </summary>
    private void UpdateHidingSpotWithTargetInside()
    {
        // Invalidate dead hidingSpot
        if (currentPerception.hidingSpotWithTargetInside != null 
            && currentPerception.hidingSpotWithTargetInside.ActorWithinHidingSpot == null
            && currentPerception.hidingSpotWithTargetInside.GetEstimatedDisplacement() > 0.5f
            && sensors.IsTargetVisible(currentPerception.hidingSpotWithTargetInside.gameObject)
            )
        {
            currentPerception.hidingSpotWithTargetInside = null;
        }
    }

    /// <summary>
    /// Splits smartObjectsInRange into the distraction and point-of-interest lists. Each entry is
    /// tested against both types independently, and both lists are rebuilt from empty every pass.
    /// </summary>
    private void UpdatePerceptionInterests()
    {
        currentPerception.distractions.Clear();
        currentPerception.pois.Clear();
        for (int i = 0; i < smartObjectsInRange.Count; i++)
        {
            Component smartObject = smartObjectsInRange[i];
            Distraction distraction = smartObject as Distraction;
            if (distraction != null)
            {
                currentPerception.distractions.Add(distraction);
            }
            PointOfInterest poi = smartObject as PointOfInterest;
            if (poi != null)
            {
                currentPerception.pois.Add(poi);
            }
        }
    }

    /// <summary>
    /// Checks each restrictive door on the current path, only while traversing. It returns true
    /// whenever any such door is perceived on this pass, even one already known, so the change flag
    /// is raised every pass while that remains true.
    /// </summary>
    private bool CheckForNewRestrictiveDoors()
    {
        List<Door> doors;
        if (traversalStatus == TraversalStatus.TRAVERSING && currentPath != null)
        {
            doors = currentPath.GetDoors();
        }
        else
        {
            doors = null;
        }

        bool newDoorsDetected = false;
        if (doors != null)
        {
            for (int idx = 0; idx < doors.Count; ++idx)
            {
                Door door = doors[idx];
                if (!IsDoorConsideredNonRestrictive(door))
                {
                    bool actorCanPerceiveByProximity = CheckForNewRestrictiveDoors_CanPercieveByProximity(door);
                    // The sight check runs only when proximity did not already succeed.
                    bool actorCanSeeEngaging = !actorCanPerceiveByProximity && CheckForNewRestrictiveDoors_CanSeeActorEngaging(door);

                    // Non-player actors also count as seeing the door unless it is hacked shut or
                    // they are being escorted, so most restrictive doors on their path are noticed
                    // at once.
                    actorCanSeeEngaging |= (!isPlayer && !door.IsHackedShut && !IsInEscortProcess());

                    if (actorCanPerceiveByProximity || actorCanSeeEngaging)
                    {
                        newDoorsDetected = true;
                        CheckForNewRestrictiveDoors_LockedDoorEncountered(door, actorCanPerceiveByProximity);
                    }
                }
            }
        }
        return newDoorsDetected;
    }

    /// <summary>
    /// Perception by proximity requires being within 1.4 units of the door, and the door either
    /// cannot be unlocked by this actor or is a stop-hope door for a player. Then
    /// IsPercentClosed(0.5f) must hold, or IsPercentClosed(0.2f) while beyond 0.8 units. Finally, a
    /// 1.9-unit segment toward the next destination must cross the door.
    /// </summary>
    private bool CheckForNewRestrictiveDoors_CanPercieveByProximity(Door door)
    {
        Vector3 doorPosition = door.transform.position;
        bool percived = false;
        if (IsApproxAtPosition(doorPosition, 1.4f))
        {
            bool canBeUnlocked = door.CanBeUnlockedBy(this, true);
            bool stopsHopeAndCanNotBeUnlocked = isPlayer && door.ShouldStopHopeWhenUnlocked();
            if (!canBeUnlocked || stopsHopeAndCanNotBeUnlocked)
            {
                if (stopsHopeAndCanNotBeUnlocked || door.IsPercentClosed(0.5f) || (door.IsPercentClosed(0.2f) && !IsApproxAtPosition(doorPosition, 0.8f)))
                {
                    if (nextDestination != null)
                    {
                        // If the destination coincides with the actor's position, Normalize
                        // returns zero and the segment collapses to a point.
                        Vector3 dif = Vector3.Normalize(nextDestination.position - _cachedTransform.position);
                        Vector3 forwardPos = _cachedTransform.position + dif * 1.9f;
                        percived = door.Intersects2D(_cachedTransform.position, forwardPos);
                    }
                    else
                    {
                        // With no next destination, the door counts as perceived once the earlier
                        // checks pass.
                        percived = true;
                    }
                }
            }
        }
        return percived;
    }

    /// <summary>
    /// Only doors whose AI node is reserved for engagement are checked. Any visible box collider of
    /// the door counts, and the loop stops at the first one.
    /// </summary>
    private bool CheckForNewRestrictiveDoors_CanSeeActorEngaging(Door door)
    {
        bool seeingActorEngaging = false;
        AINode node = door.GetComponent<AINode>();
        if (node != null && node.IsReservedForEngagement())
        {
            List<BoxCollider> doorColliders = door.GetBoxColliders();
            if (doorColliders != null)
            {
                for (int boxIdx = 0; boxIdx < doorColliders.Count && !seeingActorEngaging; ++boxIdx)
                {
                    seeingActorEngaging |= CanSeeTarget(doorColliders[boxIdx].gameObject);
                }
            }
        }
        return seeingActorEngaging;
    }

    /// <summary>
    /// Handles a newly known restrictive door once only; a door already in the list causes nothing.
    /// Movement is cancelled unless escorting. The response only happens when the door was
    /// perceived by proximity. A hacked-shut door also adds low suspicion.
    /// </summary>
    private void CheckForNewRestrictiveDoors_LockedDoorEncountered(Door door, bool canRespond)
    {
        if (!currentPerception.restrictiveDoors.Contains(door))
        {
            currentPerception.restrictiveDoors.Add(door);
            ClearStoredAlignmentTests();

            if (!IsInEscortProcess())
            {
                CancelMovement();
            }
            if (canRespond)
            {
                RespondToRestrictiveDoor(door.gameObject);
            }

            if (OnNewRestrictiveDoorPerceived != null)
            {
                OnNewRestrictiveDoorPerceived(door);
            }

            if (suspicionGauge != null && door.IsHackedShut)
            {
                suspicionGauge.AddStimuli(SuspicionGauge.SuspicionWeight.LOW);
            }
        }
    }
}
