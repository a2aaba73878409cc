/*
 * Drives a character's automatic cover movement, its cover and crawl state, its collider height
 * and the animator parameters that follow from them. Most checks go through the
 * IsPlayingAnimationTag/Name helpers, which read the cached currentAnimationStateInfo and
 * nextAnimationStateInfo arrays per layer. UpdateAutomaticCoverSelection throttles waypoint
 * searches with timeSinceLastCoverEvaluation and uses FindSmartCornerOnSameEdge to shift a chosen
 * waypoint toward where the nearest influencer is predicted to be. HandleCover updates cover and
 * crawl status first, then sets desiredCapsuleHeight, which is interpolated into the collider;
 * CalculateCurrentHeightNormalized turns that height into the 0..1 coverHeight animator value. The
 * one-shot methods share the targetOneShot fields, with targetOneShotLayer at -1 meaning nothing
 * is queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rewired;
using Rewired.Data;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using VacuumShaders.CurvedWorld;

public partial class Actor : MonoBehaviour {
    /// <summary>
    /// Re-evaluates automaticCoverSelection on every call and does work only while it is true. Once
    /// traversal is COMPLETE on a cover waypoint, it looks for a safer nearby waypoint when the
    /// current one is dangerous, or re-checks corners every 0.5 s otherwise. While TRAVERSING to a
    /// cover goal, it re-validates that goal every 1.5 s.
    /// </summary>
    private void UpdateAutomaticCoverSelection() {
        // Paired with EndiOSSample at the end; the method has no early return, so the sample is
        // always closed.
        ProfileHelper.BeginiOSSample("UpdateAutomaticCoverSelection");
        // A null destinationMatch counts as finished. Any captor, AI node target, attack in
        // progress or pending ultratech input turns automatic selection off for this frame.
        automaticCoverSelection = (enableAutoCoverMovement && (captor == null) && (targetAINode == null) && (destinationMatch == null || destinationMatch.FinishedMatch()) && this.attackingStatus == AttackingStatus.NOT_ATTACKING) && ultratechState != UltratechState.WAITING_FOR_PLAYER_INPUT;
        if (automaticCoverSelection) {
            // The timer only advances while automatic selection is on and is not reset when it
            // turns off, so it resumes from its old value.
            timeSinceLastCoverEvaluation += Time.deltaTime;
            if (this.traversalStatus == TraversalStatus.COMPLETE) {
                if (currentWaypoint != null && currentWaypoint.IsCover) {
                    Waypoint result;
                    // The danger check first refreshes influencer predictions on the InfluenceMap,
                    // so it sees this frame's threat positions.
                    if (this.CurrentWaypointIsPotentiallyDangerous()) {
                        // A waypoint that was safe before triggers a search at once; otherwise
                        // searches are limited to one every 0.5 s. wasPreviouslySafe is only read
                        // here.
                        if (wasPreviouslySafe || timeSinceLastCoverEvaluation > 0.5f) {
                            timeSinceLastCoverEvaluation = 0;
                            var isOccluded = currentWaypoint.IsOccluded();
                            // Searches around the current waypoint with radius 1.50 and depth
                            // coverSelectionSearchDepth, passing in whether the current waypoint
                            // is occluded.
                            result = Waypoint.CheckSafeWaypointNearby(currentWaypoint, 1.50f, coverSelectionSearchDepth, isOccluded, true, false, true, true);
                        } else {
                            result = null;
                        }
                    } else if (timeSinceLastCoverEvaluation > 0.5f && (currentWaypoint.GetCornerType() & Waypoint.cornerMask) != Waypoint.nonCornerMask) {
                        timeSinceLastCoverEvaluation = 0;
                        result = currentWaypoint;
                    } else {
                        result = null;
                    }
                    if (result != null) {
                        // Refines the candidate toward a corner on the same edge nearest the
                        // predicted threat. A null result keeps the candidate.
                        Waypoint betterWaypoint = FindSmartCornerOnSameEdge(result);
                        if (betterWaypoint != null) {
                            result = betterWaypoint;
                        }
                        // No move is issued when the refined result is the waypoint already
                        // occupied. onAutoCoverMovement is set only on this branch.
                        if (result != currentWaypoint) {
                            this.MoveToDestination(result);
                            onAutoCoverMovement = true;
                        }
                    }
                }
            } else if (traversalStatus == TraversalStatus.TRAVERSING) {
                // Moving goals are re-checked less often (1.5 s) than stationary ones (0.5 s).
                if (this.timeSinceLastCoverEvaluation > 1.50f) {
                    timeSinceLastCoverEvaluation = 0;
                    // Only paths whose goal pathpoint is cover are re-validated.
                    if (currentPath != null && currentPath.GetGoalPathpoint(out var pathPoint) && pathPoint.IsCover) {
                        Waypoint waypointBase = pathPoint.waypointBase;
                        if (waypointBase == null) {
                            // A pathpoint without its own waypoint falls back to the nearest
                            // waypoint that passes IsWaypointCover.
                            waypointBase = Waypoint.LocateNearWaypoint(pathPoint.position, Waypoint.IsWaypointCover);
                        }
                        // An occluded goal is kept as is; only visible goals are searched for a
                        // safer alternative.
                        if (waypointBase != null && !waypointBase.IsOccluded()) {
                            // Unlike the stationary search, this uses a radius of 0 and assumes
                            // the start is not occluded.
                            Waypoint safeWaypointNearby = Waypoint.CheckSafeWaypointNearby(waypointBase, 0, coverSelectionSearchDepth, false, true, false, true, false);
                            if (safeWaypointNearby != null && safeWaypointNearby != waypointBase) {
                                Waypoint waypointToOccupy2 = FindSmartCornerOnSameEdge(safeWaypointNearby, 1);
                                if (waypointToOccupy2 != null) {
                                    safeWaypointNearby = waypointToOccupy2;
                                }
                                // Checked again because corner refinement can lead back to the
                                // original goal waypoint.
                                if (safeWaypointNearby != waypointBase) {
                                    this.MoveToDestination(safeWaypointNearby);
                                }
                            }
                        }
                    }
                }
            }
        }
        ProfileHelper.EndiOSSample();
    }

    /// <summary>
    /// Runs only when the start waypoint's occlusion status is below MightBeSeen. It asks the
    /// InfluenceMap for corner neighbours on that side, picks the influencer closest to the start,
    /// and aims at that influencer's farthest valid predicted waypoint (or its position if there is
    /// none). It then returns the corner neighbour closest to that aim point. It returns null when
    /// the start is too exposed or has no corner neighbours. Example: neighbours at squared
    /// distances 9 and 4 from the aim point give the second; with equal distances the earlier one
    /// is kept because the test is strict.
    /// </summary>
    private Waypoint FindSmartCornerOnSameEdge(Waypoint waypointStart, int cornerNeighborSearchDepth = 1) {
        if (waypointStart.GetOcclusionStatus() < Waypoint.OcclusionStatus.MightBeSeen) {
            List<Waypoint> cornerNeighbors = InfluenceMap.GetInstance().FindCornerNeighborsOnSide(waypointStart, cornerNeighborSearchDepth, waypointStart.GetOcclusionStatus(), Waypoint.OcclusionStatus.MightBeSeen);
            if (cornerNeighbors != null && cornerNeighbors.Count > 0) {
                Vector3 position;
                Influencer influencer = null;
                // Influencers come from this actor's influencee; an empty or null list leaves
                // influencer null.
                List<Influencer> allInfluencers = this.influencee.GetAllInfluencers();
                if (allInfluencers != null && allInfluencers.Count > 0) {
                    float closestInfluencerSqrDistance = float.PositiveInfinity;
                    for (int i = 0; i < allInfluencers.Count; i++) {
                        Influencer candidate = allInfluencers[i];
                        // Squared distances keep the ordering without a square root.
                        float influencerSqrDistance = Vector3.SqrMagnitude(waypointStart.transform.position - candidate.transform.position);
                        if (influencerSqrDistance < closestInfluencerSqrDistance) {
                            influencer = candidate;
                            closestInfluencerSqrDistance = influencerSqrDistance;
                        }
                    }
                }
                if (influencer != null) {
                    // The prediction is refreshed before it is read, so the aim point reflects the
                    // current frame.
                    influencer.UpdatePrediction();
                    Waypoint farthestValidPrediction = influencer.GetInfluencePrediction().GetFarthestValidPrediction();
                    position = (farthestValidPrediction != null) ? farthestValidPrediction.transform.position : influencer.transform.position;
                } else {
                    // With no influencer the aim point is the start itself, so the neighbour
                    // nearest the start wins.
                    position = waypointStart.CachedTransform.position;
                }
                Waypoint result = null;
                float closestSqrDistance = float.PositiveInfinity;
                for (int j = 0; j < cornerNeighbors.Count; j++) {
                    Waypoint waypoint = cornerNeighbors[j];
                    float sqrDistance = Vector3.SqrMagnitude(waypoint.CachedTransform.position - position);
                    if (sqrDistance < closestSqrDistance) {
                        result = waypoint;
                        closestSqrDistance = sqrDistance;
                    }
                }
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Refreshes the predictions even when currentWaypoint is null, so calling this has a side
    /// effect on the shared InfluenceMap.
    /// </summary>
    private bool CurrentWaypointIsPotentiallyDangerous() {
        InfluenceMap.GetInstance().UpdateKnownInfluencersPrediction();
        return currentWaypoint != null && currentWaypoint.IsPotentiallyDangerous();
    }

    /// <summary>
    /// Maps the capsule height between crouch (0.8) and initialColliderHeight onto 0..1. Example:
    /// initial 1.8 and current 1.3 give (1.3-0.8)/(1.8-0.8) = 0.5; heights at or below 0.8 give 0.
    /// During cornerPeek the previous value is held.
    /// </summary>
    private void CalculateCurrentHeightNormalized() {
        if (this.currentAnimationStateInfo[0].TagHash != AnimHashes.cornerPeek) {
            float heightRange = this.initialColliderHeight - 0.8f;
            float heightAboveCrouch = this.GetCurrentCapsuleHeight() - 0.8f;
            this.currentHeightNormalized = Mathf.Clamp01(heightAboveCrouch / heightRange);
        }
    }

    /// <summary>
    /// Players get cover, crawl, escort, startled, threat, movement-modulator, thumbstick, gamepad
    /// and lean parameters; other actors get agro, suspicious and escort. Both write moving as a
    /// 0/1 value and a damped escortSpeed.
    /// </summary>
    private void UpdateAnimationParameters(float deltaTime) {
        this.animator.applyRootMotion = this.ShouldApplyRootMotion();
        float value = this.IsMoving() ? 1f : 0f;
        if (isPlayer) {
            bool enteringOrInCover = EnteringOrInCover();
            this.animator.SetBool(AnimHashes.cover, enteringOrInCover);
            bool crawling = IsCrawling();
            this.animator.SetBool(AnimHashes.crawling, crawling);
            // Held during cornerPeek, matching CalculateCurrentHeightNormalized, so the peek pose
            // is not disturbed by height or facing changes.
            if (this.currentAnimationStateInfo[0].TagHash != AnimHashes.cornerPeek) {
                this.animator.SetFloat(AnimHashes.coverHeight, this.currentHeightNormalized);
                // A gamepad player entering cover at a near-perpendicular angle is given direction
                // 0 instead of the cover facing.
                float coverDirection = this.IsGamepadPlayer() && this.isEnteringCoverAtNearPerpendicular ? 0f : this.CoverFacingToFloat();
                this.animator.SetFloat(AnimHashes.direction, coverDirection);
            }
            bool escorted = this.ShouldPlayEscortAnimations();
            this.animator.SetBool(AnimHashes.escorted, escorted);
            // startled stays true until a startled-tagged state is current or next on layer 0, and
            // is then cleared so it fires once.
            if (this.becameStartled) {
                if (this.IsPlayingAnimationTag(AnimHashes.startled, 0)) {
                    this.becameStartled = false;
                }
                this.animator.SetBool(AnimHashes.startled, this.becameStartled);
            }
            float threatParameter = this.GetTargetThreatParameter();
            // Damped over 0.6 s so threat changes blend rather than snap.
            this.animator.SetFloat(AnimHashes.threatLevel, threatParameter, 0.6f, deltaTime);
            this.animator.SetFloat(AnimHashes.walkRunBlend, this.walkRunBlend);
            // Each modulator drives its own animator float through SetMovementMagnitude.
            for (int i = 0; i < moveAnimationMods.Modulators.Length; i++) {
                MoveAnimationModulator moveAnimationModulator = moveAnimationMods.Modulators[i];
                this.SetMovementMagnitude(moveAnimationModulator.Parameter.Hash, moveAnimationModulator);
            }
            // When gamepad walk stutter, running or crouching applies, movingThumbstick eases
            // toward 1 when moving or 0 when not at movingLerpSpeed per second. Example: speed 4
            // and deltaTime 0.05 move it by 0.2 per frame. In every other case it is pinned to 1.
            if (this.IsGamepadPlayer() && (this.allowWalkStutter || this.isGamepadRunning || this.IsGamepadCrouched)) {
                float value6 = this.animator.GetFloat(AnimHashes.movingThumbstick);
                float value7 = value > 0f ? 1f : 0f;
                this.animator.SetFloat(AnimHashes.movingThumbstick, Mathf.MoveTowards(value6, value7, deltaTime * this.movingLerpSpeed));
            } else {
                this.animator.SetFloat(AnimHashes.movingThumbstick, 1f);
            }
            this.animator.SetFloat(AnimHashes.isPlayingTraveresal, this.IsPlayingTraversalAnimation(false) ? 1f : 0f);
            // The bool is true while the animator's pivot weight is below 0.5.
            this.animator.SetBool(AnimHashes.pivotWeight, this.animator.pivotWeight < 0.5f);
            this.animator.SetFloat(AnimHashes.gamepad, InGameOptions.Instance.GamepadMode ? 1f : 0f);
            float value8 = GetRunLean();
            this.animator.SetFloat(AnimHashes.lean, value8, this.leanDampTime, Time.deltaTime);
        } else {
            bool value9 = this.combatStance == CombatStance.Ready;
            this.animator.SetBool(AnimHashes.agro, value9);
            Actor.Mood mood = this.mood;
            // Compares by enum order, so SUSPICIOUS and any later mood count as suspicious.
            this.animator.SetBool(AnimHashes.suspicious, mood >= Actor.Mood.SUSPICIOUS);
            this.animator.SetBool(AnimHashes.escort, this.ShouldGuardPlayEscortAnimations());
        }
        this.animator.SetFloat(AnimHashes.moving, value);
        this.animator.SetFloat(AnimHashes.escortSpeed, this.escortSpeed, 0.3f, deltaTime);
    }

    /// <summary>
    /// Under gamepad control targetMoveSpeed is the lerp factor, which Mathf.Lerp clamps to 0..1;
    /// otherwise the full maximum is used. MoveSpeedModMod picks UpperMax over NormalMax. Example:
    /// Min 0.5, NormalMax 1.5, factor 0.5 give 1.0.
    /// </summary>
    private void SetMovementMagnitude(int hash, MoveAnimationModulator mod) {
        float weight = this.overGamepadControl ? this.targetMoveSpeed : 1f;
        this.animator.SetFloat(hash, Mathf.Lerp(mod.Min, this.MoveSpeedModMod ? mod.UpperMax : mod.NormalMax, weight));
    }

    /// <summary>
    /// Root motion is on unless EnableRootMotion is off or a cover-capable actor hits an exception.
    /// Root motion is off while crawling in a standingForward state. For a non-gamepad actor in
    /// cover, it is off during a turn transition and otherwise on only while moving exceeds 0.10.
    /// In cornerPeek it is on only while that state is ending and moving exceeds 0.10.
    /// </summary>
    private bool ShouldApplyRootMotion() {
        bool result;
        if (!EnableRootMotion) {
            result = false;
        } else if (this.CanTakeCover()) {
            if (this.IsCrawling() && this.IsPlayingAnimationTag(AnimHashes.standingForward, 0)) {
                result = false;
            } else if (this.IsPlayingTurnAnimation()) {
                if (this.coverStatus == CoverStatus.InCover && !IsGamepadPlayer()) {
                    if (this.IsPlayingTurnAnimation(true) && this.animator.IsInTransition(0)) {
                        result = false;
                    } else {
                        result = this.moving > 0.10f;
                    }
                } else {
                    result = true;
                }
            } else if (this.IsPlayingAnimationTag(AnimHashes.cornerPeek, 0)) {
                result = this.IsEndingAnimationTag(AnimHashes.cornerPeek, 0) && this.moving > 0.10f;
            } else {
                result = true;
            }
        } else {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Counts entering and exiting crawl cover as crawling, not just being inside it.
    /// </summary>
    private bool IsCrawling() {
        return this.crawlCoverStatus == CrawlCoverStatus.InCrawlCover || this.crawlCoverStatus == CrawlCoverStatus.EnteringCrawlCover || this.crawlCoverStatus == CrawlCoverStatus.ExitingCrawlCover;
    }

    private bool EnteringOrInCover() {
        return this.coverStatus == CoverStatus.EnteringCover || this.coverStatus == CoverStatus.InCover;
    }

    /// <summary>
    /// Uses the numeric value of the perceived safety level. Gamepad players always get 0, and an
    /// actor confined to a cell is treated as SAFE. A value below 1 is raised to 1 when the
    /// normalized height is under 0.90 and standingForward is playing, so low movement uses the
    /// threat-1 blend.
    /// </summary>
    private float GetTargetThreatParameter() {
        if (this.IsGamepadPlayer()) {
            return 0f;
        }
        Actor.PerceivedSafetyLevel perceivedSafetyLevel = (!this.isConfinedToCell) ? this.currentPerception.perceivedThreatLevel : PerceivedSafetyLevel.SAFE;
        float threatParameter = (float)perceivedSafetyLevel;
        if (threatParameter < 1f && this.currentHeightNormalized < 0.90f && this.IsPlayingAnimationTag(AnimHashes.standingForward, 0)) {
            threatParameter = 1f;
        }
        return threatParameter;
    }

    /// <summary>
    /// respectAnimationRotation is rebuilt from false each call by OR-ing conditions, so no
    /// previous frame's value carries over. The turn update runs before the startAnimationTurn
    /// check and the movement timer update.
    /// </summary>
    private void UpdateFlagsBasedOnAnimations(float deltaTime) {
        this.respectAnimationRotation = false;
        if (this.animationTagsToRespectRotationOf != null) {
            this.respectAnimationRotation |= this.animationTagsToRespectRotationOf.Contains(this.currentAnimationStateInfo[0].TagHash);
            this.respectAnimationRotation |= this.animationTagsToRespectRotationOf.Contains(this.nextAnimationStateInfo[0].TagHash);
        }
        // For players the startled state must be current; for others a startled state that is next
        // also counts.
        this.respectAnimationRotation |= this.IsPlayingAnimationTag(AnimHashes.startled, 0, this.isPlayer);
        this.UpdateFlagsBasedOnTurnAnimations();
        // An attempted animation turn keeps rotation under animation control for its first 0.25 s.
        this.respectAnimationRotation |= (this.startAnimationTurn && this.timeAttemptingAnimationTurn < 0.25f);
        this.UpdateTimePlayingMovementAnimations(deltaTime);
        if (this.isPlayer) {
            this.respectAnimationRotation |= (this.IsPlayingAnimationTag(AnimHashes.cornerPeek, 0) && !this.IsPlayingAnimationTag(AnimHashes.standingForward, 0));
            this.respectAnimationRotation |= (this.IsPlayingAnimationTag(AnimHashes.shiver, 0, true) && !this.animator.IsInTransition(0));
            // Attack and pickpocket rotation are considered only when no earlier condition has
            // already claimed rotation.
            if (!this.respectAnimationRotation) {
                // Attacks count only when not actively attacking and outside a layer-0 transition.
                if (this.attackingStatus != AttackingStatus.ACTIVELY_ATTACKING && !this.animator.IsInTransition(0)) {
                    this.respectAnimationRotation |= this.IsPlayingAttackAnimation();
                }
                this.respectAnimationRotation |= (this._stealingStatus == EStealingStatus.ACTIVELY_STEALING && this.IsPlayingAnimationTag(AnimHashes.pickpocket, 0, true));
            }
            if (this.IsGamepadPlayer()) {
                // startedCoverState and finishedCoverState work as a pair: each flips once as a
                // cover entry animation starts and again once no cover animation is playing.
                if (this.IsAnimatingTransitionIntoCover() && !this.startedCoverState) {
                    this.startedCoverState = true;
                    this.finishedCoverState = false;
                }
                if (!this.IsPlayingCoverAnimation() && !this.finishedCoverState) {
                    this.finishedCoverState = true;
                    this.startedCoverState = false;
                }
            }
        } else if (this.attackingStatus != AttackingStatus.ACTIVELY_ATTACKING) {
            this.respectAnimationRotation |= this.IsPlayingAttackAnimation();
        }
    }

    /// <summary>
    /// The timer grows while a traversal state is current, shrinks (never below 0) while some other
    /// non-turn state plays during movement, holds during current turns, and resets to 0 when not
    /// moving.
    /// </summary>
    private void UpdateTimePlayingMovementAnimations(float deltaTime) {
        if (this.IsMoving()) {
            if (this.IsPlayingTraversalAnimation(true)) {
                this.timePlayingMovementAnimations += deltaTime;
            } else if (!this.IsPlayingTurnAnimation(true)) {
                this.timePlayingMovementAnimations -= deltaTime;
                this.timePlayingMovementAnimations = Mathf.Clamp(this.timePlayingMovementAnimations, 0f, float.PositiveInfinity);
            }
        } else {
            this.timePlayingMovementAnimations = 0f;
        }
    }

    /// <summary>
    /// Traversal means the standingForward or coverMovement tag, or the escortedWalk state by name.
    /// </summary>
    private bool IsPlayingTraversalAnimation(bool currentOnly = false) {
        return this.IsPlayingAnimationTag(AnimHashes.standingForward, 0, currentOnly) || this.IsPlayingAnimationTag(AnimHashes.coverMovement, 0, currentOnly) || this.IsPlayingAnimationName(AnimHashes.escortedWalk, 0, currentOnly);
    }

    /// <summary>
    /// Handles three phases. When a turn state is current and in transition, rotation is respected
    /// only for cover or gamepad turns. When it is current and settled, rotation is always
    /// respected, and for other turns a rotation-only MatchTarget starts once per turn. When a turn
    /// state is only next, the target heading and whether it is a cover turn are captured once.
    /// When no turn is playing, both turn flags are reset.
    /// </summary>
    private void UpdateFlagsBasedOnTurnAnimations() {
        if (this.IsPlayingTurnAnimation(true)) {
            if (this.animator.IsInTransition(0)) {
                this.respectAnimationRotation |= (this.coverTurn || this.IsGamepadPlayer());
            } else {
                this.respectAnimationRotation |= true;
                if (!this.coverTurn && !this.IsGamepadPlayer() && !this.startedMatchTargetForTurn && !this.animator.isMatchingTarget) {
                    // A zero position weight and a rotation weight of 1 make MatchTarget steer
                    // only the facing toward animationTurnTargetHeading.
                    float positionWeight = 0f;
                    float rotationWeight = 1f;
                    Vector3 position = this.transform.position;
                    float normalizedTime = this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                    float matchEnd = this.animator.GetFloat(AnimHashes.matchEnd);
                    // A matchEnd curve value above 0.10 is used, clamped to 0..1; otherwise
                    // timeToDelayFollowHandshake is the end time. Example: 0.6 gives 0.6, and 0.05
                    // falls back.
                    float matchEndNormalized = (matchEnd > 0.10f) ? Mathf.Clamp01(matchEnd) : this.timeToDelayFollowHandshake;
                    this.animator.MatchTarget(position, Quaternion.LookRotation(this.animationTurnTargetHeading, Vector3.up), AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(positionWeight, 0f, positionWeight), rotationWeight), normalizedTime, matchEndNormalized);
                    // Prevents MatchTarget from restarting every frame; it is cleared when the
                    // turn state stops being current.
                    this.startedMatchTargetForTurn = true;
                }
            }
        } else if (this.IsPlayingTurnAnimation()) {
            this.startedMatchTargetForTurn = false;
            // Captured only once per turn, so later changes to targetHeading during the turn are
            // ignored.
            if (!this.startedTurn) {
                this.animationTurnTargetHeading = this.targetHeading;
                this.startedTurn = true;
                this.coverTurn = (this.coverStatus == CoverStatus.InCover);
            }
            this.respectAnimationRotation |= (this.coverTurn || this.IsGamepadPlayer());
        } else {
            this.startedMatchTargetForTurn = false;
            this.startedTurn = false;
        }
    }

    private bool IsPlayingTurnAnimation() {
        return IsPlayingTurnAnimation(false);
    }

    /// <summary>
    /// Checks the four turn tags on layer 0; mustBeCurrent excludes a turn that is only the next
    /// state.
    /// </summary>
    private bool IsPlayingTurnAnimation(bool mustBeCurrent) {
        return IsPlayingAnimationTag(AnimHashes.turnStand, 0, mustBeCurrent) || IsPlayingAnimationTag(AnimHashes.turnCrouch, 0, mustBeCurrent) || IsPlayingAnimationTag(AnimHashes.turnCrouchWall, 0, mustBeCurrent) ||
               IsPlayingAnimationTag(AnimHashes.turn, 0, mustBeCurrent);
    }

    /// <summary>
    /// Once a queued one-shot's tagged state is playing on its layer and not ending, the trigger
    /// parameter is reset, so the state does not replay.
    /// </summary>
    public void UpdateOneShotAnimations() {
        if (this.IsWaitingToPlayOneshot() && this.IsPlayingAnimationTag(this.targetOneShotTag, this.targetOneShotLayer) && !this.IsEndingAnimationTag(this.targetOneShotTag, this.targetOneShotLayer)) {
            this.CancelQueuedOneShot();
        }
    }

    /// <summary>
    /// Layer -1 is the "nothing queued" marker set by CancelQueuedOneShot.
    /// </summary>
    private bool IsWaitingToPlayOneshot() {
        return this.targetOneShotLayer > -1;
    }

    /// <summary>
    /// Fires the bool immediately without tracking it, and also cancels any queued one-shot, which
    /// resets that queued parameter.
    /// </summary>
    private void PlayOneShotAnimationBool(int animationParam) {
        animator.SetBool(animationParam, true);
        this.CancelQueuedOneShot();
    }

    private void PlayOneShotAnimationBool(int animationParam, int animationLayer) {
        this.PlayOneShotAnimationBool(animationParam);
    }

    /// <summary>
    /// Records the parameter, tag, layer and type so UpdateOneShotAnimations can reset the bool
    /// after the tagged state starts. A previously queued one-shot is overwritten without its
    /// parameter being reset.
    /// </summary>
    public void PlayOneShotAnimationBool(int animationParam, int animationTag, int animationLayer) {
        this.animator.SetBool(animationParam, true);
        this.targetOneShotParam = animationParam;
        this.targetOneShotTag = animationTag;
        this.targetOneShotLayer = animationLayer;
        this.targetOneShotType = Actor.OneShotType.BOOLEAN;
    }

    /// <summary>
    /// Sets the integer without tracking it and cancels any queued one-shot.
    /// </summary>
    private void PlayOneShotAnimationInt(int animationParam, int paramValue) {
        animator.SetInteger(animationParam, paramValue);
        this.CancelQueuedOneShot();
    }

    private void PlayOneShotAnimationInt(int animationParam, int animationLayer, int paramValue) {
        this.PlayOneShotAnimationInt(animationParam, paramValue);
    }

    /// <summary>
    /// Integer version of the queued one-shot; cancelling it writes 0 back to the parameter.
    /// </summary>
    private void PlayOneShotAnimationInt(int animationParam, int animationTag, int animationLayer, int paramValue) {
        this.animator.SetInteger(animationParam, paramValue);
        this.targetOneShotParam = animationParam;
        this.targetOneShotTag = animationTag;
        this.targetOneShotLayer = animationLayer;
        this.targetOneShotType = Actor.OneShotType.INTEGER;
    }

    /// <summary>
    /// The parameter is reset to 0 or false according to the recorded type only if something is
    /// queued. The tracking fields are cleared in every case.
    /// </summary>
    private void CancelQueuedOneShot() {
        if (this.IsWaitingToPlayOneshot()) {
            if (this.targetOneShotType == Actor.OneShotType.INTEGER) {
                this.animator.SetInteger(this.targetOneShotParam, 0);
            } else {
                this.animator.SetBool(this.targetOneShotParam, false);
            }
        }
        this.targetOneShotParam = AnimHashes.noAnimation;
        this.targetOneShotTag = AnimHashes.noAnimation;
        this.targetOneShotLayer = -1;
    }

    /// <summary>
    /// Cancels only when the given parameter is the one queued, leaving other queued one-shots
    /// alone.
    /// </summary>
    private void CancelOneShotAnimation(int animationParameter) {
        if (this.targetOneShotParam == animationParameter) {
            this.CancelQueuedOneShot();
        }
    }

    public bool IsPlayingAnimationTag(int animationTag, int animationLayer = 0) {
        return this.IsPlayingAnimationTag(animationTag, animationLayer, out _, false);
    }

    public bool IsPlayingAnimationTag(int animationTag, int animationLayer, bool mustBeCurrentAnimation) {
        return this.IsPlayingAnimationTag(animationTag, animationLayer, out _, mustBeCurrentAnimation);
    }

    /// <summary>
    /// Matches the current state's tag first, then the next state's unless mustBeCurrentAnimation
    /// is set. normalizedTime comes from whichever state matched, and is NaN when nothing matched
    /// or the layer is out of range.
    /// </summary>
    public bool IsPlayingAnimationTag(int animationTag, int animationLayer, out float normalizedTime, bool mustBeCurrentAnimation = false) {
        bool result;
        if (this.ValidateAnimatorLayer(animationLayer)) {
            if (this.currentAnimationStateInfo[animationLayer].TagHash == animationTag) {
                result = true;
                normalizedTime = this.currentAnimationStateInfo[animationLayer].NormalizedTime;
            } else if (!mustBeCurrentAnimation && this.nextAnimationStateInfo[animationLayer].TagHash == animationTag) {
                result = true;
                normalizedTime = this.nextAnimationStateInfo[animationLayer].NormalizedTime;
            } else {
                result = false;
                normalizedTime = float.NaN;
            }
        } else {
            result = false;
            normalizedTime = float.NaN;
        }
        return result;
    }

    public bool IsPlayingAnimationName(int animationName, int animationLayer) {
        return this.IsPlayingAnimationName(animationName, animationLayer, out _, false);
    }

    public bool IsPlayingAnimationName(int animationName, int animationLayer, bool mustBeCurrentAnimation) {
        return this.IsPlayingAnimationName(animationName, animationLayer, out _, mustBeCurrentAnimation);
    }

    /// <summary>
    /// Same lookup as the tag version, but compares full state name hashes.
    /// </summary>
    public bool IsPlayingAnimationName(int animationName, int animationLayer, out float normalizedTime, bool mustBeCurrentAnimation) {
        bool result;
        if (this.ValidateAnimatorLayer(animationLayer)) {
            if (this.currentAnimationStateInfo[animationLayer].NameHash == animationName) {
                result = true;
                normalizedTime = this.currentAnimationStateInfo[animationLayer].NormalizedTime;
            } else if (!mustBeCurrentAnimation && this.nextAnimationStateInfo[animationLayer].NameHash == animationName) {
                result = true;
                normalizedTime = this.nextAnimationStateInfo[animationLayer].NormalizedTime;
            } else {
                result = false;
                normalizedTime = float.NaN;
            }
        } else {
            result = false;
            normalizedTime = float.NaN;
        }
        return result;
    }

    /// <summary>
    /// A tag is ending when the layer is in transition, the current state has the tag and the next
    /// does not. A transition between two states with the same tag does not count.
    /// </summary>
    public bool IsEndingAnimationTag(int animationTag, int layer = 0) {
        return this.ValidateAnimatorLayer(layer) && this.animator.IsInTransition(layer) && this.currentAnimationStateInfo[layer].TagHash == animationTag && this.nextAnimationStateInfo[layer].TagHash != animationTag;
    }

    public bool IsEndingAnimationName(int animationName, int layer) {
        return this.ValidateAnimatorLayer(layer) && this.animator.IsInTransition(layer) && this.currentAnimationStateInfo[layer].NameHash == animationName && this.nextAnimationStateInfo[layer].NameHash != animationName;
    }

    private bool ValidateAnimatorLayer(int layer) {
        // Uses non-short-circuit & on plain comparisons, which gives the same result; the layer
        // must index both state-info arrays.
        bool result = layer < this.currentAnimationStateInfo.Length & layer < this.nextAnimationStateInfo.Length & layer >= 0;
        return result;
    }

    /// <summary>
    /// Cover is blocked by blockCovering, running while traversing, hiding in a hiding spot, an
    /// active grapple or a captor.
    /// </summary>
    private bool CanTryToCover() {
        return !blockCovering && (!intentionToRun || this.traversalStatus != TraversalStatus.TRAVERSING) && !IsInteractingWithHidingSpotForHiding() && (grappleInfo == null) && (captor == null);
    }

    /// <summary>
    /// A conscious actor with cover detection active (or a player in gamepad mode) updates cover
    /// status for its input mode, then crawl status, then the desired height, which is always
    /// interpolated. An incapacitated actor instead gets a collider height set directly from its
    /// head bone and is forced out of cover.
    /// </summary>
    private void HandleCover() {
        if (!IsIncapacitated()) {
            if (coverDetector.enabled || InGameOptions.Instance.GamepadMode && isPlayer) {
                if (CanTryToCover()) {
                    if (attackingStatus != AttackingStatus.ACTIVELY_ATTACKING) {
                        if (InGameOptions.Instance.GamepadMode) {
                            if (overGamepadControl) {
                                // A gamepad player under control tests for cover only while
                                // moving, already in cover or with forward movement stopped.
                                if (IsMoving() || coverStatus == CoverStatus.InCover || StopForwardMovement) {
                                    NavCoverTest();
                                }
                            } else if (AIEnableAutoCoverMovement || automaticCoverSelection) {
                                this.UpdateCoverStatus();
                            }
                        } else
                            this.UpdateCoverStatus();
                    }
                } else
                    this.coverStatus = CoverStatus.NotInCover;

                if (!overGamepadControl)
                    this.UpdateCrawlCoverStatus();
                else
                    this.UpdateCrawlCoverStatusGamepad();

                // Runs after the status updates because it reads coverStatus and crawl state.
                this.CalculateDesiredCapsuleHeight();
            } else {
                this.desiredCapsuleHeight = this.initialColliderHeight;
                this.coverStatus = CoverStatus.NotInCover;
            }
            this.InterpolateCapsuleHeight(this.desiredCapsuleHeight, Time.deltaTime);

            if (IsGamepadPlayer()) {
                // A crouched gamepad player widens the radius through
                // SafelyIncreaseColliderRadius; standing eases it back to standingCapsuleRadius.
                if (IsGamepadCrouched)
                    this.SafelyIncreaseColliderRadius(gamepadCapsuleRadius);
                else
                    this.InterpolateCapsuleRadius(standingCapsuleRadius, UnityEngine.Time.deltaTime);
            }
        } else {
            // The head-based height is passed through MathAux.StickTo with the previous desired
            // height and soundEventResetThreshold, then applied at once rather than interpolated.
            this.desiredCapsuleHeight = MathAux.StickTo(CalculateColliderHeightToMatchHead(minimumColliderHeight), desiredCapsuleHeight, soundEventResetThreshold);
            this.SetCapsuleHeight(this.desiredCapsuleHeight);
            if (IsGamepadPlayer() && overGamepadControl) {
                colliderData.SetRadius(standingCapsuleRadius);
            }
            this.coverStatus = CoverStatus.NotInCover;
        }
    }

    /// <summary>
    /// The height reaches 0.1 above the head bone, measured from the actor's root and clamped
    /// between minimumColliderHeight and initialColliderHeight. Example: root y 0 and head y 1.0
    /// give 1.1. Without bone access or a head bone, defaultValue is returned.
    /// </summary>
    private float CalculateColliderHeightToMatchHead(float defaultValue) {
        if (CanAccessBoneTransforms()) {
            Transform headTransform = this.GetBoneTransform(HumanBodyBones.Head);
            if (headTransform != null) {
                return Mathf.Clamp(headTransform.position.y + 0.1f - this._cachedTransform.position.y, minimumColliderHeight, initialColliderHeight);
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Branches in priority order: hiding spot or crawling (0.5), approaching cover, entering
    /// cover, in cover with a mouse, gamepad crouch, then full height. Every branch except in-cover
    /// zeroes coverHeightEvaluationTimer, so a fresh in-cover evaluation decides on its first
    /// frame.
    /// </summary>
    private void CalculateDesiredCapsuleHeight() {
        if (hidingSpotState == HidingSpotState.ENTERING || hidingSpotState == HidingSpotState.INSIDE) {
            desiredCapsuleHeight = 0.5f;
            this.coverHeightEvaluationTimer = 0;
            return;
        }
        if (IsCrawling()) {
            desiredCapsuleHeight = 0.5f;
            this.coverHeightEvaluationTimer = 0;
            return;
        }
        if (CalculateDesiredCapsuleHeight_IsApproachingCover()) {
            if (nextCover.crawlCover) {
                // Crawl cover is approached at crouch height; the crawl itself drops to 0.5 once
                // IsCrawling is true.
                desiredCapsuleHeight = 0.8f;
            } else {
                this.desiredCapsuleHeight = this.DetermineTargetCapsuleHeight(this.nextCoverHeight);
            }
            this.coverHeightEvaluationTimer = 0f;
        } else if (this.coverStatus == CoverStatus.EnteringCover) {
            this.desiredCapsuleHeight = this.DetermineTargetCapsuleHeight(this.nextCoverHeight);
            this.coverHeightEvaluationTimer = 0f;
        } else if (this.coverStatus == CoverStatus.InCover && !InGameOptions.Instance.GamepadMode) {
            this.DetermineTargetCapsuleHeight_InCover();
        } else if (this.isGamepadCrouched) {
            // Gamepad crouch height never goes below 0.6, however low minCrouchHeightGamepad is.
            this.desiredCapsuleHeight = Mathf.Max(this.minCrouchHeightGamepad, 0.6f);
            this.coverHeightEvaluationTimer = 0f;
        } else {
            this.desiredCapsuleHeight = this.initialColliderHeight;
            this.coverHeightEvaluationTimer = 0f;
        }
    }

    /// <summary>
    /// True while traversing toward nextCover with covering allowed and within range. Range is a
    /// fixed 6 m (36 squared) while the capsule is taller than 1.30, otherwise the hysteresis
    /// distance. Example: standing at 5 m gives 25 &lt; 36, so it is true.
    /// </summary>
    private bool CalculateDesiredCapsuleHeight_IsApproachingCover() {
        bool result;
        if (this.traversalStatus == TraversalStatus.TRAVERSING && (nextCover != null) && this.CanTryToCover()) {
            Vector3 toNextCover = this.nextCover.position - base.transform.position;
            float sqrMagnitude = toNextCover.sqrMagnitude;
            float careDistanceSqr = (this.GetCurrentCapsuleHeight() > 1.30f) ? 36f : this.distToCareAboutNextCoverWithHysteresisSqr;
            result = (sqrMagnitude < careDistanceSqr);
        } else {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Measures adjacent cover objects and, when one maps to a lower target than nextCoverHeight,
    /// votes each frame: -1 when the lowest target is about 0.8, +1 otherwise. When the timer
    /// reaches zero, a negative tally crouches to 0.8, a positive one stands to full height and
    /// zero leaves the height as it is; the tally then resets and the timer restarts at
    /// coverHeightEvaluationInterval. Example: votes -1, -1, +1 give -1, so the capsule crouches.
    /// </summary>
    private void DetermineTargetCapsuleHeight_InCover() {
        this.coverDetector.DetectAdjacentCoverObjects(this.initialColliderHeight, initialColliderCenterY);
        List<CoverDetector.AdjacentObject> listAdjacentCoverObjects = this.coverDetector.GetAdjacentObjects();
        if (listAdjacentCoverObjects != null && listAdjacentCoverObjects.Count > 0) {
            // The baseline is nextCoverHeight. If no adjacent object gives a lower target, noLowerTarget
            // stays true and the baseline itself is mapped through DetermineTargetCapsuleHeight.
            float lowestTargetHeight = this.nextCoverHeight;
            bool noLowerTarget = true;
            for (int i = 0; i < listAdjacentCoverObjects.Count; i++) {
                CoverDetector.AdjacentObject adjacentObject = listAdjacentCoverObjects[i];
                float adjacentObjectHeight = this.coverDetector.GetAdjacentObjectHeight(adjacentObject, this.initialColliderHeight);
                float targetHeight = this.DetermineTargetCapsuleHeight(adjacentObjectHeight);
                if (targetHeight < lowestTargetHeight) {
                    lowestTargetHeight = targetHeight;
                    noLowerTarget = false;
                    // Scanning stops once a target below 0.85 (the 0.8 crouch value) is found.
                    if (lowestTargetHeight < 0.85f) {
                        break;
                    }
                }
            }
            if (!noLowerTarget) {
                int value = (!MathAux.Approx(lowestTargetHeight, 0.8f, soundEventResetThreshold)) ? 1 : -1;
                this.coverHeightMeasurementCountDifference += value;
                if (this.coverHeightEvaluationTimer < Mathf.Epsilon) {
                    if (this.coverHeightMeasurementCountDifference < 0) {
                        this.desiredCapsuleHeight = 0.8f;
                    } else if (this.coverHeightMeasurementCountDifference > 0) {
                        this.desiredCapsuleHeight = this.initialColliderHeight;
                    }
                    this.coverHeightMeasurementCountDifference = 0;
                    this.coverHeightEvaluationTimer = this.coverHeightEvaluationInterval;
                } else {
                    // Between decisions the height is held at 0.8 or above, so the capsule cannot
                    // sink below crouch while votes accumulate.
                    if (this.desiredCapsuleHeight < 0.8f) {
                        this.desiredCapsuleHeight = 0.8f;
                    }
                    this.coverHeightEvaluationTimer -= UnityEngine.Time.deltaTime;
                }
            } else {
                // With no lower adjacent target, nextCoverHeight is mapped directly and the vote
                // timer is cleared.
                this.desiredCapsuleHeight = this.DetermineTargetCapsuleHeight(lowestTargetHeight);
                this.coverHeightEvaluationTimer = 0f;
            }
        } else {
            // In cover with no adjacent objects detected, the capsule crouches.
            this.desiredCapsuleHeight = 0.8f;
            this.coverHeightEvaluationTimer = 0f;
        }
    }

    public Vector3 GetCenterPositionWorld() {
        // Uses half the initial height, so the point does not move when the capsule crouches.
        return this._cachedTransform.position + Vector3.up * (this.initialColliderHeight * 0.5f);
    }

    private float GetCurrentCapsuleHeight() {
        return colliderData.GetHeight();
    }

    public float GetCapsuleRadius() {
        return colliderData.GetRadius();
    }

    public Character.ColliderData GetCharacterColliderData() {
        return colliderData;
    }

    /// <summary>
    /// Heights above 1.5 give full standing height and below 1.30 give crouch (0.8). Values in
    /// between keep the current height, forming a hysteresis band. Example: 1.4 leaves the capsule
    /// unchanged.
    /// </summary>
    private float DetermineTargetCapsuleHeight(float objectHeight) {
        float result;
        if (objectHeight > 1.5f) {
            result = this.initialColliderHeight;
        } else if (objectHeight < 1.30f) {
            result = 0.8f;
        } else {
            result = this.GetCurrentCapsuleHeight();
        }
        return result;
    }

    /// <summary>
    /// Does nothing unless the actor can take cover, leaving crawlCoverStatus unchanged. On the way
    /// to a crawl-cover destination, status follows distance and probes. Elsewhere, a crawling
    /// actor stays inside while in an air duct or under cover, a partly crawling actor exits, and
    /// anyone else is set to not crawling.
    /// </summary>
    public void UpdateCrawlCoverStatus() {
        if (this.CanTakeCover()) {
            int navigationCollisionLayers = RepubliqueCollision.NavigationCollisionLayers;
            float probeRadius = this.GetCapsuleRadius() + 0.1f;
            if (this.traversalStatus == TraversalStatus.TRAVERSING && this.nextDestination != null && this.nextDestination.crawlCover) {
                Vector3 toDestination = this.nextDestination.position - this.transform.position;
                // The height difference is ignored, so only horizontal distance counts against the
                // 6 m (36 squared) limit.
                toDestination.y = 0f;
                if (toDestination.sqrMagnitude >= 36f) {
                    this.crawlCoverStatus = CrawlCoverStatus.NotInCrawlCover;
                } else if (this.crawlCoverStatus == CrawlCoverStatus.InCrawlCover || this.coverDetector.TestIsUnderCrawlCover(this.transform.position, this.transform.forward, this.initialColliderHeight, probeRadius, navigationCollisionLayers)) {
                    this.crawlCoverStatus = CrawlCoverStatus.InCrawlCover;
                } else if (this.crawlCoverStatus == CrawlCoverStatus.EnteringCrawlCover || this.coverDetector.TestIsEnteringCrawlCover(this.transform.position, this.transform.forward, Vector3.up, this.initialColliderHeight, 0.5f, navigationCollisionLayers)) {
                    this.crawlCoverStatus = CrawlCoverStatus.EnteringCrawlCover;
                } else {
                    this.crawlCoverStatus = CrawlCoverStatus.NotInCrawlCover;
                }
            } else {
                if (this.IsCrawling()) {
                    // The probe is the capsule radius plus 0.1; while an air duct is in use, the
                    // actor stays in crawl cover without probing.
                    if (this._airDuctUsageState != AirDuct.AirDuctUsageState.NONE || this.coverDetector.TestIsUnderCrawlCover(this.transform.position, this.transform.forward, this.initialColliderHeight, probeRadius, navigationCollisionLayers)) {
                        this.crawlCoverStatus = CrawlCoverStatus.InCrawlCover;
                        return;
                    }
                }
                if (this.crawlCoverStatus != CrawlCoverStatus.NotInCrawlCover) {
                    // A second probe with a fixed 0.7 radius decides whether a still-crawling
                    // actor is exiting rather than fully out.
                    if (this._airDuctUsageState != AirDuct.AirDuctUsageState.NONE || this.coverDetector.TestIsUnderCrawlCover(this.transform.position, this.transform.forward, this.initialColliderHeight, 0.7f, navigationCollisionLayers)) {
                        this.crawlCoverStatus = CrawlCoverStatus.ExitingCrawlCover;
                        return;
                    }
                }
                this.crawlCoverStatus = CrawlCoverStatus.NotInCrawlCover;
            }
        }
    }
}
