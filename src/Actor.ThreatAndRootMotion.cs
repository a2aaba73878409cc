/*
 * Picks which engagement alignment or position an actor should head for, decides whether another
 * actor counts as a threat, and drives the actor's transform on each animation frame. Alignment
 * selection runs an A* path from the current waypoint to each candidate and keeps the shortest or
 * longest rough distance. When there are several candidates, the result is cached in
 * alignmentSelectionTestData, keyed by target node, start waypoint and flags. OnAnimatorMove is
 * the per-frame hub: it gathers animator state, applies rotation and then position, flattens the
 * forward vector and sets shove flags. Headings are requested through SetRequestedHeading and
 * resolved into targetHeading by UpdateTargetHeading. UpdateRotationDirection then turns
 * targetHeading into a rotation direction and turn-animation parameters, which UpdateRotation
 * consumes.
 */
using Rewired;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public partial class Actor : MonoBehaviour
{

    /// <summary>
    /// Returns null when obj has no AINode, and also when the node's alignment list is null or
    /// empty; those two cases log an error. A single alignment is returned directly, with no
    /// pathing and no caching. With several alignments the cached answer is reused if the request
    /// matches; otherwise SelectAlignment runs and its answer overwrites the cache.
    /// </summary>
    public GameObject GetEngagementAlignment(GameObject obj, bool accessible, bool closest, bool canIgnoreAccessibility = false) {
        GameObject alignmentToEngage;
        AINode targetAiNode = obj.GetComponent<AINode>();
        if (targetAiNode != null) {
            List<AlignmentNode> alignments = targetAiNode.GetEngagementAlignments();
            if (alignments != null) {
                if (alignments.Count == 1) {
                    alignmentToEngage = alignments[0].gameObject;
                } else if (alignments.Count > 1) {
                    // The cache is reused only for the same target node, the same currentWaypoint
                    // and the same closest flag. The accessible flag must match too, unless
                    // canIgnoreAccessibility is set; in that case an answer computed with
                    // accessible=true can be reused for an accessible=false call.
                    if (alignmentSelectionTestData.IsValid &&
                        targetAiNode == alignmentSelectionTestData.TargetAINode &&
                        currentWaypoint == alignmentSelectionTestData.FromWaypoint && 
                        (canIgnoreAccessibility || accessible == alignmentSelectionTestData.TestedAccessible)
                        && closest == alignmentSelectionTestData.TestedClosest) {
                        alignmentToEngage = alignmentSelectionTestData.ResultingAlignment;
                    } else {
                        alignmentToEngage = null;
                    }

                    if (alignmentToEngage == null) {
                        AlignmentNode alignment = SelectAlignment(alignments, accessible, closest);
                        if (alignment != null) {
                            alignmentToEngage = alignment.gameObject;
                        } else {
                            // If no candidate produced a usable path, the first alignment is used
                            // so the caller still gets a target, and this fallback is cached like
                            // any other result.
                            alignmentToEngage = alignments[0].gameObject;
                        }
                        // The stored inputs are what the cache check above compares against on the
                        // next call.
                        alignmentSelectionTestData.FromWaypoint = currentWaypoint;
                        alignmentSelectionTestData.TargetAINode = targetAiNode;
                        alignmentSelectionTestData.ResultingAlignment = alignmentToEngage;
                        alignmentSelectionTestData.TestedAccessible = accessible;
                        alignmentSelectionTestData.TestedClosest = closest;
                        alignmentSelectionTestData.IsValid = true;
                    }

                } else {
                    alignmentToEngage = null;
                    Debug.LogError("There are no engagementAlignments on AINode gotten.", this);
                }
            } else {
                alignmentToEngage = null;
                Debug.LogError("engagementAlignments is null on AINode gotten.", this);
            }
        } else {
            alignmentToEngage = null;
        }

        return alignmentToEngage;
    }

    /// <summary>
    /// For each alignment, paths from currentWaypoint to the alignment's own Waypoint, or to a
    /// waypoint near it, and compares TraversablePath.RoughDistance. Ties keep the earlier entry.
    /// Returns null if no path qualifies. Example with closest, limit 10 and distances 12, 5, 8: 12
    /// fails, 5 is taken, 8 is not lower, so the second entry wins. With a limit of 4, the result
    /// is null.
    /// </summary>
    public AlignmentNode SelectAlignment(List<AlignmentNode> alignments, bool accessibleOnly, bool closest) {
        AlignmentNode selectedAlignment = null;
        // For closest, maxTimeToEquipWeapon acts as the starting bound, so only paths strictly
        // shorter than it can be chosen. For farthest, float.MinValue lets any found path qualify.
        float currentOptimumDist = closest ? maxTimeToEquipWeapon : float.MinValue;
        for (int i = 0; i < alignments.Count; i++) {
            AlignmentNode alignment = alignments[i];
            Waypoint fromWayPoint = currentWaypoint;
            // With accessibleOnly, the doors in PathfindObstructions are passed as blocked;
            // otherwise no doors are treated as obstructions.
            IList<Door> obstructions = accessibleOnly ? PathfindObstructions : Door.NoDoors;
            List<GameObject> debugDrawList;
            Waypoint toWaypoint = alignment.GetComponent<Waypoint>();
            if (toWaypoint == null) {
                // Alignments without their own Waypoint component are routed to a nearby waypoint
                // found from their position.
                toWaypoint = Waypoint.LocateNearWaypoint(alignment.transform.position);
            }
            pathFinderAStar.CalculatePath(transform, alignment.transform.position, fromWayPoint, toWaypoint, false, false, false, false, true,
                GetCurrentPathSearchLimit(), obstructions, null, out debugDrawList,
                out TraversablePath turnDirections);
            // A null path means the candidate was unreachable under the current search limit, and
            // it is skipped.
            if (turnDirections != null) {
                if (closest) {
                    if (turnDirections.RoughDistance < currentOptimumDist) {
                        selectedAlignment = alignment;
                        currentOptimumDist = turnDirections.RoughDistance;
                    }
                } else if (turnDirections.RoughDistance > currentOptimumDist) {
                    selectedAlignment = alignment;
                    currentOptimumDist = turnDirections.RoughDistance;
                }
            }
        }
        return selectedAlignment;
    }

    /// <summary>
    /// Same selection as SelectAlignment but over plain GameObjects. A null list returns null and
    /// null entries are skipped.
    /// </summary>
    public GameObject SelectPosition(List<GameObject> alignments, bool accessibleOnly, bool closest) {
        GameObject selectedPos = null;
        if (alignments != null) {
            float currentOptimumDist = closest ? maxTimeToEquipWeapon : float.MinValue;
            for (int i = 0; i < alignments.Count; i++) {
                GameObject alignment = alignments[i];
                if (alignment != null) {
                    Waypoint fromWayPoint = currentWaypoint;
                    IList<Door> obstructions = accessibleOnly ? PathfindObstructions : Door.NoDoors;
                    List<GameObject> debugDrawList;
                    Waypoint toWayPoint = alignment.GetComponent<Waypoint>();
                    if (toWayPoint == null) {
                        toWayPoint = Waypoint.LocateNearWaypoint(alignment.transform.position);
                    }
                    pathFinderAStar.CalculatePath(transform, alignment.transform.position, fromWayPoint, toWayPoint, false, false, false, false, true, GetCurrentPathSearchLimit(), obstructions, null, out debugDrawList, out TraversablePath turnDirections);
                    if (turnDirections != null) {
                        if (closest) {
                            if (turnDirections.RoughDistance < currentOptimumDist) {
                                selectedPos = alignment;
                                currentOptimumDist = turnDirections.RoughDistance;
                            }
                        } else if (turnDirections.RoughDistance > currentOptimumDist) {
                            selectedPos = alignment;
                            currentOptimumDist = turnDirections.RoughDistance;
                        }
                    }
                }
            }
        }
        return selectedPos;
    }

    /// <summary>
    /// Returns false for a null target or one without an Actor component; otherwise defers to the
    /// Actor overload.
    /// </summary>
    public bool IsTargetAThreat(GameObject target) {
        Actor targetActor = target != null ? target.GetComponent<Actor>() : null;
        if (targetActor != null) {
            return IsTargetAThreat(targetActor);
        } else {
            return false;
        }
    }

    /// <summary>
    /// Two actors are friendly when both are players or both are non-players, so any two non-player
    /// actors never threaten each other. Debug_AllFriendly makes every pair friendly. targetActor
    /// must be non-null here.
    /// </summary>
    public bool IsTargetFriendly(Actor targetActor) {
        return isPlayer == targetActor.isPlayer || Debug_AllFriendly;
    }

    /// <summary>
    /// An actor held by a captor sees no threats. Otherwise the target must be able to threaten
    /// anyone, must not be friendly, and must not be this actor's confinedPerson.
    /// </summary>
    public bool IsTargetAThreat(Actor targetActor) {
        if (captor != null) {
            return false;
        }

        if (!targetActor.PosesAThreatToAnyone()) {
            return false;
        }

        if (IsTargetFriendly(targetActor)) {
            return false;
        }

        if (targetActor == confinedPerson) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unconscious actors are never a threat. Players are a threat only while they have no Captor
    /// and are not locked in confinement. Every conscious non-player counts as a threat.
    /// </summary>
    public bool PosesAThreatToAnyone() {
        if (IsUnconscious()) {
            return false;
        } else if (isPlayer) {
            return Captor == null && !IsLockedInConfinement();
        } else {
            return true;
        }
    }

    private void DebugDrawAttackFacingChart(Vector3 attackFacingDrawPosition, float radius, int circleSegments, Color attackFacingDrawColor) {
        
    }

    public AI.Perception GetCurrentPerception() {
        return currentPerception;
    }

    public PerceivedSafetyLevel GetThreatLevel() {
        return currentPerception.perceivedThreatLevel;
    }

    public AudibleFeed GetAudibleFeed() {
        return audibleFeed;
    }

    /// <summary>
    /// Has no effect without a suspicion gauge. While the gauge is at LOCAL_SEARCH_BEHAVIOR or
    /// above, each stimulus resets countdownOnLocalSearch to 30. Each stimulus also clears the flag
    /// recording that the global threat level was raised after the last stimulus.
    /// </summary>
    public void AddSuspicionStimuli(SuspicionGauge.SuspicionWeight stimuli) {
        if (suspicionGauge != null) {
            suspicionGauge.AddStimuli(stimuli);
            if (suspicionGauge.GetCurrentSuspicionStage() >= SuspicionGauge.SuspicionStage.LOCAL_SEARCH_BEHAVIOR) {
                countdownOnLocalSearch = 30f;
            }
            hasRaisedGlobalThreatLevelAfterLastStimuli = false;
        }
    }

    /// <summary>
    /// Unity calls this in place of applying root motion itself. During a forced animator update,
    /// rotation and position are left alone; only flags, sounds, one-shot animations, forward
    /// flattening and shove flags are updated.
    /// </summary>
    public void OnAnimatorMove() {
        // The zeroed time is used only for the animation flag update; the rotation and position
        // steps below read Time.deltaTime directly.
        float deltaTime = forcingAnimatorUpdate ? 0.0f : Time.deltaTime;

        GatherAnimationSystemData();
        UpdateFlagsBasedOnAnimations(deltaTime);

        UpdateMovementSounds();
        UpdateOneShotAnimations();

        if (!forcingAnimatorUpdate) {
            if (matchTargetStarter != null) {
                matchTargetStarter.Update(animator);
            }
            // While a synced animation is positioning or waiting to start, neither rotation nor
            // position is applied.
            if (syncAnimationStatus != SyncAnimationStatus.POSITIONING && syncAnimationStatus != SyncAnimationStatus.WAITING_FOR_ANIMATION_TO_START) {
                // In an active synced animation, only the animator's delta rotation is used here;
                // UpdatePosition handles the synced position.
                if (syncAnimationStatus == SyncAnimationStatus.ACTIVE) {
                    if (animator.applyRootMotion && OnAnimatorMove_RespectAnimatorDeltas()) {
                        ApplyDeltaRotationSafe(animator.deltaRotation);
                    }
                } else {
                    // Snapping happens once: it sets the heading instantly and also drops the
                    // requested heading.
                    if (snapRotation) {
                        transform.forward = requestedHeading;
                        snapRotation = false;
                        hasRequestedHeading = false;
                    }

                    // Rotation priority is attack rotation first, then animation-driven rotation,
                    // then heading-driven rotation.
                    if (attackingStatus == AttackingStatus.ACTIVELY_ATTACKING) {
                        UpdateAttackRotation(Time.deltaTime);
                    } else if (respectAnimationRotation) {
                        if (OnAnimatorMove_RespectAnimatorDeltas()) {
                            ApplyDeltaRotationSafe(animator.deltaRotation);
                        }
                    } else {
                        UpdateRotation(Time.deltaTime);
                    }

                    // A requested heading is dropped once the actor faces within
                    // maxAngleToMatchRequestedHeading of it. With the default of 3, an angle of
                    // 2.5 clears the request and an angle of 4 keeps it.
                    if (hasRequestedHeading) {
                        float angleToHeading = Vector3.Angle(transform.forward, requestedHeading);
                        if (angleToHeading < maxAngleToMatchRequestedHeading) {
                            ClearRequestedHeading();
                        }
                    }
                }
                

                // Position follows the animator only when time advances, when the animator runs on
                // unscaled time, or during a forced update.
                if (OnAnimatorMove_RespectAnimatorDeltas()) {
                    UpdatePosition(Time.deltaTime);
                }
            }

        }
        // Keeps the actor upright by removing any vertical tilt from forward beyond a 0.0001
        // tolerance.
        if (!MathAux.Approx(transform.forward.y, 0.0f, 0.0001f)) {
            transform.forward = MathAux.RemoveYNormalized(transform.forward);
        }
        // This is reset after every position update, so an interact alignment moves the actor only
        // on frames where it was set Active again beforehand.
        interactAnimAlignment.Active = false;

        // Conscious but incapacitated actors can be shoved. Only conscious actors that are not
        // themselves shovable can shove.
        colliderData.EnableBeingShoved = !IsUnconscious() && IsIncapacitated();
        colliderData.EnableShoving = !colliderData.EnableBeingShoved && !IsUnconscious();

        // In gamepad mode an escort adds to these flags: an escorted non-player becomes shovable
        // and an escorting player can shove.
        if (InGameOptions.Instance.GamepadMode) {
            colliderData.EnableBeingShoved |= !isPlayer && IsInEscortProcess();
            ColliderData.EnableShoving |= isPlayer && IsInEscortProcess();
        }
    }

    /// <summary>
    /// If any component of the quaternion is NaN or infinite, the delta is discarded and
    /// Apply52Workaround is used instead; a valid delta is multiplied onto the current rotation.
    /// </summary>
    private void ApplyDeltaRotationSafe(Quaternion quat) {
        bool quatOk = true;
        if (Single.IsNaN(quat.x) || Single.IsNaN(quat.y) || Single.IsNaN(quat.z) || Single.IsNaN(quat.w)) {
            quat = Quaternion.identity;
            quatOk = false;
        }
        if (Single.IsInfinity(quat.x) || Single.IsInfinity(quat.y) || Single.IsInfinity(quat.z) || Single.IsInfinity(quat.w)) {
            quat = Quaternion.identity;
            quatOk = false;
        }
        if (quatOk) {
            transform.rotation *= quat;
        } else {
            Apply52Workaround();
        }
    }

    /// <summary>
    /// Acts only during a cover turn animation that has coverTurn52WorkaroundCurve. It treats the
    /// turn as a 180 degree step and drives progress from the curve. Example: angle -120 with turn
    /// direction -1 gives progress 180-120=60; a curve value of 0.5 at the current normalized time
    /// wants 90, so the actor rotates -30 degrees about up. The error is logged once per actor.
    /// </summary>
    private void Apply52Workaround() {
        if (IsPlayingTurnAnimation(true) && coverTurn && coverTurn52WorkaroundCurve != null) {
            var angle = MathAux.AngleSignedInDegrees(transform.forward, animationTurnTargetHeading, Vector3.up);
            // Proceeds when the remaining angle already lies on the turn's side, or when more than
            // 45 degrees remain; the angle is then put on the turn direction's side.
            if (Mathf.Sign(angle) == Mathf.Sign(animationTurnDir) || Mathf.Abs(angle) > 45) {
                if (animationTurnDir != Mathf.Sign(angle)) {
                    angle = MathAux.ConvertAngleToOppositeSign(angle);
                }
                var completeTurnStepAngle = 180f;
                float workaround52_animNormalizedTime = currentAnimationStateInfo[0].NormalizedTime;
                var desiredAngleDiff = Mathf.Clamp01(coverTurn52WorkaroundCurve.Evaluate(workaround52_animNormalizedTime)) * completeTurnStepAngle;
                var currentAngleDiff = completeTurnStepAngle - Mathf.Abs(angle);
                if (currentAngleDiff < desiredAngleDiff) {
                    var workaroundRotDir = (desiredAngleDiff - currentAngleDiff) * animationTurnDir;
                    transform.Rotate(Vector3.up, workaroundRotDir);
                }
                if (!reported52Bug) {
                    Debug.LogError("[Actor][Unity5.2] Animator is reporting invalid rotations. Applying workaround.", this);
                    reported52Bug = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns false only when scaled game time is not advancing (for example when paused) and no
    /// update is being forced.
    /// </summary>
    private bool OnAnimatorMove_RespectAnimatorDeltas() {
        return animator.updateMode == AnimatorUpdateMode.UnscaledTime
               || Time.deltaTime > 0.0f
               || forcingAnimatorUpdate;
    }

    public void SetAnimatorSpeed(float newSpeed) {
        if (animator != null) {
            animator.speed = newSpeed;
        }
    }

    #region IK
    /// <summary>
    /// Bone transforms are only meaningful while the animator is enabled on an active object.
    /// </summary>
    public bool CanAccessBoneTransforms() {
        return animator.enabled && animator.gameObject.activeInHierarchy;
    }

    public Transform GetBoneTransform(HumanBodyBones boneType) {
        return animator.GetBoneTransform(boneType);
    }

    /// <summary>
    /// Only layer 0 is expected to run IK; any other layer logs an error. During forced updates
    /// nothing is done. During a tasing animation, the right hand is pulled toward
    /// attackInfo.IkAttackTarget, weighted by the animator's ikWeight float.
    /// </summary>
    public void OnAnimatorIK(int layerIndex) {
        if (layerIndex == 0) {
            if (!forcingAnimatorUpdate) {
                ikEnabled = true;
                if (lookAtManager != null) {
                    lookAtManager.OnAnimatorIK();
                }
                if (attackInfo != null && IsPlayingAnimationTag(AnimHashes.tasing, 0)) {
                    float ikWeight = animator.GetFloat(AnimHashes.ikWeight);
                    animator.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
                    animator.SetIKPosition(AvatarIKGoal.RightHand, attackInfo.IkAttackTarget);
                }
                if (visionConeOnlyFollowsHeadPreIK) {
                    UpdateVisionPositioning();
                }
            }

        } else {
            Debug.LogError("[Actor] " + name + ": IK not supposed to be used in a layer different than 0.", this);
        }
    }
    #endregion IK

    /// <summary>
    /// Chooses one of three movement sources: synced-animation root motion, interact alignment, or
    /// regular root motion shaped by destination matching and cover.
    /// </summary>
    private void UpdatePosition(float deltaTime) {
        if (syncAnimationStatus == SyncAnimationStatus.ACTIVE) {
            if (animator.applyRootMotion) {
                var projectedPosition = _cachedTransform.position + animator.deltaPosition;
                colliderData.Move(animator.deltaPosition, deltaTime);

                // This is the horizontal difference between where root motion would have put the
                // actor and where the collider move left it. If its length exceeds about 1e-4 (the
                // squared threshold is about 1e-8), the pairing partner's collider is moved by the
                // negated difference.
                var actualDeltaPosition = MathAux.DifferenceIgnoreY(projectedPosition, _cachedTransform.position);
                if (pairedAnimationPartner != null && actualDeltaPosition.sqrMagnitude > 9.999999e-09f) {
                    var pairedDisplacementInversionMultiplier = -1.0f;
                    pairedAnimationPartner.colliderData.Move(pairedDisplacementInversionMultiplier * actualDeltaPosition, deltaTime);
                }
            }
            // A synced animation always cancels any pending destination match.
            if (destinationMatch != null) {
                ClearDestinationMatch();
            }
        } else if (interactAnimAlignment.Active) {
            interactAnimAlignment.Move(colliderData, Time.deltaTime);
        }
        else {
            // Root motion is ignored when the animator is not applying it. A destination match may
            // reshape the delta and is discarded once expired.
            Vector3 delta = animator.applyRootMotion ? animator.deltaPosition : Vector3.zero;
            if (destinationMatch != null) {
                delta = destinationMatch.CalculateDeltaPosition(transform.position, delta);
                if (destinationMatch.IsExpired()) {
                    ClearDestinationMatch();
                }
            }
            // For gamepad players the default move can be vetoed, but cover sliding always runs
            // afterwards and may move the actor on its own.
            if (IsGamepadPlayer()) {
                if(AllowDefaultMovement()) {
                    colliderData.Move(delta, deltaTime);
                }
                UpdateInCoverPosition(delta, deltaTime);
            } else {
                colliderData.Move(delta, deltaTime);
            }
        }
    }

    /// <summary>
    /// Vetoes normal root-motion movement for gamepad players during these cases: corner cover
    /// traversal, StopForwardMovement, the transition into cover, an upcoming corner wall turn
    /// inside the corner trigger, settled cover idle, an upcoming cover idle, and a
    /// pickpocket-to-standing-idle transition.
    /// </summary>
    private bool AllowDefaultMovement() {
        if(IsTraversingCornerCover()) {
            return false;
        }

        if (StopForwardMovement) {
            return false;
        }

        if (IsAnimatingTransitionIntoCover()) {
            return false;
        }

        if (nextAnimationStateInfo[0].TagHash == AnimHashes.turnCrouchWall && IsHopeInCornerTrigger){
            return false;
        }

        if (IsPlayingAnimationTag(AnimHashes.coverIdle, 0, true) && !animator.IsInTransition(0)) {
            return false;
        }

        if (nextAnimationStateInfo[0].TagHash == AnimHashes.coverIdle) {
            return false;
        }

        if (animator.IsInTransition(0) && IsPlayingAnimationTag(AnimHashes.pickpocket, 0, true) && IsPlayingAnimationTag(AnimHashes.standingIdle, 0)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only acts while in cover and not heading away from it. It keeps the actor at a set distance
    /// out along the cover normal and lets it slide only along the cover.
    /// </summary>
    private void UpdateInCoverPosition(Vector3 moveDelta, float deltaTime) {
        
        bool inCover = CoverStatus == CoverStatus.InCover;
        if(inCover && !headingAwayFromCover) {

            if(!IsTraversingCornerCover()) { //WE HAVE TO DEFINITELY MOVE VERY DIFFERENTLY WHEN WE ARE TRAVERSING A CORNER COVER THAN WHEN WE AREN'T
                Vector3 coverPos = lastCoverHit.position;

                // The target spot is pushed out from the cover hit point along the normal by
                // coverRange times coverDist.
                float myCoverDist = coverRange * coverDist;
                Vector3 desiredLocation = coverPos + GetCoverNormal().normalized * myCoverDist;
                RaycastHit inCoverCollisionCheckHit;
                // A ray cast from knee height back toward the cover, up to 1 unit, finds the
                // actual wall. If the wall is closer than the capsule radius, the spot is pushed
                // out by the shortfall; for example, radius 0.3 and a hit at 0.2 adds 0.1.
                if(Physics.Raycast(desiredLocation + kneeHeight * Vector3.up, -GetCoverNormal().normalized, out inCoverCollisionCheckHit, 1f, RepubliqueCollision.NavigationCollisionLayers)) {
                    float desiredDist = Vector3.Distance(desiredLocation + kneeHeight * Vector3.up, inCoverCollisionCheckHit.point);
                    float gripRadius = gamepadCapsuleRadius;
                    if(desiredDist<gripRadius) {
                        float desiredAdjustment = gripRadius - desiredDist;
                        myCoverDist += desiredAdjustment;
                        desiredLocation = coverPos + GetCoverNormal().normalized * myCoverDist;
                    }
                }

                // Only the sideways part of the animation delta, projected on the cover's right,
                // is added. It is skipped when stopped, turning at a corner, or heading into cover
                // idle.
                if (!StopForwardMovement) {
                    if (!IsHopeInCornerTrigger || nextAnimationStateInfo[0].TagHash != AnimHashes.turnCrouchWall) {
                        if (nextAnimationStateInfo[0].TagHash != AnimHashes.coverIdle) {
                            desiredLocation += Vector3.Project(moveDelta, GetRightOfCoverNormal());   
                        }                                                     
                    }
                }
           
                // The move is horizontal only. When more than 0.02 away, the actor eases toward
                // the target by deltaTime times coverDistLerp; for example, 0.5 away with dt 0.02
                // and a lerp of 10 moves 0.1.
                desiredLocation.y = Transform.position.y;
                float distToDesired = Vector3.Distance(_cachedTransform.position, desiredLocation);
                if(distToDesired > 0.02f) {
                    Vector3 newPos = Vector3.Lerp(Transform.position, desiredLocation, deltaTime * coverDistLerp);
                    newPos.y = Transform.position.y;
                    colliderData.Move(newPos - Transform.position, 0);
                }

                
            } else { //traversing corner cover
                // Corner traversal replaces the cover-distance logic entirely with the delta
                // computed for the corner.
                Vector3 moveMagnitude = GetDeltaCoverCornerTraversal(moveDelta);
                colliderData.Move(moveMagnitude, 0);
            }


        }
    }

    private void ClearDestinationMatch() {
        destinationMatch = null;
    }

    /// <summary>
    /// The comparison is inclusive, so an angle exactly equal to maxAngle counts as facing.
    /// </summary>
    public bool IsFacingHeading(Vector3 heading, float maxAngle) {
        heading.y = transform.forward.y;  // Ignore headings where we are not even approx. facing (e.g. character looking at the floor)
        float angle = Vector3.Angle(heading, transform.forward);
        return angle <= maxAngle;
    }

    /// <summary>
    /// Requests a smooth heading with a 3 degree tolerance, but only if the turn is wider than the
    /// non-cover turn-animation threshold plus 2 degrees.
    /// </summary>
    public void SetRequestedHeadingIfWillPlayTurn(Vector3 forward) {
        if (!IsFacingHeading(forward, (angleToUseNonCoverTurnAnimations+2f))) {
            SetRequestedHeading(forward, true, 3.0f);
        }
    }

    /// <summary>
    /// The overloads default to a 3 degree match tolerance and to the Shortest rotation direction.
    /// </summary>
    public void SetRequestedHeading(Vector3 forward, bool smoothRotation) {
        SetRequestedHeading(forward, smoothRotation, 3.0f);
    }

    public void SetRequestedHeading(Vector3 forward, bool smoothRotation, float maxAngle) {
        SetRequestedHeading(forward, RotationDirection.Shortest, smoothRotation, maxAngle);
    }

    public void SetRequestedHeading(Vector3 forward, RotationDirection requestedDirection, bool smoothRotation) {
        SetRequestedHeading(forward, requestedDirection, smoothRotation, 3.0f);
    }

    /// <summary>
    /// The heading is flattened and normalized; Unity returns a zero vector for a vertical or zero
    /// input. With smoothRotation false, the next OnAnimatorMove sets forward instantly.
    /// </summary>
    public void SetRequestedHeading(Vector3 forward, RotationDirection requestedDirection, bool smoothRotation, float maxAngle) {
        forward.y = 0.0f;
        requestedHeading = forward.normalized;
        requestedRotationDirection = requestedDirection;
        maxAngleToMatchRequestedHeading = maxAngle;
        hasRequestedHeading = true;
        snapRotation = !smoothRotation;
    }

    private void ClearRequestedHeading() {
        hasRequestedHeading = false;
    }

    /// <summary>
    /// Clears any destination match first, so it cannot pull the actor from the new spot.
    /// </summary>
    public void Teleport(Vector3 position, bool alignToFloor = false) {
        ClearDestinationMatch();
        if (alignToFloor) {
            colliderData.AlignToFloor(position);
        } else {
            transform.position = position;
        }
    }

    /// <summary>
    /// Resolves targetHeading in priority order: an unconscious non-player, then a requested
    /// heading, then AI-driven movement, then gamepad control. It ends by recomputing the rotation
    /// direction. For gamepad players it also caches the active camera's transform as the control
    /// reference when none is set.
    /// </summary>
    private void UpdateTargetHeading() {
        ProfileHelper.BeginiOSSample("UpdateTargetHeading");
        if (IsPlayer() && InGameOptions.Instance.GamepadMode) {
            if (hopeInput != null) {
                if (transformReferenceForCharacterControl == null && BioCamManager.Instance.ActiveBioCam != null &&
                    BioCamManager.Instance.ActiveBioCam.AssignedCamera != null) {
                    transformReferenceForCharacterControl = BioCamManager.Instance.ActiveBioCam.AssignedCamera.transform;
                }
            }
        }

        if (!isPlayer && IsUnconscious()) {            
            if (!currentPerception.primaryCombatEffect.FromGrapple) {
                // After a non-grapple knockout, the actor faces taseFallDirection while
                // incapacitationTimer is between 1.5 and 2 (with epsilon slack); for example, 1.7
                // faces the fall direction and 2.5 keeps the current forward.
                if (incapacitationTimer > 1.5f - Mathf.Epsilon &&
                    incapacitationTimer < 2f + Mathf.Epsilon) {
                    targetHeading = taseFallDirection;
                } else {
                    targetHeading = transform.forward;
                }
            } else {
                targetHeading = transform.forward; // We want the enemy to remain in his current heading when death-grappled, so that he appears to thrash around instead of turning around on his heels.
            }
        } else if (hasRequestedHeading) {
            targetHeading = requestedHeading;
        } else if (!overGamepadControl) {
            // When traversing, the actor faces the flattened, normalized direction to the next
            // destination.
            if (traversalStatus == TraversalStatus.TRAVERSING && nextDestination != null) {
                Vector3 dirToDestination = nextDestination.position - transform.position;
                dirToDestination.y = 0;
                dirToDestination.Normalize();
                targetHeading = dirToDestination;
            } else if (coverStatus == CoverStatus.InCover && !startAnimationTurn) {
                // In cover, the actor faces along the cover's right, signed by CoverFacingToFloat.
                targetHeading = GetRightOfCoverNormal() * CoverFacingToFloat();
            } else {
                targetHeading = transform.forward;
            }
        } else {
            if (hopeInput != null) {
                var moveInput = GetGamepadMoveInput();
                // Squared magnitudes are compared; with a dead zone of 0.2, the input's squared
                // length must exceed 0.04.
                bool hasGamepadInputMagnitude = moveInput.sqrMagnitude > analogDeadZone * analogDeadZone;


                if (traversalStatus == TraversalStatus.TRAVERSING && nextDestination != null && !hasGamepadInputMagnitude) {  //heed player input for rotation when possible
                    Vector3 dirToDestination = nextDestination.position - transform.position;
                    dirToDestination.y = 0;
                    dirToDestination.Normalize();
                    targetHeading = dirToDestination;
                } else if(IsTraversingCornerCover()) {
                    // During corner traversal the actor faces along the cover's right or its
                    // opposite, whichever side the traversal destination lies on.
                    var destination = cornerCoverTraversalDestination;
                    var deltaToDest = destination - Transform.position;
                    var normal = GetRightOfCoverNormal();
                    var dotX = Vector3.Dot(normal, deltaToDest);
                    if (dotX>0) {
                        targetHeading = normal;
                    } else {
                        targetHeading = -normal;
                    }
               
                } else if (IsAnimatingTransitionIntoCover()) {
                    targetHeading = GetRightOfCoverNormal() * CoverFacingToFloat();
                } else if (hasGamepadInputMagnitude) {
                    targetHeading = GetGamepadInputHeading(moveInput);
                } else if (coverStatus == CoverStatus.InCover || coverStatus == CoverStatus.EnteringCover) {
                    targetHeading = GetRightOfCoverNormal() * CoverFacingToFloat();
                } else {
                    targetHeading = transform.forward;
                }
            }
            // nextDestination is cleared on every gamepad-controlled pass, so it must be supplied
            // again before the next one.
            nextDestination = null;
        }

        UpdateRotationDirection();
        ProfileHelper.EndiOSSample();
    }

    /// <summary>
    /// Compares forward with targetHeading to choose the rotation direction and whether a turn
    /// animation should start. When attacking or avoiding, it always uses Shortest with no turn
    /// animation.
    /// </summary>
    private void UpdateRotationDirection()
    {
        float angle = Vector3.Angle(transform.forward, targetHeading);

        RotationDirection newRotationDirection;
        bool newStartAnimationTurn;
        if (attackingStatus != AttackingStatus.ACTIVELY_ATTACKING && avoidanceStatus != AvoidanceStatus.ACTIVELY_AVOIDING) {
            if (coverStatus == CoverStatus.InCover) {

                Vector3 coverRight = GetRightOfCoverNormal();
                float rightAngleToForward = MathAux.AngleNonSigned(transform.forward, coverRight);
                float rightAngleTargetHeading = MathAux.AngleNonSigned(targetHeading, coverRight);



                // For gamepad players outside corner traversal, a target heading pointing against
                // the current cover facing is flagged as a wanted reversal.
                bool newTurn = false;
                if(IsGamepadPlayer() && !IsTraversingCornerCover()) {   //heed player input for rotation when possible
                    var checkVector = GetRightOfCoverNormal() * -CoverFacingToFloat();
                    var dotCheck = Vector3.Dot(checkVector.normalized, targetHeading.normalized);
                    if(dotCheck > 0) {
                        newTurn = true;
                    }
                }

                // A full flip along the cover (facing within 45 degrees of one side, target more
                // than 135 away) gets a fixed direction. The turn animation starts only above 155
                // degrees and while in cover idle or cover movement.
                if (rightAngleToForward < 45f && rightAngleTargetHeading > 135f) {
                    newRotationDirection = RotationDirection.CounterClockwise;
                    newStartAnimationTurn = angle > 155f;
                    newStartAnimationTurn &= IsPlayingAnimationTag(AnimHashes.coverIdle) || IsPlayingAnimationTag(AnimHashes.coverMovement);
                } else if (rightAngleTargetHeading < 45f && rightAngleToForward > 135f) {
                    newRotationDirection = RotationDirection.Clockwise;
                    newStartAnimationTurn = angle > 155f;
                    newStartAnimationTurn &= IsPlayingAnimationTag(AnimHashes.coverIdle) || IsPlayingAnimationTag(AnimHashes.coverMovement);
                } else {
                    // A gamepad reversal that does not meet the flip conditions is cancelled by
                    // resetting targetHeading to the current cover facing.
                    if(IsGamepadPlayer() && newTurn) {
                        targetHeading = GetRightOfCoverNormal() * CoverFacingToFloat();
                    }
                    newRotationDirection = RotationDirection.Shortest;
                    newStartAnimationTurn = false;
                }
            } else if (coverStatus == CoverStatus.NotInCover) {
                if (currentHeightNormalized > 0.5f || (IsGamepadPlayer() && !IsPlayingTraversalAnimation())) { //this if statement is a nice hack to have the tallies not do turn anims when moving short distances in engines, etc.
                    if (!IsMoving() || CanPlayTurnAnimationsWhileTraversing()) {
                        bool foundUnprocessedTurnFlagInNextAnimationState = IsPlayingTurnAnimation();
                        // Turn animations start only from standing idle, standing forward or radio
                        // use, or when a turn flag is already pending. It must also be out of
                        // transition, or transitioning into standing idle or forward.
                        if (currentAnimationStateInfo[0].TagHash == AnimHashes.standingIdle || currentAnimationStateInfo[0].TagHash == AnimHashes.standingForward || currentAnimationStateInfo[0].TagHash == AnimHashes.useRadio || foundUnprocessedTurnFlagInNextAnimationState) {
                            if (!animator.IsInTransition(0) || nextAnimationStateInfo[0].TagHash == AnimHashes.standingIdle || nextAnimationStateInfo[0].TagHash == AnimHashes.standingForward || foundUnprocessedTurnFlagInNextAnimationState) {
                                // Players always turn toward the side of the target. Non-players
                                // starting a turn use the side for short turns, where the start is
                                // gated by movement. They also use the side when not in Ready
                                // stance and not escorting; otherwise they turn Clockwise.
                                newStartAnimationTurn = angle > (IsGamepadPlayer() ? angleToUseNonCoverTurnAnimationsGamepad : angleToUseNonCoverTurnAnimations);
                                if (isPlayer || !newStartAnimationTurn) {
                                    newRotationDirection = Vector3.Dot(transform.right, targetHeading) > 0.0f ? RotationDirection.Clockwise : RotationDirection.CounterClockwise;
                                } else if (angle < angleToUse180NonCoverTurnAnimation) {
                                    newRotationDirection = Vector3.Dot(transform.right, targetHeading) > 0.0f ? RotationDirection.Clockwise : RotationDirection.CounterClockwise;
                                    newStartAnimationTurn = !IsMoving() || CanPlayShortTurnAnimationsWhileTraversing();
                                } else if (combatStance != CombatStance.Ready && !IsEscorting()) {
                                    newRotationDirection = Vector3.Dot(transform.right, targetHeading) > 0.0f ? RotationDirection.Clockwise : RotationDirection.CounterClockwise;
                                } else {
                                    newRotationDirection = RotationDirection.Clockwise;
                                }
                            } else {
                                newStartAnimationTurn = false;
                                newRotationDirection = RotationDirection.Shortest;
                            }
                        } else {
                            newStartAnimationTurn = false;
                            newRotationDirection = RotationDirection.Shortest;
                        }
                    } else {
                        newStartAnimationTurn = false;
                        newRotationDirection = RotationDirection.Shortest;
                    }
                } else {
                    newStartAnimationTurn = false;
                    newRotationDirection = RotationDirection.Shortest;
                }
            } else {
                    newStartAnimationTurn = false;
                    newRotationDirection = RotationDirection.Shortest;
            }
        } else {
            newStartAnimationTurn = false;
            newRotationDirection = RotationDirection.Shortest;
        }

        // An explicit direction passed with a requested heading overrides the computed one.
        if (hasRequestedHeading && requestedRotationDirection != RotationDirection.Shortest) {
            rotationDirection = requestedRotationDirection;
        } else {
            rotationDirection = newRotationDirection;
        }

        // startAnimationTurn still holds last frame's value here, so time accumulates only while a
        // turn stays wanted across frames without playing, in standing forward or idle and out of
        // transition.
        if (startAnimationTurn && newStartAnimationTurn && !IsPlayingTurnAnimation()) {
            if (IsPlayingAnimationTag(AnimHashes.standingForward) || IsPlayingAnimationTag(AnimHashes.standingIdle)) {
                if (!animator.IsInTransition(0)) {
                    timeAttemptingAnimationTurn += Time.deltaTime;
                }
            }
        } else {
            timeAttemptingAnimationTurn = 0.0f;
        }

        startAnimationTurn = newStartAnimationTurn;

        animator.SetFloat(AnimHashes.angle, angle);
        // The animator's turn parameter is 1 for clockwise, -1 for counterclockwise and 0 for no
        // turn. animationTurnDir keeps the last started direction for Apply52Workaround.
        animator.SetInteger(AnimHashes.turn, startAnimationTurn ? (rotationDirection == RotationDirection.Clockwise ? 1 : -1) : 0);
        if(startAnimationTurn) {
            animationTurnDir = (rotationDirection == RotationDirection.Clockwise ? 1 : -1);
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the mood test applies only to non-players.
    /// </summary>
    private bool CanPlayTurnAnimationsWhileTraversing() {
        return allowTurnsDuringTraversal || !isPlayer && mood <= Mood.AGRO
               || overGamepadControl || timePlayingMovementAnimations < coverHeightEvaluationInterval;
    }

    /// <summary>
    /// Same as the check above, minus the non-player mood clause.
    /// </summary>
    private bool CanPlayShortTurnAnimationsWhileTraversing() {
        return allowTurnsDuringTraversal || overGamepadControl || timePlayingMovementAnimations < coverHeightEvaluationInterval;
    }

    /// <summary>
    /// In a synced animation the animator's rotation is applied and previousRotationSpeed is reset.
    /// An interact alignment rotates the actor itself. Otherwise the speed pair is chosen by state:
    /// 30/30 while a turn animation starts, the traversal maximum/180 when moving outside cover,
    /// 360/360 in cover or for an unconscious non-player, and 360/180 otherwise.
    /// </summary>
    private void UpdateRotation(float deltaTime) {
        if  (syncAnimationStatus == SyncAnimationStatus.ACTIVE) {
            ApplyDeltaRotationSafe(animator.deltaRotation);
            previousRotationSpeed = 0;
        } else if(interactAnimAlignment.Active) {
            interactAnimAlignment.Rotate(colliderData, Time.deltaTime);
        } else {
            float rotationSpeed;
            float standardRotationSpeed;
            if (startAnimationTurn) {
                standardRotationSpeed = 30;
                rotationSpeed = 30;
            } else if (IsMoving() && IsPlayingTraversalAnimation()) {
                if (!EnteringOrInCover()) {
                    rotationSpeed = InGameOptions.Instance.GamepadMode
                        ? traversalRotationSpeedGamepadMax
                        : traversalRotationSpeedMax;
                    standardRotationSpeed = 180f;
                } else {
                    rotationSpeed = 360;
                    standardRotationSpeed = 360;
                }
            } else if (!isPlayer && IsUnconscious()) {
                rotationSpeed = 360.0f;
                standardRotationSpeed = 360;
            } else {
                rotationSpeed = 360;
                standardRotationSpeed = 180;
            }
            RotateTowardsHeading(targetHeading, rotationDirection, rotationSpeed, standardRotationSpeed, deltaTime);
        }
    }

    /// <summary>
    /// Uses the same value for both the rotation speed and the standard rotation speed.
    /// </summary>
    private void RotateTowardsHeading(Vector3 forward, RotationDirection directionToRotate, float rotationSpeed, float deltaTime) {
        RotateTowardsHeading(forward, directionToRotate, rotationSpeed, rotationSpeed, deltaTime);
    }
}
