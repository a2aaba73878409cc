/*
 * Handles the actor's turning toward a heading, the filtering and routing of player clicks,
 * stepping through perceived threat and suspicion states, receiving combat effects, recomputing
 * sight, and keeping weapon references in step with each other. Clicks enter through ProcessClick
 * and pass several blocking predicates before they become a ClickCommand with running and
 * cover-ignoring pathfinding options. Every ReceiveDamage overload funnels into one path. That
 * path filters hits by state, applies or refreshes currentPerception.primaryCombatEffect, and
 * calls UpdateSight, which zeroes sight distance while any effect is present.
 * UpdatePerceptionOfThreats moves perceivedThreatLevel between SAFE, POTENTIAL_DANGER and
 * IN_DANGER, using influencers and a scan of the static allActors list. Each change goes through
 * ChangePerceivedSafetyLevel, which resets the timeSafeInCautious timer.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using VacuumShaders.CurvedWorld;

public partial class Actor : MonoBehaviour
{
    #region Movement/Animation Methods

    //--------------------------------------------------------------------------
    //	[Type]			Function
    //	[Desc]			Rotates character towards desired location at a rotation rate relative to the deltaTime
    //	[Called From]	ApplyForwardMotion()
    //--------------------------------------------------------------------------
    private void RotateTowardsHeading(Vector3 forward, RotationDirection directionToRotate, float maxRotationSpeed, float minRotationSpeed, float deltaTime)
    {
        // A max speed at or below Epsilon disables turning and zeroes previousRotationSpeed, so
        // the next turn accelerates from rest.
        if (maxRotationSpeed > Mathf.Epsilon)
        {
            if (directionToRotate == RotationDirection.Shortest)
            {
                // The sign of the dot product with transform.right picks the side. For example, a
                // forward equal to transform.right gives a dot of 1, which resolves to Clockwise,
                // a positive angle about up.
                directionToRotate = Vector3.Dot(transform.right, forward) > 0 ? RotationDirection.Clockwise : RotationDirection.CounterClockwise;    //the vector with an angle between 0 and 180. Possitive is right hand side. Negative is left.
            }

            // The sign of this angle is compared with the chosen direction below to clamp
            // overshoot. Its magnitude sets how fast the turn may go.
            float deltaAngle = MathAux.AngleSignedInDegrees(transform.forward, forward, Vector3.up);    //the angle between the forward and desired directions
            if (deltaAngle > Mathf.Epsilon || deltaAngle < -Mathf.Epsilon)
            {
                // Reversing direction discards the built-up speed, so momentum from one turn is
                // never carried into the opposite turn.
                if (previousRotationDirection != directionToRotate)
                {
                    previousRotationSpeed = 0;
                }

                float peakRotationSpeed;
                if (deltaAngle < 180 && deltaAngle > -180)      //if not going the long way, which should never be the case since we are checking the signed angle
                {
                    float normalizedAngle;
                    if (deltaAngle > 0)
                    {
                        // Both branches compute 1 - |deltaAngle| / 180. For example, 90 gives 0.5
                        // and -45 gives (-180 + 45) / -180 = 0.75. The value is 0 when facing
                        // directly away and near 1 when almost aligned.
                        normalizedAngle = (180 - deltaAngle) / 180;
                    }
                    else
                    {
                        normalizedAngle = (-180 - deltaAngle) / -180;
                    }

                    // Large remaining angles map toward maxRotationSpeed and small ones toward
                    // minRotationSpeed, so the turn slows as it closes in. At 90 degrees
                    // SmoothStep returns the midpoint, (max + min) / 2.
                    peakRotationSpeed = Mathf.SmoothStep(maxRotationSpeed, minRotationSpeed, normalizedAngle);
                }
                else
                {
                    // Reached only when deltaAngle is exactly ±180, where the full max speed is
                    // used.
                    peakRotationSpeed = maxRotationSpeed;
                }

                float currentRotationSpeed;
                float absoluteRotationSpeed;
                // Gradual acceleration applies only while deltaAngle lies between -90 and
                // maxAngleToRotateCapturer. Outside that range the speed jumps straight to the
                // peak.
                if (deltaAngle < maxAngleToRotateCapturer && deltaAngle > -90)       //Don't accelerate unless inside of a cone in front of the Actor
                {
                    // Acceleration is 1080 degrees per second squared. For example, from rest at
                    // deltaTime 1/60 the speed becomes 18, and it can never exceed the peak for
                    // the current angle.
                    currentRotationSpeed = Mathf.Clamp(previousRotationSpeed + (deltaTime * 1080), 0, peakRotationSpeed);       //rotation speed = previous + amount we should accelerate
                    // For example, previous 18 and current 36 give an applied speed of 45. Only
                    // the unblended current value is stored afterwards, so the blend does not
                    // compound frame over frame.
                    absoluteRotationSpeed = currentRotationSpeed + previousRotationSpeed * 0.5f;                                //blend in half of last frame's rotation speed
                }
                else
                {
                    currentRotationSpeed = peakRotationSpeed;
                    absoluteRotationSpeed = currentRotationSpeed;
                }

                // Converts degrees per second into the degrees to turn this frame.
                float deltaRotation = absoluteRotationSpeed;           //rotation speed * deltaTime
                deltaRotation *= deltaTime;

                if (directionToRotate == RotationDirection.CounterClockwise)
                {
                    // Counter-clockwise turns are negative. When the target is also on the
                    // negative side, the step is clamped to deltaAngle so it stops exactly on the
                    // heading. For example, deltaAngle -10 with a step of -15 becomes -10.
                    // Otherwise the step is only capped at 180 degrees per frame.
                    deltaRotation = -deltaRotation;
                    if (deltaAngle < 0 && deltaRotation < deltaAngle)
                    {
                        deltaRotation = deltaAngle;
                    }
                    else if (deltaRotation < -180)
                    {
                        deltaRotation = -180;
                    }
                }
                else
                {
                    // The clockwise mirror of the clamp above. For example, deltaAngle 10 with a
                    // step of 15 becomes 10.
                    if (deltaAngle > 0 && deltaRotation > deltaAngle)
                    {
                        deltaRotation = deltaAngle;
                    }
                    else if (deltaRotation > 180)
                    {
                        deltaRotation = 180;
                    }
                }

                // Multiplying on the right applies the turn about the actor's own up axis.
                transform.rotation = transform.rotation * Quaternion.AngleAxis(deltaRotation, Vector3.up);
                // The unblended speed is stored so the next frame's acceleration and half-speed
                // blend both start from it.
                previousRotationSpeed = currentRotationSpeed;
                previousRotationDirection = directionToRotate;
            }
        }
        else
        {
            previousRotationSpeed = 0;
        }
    }

    public void OnAwareOfNewCharacter(Actor newCharacter)
    {
    }

    /// <summary>
    /// The click handlers use this as the own-state gate, next to the check on the clicked object.
    /// </summary>
    private bool ShouldIgnorePlayerBasedOnOwnContext()
    {
        return ShouldBlockPlayerInputAndSaving();
    }
    #endregion

    #region Player Input & Saving/Loading

    #region Input Blocking
    private bool ShouldBlockPlayerInputAndSaving()
    {
        // True when any listed state holds. Being escorted blocks input only outside the escape
        // window, and air-duct use counts only when a current duct is set and the usage state is
        // not NONE.
        return WasPartiallyDisabledForVignette() ||
            IsInCaptureStruggle() ||
            (IsBeingEscorted() && !IsInEscortEscapeWindow()) ||
            ShouldPlayEscortAnimations() ||
            _stealingStatus == EStealingStatus.ACTIVELY_STEALING ||
            attackingStatus == AttackingStatus.ACTIVELY_ATTACKING ||
            (currentAirDuct != null && _airDuctUsageState != AirDuct.AirDuctUsageState.NONE) ||
            IsInUninteruptableHidingSpotState() ||
            IsInHidingSpotBeingEngaged()||
            attackFromHiding.active;
    }

    public bool CouldBeOutOfBounds()
    {
        // Unlike the input-blocking check, any air-duct state other than NONE counts here even
        // without a current duct.
        return IsInteractingWithHidingSpotForHiding() ||
            crawlCoverStatus == CrawlCoverStatus.InCrawlCover ||
            _airDuctUsageState != AirDuct.AirDuctUsageState.NONE;
    }

    private bool ShouldPlayEscortAnimations()
    {
        // Escort animations play either when escorted outside the escape window and not
        // struggling, or when confined while a guard is in the cell's outer room.
        return (!IsInCaptureStruggle() && IsBeingEscorted() && !IsInEscortEscapeWindow()) ||
            (IsConfined() && confinedCell.IsGuardPresentInOuterRoom());
    }

    private bool ShouldGuardPlayEscortAnimations()
    {
        // if the guard is currently in the escort state, or if the player is in this confined cell while the guard is in the outer room
        if (IsEscorting())
        {
            return true;
        }

        else if (confinedCell != null && confinedCell.IsGuardPresentInOuterRoom())
        {
            // The player must share this guard's confinedCell. A missing player yields false.
            Actor hopeActor = GetPlayer();
            if (hopeActor != null && hopeActor.confinedCell == this.confinedCell)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsInHidingSpotBeingEngaged()
    {
        // Blocks only while fully INSIDE and the spot reports an engagement reservation within 1.3
        // units.
        if (currentHidingSpot != null && hidingSpotState == HidingSpotState.INSIDE)
        {
            return currentHidingSpot.IsReservedForEngagementWithinDistance(1.3f);
        }
        return false;
    }

    public bool IsInUninteruptableHidingSpotState()
    {
        // During these two entry states, both player input and incoming damage are ignored.
        return (hidingSpotState == HidingSpotState.ABOUT_TO_ENTER || hidingSpotState == HidingSpotState.ENTERING);
    }

    private bool ShouldIgnorePlayerBasedOnInput(GameObject clickedObject)
    {
        // A click that hit nothing or this actor itself is ignored. A click on the hiding spot the
        // actor is already moving to hide in is also ignored. Any other object, with or without a
        // PointOfInterest, is accepted.
        if (clickedObject != null && clickedObject != gameObject)
        {
            PointOfInterest poi = clickedObject.GetComponent<PointOfInterest>();
            if (poi != null)
            {
                bool bringPlayerToHide = IsInteractingWithHidingSpotForHiding() && (poi == currentHidingSpot);
                if (bringPlayerToHide)
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return true;

        }
    }
    #endregion

    #region Movement
    public bool ProcessClick(AI.ClickInformation clickInfo, bool doubleTap, bool runModifier)
    {
        // Both handlers return true when the click became a command and false when it was
        // rejected.
        return doubleTap ? OnDoubleClick(clickInfo, runModifier) : OnSingleClick(clickInfo, runModifier);
    }

    private bool OnSingleClick(AI.ClickInformation clickInfo, bool runModifier)
    {
        // Recorded before any gating, so even an ignored click becomes the reference point for the
        // double-click distance test.
        inputInformation.SingleClick = clickInfo;
        if (inputInformation != null && !ShouldIgnorePlayerBasedOnInput(clickInfo.gameObject) && !ShouldIgnorePlayerBasedOnOwnContext())
        {
            // Clicks on NPC-layer objects go through enemy handling, which can reject the command
            // before it is issued.
            if (RepubliqueCollision.IsGameObjectOnLayer(clickInfo.gameObject, RepubliqueCollision.NPCLayer))
            {
                if (!OnSingleClick_Enemy(clickInfo))
                {
                    return false;
                }
            }

            inputInformation.ClickCommand = clickInfo;
            if (runModifier)
            {
                SetRunning(true);
            }
            // Pathfinding ignores cover only while intentionToRun is set. With runModifier,
            // SetRunning(true) has just been called.
            pathfindOptions.ignoreCover = intentionToRun;
            // A plain walk waits for confirmation. OnConfirmWalkCommand then drops running and
            // cover-ignoring, and a double click clears this flag instead.
            waitingToConfirmWalkCommand = !runModifier;
            return true;
        }
        return false;
    }

    private bool OnSingleClick_Enemy(AI.ClickInformation clickInfo)
    {
        // The clicked NPC is passed to the sensors whether or not the command is accepted.
        sensors.Inform(clickInfo.gameObject.gameObject);
        Actor actor = clickInfo.gameObject.GetComponent<Actor>();
        // Non-Actor or unconscious targets fall through to true, so the click is treated as
        // ordinary movement.
        if (actor != null && !actor.IsUnconscious())
        {
            if (ShouldAttackIfCommanded)
            {
                Weapon weapon = equippedWeapon;
                bool shouldCommandScript = true;
                // Throw weapons need CheckInPositionToThrowGrenade to pass within the weapon's
                // squared range. Otherwise a "Negative" line plays and the command is rejected.
                if (weapon.GetAnimationType() == Weapon.AnimationType.Throw)
                {
                    if (!CheckInPositionToThrowGrenade(actor, 0f, weapon.RangeSqr))
                    {
                        PlayDialog("Negative");
                        shouldCommandScript = false;
                    }
                }
                else if (actor.currentPerception.primaryCombatEffect != null && actor.currentPerception.primaryCombatEffect.TimeLeft > 3.0f && !CombatEffect.IsUnconsciousEffect(weapon.EffectType))
                {
                    // Reached when the target already has a combat effect with more than 3 seconds
                    // left and this weapon's effect is not an unconscious effect, so the attack is
                    // refused.
                    PlayDialog("CantPepperSpray");
                    shouldCommandScript = false;
                }

                return shouldCommandScript;
            }
            else
            {
                // With attacking disabled, a click on a live NPC is accepted only while this actor
                // is not IN_DANGER.
                return !GetIsBeingPursued();
            }
        }
        return true;
    }

    void OnConfirmWalkCommand()
    {

        SetRunning(false);
        pathfindOptions.ignoreCover = false;
    }

    private bool OnDoubleClick(AI.ClickInformation clickInfo, bool runModifier)
    {
        if (inputInformation != null && !ShouldIgnorePlayerBasedOnInput(clickInfo.gameObject) && !ShouldIgnorePlayerBasedOnOwnContext())
        {
            // The second tap is replayed as a fresh single click when it is not within 0.5 of the
            // first point, lands on a DoorCollider, or the actor is idle. In every accepted case
            // the actor then runs ignoring cover.
            if (!MathAux.Approx(inputInformation.SingleClick.point, clickInfo.point, 0.5f) ||
                clickInfo.gameObject.GetComponent<DoorCollider>() != null || idle)
            {
                OnSingleClick(clickInfo, runModifier);
            }

            pathfindOptions.ignoreCover = true;
            SetRunning(true);
            // A path planned with cover in mind is passed to RubberbandPath, since the run now
            // ignores cover.
            if (currentPath != null && currentPath.CaredAboutCover)
            {
                pathFinderAStar.RubberbandPath(currentPath, false);
            }

            waitingToConfirmWalkCommand = false;
            // Zeroing the timer marks this tap as fresh input.
            inputInformation.TimeSinceLastInput = 0;
            UpdateStatusUIOnCurrentGoal();
            return true;
        }
        return false;
    }
    #endregion

    #region Debug Blinding
    public void DebugBlind()
    {
        sensors.DebugBlind(true);
    }

    public void DebugUnBlind()
    {
        sensors.DebugBlind(false);
    }

    public bool DebugIsBlind()
    {
        return sensors.DebugIsBlind();
    }
    #endregion

    public AttackingStatus GetAttackingStatus()
    {
        return attackingStatus;
    }

    public void DoQuickEscapeToCover()
    {
        // Uses a default search radius of 1.5.
        DoQuickEscapeToCover(1.5f);
    }

    public void DoQuickEscapeToCover(float maxAttemptDistance)
    {
        // Does nothing when already in cover. It prefers a safe cover waypoint that is not an
        // outside corner and falls back to any non-outside-corner cover within the same radius. If
        // neither is found, the actor neither moves nor speaks.
        if (coverStatus != CoverStatus.InCover)
        {
            nearestQuickEscapeCoverPoint = Waypoint.LocateNearWaypoint(transform.position, maxAttemptDistance, Waypoint.OnSafeCoverNotOutsideCorner);
            if (nearestQuickEscapeCoverPoint == null)
            {
                nearestQuickEscapeCoverPoint = Waypoint.LocateNearWaypoint(transform.position, maxAttemptDistance, Waypoint.OnCoverNotOutsideCorner);
            }

            if (nearestQuickEscapeCoverPoint != null)
            {
                MoveToDestination(nearestQuickEscapeCoverPoint.transform.position);
                PlayDialog("Cover");
            }
        }
    }

    public void GetPredictedPositionFromCurrentPath(int numberPredictions, float distancePrediction, Vector3[] forwards, Vector3[] points, bool[] obtainedGoal)
    {
        // The arrays are filled only while TRAVERSING with a path. Otherwise they keep whatever
        // the caller put in them.
        if (traversalStatus == TraversalStatus.TRAVERSING && currentPath != null)
            currentPath.GetPredictedPositions(numberPredictions, distancePrediction, transform.position, forwards, points, obtainedGoal);
    }

    public Animator GetAnimator()
    {
        return animator;
    }
    #endregion

    #region Player Input & Saving/Loading
    public bool IsPlayer()
    {
        return isPlayer;
    }

    public bool CanHideInsideHidingSpots()
    {
        // Hiding, container looting and interactable use all depend on the same isPlayer flag.
        return isPlayer;
    }

    public bool CanTakeItemsFromContainers()
    {
        return isPlayer;
    }

    public bool CanUseInteractables()
    {
        return isPlayer;
    }

    public Influencee GetInfluencee()
    {
        return influencee;
    }


    public bool GetAutomaticCoverSelection()
    {
        return automaticCoverSelection;
    }

    public CoverStatus GetCoverStatus()
    {
        return coverStatus;
    }

    public string GetCoverStatusToString()
    {
        return coverStatus.ToString();
    }

    #endregion

    #region Suspicion

    private void UpdatePerceptionOfThreats()
    {
        // Runs in one of two modes. Actors with an influencee step through the safety ladder.
        // Actors without one, when a GlobalThreatLevelManager exists, track whether they are
        // highly aware of a threatening target.
        ProfileHelper.BeginiOSSample("UpdateThreatLevel");

        if (influencee != null)
        {
            // if we're at or above our minimum level, update our status based on whether any of our influences are still affecting us
            if (currentPerception.perceivedThreatLevel >= minimumPerceivedSafetyLevel && !Debug_AllFriendly)
            {
                // The count lets the influencer list be skipped entirely when it is empty.
                int numInfluencers = influencee.GetNumberOfKnownInfluencers();
                if (currentPerception.perceivedThreatLevel == PerceivedSafetyLevel.SAFE)
                {
                    // A capture attempt jumps straight from SAFE to IN_DANGER. Otherwise the first
                    // enabled influencer whose object is active in the hierarchy raises the level
                    // to POTENTIAL_DANGER.
                    if (CheckAnyGuardAttemptingCapture(gameObject))
                    {
                        ChangePerceivedSafetyLevel(PerceivedSafetyLevel.IN_DANGER);
                    }
                    else if (numInfluencers > 0)
                    {
                        List<Influencer> influencers = influencee.GetKnownInfluencers();
                        for (int i = 0; i < influencers.Count; ++i)
                        {
                            Influencer influencer = influencers[i];
                            if (influencer.enabled && influencer.gameObject.activeInHierarchy)
                            {
                                ChangePerceivedSafetyLevel(PerceivedSafetyLevel.POTENTIAL_DANGER);
                                break;
                            }
                        }
                    }
                }
                else if (currentPerception.perceivedThreatLevel == PerceivedSafetyLevel.POTENTIAL_DANGER)
                {
                    if (CheckAnyGuardAttemptingCapture(gameObject))
                    {
                        ChangePerceivedSafetyLevel(PerceivedSafetyLevel.IN_DANGER);
                    }
                    //only actors whose minimum level is SAFE can transition down from POTENTIAL_DANGER
                    else if (minimumPerceivedSafetyLevel <= PerceivedSafetyLevel.SAFE)
                    {
                        // ORs across every known influencer. Any enabled, active one keeps the
                        // calm-down timer at zero.
                        bool currentlyAffectedByInfluencers = false;
                        if (numInfluencers > 0)
                        {
                            List<Influencer> influencers = influencee.GetKnownInfluencers();
                            for (int i = 0; i < influencers.Count; ++i)
                            {
                                Influencer influencer = influencers[i];
                                currentlyAffectedByInfluencers |= influencer.enabled && influencer.gameObject.activeInHierarchy;
                            }
                        }

                        if (currentlyAffectedByInfluencers)
                        {
                            timeSafeInCautious = 0.0f;
                        }
                        else
                        {
                            // if we haven't seen anything for x seconds and don't have any influencers affecting us, revert to nothing
                            if (timeSafeInCautious > 5.0f)
                            {
                                // The change resets timeSafeInCautious, and deltaTime is then
                                // added, so a fresh level starts one frame in. The timer must pass
                                // 5 seconds with no active influencer before the level drops.
                                ChangePerceivedSafetyLevel(PerceivedSafetyLevel.SAFE);
                            }
                            timeSafeInCautious += Time.deltaTime;
                        }
                    }
                }
                else if (currentPerception.perceivedThreatLevel == PerceivedSafetyLevel.IN_DANGER)
                {
                    // IN_DANGER drops back one step once no guard is attempting capture, but only
                    // for actors whose minimum allows POTENTIAL_DANGER.
                    if (minimumPerceivedSafetyLevel <= PerceivedSafetyLevel.POTENTIAL_DANGER)
                    {
                        if (!CheckAnyGuardAttemptingCapture(gameObject))
                        {
                            ChangePerceivedSafetyLevel(PerceivedSafetyLevel.POTENTIAL_DANGER);
                        }
                    }
                }
            }
            else
            {
                // Reached when below the minimum level or when Debug_AllFriendly is set. The level
                // is then snapped to the minimum.
                ChangePerceivedSafetyLevel(this.minimumPerceivedSafetyLevel);
            }
        }
        else if (GlobalThreatLevelManager.Instance != null)
        {
            // Each frame that the target is a threat and awareness of it is High, the global
            // threat is reconfirmed and the investigation target is cleared.
            if (currentPerception.target != null && IsTargetAThreat(currentPerception.target) && awarenessMgr.GetObjectAwarenessLevel(currentPerception.target) == AwarenessLevel.High)
            {
                HighlyAwareOfAnyThreat = true;
                GlobalThreatLevelManager.Instance.ReconfirmThreat();
                ClearInvestigationTarget();
            }
            else
            {
                HighlyAwareOfAnyThreat = false;
            }
            if (countdownOnLocalSearch > 0.0f)
            {
                // Ticks down by frame time only while positive, so the value can end slightly
                // below zero.
                countdownOnLocalSearch -= Time.deltaTime;
            }
        }

        ProfileHelper.EndiOSSample();
    }

    public bool GetIsBeingPursued()
    {
        return currentPerception.perceivedThreatLevel == PerceivedSafetyLevel.IN_DANGER;
    }

    public static bool CheckAnyGuardAttemptingCapture(GameObject capturee)
    {
        // Scans the static allActors list and skips null entries. Returns true on the first actor
        // that has attemptingCapture set and targets capturee, and false when the list is null.
        bool anyAttemptingCapture = false;
        if (allActors != null)
        {
            for (int i = 0; i < allActors.Count; ++i)
            {
                Actor actor = allActors[i];
                if (actor != null && actor.attemptingCapture && actor.currentPerception.target == capturee)
                {
                    anyAttemptingCapture = true;
                    break;
                }
            }
        }
        return anyAttemptingCapture;
    }

    private void SetPerceptionSuspicionStage(SuspicionGauge.SuspicionStage newSuspicionStage)
    {
        if (suspicionGauge != null)
        {
            // NO_SUSPICION is the only stage that lowers minimumMood, setting it to PASSIVE. Every
            // other stage raises it to at least SUSPICIOUS and never lowers it.
            if (newSuspicionStage == SuspicionGauge.SuspicionStage.NO_SUSPICION)
            {
                minimumMood = Mood.PASSIVE;
                suspicionGauge.SnapValueToMinimalThreshold();
                countdownOnLocalSearch = 0;
            }
            else if (newSuspicionStage == SuspicionGauge.SuspicionStage.LOCAL_SEARCH_BEHAVIOR)
            {
                if (minimumMood < Mood.SUSPICIOUS)
                {
                    minimumMood = Mood.SUSPICIOUS;
                }
            }
            else if (newSuspicionStage == SuspicionGauge.SuspicionStage.GLOBAL_THREAT_LEVEL_2)
            {
                if (minimumMood < Mood.SUSPICIOUS)
                {
                    minimumMood = Mood.SUSPICIOUS;
                }

                // The stored stage is overwritten only at the end, so this still reads the
                // previous stage. Dropping from level 3 to level 2 snaps the gauge to its minimal
                // threshold.
                if (currentPerception.suspicionStage == SuspicionGauge.SuspicionStage.GLOBAL_THREAT_LEVEL_3)
                {
                    suspicionGauge.SnapValueToMinimalThreshold();
                }
            }
            else if (newSuspicionStage == SuspicionGauge.SuspicionStage.GLOBAL_THREAT_LEVEL_3)
            {
                if (minimumMood < Mood.SUSPICIOUS)
                {
                    minimumMood = Mood.SUSPICIOUS;
                }
            }

            currentPerception.suspicionStage = newSuspicionStage;
        }
        else
        {
            // Without a SuspicionGauge the stage is not stored, and only an error is logged.
            Debug.LogError("[Actor] OnChangedSuspicionStage function called on an actor (" + name + " with no SuspicionGauge.", this);
        }
    }

    public bool RespectAnimationRotation()
    {
        return respectAnimationRotation;
    }

    public void ChangePerceivedSafetyLevel(PerceivedSafetyLevel targetSafetyLevel)
    {
        // Setting the same level is a no-op, so timeSafeInCautious is not reset by repeated calls.
        if (currentPerception.perceivedThreatLevel != targetSafetyLevel)
        {
            currentPerception.perceivedThreatLevel = targetSafetyLevel;
            timeSafeInCautious = 0.0f;

            // The spotted line needs IN_DANGER, more than 30 seconds since the last comment, and
            // no voice currently speaking.
            if (currentPerception.perceivedThreatLevel == PerceivedSafetyLevel.IN_DANGER && Time.time - lastTimeCommentedOnBeingSpotted > 30.0f && !Voice.AnySpeaking())
            {
                TargetAwarenessRating benchmarkTarget = null;
                for (int i = 0; i < allActors.Count; ++i)
                {
                    // Takes the first threatening actor whose awareness rating of this actor is at
                    // least High.
                    if (IsTargetAThreat(allActors[i]) && allActors[i].awarenessMgr != null)
                    {
                        TargetAwarenessRating targetRating = allActors[i].awarenessMgr.GetTargetAwarenessRating(this.gameObject);
                        if (targetRating != null && targetRating.CurrentAwarenessLevel >= AwarenessLevel.High)
                        {
                            benchmarkTarget = targetRating;
                            break;
                        }
                    }
                }

                // Sensed is a bit set. The line plays only if that actor saw this one and was not
                // merely informed of it.
                if (benchmarkTarget != null && (benchmarkTarget.Sensed & SenseTypes.Seen) != 0 && (benchmarkTarget.Sensed & SenseTypes.Informed) == 0)
                {
                    PlayDialog("Spotted");
                    lastTimeCommentedOnBeingSpotted = Time.time;
                }
            }
        }
    }

    public void EnablePeek(bool enablePeek)
    {
        this.peekEnabled = enablePeek;
    }

    public bool IsPeekEnabled()
    {
        return this.peekEnabled;
    }

    #region Progression Stat Tracking
    public void OnDistracted(Distraction distraction)
    {
        // The reaction line plays even when distraction is null. Only the suspicion stimulus is
        // skipped.
        PlayDialog("DistractionReact");
        if (distraction != null)
        {
            AddSuspicionStimuli(distraction.SuspicionWeight);
        }
        else
        {
            Debug.LogError("[Actor] Distraction given OnDistracted is null.", this);
        }
    }
    #endregion
    #endregion

    #region Sight & Damage
    private void UpdateCombatEffect()
    {
        ProfileHelper.BeginiOSSample("UpdateCombatEffect");
        // The effect is updated every call and cleared once it reports FINISHED. Clearing also
        // restores sight through UpdateSight.
        if (currentPerception.primaryCombatEffect != null && currentPerception.primaryCombatEffect.Update() == CombatEffect.Status.FINISHED)
        {
            ClearPrimaryCombatEffect();
        }
        ProfileHelper.EndiOSSample();
    }

    public void ReceiveDamage(CombatEffect.EffectType effect, float duration)
    {
        // explicitly casting null for now so this will work (since the assumption is that this is from a gadget)
        ReceiveDamage((Actor)null, effect, duration, Facing.NONE);
    }

    public void ReceiveDamage(Actor attacker, CombatEffect.EffectType effect, float duration, Facing incomingAttackFacing)
    {
        // Hits through this overload are never treated as coming from a grapple.
        ReceiveDamage(attacker, effect, false, duration, incomingAttackFacing);
    }

    public void ReceiveDamage(Actor attacker, CombatEffect.EffectType effect, bool fromGrapple, float duration, Facing incomingAttackFacing)
    {
        // Filters run in order: a grapple in progress, an uninterruptible air-duct or hiding
        // state, then resistance. A resisted hit triggers a reaction but applies nothing.
        if (grappleInfo != null && !fromGrapple)    //if being hit and we are currently in a grapple state, ignore hit
            return;

        if (IsInUninterruptableAirductState() || IsInUninteruptableHidingSpotState())
        {
            return;
        }

        if (IsResistantToCombatEffectType(effect))
        {
            ReactToResistedDamage(attacker);
            return;
        }

        // Captured before the effect is applied, so the checks below can detect transitions into
        // these states.
        bool wasUnconscious = IsUnconscious();
        bool wasIncapacited = IsIncapacitated();

        // A rejected effect stops everything: no sound, no stats and no sight change. See the
        // acceptance rules in ApplyPrimaryCombatEffect.
        if (!ApplyPrimaryCombatEffect(effect, fromGrapple, duration, incomingAttackFacing))
        {
            return;
        }

        // The hurt sound and combat stinger play only when a conscious actor is hit outside a
        // grapple.
        if (!wasUnconscious && !fromGrapple)
        {
            PlayHurtSound(effect);
			MusicStingerManager.PlayCombatStinger();
        }

        // With an effect now present, this sets sight distance to zero.
        UpdateSight();

        if (IsIncapacitated())
        {
            // A guard's stats are counted once, on the transition into incapacitation. The
            // player's event IDs are set only if the player was not already unconscious.
            if (!isPlayer && !wasIncapacited)
            {
                IncrementIncapacitatedGuardStats(fromGrapple);
            }
            else if (isPlayer && !wasUnconscious)
            {
                ReceiveDamage_SetEventIDs(effect);
            }

            if (IsUnconscious() && !wasUnconscious)
            {
                // A player knocked out by an escort leader becomes that leader's captive, with
                // links set on both sides.
                if (isPlayer && attacker != null && attacker.IsEscortLeader())
                {
                    SetupCaptor(attacker);
                    attacker.SetCaptive(this);
                }

                bool stoleItems = false;
                // Outside gamepad mode, a player attacker takes all items at once. In gamepad mode
                // a guard drops its pouch instead.
                if (attacker != null && attacker.isPlayer && !InGameOptions.Instance.GamepadMode)
                {
                    attacker.AttemptStealAllItemsFrom(GetInventory(), true, false);
                    stoleItems = true;
                }

                if (!isPlayer && !stoleItems && InGameOptions.Instance.GamepadMode)
                {
                    DetachPouch();
                }
            }

            // Any captive this actor holds is freed whenever this actor is incapacitated.
            if (captive != null)
            {
                captive.EscapeEscort(false);
            }
        }
    }

    private void ReactToResistedDamage(Actor attacker)
    {
        // Unconscious actors show no reaction to resisted hits.
        if (IsConscious())
        {
            if (attacker != null && attacker != this)
            {
                // An attacker closer than 1 unit (squared distance below 1) is reported to the
                // sensors and given maximum awareness.
                if (awarenessMgr != null && Vector3.SqrMagnitude(attacker.transform.position - transform.position) < 1.0f)
                {
                    this.sensors.Inform(attacker.gameObject);
                    awarenessMgr.SetTargetAwarenessRating(attacker.gameObject, this.AwarenessMgr.MaxRating);
                }

                PlayDialog(GuardDialogIds.immune);
            }

            // A null attacker or another actor adds very high suspicion. A resisted hit from this
            // actor itself adds none.
            if (attacker == null || attacker != this)
            {
                if (suspicionGauge != null)
                {
                    suspicionGauge.AddStimuli(SuspicionGauge.SuspicionWeight.VERY_HIGH);
                }
            }
        }
    }

    private void ReceiveDamage_SetEventIDs(CombatEffect.EffectType effect)
    {
        if (ProgressionMgr.Instance != null)
        {
            // Only Tase and SleepGas set event IDs. Other effects set nothing.
            if (effect == CombatEffect.EffectType.Tase)
            {
                ProgressionMgr.Instance.SetEventIDToTriggered("Hope_Tased");
            }
            else if (effect == CombatEffect.EffectType.SleepGas)
            {
                ProgressionMgr.Instance.SetEventIDToTriggered("Hope_Gassed");
            }
        }
    }

    private void IncrementIncapacitatedGuardStats(bool fromGrapple)
    {
        // An analytics event is sent per guard. Grapple knockouts count as dirty and all others as
        // perfect, and both add to the total.
        AnalyticsManager.NewEvent("Design:Combat:Incapacitated:" + analyticsId);
        ProgressionMgr.StatTracker.CurrentEpisode.GuardsIncapacitated++;
        if (fromGrapple)
        {
            ProgressionMgr.StatTracker.CurrentEpisode.GuardsIncapacitatedDirty++;
        }
        else
        {
            ProgressionMgr.StatTracker.CurrentEpisode.GuardsIncapacitatedPerfect++;
        }
    }

    private void PlayHurtSound(CombatEffect.EffectType effect)
    {
        if (isPlayer)
        {
            // Player and guard use different cue IDs. Death shares the tase cue, and the player
            // has no cue for other effects.
            switch (effect)
            {
                case CombatEffect.EffectType.Tase:
                case CombatEffect.EffectType.Death:
                    PlayDialog("HurtTased");
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (effect)
            {
                case CombatEffect.EffectType.Tase:
                case CombatEffect.EffectType.Death:
                    PlayDialog("Hurt_Tased");
                    break;
                case CombatEffect.EffectType.Blind:
                    PlayDialog("HurtPepper");
                    break;
                case CombatEffect.EffectType.SleepGas:
                    PlayDialog("HurtSleep");
                    break;
                default:
                    break;
            }

        }
    }

    private bool ApplyPrimaryCombatEffect(CombatEffect.EffectType effect, bool fromGrapple, float duration, Facing incomingAttackFacing)
    {
        // Acceptance rules: a duration of zero or less is rejected. With no current effect, a new
        // one is created. The same type replaces the current one only when the new duration is
        // longer than the time left. A different type replaces it unless the current one is an
        // unconscious effect.
        if (duration <= 0.0f)
        {
            return false;
        }

        if (currentPerception.primaryCombatEffect == null)
        {
            currentPerception.primaryCombatEffect = new CombatEffect(effect, fromGrapple, duration, incomingAttackFacing);
            return true;
        }
        else
        {
            bool applyNewEffect = false;
            if (currentPerception.primaryCombatEffect.Effect == effect)
            {
				// For example, a Tase with 2 seconds left is refreshed by a new 3-second Tase but
				// not by a 1-second one.
				applyNewEffect = currentPerception.primaryCombatEffect.TimeLeft < duration;
            }
            else
            {
                applyNewEffect = !currentPerception.primaryCombatEffect.IsUnconsciousEffect();
            }

            if (applyNewEffect)
            {
                // Passed by ref, so ApplyEffect may replace or modify the stored instance in
                // place.
                CombatEffect.ApplyEffect(ref currentPerception.primaryCombatEffect, effect, fromGrapple, duration, incomingAttackFacing);
            }
            return applyNewEffect;
        }
    }

    public void ClearPrimaryCombatEffect()
    {
        currentPerception.primaryCombatEffect = null;
        // Sight is recomputed so normal range and field of view return once the effect ends.
        UpdateSight();
    }

    public bool IsResistantToCombatEffectType(CombatEffect.EffectType effect)
    {
        // An actor with no nonInventoryLoadout resists nothing.
        return nonInventoryLoadout != null && nonInventoryLoadout.IsResistantToCombatEffectType(effect);
    }

    private void UpdateSight()
    {
        ProfileHelper.BeginiOSSample("UpdateSight");
        if (sensors != null)
        {
            if (currentPerception.primaryCombatEffect != null)
            {
                // While any combat effect is active, the actor sees nothing.
                sensors.SightDistance = 0.0f;
            }
            else
            {
                float sightRange = normalSightDistance;
                float horizontalFOV = normalHorizontalFOV;
                float verticalFOV = normalVerticalFOV;

                // Modifiers are summed onto the base values. For example, base 10, a gamepad
                // adjustment of +2 and a guarded penalty of -3 give 9.
                if (InGameOptions.Instance.GamepadMode)
                {
                    sightRange += gamepadSightDistanceAdjustment;
                    horizontalFOV += gamepadHorizontalFOVAdjustment;
                    verticalFOV += gamepadVerticalFOVAdjustment;
                }

                if (GlobalThreatLevelManager.Instance != null)
                {
                    // Below ELEVATED the guarded values are added, and above it the high-threat
                    // values. At exactly ELEVATED the range is left unchanged.
                    if (GlobalThreatLevelManager.Instance.CurrentThreatLevel < GlobalThreatLevel.ELEVATED)
                    {
                        sightRange += guardedThreatSightDistancePenalty;
                        horizontalFOV += guardedThreatHorizontalFOVPenalty;
                        verticalFOV += guardedThreatVerticalFOVPenalty;
                    }
                    else if (GlobalThreatLevelManager.Instance.CurrentThreatLevel > GlobalThreatLevel.ELEVATED)
                    {
                        sightRange += highThreatSightDistanceBonus;
                        horizontalFOV += highThreatHorizontalFOVBous;
                        verticalFOV += highThreatVerticalFOVBonus;
                    }
                }

                sensors.SightDistance = sightRange;
                sensors.SetFieldOfView(horizontalFOV, verticalFOV);
            }
        }
        ProfileHelper.EndiOSSample();
    }

    private void BubbleUpHorizontalFOVEvent(float halfFOV)
    {
        // Listeners receive the full angle, twice the half angle passed in.
        if (HorizontalFOVChanged != null)
        {
            //sensor uses the angle from forward and is just horizontal, so we double it for debug visualization
            HorizontalFOVChanged(halfFOV * 2f);
        }
    }

    private void BubbleUpVerticalFOVEvent(float halfFOV)
    {
        if (VerticalFOVChanged != null)
        {
            // sensor uses the angle from forward and is just vertical, so we double it for debug visualization
            VerticalFOVChanged(halfFOV * 2f);
        }
    }

    private void BubbleUpSightDistanceEvent(float sightDistance)
    {
        if (SightDistanceChanged != null)
        {
            // Forwards the distance unchanged, and only when a listener is attached.
            SightDistanceChanged(sightDistance);
        }
    }

    public bool CanSeeTarget(GameObject target)
    {
        // The distance output is seeded with NaN and then discarded.
        float dummy = float.NaN;
        return sensors.CanSeeTarget(target, ref dummy);
    }

    public bool CanSeeTarget(GameObject target, ref float distSqr)
    {
        return sensors.CanSeeTarget(target, ref distSqr);
    }
    #endregion

    #region Inventory
    public bool ThinksHasAvailableAlignment(GameObject obj)
    {
        // Objects without an AINode are treated as having no alignment.
        AINode aiNode = obj.GetComponent<AINode>();
        if (aiNode != null)
        {
            return ThinksHasAvailableAlignment(aiNode);
        }
        return false;
    }

    /// <summary>
    /// An alignment is assumed still available when the node reports one, when this actor holds one
    /// or when this actor cannot see the node to check.
    /// </summary>
    public bool ThinksHasAvailableAlignment(AINode aiNode)
    {
        // The visibility check runs only when neither the node nor a reservation already answers
        // yes.
        bool currentlyDesiringIt = aiNode.IsThereAlignmentAvailable() || aiNode.HasAnyReservationBy(this);

        if (!currentlyDesiringIt)
        {
            float distSqr = float.NaN;
            bool visible = CanSeeTarget(aiNode.gameObject, ref distSqr);
            currentlyDesiringIt |= !visible;
        }

        return currentlyDesiringIt;
    }

    public bool EquipWeaponItem(WeaponItem weaponItem)
    {
        return GetInventory().EquipItem(weaponItem);
    }

    public void InformOfItemEquipped(BaseItemInstance previous, BaseItemInstance next, bool immediateUnholster)
    {
        WeaponItem newWeaponItem = next as WeaponItem;
        // Null or non-weapon items clear equippedWeapon. A weapon item only changes the equipped
        // reference unless immediateUnholster is set.
        if (newWeaponItem is WeaponItem)
        {
            equippedWeapon = newWeaponItem.Weapon;
            if (immediateUnholster)
            {
                // Immediate equips make the weapon active and unholster it without effects,
                // skipping the dialog cue.
                SetActiveWeapon(equippedWeapon);
                UnholsterActiveWeapon(false);
            }
            else
            {
                string dialogID;
                if (isPlayer && CanSwitchActiveWeaponAutomatically() && !InGameOptions.Instance.GamepadMode && HopeDialogIds.GetCueForEquippingWeapon(equippedWeapon.EffectType, out dialogID))
                {
                    PlayDialog(dialogID);
                }
            }
        }
        else
        {
            equippedWeapon = null;
        }

        // True when the phone item is either the outgoing or the incoming item.
        justEquippedPhone = (previous != null && previous.CompareBaseItem("EP4Phone")) || (next != null && next.CompareBaseItem("EP4Phone"));
    }

    public void WeaponTransferringOwnership(WeaponItem weaponItem)
    {
        // Unequips in the inventory only when this exact item is the equipped one.
        if (GetEquippedWeaponItem() == weaponItem)
        {
            GetInventory().EquipItem(null);
        }

        // The active and unholstered references are cleared separately, since either may still
        // point at the departing weapon.
        if (activeWeapon != null && activeWeapon == weaponItem.Weapon)
        {
            activeWeapon = null;
        }

        if (unholsteredWeapon != null && unholsteredWeapon == weaponItem.Weapon)
        {
            unholsteredWeapon = null;
        }
    }

    public bool EquippedWeaponIsActive()
    {
        // Also true when both are null.
        return equippedWeapon == activeWeapon;
    }

    public void ForceWeaponsUnequipped()
    {
        // The inventory is cleared first. The unholstered weapon is then cleared without effects.
        GetInventory().EquipItem(null);
        if (activeWeapon != null)
        {
            activeWeapon = null;
        }
        SetUnholsteredWeapon(null, false);
    }

    public void SetActiveWeapon(Weapon newActive)
    {
        if (activeWeapon != newActive)
        {
            activeWeapon = newActive;
        }
    }

    public void UnholsterActiveWeapon(bool playEffects)
    {
        // Unholsters whatever is active. A null active weapon leaves nothing unholstered.
        SetUnholsteredWeapon(activeWeapon, playEffects);
    }

    public void HolsterActiveWeapon(bool playEffects)
    {
        SetUnholsteredWeapon(null, playEffects);
    }

    public bool CanSwitchActiveWeaponAutomatically()
    {
        // Automatic switching is allowed only when not attacking, not grappling, not escorted and
        // not attacking from hiding.
        return attackingStatus == AttackingStatus.NOT_ATTACKING &&
                grappleInfo == null &&
                !IsBeingEscorted() &&
                !attackFromHiding.active;
    }
    #endregion

    #region Capture

    public bool IsInCaptureStruggle()
    {
        // A non-null grappleInfo marks an ongoing struggle, which also blocks player input.
        return grappleInfo != null;
    }

    public bool IsLosingCaptureStruggle()
    {
        // Losing is decided by the grapple record's LosingActor.
        return grappleInfo != null && grappleInfo.LosingActor == this;
    }

    public static bool IsHopeBeingEscorted()
    {
        // Returns false when no player actor is registered.
        return _playerActor != null && _playerActor.IsBeingEscorted();
    }

    public static bool IsHopeBeingEscortedOrInStruggle()
    {
        return _playerActor != null && (_playerActor.IsBeingEscorted() || _playerActor.IsInCaptureStruggle());
    }

    public static bool IsHopeBeingEscortedOrLosingStruggle()
    {
        return _playerActor != null && (_playerActor.IsBeingEscorted() || _playerActor.IsLosingCaptureStruggle());
    }
    #endregion
}
