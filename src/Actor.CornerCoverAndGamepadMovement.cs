/*
 * Handles the actor's gamepad movement near walls and cover. It steers the stick heading away from
 * obstacles using knee-height ray sensors, finds inside and outside cover corners, and walks the
 * actor around them along short nav mesh paths. It also decides from nav mesh edges when the actor
 * enters or leaves cover, and shows interaction icons. UpdateGamepadMovement first refreshes the
 * false-corner and corner-traversal flags, then sets traversalStatus and targetMoveSpeed.
 * StopForwardMovement is set by the collision adjustment and the corner triggers, and NavCoverTest
 * reads it to lock the actor into cover. The corner path, its segment index, destination and
 * traversal flags are shared state: TryHandleOutsideCornerCover and GetInsideCoverCornerInfo fill
 * them, GetDeltaCoverCornerTraversal advances the index, and ResetCornerCoverInfo clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Rewired;
using System.Xml.Serialization;
using VacuumShaders.CurvedWorld;

public partial class Actor : MonoBehaviour
{
    // @splittable
    private void DoCollisionInputAdjustment(ref Vector3 inputHeading)
    {
        // Rewrites inputHeading to steer around obstacles, or sets StopForwardMovement when no way
        // through is found. Each step adds 5 to angleStepCapturer and rotates the already-rotated
        // vector by that running total, so the turn grows quickly. For example, rotations of 5,
        // then 10, then 15 give a total turn of 30 degrees after three steps.
        float angleStepCapturer = 0f;
        int directionCapturer = 0;
        // The unit direction is turned while the stick strength is kept apart. A stick input of
        // length 0.6 therefore leaves as the turned unit vector times 0.6.
        Vector3 inputAdjustmentCapturer = inputHeading.normalized;
        float magnitudeCapturer = inputHeading.magnitude;

        // While entering or in cover and not heading away, the sensors probe along the body's
        // forward so they hit the cover wall, whatever the stick direction.
        UpdateCollisionSensors(EnteringOrInCover() && !headingAwayFromCover ? Transform.forward : inputAdjustmentCapturer);

        bool hitLeft = IsSensorHit(CollisionSensor.ForwardLeft);
        bool hitRight = IsSensorHit(CollisionSensor.ForwardRight);
        bool hitForward = IsSensorHit(CollisionSensor.Forward);

        // A sensor that misses uses maxTimeToEquipWeapon as its distance, so the difference tests
        // below compare against that value instead of a hit distance. Slots 1, 2 and 3 are read
        // for forward-left, forward and forward-right, matching the sensors tested just above.
        float hitDistanceLeft = hitLeft ? collisionSensorHitInfo[1].distance : maxTimeToEquipWeapon;
        float hitDistanceRight = hitRight ? collisionSensorHitInfo[3].distance : maxTimeToEquipWeapon;
        float hitDistanceForward = hitForward ? collisionSensorHitInfo[2].distance : maxTimeToEquipWeapon;

        //4 Cases:
        // Cornered - Spin around X degrees
        // Wall - we need to determine which side the closer hit was on, spin to that side
        // When spinning, when do we check to see if we are free again?
        // We will check at intervals x+5, X being the current angle we are spun

        //Case 0: Cornering; just adjust magnitude and spin around
        if (collisionSensorHits != 0)
        {
            // Inside cover, an inside-corner search runs only when ShouldCornerCoverTest allows
            // it. StopForwardMovement is cleared only while a corner traversal runs, so the actor
            // moves along the corner path instead of staying pinned to the wall.
            if (EnteringOrInCover() && !headingAwayFromCover)
            {
                if (ShouldCornerCoverTest())
                {
                    GetInsideCoverCornerInfo();
                }

                if (!IsTraversingCornerCover())
                {
                    StopForwardMovement = true;
                }
                else
                {
                    StopForwardMovement = false;
                }

                // Entering or within cover is a special environmental context that has priority over obstacle avoidance.
                // This also handles the case where the player is hugging a wall while in cover.
                return;
            }

            //Case 1: Cornering.  We hit a wall on both left and right, just turn around
            if (Mathf.Abs(hitDistanceLeft - hitDistanceForward) < moveStopVariance && Mathf.Abs(hitDistanceRight - hitDistanceForward) < moveStopVariance)
            {
                // All three distances lie within moveStopVariance of the forward one, as when
                // facing a flat wall head-on. For example, with a variance of 0.1, left 0.50,
                // forward 0.55 and right 0.52 all match, and the actor just stops.
                StopForwardMovement = true;
                return;
            }
            //Case 2: Wall, hit left but not right, rotate right
            else if (hitDistanceForward - hitDistanceLeft > moveStopVariance || hitDistanceRight - hitDistanceForward > moveStopVariance)
            {
                // Forward is farther than left, or right is farther than forward, so the open side
                // is to the right. A positive angle about Vector3.up turns forward toward right.
                // This branch is tested before the left one, so right wins when both patterns
                // hold.
                angleStepCapturer += 5;
                directionCapturer = 1;

                inputAdjustmentCapturer = Quaternion.AngleAxis(directionCapturer * angleStepCapturer, Vector3.up) * inputAdjustmentCapturer; 
            }
            //Case 3: Wall, hit right but not left, rotate left
            else if (hitDistanceForward - hitDistanceRight > moveStopVariance || hitDistanceLeft - hitDistanceForward > moveStopVariance)
            {
                // This is the mirror case: the open side is left, so the direction is -1 and each
                // step turns the heading the other way.
                angleStepCapturer += 5;
                directionCapturer = -1;

                inputAdjustmentCapturer = Quaternion.AngleAxis(directionCapturer * angleStepCapturer, Vector3.up) * inputAdjustmentCapturer; 
            }
        }

        //Case 4: keep turning until free
        while (angleStepCapturer <= maxAngleToRotateCapturer)
        {
            // Each pass re-casts the sensors along the heading turned so far. With no first hit,
            // the loop still re-casts once along the unchanged heading.
            UpdateCollisionSensors(inputAdjustmentCapturer);
            hitLeft = IsSensorHit(CollisionSensor.ForwardLeft);
            hitRight = IsSensorHit(CollisionSensor.ForwardRight);
            hitForward = IsSensorHit(CollisionSensor.Forward);

            hitDistanceLeft = IsSensorHit(CollisionSensor.ForwardLeft) ? collisionSensorHitInfo[1].distance : maxTimeToEquipWeapon;
            hitDistanceRight = IsSensorHit(CollisionSensor.ForwardRight) ? collisionSensorHitInfo[3].distance : maxTimeToEquipWeapon;
            hitDistanceForward = IsSensorHit(CollisionSensor.Forward) ? collisionSensorHitInfo[2].distance : maxTimeToEquipWeapon;

            // The loop keeps turning while the blocking pattern of the chosen side still holds,
            // and breaks at the first heading where it clears.
            if (directionCapturer > 0)
            {
                //to the right, still hit left or in
                if (hitLeft && hitDistanceForward - hitDistanceLeft > moveStopVariance || hitForward && hitDistanceRight - hitDistanceForward > moveStopVariance)
                {
                    angleStepCapturer += 5;
                    inputAdjustmentCapturer = Quaternion.AngleAxis(directionCapturer * angleStepCapturer, Vector3.up) * inputAdjustmentCapturer; 
                }
                //we've found a clear patch
                else
                    break;
            }
            else
            {
                if (hitRight && hitDistanceForward - hitDistanceRight > moveStopVariance || hitForward && hitDistanceLeft - hitDistanceForward > moveStopVariance)
                {
                    angleStepCapturer += 5;
                    inputAdjustmentCapturer = Quaternion.AngleAxis(directionCapturer * angleStepCapturer, Vector3.up) * inputAdjustmentCapturer; 
                }
                //we've found a clear patch
                else
                    break;
            }
        }

        // The comparison is strict, so a search that ends exactly at maxAngleToRotateCapturer also
        // counts as failure and stops forward motion instead of steering.
        if (angleStepCapturer < maxAngleToRotateCapturer)
            inputHeading = inputAdjustmentCapturer * magnitudeCapturer;
        else
            StopForwardMovement = true;
    }

    /// <summary>
    /// Unity sends this message when the CharacterController hits a collider during a Move, so
    /// cover is checked against every contact.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        AbortCornerCoverOnNPCContact(hit);
    }

    private void AbortCornerCoverOnNPCContact(ControllerColliderHit hit)
    {
        // Only an actor that is already in cover reacts. Touching an object on the NPC layer drops
        // cover and clears any corner traversal state.
        if (CoverStatus != CoverStatus.InCover)
        {
            return;
        }

        if (hit.gameObject.layer == RepubliqueCollision.NpcAddress)
        {

            coverStatus = CoverStatus.NotInCover;
            ResetCornerCoverInfo();
        }
    }

    // @splittable
    private void UpdateCornerCoverTraversalStatus()
    {
        // A running corner traversal ends when gamepad control is lost, the actor stands up, cover
        // is left, the path end is reached, or the stick points out from the nearest edge.
        if (IsTraversingCornerCover())
        {
            bool hasReachedDestination = HasReachedCornerCoverTraversalDestination();

            if
            (
                !OverGamepadControl
                ||
                !IsGamepadCrouched
                ||
                coverStatus != CoverStatus.InCover
                ||
                hasReachedDestination
                ||
                IsProvidingCornerCoverExitInput()
            )
            {
                // Only an interrupted traversal drops cover. Reaching the destination keeps the
                // actor in cover, and both cases reset the corner state.
                if (!hasReachedDestination && coverStatus == CoverStatus.InCover)
                {

                    // we should exit cover, since player intervened
                    coverStatus = CoverStatus.NotInCover;
                }

                ResetCornerCoverInfo();
            }
        }
    }

    /// <summary>
    /// Both outcomes clear the outside-corner flag, and the inside branch also clears its own flag.
    /// </summary>
    private void ResetCornerCoverInfo()
    {
        // Both flags end up cleared, whichever traversal was running.
        if (isTraversingInsideCornerCover)
        {
            SetTraversingInsideCornerCoverFlag(false);
            SetTraversingOutsideCornerCoverFlag(false);
        }
        else
        {
            SetTraversingOutsideCornerCoverFlag(false);
        }

        // The path index goes back to 1 because each segment runs from corners[index-1] to
        // corners[index]. The animator speed returns to 1 after cornerCoverAnimatorSpeed was
        // applied when the traversal started.
        coverCornerNavMeshPath = null;
        currentCornerCoverNavMeshPathIndex = 1;
        cornerCoverTraversalDestination = Vector3.zero;

        SetAnimatorSpeed(1f);
    }

    public bool ShouldCornerCoverTest()
    {
        // The guards run in order: the actor must be crouched, not already traversing a corner,
        // and not in a transition into cover. While entering or in cover, IsAlignedToCover(5) must
        // also hold.
        if (!IsGamepadCrouched)
        {
            return false;
        }

        if (IsTraversingCornerCover())
        {
            return false;
        }

        if (IsAnimatingTransitionIntoCover())
        {
            return false;
        }

        if (EnteringOrInCover() && !IsAlignedToCover(5))
        {
            return false;
        }

        return true;
    }

    public void EnterOutsideCorner(GamepadCornerTrigger cornerTrigger)
    {
        // Called with a corner trigger. The stick counts as pushed when its squared length is
        // above the squared dead zone. For example, a 0.2 dead zone needs a sqrMagnitude above
        // 0.04, which avoids a square root.
        Vector2 moveInput = GetGamepadMoveInput();
        Vector3 cornerTriggerHeading = (cornerTrigger.transform.position - Transform.position);
        Vector3 inputHeading = GetUnalteredGamepadInputHeading(moveInput);
        bool hasMovementInput = moveInput.sqrMagnitude > (analogDeadZone * analogDeadZone);

        cornerTriggerHeading.Normalize();
        inputHeading.Normalize();

        if (hasMovementInput)
        {
            // A positive dot means the trigger is less than 90 degrees from the direction. The
            // direction is tested against targetHeading and against body forward separately.
            float dot = Vector3.Dot(cornerTriggerHeading, targetHeading);
            float dotWithForward = Vector3.Dot(cornerTriggerHeading, Transform.forward.normalized);

            //if we are presently heading towards the corner and forward in direction
            // The forward check keeps the player from popping into corner cover while hugging a wall
            if (dot > 0 && dotWithForward > 0)
            {
                // The Contains check keeps a trigger from being listed twice, since
                // CheckOutsideCorners tries every listed trigger on each call.
                if (!corners.Contains(cornerTrigger))
                {
                    corners.Add(cornerTrigger);
                }

                if (ShouldCornerCoverTest())
                {
                    TryHandleOutsideCornerCover(cornerTrigger);
                }
            }
            else if (dotWithForward > 0)
            {
                // The actor faces the trigger but is not heading toward it, so forward motion
                // stops instead of entering the corner.
                StopForwardMovement = true;
            }
        }
        else
        {
            //if we are moving into the corner and entering a corner
            float dot = Vector3.Dot(cornerTriggerHeading, GetRightOfCoverNormal().normalized *
                CoverFacingToFloat());

            if (dot > 0)
            {
                StopForwardMovement = true;
            }
        }
    }

    public void ExitOutsideCorner(GamepadCornerTrigger cornerTrigger)
    {
        // Removing a trigger that is not in the list leaves the list unchanged.
        corners.Remove(cornerTrigger);
    }

    public void CheckOutsideCorners()
    {
        // The list is emptied whenever the actor is out of cover, so tracked corners only last
        // while in cover.
        if (coverStatus == CoverStatus.NotInCover)
        {
            corners.Clear();
        }

        if (corners.Count > 0 && IsMoving())
        {
            for (int i = 0; i < corners.Count; ++i)
            {
                // Only triggers whose world-space trigger centre lies ahead of targetHeading are
                // tried, and only while the actor is moving.
                float dot = Vector3.Dot(targetHeading, corners[i].transform.TransformPoint(corners[i].Trigger.center)
                    - transform.position);

                if (dot > 0)
                {
                    TryHandleOutsideCornerCover(corners[i]);
                }
            }
        }
    }

    // @splittable
    public void TryHandleOutsideCornerCover(GamepadCornerTrigger cornerTrigger)
    {
        // Picks the entry point farther from the actor, which is entry B on a tie. It snaps that
        // point to the nearest cover-capable nav mesh edge and accepts the corner only if a
        // complete path to it is no longer than 2 units.
        Vector3 entryA = cornerTrigger.CornerEntryA;
        Vector3 entryB = cornerTrigger.CornerEntryB;

        Vector3 toEntryA = entryA - this.Transform.position;
        Vector3 toEntryB = entryB - this.Transform.position;

        float sqrDistToA = Vector3.SqrMagnitude(toEntryA);
        float sqrDistToB = Vector3.SqrMagnitude(toEntryB);

        Vector3 selectedPoint;
        NavMeshHit navMeshHit;

        //if input is away from corner entry, don't do entry
        Vector3 inputHeading = GetUnalteredGamepadInputHeading(GetGamepadMoveInput());
        float dotOfA = Vector3.Dot(inputHeading, toEntryA);
        float dotOfB = Vector3.Dot(inputHeading, toEntryB);

        // Both dots at or below zero mean the stick points away from, or square to, both entries,
        // so no corner entry is tried.
        if (dotOfA <= 0 && dotOfB <= 0) return;

        if (sqrDistToA > sqrDistToB)
        {
            selectedPoint = entryA;
        }
        else
        {
            selectedPoint = entryB;
        }

		if (NavMesh.FindClosestEdge(selectedPoint, out navMeshHit, -1) && CanTakeNavCover(navMeshHit))
        {
            // The path is built in a local that hides the field, and it is stored in the field
            // only when the length check passes.
            NavMeshPath coverCornerNavMeshPath = new NavMeshPath();

            if (NavMesh.CalculatePath(this.Transform.position, navMeshHit.position, 128, coverCornerNavMeshPath) && coverCornerNavMeshPath.status == NavMeshPathStatus.PathComplete)
            {
                float distance = 0;
                // The path length is the sum of the distances between consecutive corners. For
                // example, corners at (0,0,0), (1,0,0) and (1,0,1.2) give 2.2, which is over the
                // 2-unit limit.
                for (int i = 1; i < coverCornerNavMeshPath.corners.Length; i++)
                {
                    distance += Vector3.Distance(coverCornerNavMeshPath.corners[i], coverCornerNavMeshPath.corners[i - 1]);
                }

                if (distance <= 2f)
                {
                    this.cornerCoverTraversalDestination = navMeshHit.position;
                    this.cornerCoverTraversalDestNormal = navMeshHit.normal;
                    this.coverCornerNavMeshPath = coverCornerNavMeshPath;
                    // The index starts at 1, so GetDeltaCoverCornerTraversal's first segment runs
                    // from corners[0] to corners[1].
                    this.currentCornerCoverNavMeshPathIndex = 1;

                    SetTraversingOutsideCornerCoverFlag(true);

                    SetAnimatorSpeed(cornerCoverAnimatorSpeed);
                }
            }
        }
    }

    // @splittable+CornerCover
    private void GetInsideCoverCornerInfo()
    {
        // Looks for an inside corner while the actor is settled in cover and not in a transition
        // into it.
        if (coverStatus != CoverStatus.InCover)
        {
            return;
        }

        if (IsAnimatingTransitionIntoCover())
        {
            return;
        }

        NavMeshHit navMeshHit;
        RaycastHit raycast;

        // The first ray starts at knee height, shifted one capsule radius along -right scaled by
        // CoverFacingToFloat, and is cast along forward. Its range is coverRangeStoppingDistance
        // times distanceToStartAccelerating. If it misses, a second ray is cast from the actor's
        // centre.
        bool isHit = Physics.Raycast(Transform.position - CoverFacingToFloat() * Transform.right * ((IsGamepadCrouched) ? gamepadCapsuleRadius
            : colliderData.GetRadius()) + Vector3.up * kneeHeight, Transform.forward, out raycast, coverRangeStoppingDistance
            * distanceToStartAccelerating, RepubliqueCollision.NavigationCollisionLayers);

        if (!isHit)
        {
            isHit = Physics.Raycast(Transform.position + Vector3.up * kneeHeight, Transform.forward, out raycast, coverRangeStoppingDistance
            * distanceToStartAccelerating, RepubliqueCollision.NavigationCollisionLayers);
        }

        // The hit point is lowered by kneeHeight before the nav edge search, so the search runs at
        // foot level on the nav mesh.
        if (isHit && NavMesh.FindClosestEdge(raycast.point - Vector3.up * kneeHeight, out navMeshHit, -1) && CanTakeNavCover(navMeshHit))
        {
            float angle = Mathf.Abs(MathAux.AngleSignedInDegrees(Transform.forward.normalized, navMeshHit.normal.normalized, Vector3.up));

            // The edge is accepted only if its normal is within 5 degrees of the actor's forward,
            // measured as an unsigned angle about up. The 2-unit path check below matches the
            // outside-corner one.
            if (angle < 5)
            {
                NavMeshPath coverCornerNavMeshPath = new NavMeshPath();

                if (NavMesh.CalculatePath(Transform.position, navMeshHit.position, 128, coverCornerNavMeshPath) 
                    && coverCornerNavMeshPath.status == NavMeshPathStatus.PathComplete)
                {
                    float distance = 0;

                    for (int i = 1; i < coverCornerNavMeshPath.corners.Length; i++)
                    {
                        distance += Vector3.Distance(coverCornerNavMeshPath.corners[i], coverCornerNavMeshPath.corners[i - 1]);
                    }

                    if (distance <= 2f)
                    {
                        cornerCoverTraversalDestination = navMeshHit.position;
                        cornerCoverTraversalDestNormal = navMeshHit.normal;
                        this.coverCornerNavMeshPath = coverCornerNavMeshPath;
                        currentCornerCoverNavMeshPathIndex = 1;

                        SetTraversingInsideCornerCoverFlag(true);

                        SetAnimatorSpeed(cornerCoverAnimatorSpeed);
                    }
                }
            }
        }
    }

    // @splittable+CornerCover
    private void SetTraversingInsideCornerCoverFlag(bool value)
    {
        isTraversingInsideCornerCover = value;
    }

    // @splittable+CornerCover
    private void SetTraversingOutsideCornerCoverFlag(bool value)
    {
        isTraversingOutsideCornerCover = value;
    }

    private bool IsOccludedByCover()
    {
        // Returns false when there is no corner trigger, or when the cover point is within the
        // agent radius plus the actor's radius of CornerPoint.
        if (CornerTrigger == null)
        {
            return false;
        }

        Vector3 coverPosition = lastCoverHit.position;
        Vector3 cornerPosition = cornerTrigger.CornerPoint;

        float distanceBetweenCoverAndCenter = (coverPosition - cornerPosition).magnitude;

        if (distanceBetweenCoverAndCenter < cornerTrigger.NavMeshAgentRadius + (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius()))
        {
            return false;
        }

        NavMeshHit navMeshHit;
        NavMeshHit navMeshHit2;

        // NavMesh.Raycast returns true when the nav mesh line is blocked before its target.
        // Occlusion counts only when exactly one entry is blocked, and both blocked or both clear
        // return false.
        bool hitA = NavMesh.Raycast(coverPosition, CornerTrigger.CornerEntryA, out navMeshHit, -1);
        bool hitB = NavMesh.Raycast(coverPosition, CornerTrigger.CornerEntryB, out navMeshHit2, -1);

        if ((hitA && hitB) || (!hitA && !hitB))
        {
            return false;
        }

        return true;

    }

    // @splittable+CornerCover
    private bool HasReachedCornerCoverTraversalDestination()
    {
        // The end is reached once the index moves past the last corner. With 3 corners, that is at
        // index 3. The path must be non-null, which holds while a traversal flag is set.
        return currentCornerCoverNavMeshPathIndex >= coverCornerNavMeshPath.corners.Length;
    }

    // @splittable+CornerCover
    private bool IsProvidingCornerCoverExitInput()
    {
        // Exit input means the stick points out from the nearest nav edge: the dot is positive and
        // the angle is under maxAngleToRotateCapturer minus coverStickinessAngle. For example, if
        // those were 60 and 20, any stick direction within 40 degrees of the edge normal would
        // exit.
        Vector3 inputHeading = GetUnalteredGamepadInputHeading(GetGamepadMoveInput());
        NavMeshHit edgeHit;

        NavMesh.FindClosestEdge(Transform.position, out edgeHit, -1);

        Vector3 edgeNormal = edgeHit.normal.normalized;
        float dot = Vector3.Dot(inputHeading, edgeNormal);
        float angle = Mathf.Abs(MathAux.AngleSignedInDegrees(inputHeading, edgeNormal, Vector3.up));

        return dot > 0 && angle < maxAngleToRotateCapturer - coverStickinessAngle;
    }

    // @splittable+CornerCover
    public bool IsTraversingCornerCover()
    {
        return isTraversingInsideCornerCover || isTraversingOutsideCornerCover;
    }

    // @splittable+CornerCover
    private Vector3 GetDeltaCoverCornerTraversal(Vector3 deltaPosition)
    {
        // The segment is corners[index-1] to corners[index], so the index must lie between 1 and
        // corners.Length-1. HasReachedCornerCoverTraversalDestination is the check for the upper
        // end.
        Vector3 segmentStart = coverCornerNavMeshPath.corners[currentCornerCoverNavMeshPathIndex - 1];
        Vector3 segment = coverCornerNavMeshPath.corners[currentCornerCoverNavMeshPathIndex] - segmentStart;
        // Only the part of the animation delta along the segment direction is kept, so the actor
        // slides along the path instead of drifting off it.
        Vector3 projectedPosition = transform.position + Vector3.Project(deltaPosition, segment.normalized);
        NavMeshHit edgeHit;

        NavMesh.FindClosestEdge(projectedPosition, out edgeHit, -1);

        // advance to the next path segment once we have moved past the end of the current one
        if (segment.sqrMagnitude < (edgeHit.position - segmentStart).sqrMagnitude)
        {
            // The index moves on by at most one segment per call, even if the step overshoots more
            // than one.
            currentCornerCoverNavMeshPathIndex++;
        }

        Vector3 coverPosition = edgeHit.position + edgeHit.normal.normalized * (coverRange * coverDist);
        // Only in cover, the point is pulled toward a spot coverRange*coverDist out along the edge
        // normal. For example, a deltaTime of 0.02 and a coverDistLerp of 5 close 10% of the gap
        // per frame, and outside cover the factor is 0.
        float lerpFactor = coverStatus == CoverStatus.InCover ? Time.deltaTime * coverDistLerp : 0f;
        Vector3 targetPosition = Vector3.Lerp(projectedPosition, coverPosition, lerpFactor);
        // Height is kept from the actor, so the returned offset is horizontal.
        targetPosition.y = Transform.position.y;

        return targetPosition - transform.position;
    }

    // @splittable
    private void UpdateGamepadMovement()
    {
        // Runs only when the input object exists and the controller reports input enabled. The two
        // status updates come first so the magnitude choice below sees this frame's flags.
        if (hopeInput != null && AbcController.Instance != null && AbcController.Instance.IsHopeInputEnabled())
        {
            Vector2 moveInput = GetGamepadMoveInput();

            UpdateFalseCornerCoverEntryStatus();
            UpdateCornerCoverTraversalStatus();

            float tempMagnitudeCapturer;

            if (IsEnteringFalseCornerCover)
            {
                // The move magnitude is 0 during a false-corner entry. During a corner traversal
                // it is forced to 1 and the stop flag is cleared, so the path is walked without
                // stick input.
                tempMagnitudeCapturer = 0;
            }
            else if (IsTraversingCornerCover())
            {
                StopForwardMovement = false;
                tempMagnitudeCapturer = 1;
            }
            else
            {
                tempMagnitudeCapturer = moveInput.magnitude;
            }

            if (tempMagnitudeCapturer > analogDeadZone)
            {
                thumbstickLastPressed = Time.realtimeSinceStartup;
            }

            // Movement continues for 0.1 s of real time after the stick drops under the dead zone,
            // and always during an inside-corner traversal. That is, unless StopForwardMovement is
            // set.
            if ((tempMagnitudeCapturer > analogDeadZone || Time.realtimeSinceStartup - thumbstickLastPressed < .1f || isTraversingInsideCornerCover)
                && !StopForwardMovement)
            {
                // Gamepad movement does not override a TRAVERSING status unless
                // onAutoCoverMovement is set. Inside the grace period, targetMoveSpeed gets the
                // sub-dead-zone magnitude.
                if (traversalStatus != TraversalStatus.TRAVERSING || onAutoCoverMovement)
                {

                    traversalStatus = TraversalStatus.MOVING_BY_GAMEPAD;
                    targetMoveSpeed = tempMagnitudeCapturer;
                    timeSinceLastCoverEvaluation = 0f;
                }
            }
            else
            {
                if (traversalStatus != TraversalStatus.TRAVERSING)
                {
                    traversalStatus = TraversalStatus.COMPLETE;
                }
            }
        }
    }

    // @splittable
    private void CheckForEscapeEscortByGamepad()
    {
        // Any actual move input longer than 0.1 forces a replan. The squared lengths are compared
        // to avoid a square root.
        Vector2 moveInput = GetActualMoveInput();

        if (moveInput.sqrMagnitude > 0.1f * 0.1f)
        {
            ForceReplan();
        }
    }
    // @splittable?
    public void UpdateCrawlCoverStatusGamepad()
    {
        // Always resets crawl cover to NotInCrawlCover, whatever the input.
        crawlCoverStatus = CrawlCoverStatus.NotInCrawlCover;
    }

    static public bool CanTakeNavCover(NavMeshHit target)
    {
        // A nav hit counts as cover when its area mask shares any bit with the cover nav layers.
        return ((RepubliqueNavmesh.CoverNavLayers & target.mask) != 0);
    }

    // @splittable
    private bool IsStandingCover(NavMeshHit target)
    {
        // Tests one fixed bit of the hit's area mask. IsCrouchCover below does the same with
        // another bit.
        return ((64 & target.mask) != 0);
    }

    // @splittable
    private bool IsCrouchCover(NavMeshHit target)
    {
        return ((128 & target.mask) != 0);
    }

    // @splittable
    private bool ShouldCoverTest()
    {
        // Cover tests are skipped while heading away from cover, while nav cover is disabled, or
        // while the cover-exit animation transition plays.
        if (headingAwayFromCover)
        {
            return false;
        }

        if (!canNavCover)
        {
            return false;
        }

        if (IsAnimatingCoverExit())
        {
            return false;
        }

        return true;
    }

    // @splittable+DetectionSensors
    private void CornerSearch(ref RaycastHit[] results, ref int searchHits)
    {
        // The array is rebuilt only when missing or of the wrong size. Slot 0 holds left, 1
        // forward-left, 2 forward, 3 forward-right and 4 right.
        if (results == null || results.Length != 5)
        {
            results = new RaycastHit[5];
        }

        // The diagonal directions are forward plus or minus right, scaled by the capsule radius
        // plus lookAheadHorizOffsets.
        Vector3 forwardLeft = Transform.forward - Transform.right * (
                (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius()) +
                lookAheadHorizOffsets);

        Vector3 forwardRight = Transform.forward + Transform.right * (
                (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius()) +
                lookAheadHorizOffsets);

        Vector3 bottomPosition = colliderData.GetBottomPositionWorld();
        LayerMask layerMask = RepubliqueCollision.NavigationCollisionLayers;
        float distance = lookAheadDistance;
        Vector3 kneelocation = bottomPosition + Vector3.up * kneeHeight;

        // searchHits is only OR-ed into and never cleared here, so the caller must pass 0. The
        // side rays reach only radius plus offset, while the forward rays reach lookAheadDistance.
        if (Physics.Raycast(kneelocation, forwardLeft, out results[1], distance, layerMask))
            searchHits |= (int)CollisionSensorHit.ForwardLeft;

        if (Physics.Raycast(kneelocation, -Transform.right, out results[0],
            (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius()) + lookAheadHorizOffsets, layerMask))
            searchHits |= (int)CollisionSensorHit.Left;

        if (Physics.Raycast(kneelocation, forwardRight, out results[3],
            distance, layerMask))
            searchHits |= (int)CollisionSensorHit.ForwardRight;

        if (Physics.Raycast(kneelocation, Transform.right, out results[4],
            (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius()) + lookAheadHorizOffsets, layerMask))
            searchHits |= (int)CollisionSensorHit.Right;

        if (Physics.Raycast(kneelocation, Transform.forward, out results[2],
            distance, layerMask))
            searchHits |= (int)CollisionSensorHit.Forward;
    }

    /// <summary>
    /// Finds a concave corner next to the actor from the CornerSearch sensors, and returns the
    /// nearer cover edge under it.
    /// </summary>
    private bool FoundFalseCornerCoverEntry(out NavMeshHit result)
    {
        Vector3 leftHitNormal = Vector3.zero;
        Vector3 rightHitNormal = Vector3.zero;
        RaycastHit leftHitInfo = new RaycastHit();
        RaycastHit rightHitInfo = new RaycastHit();
        NavMeshHit leftNavHit, rightNavHit;
        float normalAngle;
        NavMeshHit? nullCheck;
        int searchHits = 0;

        CornerSearch(ref cachedCornerSearchResults, ref searchHits);

        RaycastHit[] cornerSearchResults = cachedCornerSearchResults;

        // The CollisionSensor names are fetched once and cached. Only their count is used, as the
        // number of bits to scan.
        if (cachedCollisionNames == null)
        {
            cachedCollisionNames = Enum.GetNames(typeof(CollisionSensor));
        }


        // Bit i of searchHits is read as the hit stored in results[i]. The lowest set bit gives
        // the left hit and the highest gives the right hit, so with one hit both sides hold the
        // same normal and no corner is found.
        for (int i = 0; i < cachedCollisionNames.Length; ++i)
        {
            if ((searchHits & (1 << i)) == (1 << i))
            {
                leftHitInfo = cornerSearchResults[i];
                leftHitNormal = leftHitInfo.normal;
                break;
            }
        }

        for (int i = cachedCollisionNames.Length - 1; i >= 0; --i)
        {
            if ((searchHits & (1 << i)) == (1 << i))
            {
                rightHitInfo = cornerSearchResults[i];
                rightHitNormal = rightHitInfo.normal;
                break;
            }
        }

        // There is a corner only if both hits exist with different normals more than 85 degrees
        // apart, signed about up.
        normalAngle = MathAux.AngleSignedInDegrees(leftHitNormal, rightHitNormal, Vector3.up);

        if
        (
            leftHitNormal != Vector3.zero
            &&
            rightHitNormal != Vector3.zero
            &&
            leftHitNormal != rightHitNormal
            &&
            normalAngle > 85f
        )
        {
            // The edge under the first hit is stored in rightNavHit and flagged leftHit. The edge
            // under the last hit is stored in leftNavHit and flagged rightHit. Each needs cover
            // layers and must lie within coverRange, and the branches below pick the struct that
            // matches each flag.
            bool leftHit = NavMesh.FindClosestEdge(leftHitInfo.point - Vector3.up * kneeHeight, out rightNavHit, -1) && CanTakeNavCover(rightNavHit) && Vector3.Distance(rightNavHit.position, Transform.position) < coverRange;
            bool rightHit = NavMesh.FindClosestEdge(rightHitInfo.point - Vector3.up * kneeHeight, out leftNavHit, -1) && CanTakeNavCover(leftNavHit) && Vector3.Distance(leftNavHit.position, Transform.position) < coverRange;

            if (rightHit && leftHit)
            {
                Vector3 leftPathWeight = leftNavHit.position - Transform.position;
                Vector3 rightPathWeight = rightNavHit.position - Transform.position;

                // When both edges qualify, the one closer to the actor wins, by squared distance,
                // and a tie goes to rightNavHit.
                if (leftPathWeight.sqrMagnitude < rightPathWeight.sqrMagnitude)
                {
                    nullCheck = leftNavHit;
                }
                else
                {
                    nullCheck = rightNavHit;
                }
            }
            else if (rightHit)
            {
                nullCheck = leftNavHit;
            }
            else if (leftHit)
            {
                nullCheck = rightNavHit;
            }
            else
            {
                nullCheck = null;
            }
        }
        else
        {
            nullCheck = null;
        }

        // With no corner, the out value is a default NavMeshHit and the method returns false.
        result = nullCheck != null ? nullCheck.Value : default(NavMeshHit);

        return nullCheck != null;
    }

    // @splittable+FalseCornerCover
    private void UpdateFalseCornerCoverEntryStatus()
    {
        // Only clears the false-corner flag: when the actor is standing, or when
        // IsAlignedToCover(3) holds while the cover idle tag plays. IsValidNavMeshHit is where the
        // flag gets set.
        if (!IsGamepadCrouched)
        {
            IsEnteringFalseCornerCover = false;
        }

        if (IsAlignedToCover(3) && IsPlayingAnimationTag(AnimHashes.coverIdle, 0, true))
        {
            IsEnteringFalseCornerCover = false;
        }
    }

    // @splittable
    private bool IsValidNavMeshHit(out NavMeshHit result)
    {
        // A pinned actor that is not in cover first tries a false-corner entry, which takes
        // priority and sets the flag.
        if (!EnteringOrInCover()
            && StopForwardMovement
            && FoundFalseCornerCoverEntry(out result))
        {
            isEnteringFalseCornerCover = true;
            return true;
        }

        if (!NavMesh.FindClosestEdge(base.transform.position, out result, -1))
        {
            return false;
        }

        if (!CanTakeNavCover(result))
        {
            return false;
        }

        // The nearest edge must lie within coverRange, unless the actor is already in cover, in
        // which case any distance is kept.
        if (result.distance >= coverRange && coverStatus != CoverStatus.InCover)
        {
            return false;
        }

        return true;
    }

    // @splittable
    private void NavCoverTest()
    {
        // Standing up always clears cover and skips every other test.
        if (!isGamepadCrouched)
        {
            coverStatus = CoverStatus.NotInCover;
            return;
        }

        NavMeshHit hit;

        if (StopForwardMovement)
        {
            // A pinned actor that is already in cover, or playing cover idle, is locked InCover
            // before any nav mesh check.
            if (IsPlayingAnimationTag(AnimHashes.coverIdle, 0) || coverStatus == CoverStatus.InCover)
            {

                coverStatus = CoverStatus.InCover;

                if (coverStatus == CoverStatus.InCover && !IsAnimatingTransitionIntoCover())
                {
                    // Facing comes from the signed angle between forward and the last cover
                    // normal. Between 10 and 170 gives LEFT, between -170 and -10 gives RIGHT, and
                    // within 10 degrees of 0 or 180 sets isEnteringCoverAtNearPerpendicular. For
                    // example, 45 gives LEFT.
                    float angle = MathAux.AngleSignedInDegrees(Transform.forward, lastCoverHit.normal, Vector3.up);
                    isEnteringCoverAtNearPerpendicular = false;

                    if (angle > 10f && angle < 170f)
                    {
                        this.SetCoverFacing(Facing.LEFT); // use set so the actor can update whether we look out left or right
                    }
                    else if (angle < -10f && angle > -170f)
                    {
                        this.SetCoverFacing(Facing.RIGHT); // use set so the actor can update whether we look out left or right
                    }
                    else
                    {
                        isEnteringCoverAtNearPerpendicular = true;
                    }
                }

                return;
            }
        }

        // This case is intended to catch cases where NavCoverTest is called in situations in which NavCoverTest
        // should not be performed (such as when the player is exiting cover, or has been pushed into a wall), or when
        // no valid navigation mesh has been found, in order to reset cover status.
        if (ShouldCoverTest() && IsValidNavMeshHit(out hit))
        {

            Vector3 coverNormal;
            bool stickyCover = false;
            bool outwardCorner = false;

            // A NaN normal is replaced by probing the nearest edge from shifted points. The probes
            // go first 0.1 along x, then coverHeightEvaluationInterval back from there, then the
            // same two along z. The first cover-capable non-NaN normal wins.
            if (float.IsNaN(hit.normal.x))
            {
                NavMeshHit tempHit;
                Vector3 tempHitPos = base.transform.position;
                tempHitPos.x += .1f;
                bool checkSuccess = false;
                if (NavMesh.FindClosestEdge(tempHitPos, out tempHit, -1))
                {
                    if (!float.IsNaN(tempHit.normal.x) && CanTakeNavCover(tempHit))
                    {
                        hit.normal = tempHit.normal;
                        checkSuccess = true;
                    }
                }
                tempHitPos.x -= coverHeightEvaluationInterval;
                if (!checkSuccess && NavMesh.FindClosestEdge(tempHitPos, out tempHit, -1))
                {
                    if (!float.IsNaN(tempHit.normal.x) && CanTakeNavCover(tempHit))
                    {
                        hit.normal = tempHit.normal;
                        checkSuccess = true;
                    }
                }
                tempHitPos = base.transform.position;
                tempHitPos.z += .1f;
                if (!checkSuccess && NavMesh.FindClosestEdge(tempHitPos, out tempHit, -1))
                {
                    if (!float.IsNaN(tempHit.normal.x) && CanTakeNavCover(tempHit))
                    {
                        hit.normal = tempHit.normal;
                        checkSuccess = true;
                    }
                }
                tempHitPos.z -= coverHeightEvaluationInterval;
                if (!checkSuccess && NavMesh.FindClosestEdge(tempHitPos, out tempHit, -1))
                {
                    if (!float.IsNaN(tempHit.normal.x) && CanTakeNavCover(tempHit))
                    {
                        hit.normal = tempHit.normal;
                        checkSuccess = true;
                    }
                }
            }

            // If every probe failed, the NaN normal is only logged, and the hit is still stored as
            // lastCoverHit.
            if (float.IsNaN(hit.normal.x))
            {
                Debug.Log("failed to get normal");
            }

            lastCoverHit = hit;

            coverNormal = GetCoverNormal();
            float currentAngle = Vector3.Angle(coverNormal, GetUnalteredGamepadInputHeading(GetGamepadMoveInput()));
            // The actor leaves cover when the stick is within maxAngleToRotateCapturer minus the
            // stickiness of the cover normal, that is, pushing away from the wall. The Min keeps
            // the threshold at zero or above, and the check is skipped while turnCrouchWall plays.
            stickyCover = (currentAngle < maxAngleToRotateCapturer - Mathf.Min(coverStickinessAngle, maxAngleToRotateCapturer))
                && !IsPlayingAnimationTag(AnimHashes.turnCrouchWall, 0);

            //if we are moving into the wall, not backwards
            outwardCorner = Vector3.Dot(-coverNormal, Transform.forward) > 0;

            if (stickyCover)
            {
                coverStatus = CoverStatus.NotInCover;
            }
            else
            //Enter Cover
            if
            (
                coverStatus == CoverStatus.NotInCover
                &&
                finishedCoverState
                &&
                outwardCorner
            )
            {
                // Entry needs the actor out of cover, finishedCoverState set, and facing the wall.
                // Inside a corner trigger with no occlusion, it stays out of cover.
                if (IsHopeInCornerTrigger && !IsOccludedByCover())
                {
                    coverStatus = CoverStatus.NotInCover;
                }
                else if (canStandInCover)
                {
                    bool isCrouchCover = IsCrouchCover(hit);
                    // With standing cover allowed, holding run blocks entry, and crouch cover also
                    // needs the actor crouched. Any other cover is entered standing or crouched.
                    if (!hopeInput.GetButton(BUTTON_RUN) && (isCrouchCover && isGamepadCrouched || (!isCrouchCover)))
                        coverStatus = CoverStatus.InCover;
                }
                else if (isGamepadCrouched)
                {
                    coverStatus = CoverStatus.InCover;
                }
            }

            // Facing is chosen here only before the cover idle tag plays, so it is set on entry
            // and not rechosen each frame.
            if (coverStatus == CoverStatus.InCover && !IsAnimatingTransitionIntoCover() && !IsPlayingAnimationTag(AnimHashes.coverIdle, 0))
            {
                float angle = MathAux.AngleSignedInDegrees(Transform.forward, lastCoverHit.normal, Vector3.up);
                isEnteringCoverAtNearPerpendicular = false;

                if (angle > 10f && angle < 170f)
                {
                    this.SetCoverFacing(Facing.LEFT); // use set so the actor can update whether we look out left or right
                }
                else if (angle < -10f && angle > -170f)
                {
                    this.SetCoverFacing(Facing.RIGHT); // use set so the actor can update whether we look out left or right
                }
                else
                {
                    isEnteringCoverAtNearPerpendicular = true;
                }
            }

        }
        else
        {
            // A skipped test, or no valid edge, always resets cover status.
            coverStatus = CoverStatus.NotInCover;
        }
    }

    // @splittable+CornerCover
    private bool IsAnimatingTransitionIntoCover()
    {
        // Returns true while layer 0 is in a transition, the standing tags match when checked with
        // true, and the cover tags match when checked with false. IsAnimatingCoverExit swaps which
        // tag set gets which flag.
        bool handleBasedExit = IsPlayingAnimationTag(AnimHashes.standingIdle, 0, true) || IsPlayingAnimationTag(AnimHashes.standingForward, 0, true);
        bool handleBasedEntry = IsPlayingAnimationTag(AnimHashes.coverIdle, 0, false) || IsPlayingAnimationTag(AnimHashes.coverMovement, 0, false);

        return animator.IsInTransition(0) && handleBasedExit && handleBasedEntry;
    }

    // @splittable+CornerCover
    private bool IsAnimatingCoverExit()
    {
        bool handleBasedEntry = IsPlayingAnimationTag(AnimHashes.coverIdle, 0, true) || IsPlayingAnimationTag(AnimHashes.coverMovement, 0, true);
        bool handleBasedExit = IsPlayingAnimationTag(AnimHashes.standingIdle, 0, false) || IsPlayingAnimationTag(AnimHashes.standingForward, 0, false);

        return animator.IsInTransition(0) && handleBasedExit && handleBasedEntry;
    }

    // @splittable
    private bool IsPlayingCoverAnimation()
    {
        return IsPlayingAnimationTag(AnimHashes.coverIdle, 0)
            || IsPlayingAnimationTag(AnimHashes.coverMovement, 0)
            || IsPlayingAnimationTag(AnimHashes.turnCrouchWall, 0);
    }

    // @splittable?
    // Relies on data from Detection
    private UIStatus.Action ClassifyInteractionType(Sensors.CachedObjectComponents objectToInteract)
    {
        // For a target with an actor component, a Melee weapon gives tase and a Spray weapon gives
        // spray. Other weapons go by effect type: tear gas or sleep gas grenade, else tase. With
        // no active weapon the action is stealing, and a target without an actor gives NONE.
        UIStatus.Action ret = UIStatus.Action.NONE;

        if (objectToInteract.actor != null)
        {
            if (activeWeapon != null)
            {
                switch (activeWeapon.GetAnimationType())
                {
                    case Weapon.AnimationType.Melee:
                        ret = UIStatus.Action.ATTACKING_TASE;
                        break;
                    case Weapon.AnimationType.Spray:
                        ret = UIStatus.Action.ATTACKING_SPRAY;
                        break;
                    default:
                        switch (activeWeapon.EffectType)
                        {
                            case CombatEffect.EffectType.TearGas:
                                ret = UIStatus.Action.ATTACKING_TEAR_GRENADE;
                                break;
                            case CombatEffect.EffectType.SleepGas:
                                ret = UIStatus.Action.ATTACKING_SLEEP_GRENADE;
                                break;
                            default:
                                ret = UIStatus.Action.ATTACKING_TASE;
                                break;

                        }
                        break;
                }
            }
            else
            {
                ret = UIStatus.Action.STEALING;
            }

        }
        else
        {
            ret = UIStatus.Action.NONE;
        }

        return ret;
    }

    private void UpdateIcons()

    {
        // Icons are updated only when enabled and outside the map control state. The icon
        // singleton is fetched lazily, and only the player shows icons.
        if (iconsEnabled && NetworkMode.Instance.ControlState != NetworkMode.UserControlState.Map)
        {
            if (characterIcon == null && UICharacterIcon.Instance != null)
            {
                characterIcon = UICharacterIcon.Instance;
            }

            if (characterIcon != null && isPlayer)
            {
                if (interactionTypeInRange != UIStatus.Action.NONE)
                {
                    // The icon shows only when the actor is in front of the active camera. With no
                    // active camera the dot stays 0, so the icon is hidden.
                    float dot = 0;
                    if (BioCamManager.Instance.ActiveBioCam != null)
                    {
                        Transform cameraTrans = BioCamManager.Instance.ActiveBioCam.AssignedCamera.transform;
                        Vector3 distance = Transform.position - cameraTrans.position;
                        distance.Normalize();
                        dot = Vector3.Dot(distance, cameraTrans.forward);
                    }

                    if (dot > 0)
                    {

                        // The icon is re-shown only when the interaction type changes or the icon
                        // is not visible, so it is not redrawn every frame. A secondary
                        // interaction adds a second icon.
                        if (lastInteractionTypeInRange != interactionTypeInRange || !characterIcon.Visible)
                        {
                            characterIcon.HideIcon();
                            characterIcon.ShowIcon(ActionToIcon(interactionTypeInRange));

                            if (hasSecondaryInteraction)
                            {
                                characterIcon.ShowIcon(ActionToIcon(secondInteractTypeInRange), true);
                            }

                            lastInteractionTypeInRange = interactionTypeInRange;
                        }
                    }
                    else
                    {
                        characterIcon.HideIcon();
                    }


                }
                else if (lastInteractionTypeInRange != UIStatus.Action.NONE)
                {
                    // With nothing in range, the icon is hidden and the last type reset once, and
                    // later frames skip this branch.
                    characterIcon.HideIcon();
                    lastInteractionTypeInRange = UIStatus.Action.NONE;
                }
            }
        }
    }
}
