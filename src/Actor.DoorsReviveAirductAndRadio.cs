/*
 * Drives a guard or player Actor through scripted interactions: forcing doors and waiting at them,
 * reviving unconscious allies, crawling through air ducts, and making and receiving radio calls,
 * along with confinement and incapacitation helpers. Most interactions come as
 * Begin/Update/IsComplete/End groups, called in that order by the AI action layer, and they share
 * per-actor fields such as doorAlignmentTransform, _airDuctUsageState and radioStatus between
 * calls. Progress usually follows animator state: a bool parameter is set, then animation tags and
 * normalized times decide when a step ends. Static helpers loop over allActors to reset suspicion,
 * stuns or awareness for every actor at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;

// ReSharper disable once CheckNamespace
public partial class Actor : MonoBehaviour
{
    /// <summary>
    /// Handles the captor once its captive is confined. If this actor is still carrying that
    /// captive, the inventory may be confiscated and the escort link cleared. A living captive is
    /// recorded as confinedPerson. The captor then leaves the level through its
    /// SpawnPointTraverser, or teleports to the next patrol point if it has none, and replans so
    /// its AI drops the escort goal.
    /// </summary>
    private void SkipToConfinement_Captor(Actor expectedCaptive)
    {
        if (captive == expectedCaptive)
        {
            if (IsConfiscationEnabled())
            {
                ConfiscateCaptiveInventory(false);
            }

            captive = null;
            ResetEscortInterruptions();
        }

        // The confinedPerson assignment does not depend on the captive check above, so it runs
        // even when this actor was not the current captor.
        if (expectedCaptive.IsDead() == false)
        {
            confinedPerson = expectedCaptive;
        }

        needsFollowHandshake = false;

        SpawnPointTraverser spawnPointTraverser = GetComponent<SpawnPointTraverser>();
        if (spawnPointTraverser != null)
        {
            spawnPointTraverser.ExitLevelNow();
        }
        else
        {
            GameObject spawnObject = SelectNextPatrolPoint();
            if (spawnObject != null)
            {
                Teleport(spawnObject.transform.position, false);
            }
        }

        // Replanning comes last, so the plan is built from the cleared captive, the confined
        // person and the new position.
        ForceReplan();
    }

    /// <summary>
    /// Clears the primary combat effect of every actor that is not unconscious, so stun-type
    /// effects end while unconscious actors stay down.
    /// </summary>
    private static void ClearAllStuns()
    {
        for (int actorIndex = 0; actorIndex < allActors.Count; ++actorIndex)
            if (!allActors[actorIndex].IsUnconscious())
                allActors[actorIndex].ClearPrimaryCombatEffect();
    }

	/// <summary>
	/// Finds the non-player actor with the smallest squared distance to this actor and asks it to
	/// confiscate this actor's inventory. Squared distances are enough for ranking, so no square
	/// root is taken. If confiscation is disabled, or no non-player actor exists, nothing happens.
	/// </summary>
	private void SelectGuardToConfiscate()
	{
		if(IsConfiscationEnabled())
		{
			Actor closestGuard = null;
			float guardDistance = float.PositiveInfinity;
			for(int actorIndex = 0; actorIndex < Actor.allActors.Count; ++actorIndex)
			{
				if(!Actor.allActors[actorIndex].isPlayer)
				{
					float distSqr = Vector3.SqrMagnitude(_cachedTransform.position - Actor.allActors[actorIndex]._cachedTransform.position);
					if(distSqr < guardDistance)
					{
						guardDistance = distSqr;
						closestGuard = Actor.allActors[actorIndex];
					}
				}
			}
			
    		if(closestGuard != null)
    		{
    			closestGuard.ConfiscateInventory(this, false);
    		}
		}
	}

    /// <summary>
    /// The cell name is appended to a colon-separated event path, e.g. cell "A" gives
    /// "Design:Combat:Confined:A".
    /// </summary>
    private static void AnalyticsReportConfined(string cellName)
    {
        AnalyticsManager.NewEvent("Design:Combat:Confined:" + cellName);
    }

    private static void BroadcastFugitiveConfined()
    {
        // true, for backwards compatibility
        BroadcastFugitiveConfined(true);
    }

    /// <summary>
    /// Calms the level after the fugitive is confined. It can lower the global threat level to
    /// default, resets each actor's suspicion gauge, and makes each actor forget the player as a
    /// lost target and drop its awareness rating of the player to zero. The player-related steps
    /// are skipped when no player actor exists.
    /// </summary>
    private static void BroadcastFugitiveConfined(bool setThreatLevel)
    {
        // Set threat level to default if the Global threat level is higher than default.
        if (setThreatLevel
            && GlobalThreatLevelManager.Instance != null
            && GlobalThreatLevelManager.Instance.CurrentThreatLevelIsHigherThanDefault()
            )
        {
            GlobalThreatLevelManager.Instance.SetThreatLevelToDefault(false);
        }

        if (allActors != null)
        {
            // Cache the gameobject of the player, so that we can check for the player more easily within the loop.
            GameObject playerObject = (_playerActor != null) ? _playerActor.gameObject : null;
            for (int actorIndex = 0; actorIndex < allActors.Count; ++actorIndex)
            {
                Actor currentGuard = allActors[actorIndex];

                if (currentGuard.suspicionGauge != null)
                {
                    currentGuard.suspicionGauge.ResetSuspicionValue();
                }

                if (playerObject != null)
                {
                    if (currentGuard.HasLostTarget())
                    {
                        if(currentGuard.GetLostTarget() == playerObject)
                            currentGuard.ForgetLostTarget();
                    }

                    if(currentGuard.awarenessMgr != null)
                        currentGuard.awarenessMgr.SetTargetAwarenessRating(playerObject, 0f);
                }
            }
        }
    }

    public void ForceAnimatorUpdate()
    {
        ForceAnimatorUpdate(0.0f);
    }

    /// <summary>
    /// Sets forcingAnimatorUpdate only for the length of a manual animator.Update call. The finally
    /// block clears the flag even if Update throws, so it cannot stay set and affect later frames.
    /// </summary>
    public void ForceAnimatorUpdate(float time)
    {
        try
        {
            forcingAnimatorUpdate = true;
            animator.Update(time);
        }
        finally
        {
            forcingAnimatorUpdate = false;
        }
    }

    /// <summary>
    /// Brings an incapacitated actor back: interaction is enabled again, the actor gains medium
    /// suspicion from being woken, queued one-shots are cancelled before the wake animation bool is
    /// set, the player may unholster again, and leftover combat particles and dialog are stopped.
    /// </summary>
    public void EndIncapacitation()
    {
        //Interaction is back on
        if (influencer != null)
        {
            influencer.enabled = true;
        }

        // Have been awoken
        AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.MEDIUM);
        // Clears the mark set by IsReviveComplete, so the next time this actor goes down it counts
        // as not yet investigated.
        investigatedWhileUnconscious = false;

        // cancel any queued ones that we may have
        CancelQueuedOneShot();

        //Wake up
        animator.SetBool(AnimHashes.wake, true);

        if (isPlayer)
            shouldKeepWeaponHolstered = false;

        //Remove particle effects system
        StopCombatEffectParticles();

        // Stop dialog from playing (some may still be playing)
        if (voice != null)
        {
            voice.StopDialog(true);
        }
    }

    /// <summary>
    /// Returns the alignment node on the object's AINode that is reserved by this actor, or null if
    /// the object has no AINode or holds no reservation for this actor.
    /// </summary>
    private AlignmentNode GetReservation(GameObject node)
    {
        AINode aiNode = node.GetComponent<AINode>();
        AlignmentNode reservation = (aiNode != null) ? aiNode.GetReservationBy(this) : null;

        return reservation;
    }

    /// <summary>
    /// Switching objects ends the old one before the new one begins, so listeners always get the
    /// end event for the previous object before the begin event for the next. Passing the object
    /// already in use does nothing. Passing null only ends the current object.
    /// </summary>
    public void ActivateSmartObject(GameObject smartObject)
    {
        if (smartObject != smartObjectBeingUsed)
        {
            if (smartObjectBeingUsed != null)
            {
                DeactivateSmartObject();
            }

            if (smartObject != null)
            {
                smartObjectBeingUsed = smartObject;

                if (OnBeginUsingSmartObject != null)
                {
                    OnBeginUsingSmartObject(smartObject, this);
                }
            }
        }
    }

    public void DeactivateSmartObject()
    {
        DeactivateSmartObject(smartObjectBeingUsed);
    }

    /// <summary>
    /// Only the object currently in use can be ended, so an end call for a stale object is ignored.
    /// When nothing is in use, the parameterless overload passes null, the check still matches, and
    /// the end event is raised with a null object.
    /// </summary>
    public void DeactivateSmartObject(GameObject smartObject)
    {
        if (smartObjectBeingUsed == smartObject)
        {
            smartObjectBeingUsed = null;
            if (OnEndUsingSmartObject != null)
            {
                OnEndUsingSmartObject(smartObject, this);
            }
        }
    }
    #region Door Interaction

    /// <summary>
    /// Stores the reserved alignment transform of the door node and turns the actor to face along
    /// it. Without a reservation the transform is cleared, and UpdateForceDoor then skips the
    /// facing and target-matching steps.
    /// </summary>
    public void BeginForceDoor(GameObject doorNode)
    {
        AlignmentNode reservation = GetReservation(doorNode);
        if (reservation != null)
        {
            doorAlignmentTransform = reservation.transform;
            SetRequestedHeading(doorAlignmentTransform.forward, true, 5f);
        }
        else
        {
            doorAlignmentTransform = null;
        }
    }

    /// <summary>
    /// Called every frame while forcing a door. Once the actor faces the alignment within 5 degrees
    /// (or has no alignment), it starts the force-door animation, then pulls the root toward the
    /// door during the early part of the clip. Otherwise it asks for the heading again, unless a
    /// force-door or under-desk animation still plays.
    /// </summary>
    public void UpdateForceDoor(GameObject doorNode)
    {
        const float FACING_HEADING_THRESHOLD_DEG = 5f;

        if (doorAlignmentTransform == null || IsFacingHeading(doorAlignmentTransform.forward, FACING_HEADING_THRESHOLD_DEG))
        {
            if (IsPlayingAnimationTag(AnimHashes.forceDoor))
            {
                // Target matching needs a settled state: during a transition, or while a match is
                // already running, a new MatchTarget call is skipped.
                if (doorAlignmentTransform != null && !animator.IsInTransition(0) && !animator.isMatchingTarget)
                {
                    const float DEFAULT_MATCH_END = 0.17f;

                    float matchEnd = animator.GetFloat(AnimHashes.matchEnd);
                    // using a match end of 0 breaks things
                    matchEnd = matchEnd < 0.01f ? DEFAULT_MATCH_END : matchEnd;

                    // Example: with matchEnd 0.17 and normalized time 0.05, the root is matched
                    // over 0.05 to 0.17 of the clip. From 0.17 on, no new match is started.
                    float currentTime = currentAnimationStateInfo[0].NormalizedTime;
                    if (currentTime < matchEnd)
                    {
                        // The target is 0.1 units in front of the alignment point. The weight mask
                        // matches only X and Z position with zero rotation weight, so the height
                        // and facing are left to the animation.
                        Vector3 teleport = doorAlignmentTransform.position + doorAlignmentTransform.forward * 0.1f;
                        animator.MatchTarget(teleport, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1f, 0f, 1f), 0f), currentTime, matchEnd);
                    }
                }
            }
            else
            {
                animator.SetBool(AnimHashes.forceDoor, true);

                // The lock dialog plays only when no guard is on a call with the call center, or
                // when no threat level manager exists.
                if (GlobalThreatLevelManager.Instance == null || GlobalThreatLevelManager.Instance.CallCenter.GetCurrentCallerCount() < 1)
                {
                    ObstructionType type = ClassifyObstructionType(doorNode);

                    // allow lock help on locked doors and only locked doors
                    if (type == ObstructionType.LOCK)
                    {
                        PlayDialog("LockedDoorForce");
                    }
                }
            }

        }
        else
        {
            // If the actor has turned their torso there may still be some of the force door animation playing
            // This should quickly fix that and ensure they at least face the door
            if (!IsPlayingAnimationTag(AnimHashes.forceDoor) && !IsPlayingAnimationTag(AnimHashes.underDesk))
            {
                SetRequestedHeading(doorAlignmentTransform.forward, true);
            }
        }
    }

    /// <summary>
    /// Stops any root target match before clearing the bool. The match is only interrupted outside
    /// a transition, and InterruptMatchTarget(false) leaves the actor where it is instead of
    /// snapping it to the target.
    /// </summary>
    public void EndForceDoor(GameObject doorNode)
    {
        //this fixes the Force Door bug caused by the combat radial menu.
        if (!animator.IsInTransition(0))
        {
            animator.InterruptMatchTarget(false);
        }
        animator.SetBool(AnimHashes.forceDoor, false);
        doorAlignmentTransform = null;
    }

    /// <summary>
    /// Same reservation handling as BeginForceDoor, but it also resets the wait timer that
    /// IsWaitForPathClearanceComplete compares.
    /// </summary>
    public void BeginWaitForPathClearance(GameObject doorNode)
    {
        AlignmentNode reservation = GetReservation(doorNode);
        if (reservation != null)
        {
            doorAlignmentTransform = reservation.transform;
            SetRequestedHeading(doorAlignmentTransform.forward, true);
        }
        else
        {
            doorAlignmentTransform = null;
        }

        timeWaitingForPathClearance = 0f;
    }

    /// <summary>
    /// Adds the frame time to the wait timer and turns the actor back to the door if it is more
    /// than 5 degrees off. No new heading is requested while one is pending or while the wait
    /// animation plays.
    /// </summary>
    public void UpdateWaitForPathClearance(GameObject doorNode)
    {
        timeWaitingForPathClearance += Time.deltaTime;

        const float FACING_HEADING_THRESHOLD_DEG = 5f;

        if (doorAlignmentTransform != null && !IsFacingHeading(doorAlignmentTransform.forward, FACING_HEADING_THRESHOLD_DEG))
        {
            // If the actor has turned the waitPathClearance may still be playing. This should quickly fix that and ensure they at least face the door.
            if (!hasRequestedHeading && !IsPlayingAnimationTag(AnimHashes.waitForPathClearance))
            {
                SetRequestedHeading(doorAlignmentTransform.forward, true);
            }
        }
    }

    /// <summary>
    /// The wait ends once more time has passed than timeToRememberStoredPosition. With a value of
    /// 2, it ends on the first frame after more than 2 seconds have passed since
    /// BeginWaitForPathClearance.
    /// </summary>
    public bool IsWaitForPathClearanceComplete(GameObject doorNode)
    {
        bool isComplete = timeWaitingForPathClearance > timeToRememberStoredPosition;

        return isComplete;
    }

    public void EndWaitForPathClearance(GameObject doorNode)
    {
        animator.SetBool(AnimHashes.waitForPathClearance, false);
        doorAlignmentTransform = null;
    }
    #endregion

    #region Revive interaction

    /// <summary>
    /// The waking dialog plays only for an unconscious target whose effect has finite time left. A
    /// target with an infinite effect gets the animation without the line.
    /// </summary>
    public void BeginRevive(GameObject unconscious)
    {
        Actor actor = unconscious.GetComponent<Actor>();
        if (
            actor != null
            && actor.IsUnconscious()
            && !float.IsInfinity(actor.currentPerception.primaryCombatEffect.TimeLeft))
        {
            PlayDialog("WakingOtherGuard");
        }

        animator.SetBool(AnimHashes.wakeOther, true);
    }

    /// <summary>
    /// Ends the wake-other animation and releases the engagement node, then clears it, so the node
    /// is free for other actors.
    /// </summary>
    public void EndRevive()
    {
        animator.SetBool(AnimHashes.wakeOther, false);
        DeactivateEngagementNode(targetAINode);
        SetEngagementNode(null);
    }

    /// <summary>
    /// Returns true if the target woke up some other way (treated as an interruption) or once the
    /// wake-other animation is ending, and it applies the result at that moment. A dead target
    /// raises very high suspicion. A target with an infinite effect only raises suspicion to high
    /// if the gauge is below that stage. Any other target has its effect cleared, which wakes it. A
    /// null target never completes.
    /// </summary>
    public bool IsReviveComplete(GameObject unconscious)
    {
        bool isComplete;

        if (unconscious != null)
        {
            Actor actor = unconscious.GetComponent<Actor>();
            if (!actor.IsUnconscious())
            {
                // we were interrupted
                isComplete = true;
            }
            else if (IsEndingAnimationTag(AnimHashes.wakeOther))
            {
                // Marks the body as checked. EndIncapacitation clears this again when the actor
                // wakes.
                actor.investigatedWhileUnconscious = true;
                isComplete = true;

                if (actor.IsDead())
                {
                    AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.VERY_HIGH);
                }
                else if (float.IsInfinity(actor.currentPerception.primaryCombatEffect.TimeLeft))
                {
                    // The current stage and the HIGH weight are compared by their integer values,
                    // so a gauge already at high or above is not raised again.
                    if ((int)suspicionGauge.GetCurrentSuspicionStage() < (int)SuspicionGauge.SuspicionWeight.HIGH)
                    {
                        AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.HIGH);
                    }
                }
                else
                {
                    actor.ClearPrimaryCombatEffect();
                }
            }
            else
            {
                isComplete = false;
            }
        }
        else
        {
            isComplete = false;
        }

        return isComplete;
    }

    public bool IsRecovering()
    {
        return IsPlayingAnimationTag(AnimHashes.recovering);
    }

    /// <summary>
    /// When the radio animation ends and the door can now be opened, the door's AI node is
    /// deactivated for this actor and switched off, so guards stop picking it as an engagement
    /// target.
    /// </summary>
    public bool IsRadioForHelpComplete(GameObject doorNode)
    {
        bool complete = IsEndingAnimationTag(AnimHashes.useRadio);
        if (complete)
        {
            Door door = doorNode.GetComponent<Door>();
            if (door != null && door.CanBeOpened)
            {
                AINode aiNode = doorNode.GetComponent<AINode>();
                if (aiNode != null)
                {
                    DeactivateEngagementNode(aiNode);
                    aiNode.SetActivated(false);
                }
            }
        }

        return complete;
    }
    #endregion

    /// <summary>
    /// Picks a free direction for the actor to fall in and stores it in taseFallDirection.
    /// </summary>
    /// <param name="capsuleCenter"> Center of the capsule, relative to the actor's position </param>
    /// <param name="height"> </param>
    /// <param name="incomingAttackDirection"> Direction the attack came from </param>
    private void LookForFallPosition(Vector3 capsuleCenter, float height, Facing incomingAttackDirection)
    {
        //dynamically lower or raise the capsule based on the top of the collider that's above the head
        const float collisionTestPadding = 0.41f; // this is an adjustment
        Vector3 topTest = Vector3.up * collisionTestPadding;
        // Checks whether the standing capsule space above the actor is blocked. A hit selects the
        // full capsule radius for the sweeps, no hit selects minimumColliderHeight as the radius.
        bool standingCollisionTest = Physics.CheckCapsule(_cachedTransform.position + topTest /*origin*/, _cachedTransform.position + Vector3.up * initialColliderHeight - topTest /*target*/, minimumColliderHeight, RepubliqueCollision.NavigationCollisionLayers);
        float testRadius = standingCollisionTest ? GetCapsuleRadius() : minimumColliderHeight;

        Vector3 collisionTestDirection;

        float distanceForward;

        switch (incomingAttackDirection)
        {
            case Facing.NONE:
            case Facing.FORWARD:
            case Facing.LEFT:
            case Facing.RIGHT:

            default:
                collisionTestDirection = this.transform.forward;
                distanceForward = 2f;
                break;

            // An attack from behind starts the search at the actor's back with a shorter 1.6
            // sweep. All other facings start forward with 2.
            case Facing.BACK:
                collisionTestDirection = -this.transform.forward;
                distanceForward = 1.6f;
                break;
        }

        const int maxIterations = 4;
        const float rayRotationAngle = 45.0f;

        Vector3 translatedCenter = capsuleCenter + this.transform.position;
        // The sweep capsule is centered on capsuleCenter in world space, with its end points
        // minimumColliderHeight * height above and below the center.
        Vector3 cpt2 = translatedCenter - Vector3.up * (minimumColliderHeight * height);
        Vector3 cpt1 = translatedCenter + Vector3.up * (minimumColliderHeight * height);
        Quaternion rotRight = Quaternion.AngleAxis(rayRotationAngle, this.transform.up);
        Quaternion rotLeft = Quaternion.AngleAxis(-rayRotationAngle, this.transform.up);

        Vector3 testDirectionRight = collisionTestDirection;
        // The left direction starts one step (-45 degrees) off the start while the right starts on
        // it, so the two sides never test the same angle.
        Vector3 testDirectionLeft = rotLeft * collisionTestDirection;

        for (int counter = 0; counter < maxIterations; ++counter)
        {
            if (!Physics.CapsuleCast(cpt1, cpt2, testRadius, testDirectionRight, distanceForward, RepubliqueCollision.NavigationCollisionLayers))
            {
                collisionTestDirection = testDirectionRight;
                break;
            }

            if (!Physics.CapsuleCast(cpt1, cpt2, testRadius, testDirectionLeft, distanceForward, RepubliqueCollision.NavigationCollisionLayers))
            {
                collisionTestDirection = testDirectionLeft;
                break;
            }

            testDirectionRight = rotRight * testDirectionRight;
            testDirectionLeft = rotLeft * testDirectionLeft;
        }

        Vector3 testResult;
        switch (incomingAttackDirection)
        {
            case Facing.NONE:
            case Facing.FORWARD:
            case Facing.LEFT:
            case Facing.RIGHT:

            default:
                testResult = collisionTestDirection;
                break;
            // For back attacks the chosen direction is negated. Example: if -forward is free, the
            // stored fall direction is +forward.
            case Facing.BACK:
                testResult = -collisionTestDirection;
                break;
        }

        taseFallDirection = testResult;
    }

    /// <summary>
    /// Non-players are incapacitated by any primary combat effect. The player is incapacitated only
    /// by an unconscious effect, because GetIsIncapacitatedByStunEffects is false for the player.
    /// </summary>
    public bool IsIncapacitated()
    {
        return currentPerception.primaryCombatEffect != null && (GetIsIncapacitatedByStunEffects() || currentPerception.primaryCombatEffect.IsUnconsciousEffect());
    }

    private bool GetIsIncapacitatedByStunEffects()
    {
        return !isPlayer;
    }

    public bool IsConscious()
    {
        return !IsUnconscious();
    }

    public bool IsUnconscious()
    {
        return currentPerception.primaryCombatEffect != null && currentPerception.primaryCombatEffect.IsUnconsciousEffect();
    }

    public bool IsDead()
    {
        return currentPerception.primaryCombatEffect != null && currentPerception.primaryCombatEffect.IsDeathEffect();
    }

    /// <summary>
    /// Moves toward the target height at 3 units per second when growing and 2 when shrinking, and
    /// the clamp keeps it from overshooting. Example: height 1.0, target 1.8, deltaTime 0.1 gives
    /// 1.3. Near the target, 1.75 gives 1.8 instead of 2.05. SetCapsuleHeight then also clamps to
    /// the collider limits.
    /// </summary>
    public void InterpolateCapsuleHeight(float targetHeight, float deltaTime)
    {
        float currentHeight = GetCurrentCapsuleHeight();
        if (currentHeight < targetHeight)
        {
            SetCapsuleHeight(Mathf.Clamp(currentHeight + 3f * deltaTime, currentHeight, targetHeight));

        }
        else if (currentHeight > targetHeight)
        {
            SetCapsuleHeight(Mathf.Clamp(currentHeight - 2f * deltaTime, targetHeight, currentHeight));
        }
    }

    /// <summary>
    /// Same rates as the height version, but the radius is clamped only against the target, not
    /// against any collider limit.
    /// </summary>
    public void InterpolateCapsuleRadius(float targetRadius, float deltaTime)
    {
        float currentRadius = GetCapsuleRadius();
        if (currentRadius < targetRadius)
        {
            colliderData.SetRadius(Mathf.Clamp(currentRadius + 3f * deltaTime, currentRadius, targetRadius));

        }
        else if (currentRadius > targetRadius)
        {
            colliderData.SetRadius(Mathf.Clamp(currentRadius - 2f * deltaTime, targetRadius, currentRadius));
        }
    }

    public void SetCapsuleHeight(float height)
    {
        // Keeps the height between the smallest and the starting collider height, whatever value
        // the caller passes.
        colliderData.SetHeight(Mathf.Clamp(height, minimumColliderHeight, initialColliderHeight));
    }

    public Waypoint GetCurrentWaypoint()
    {
        return currentWaypoint;
    }

    /// <summary>
    /// Resets the slot for this action to 0. IDs outside the array are ignored, so the index must
    /// stay below timeActionsUsed.Length.
    /// </summary>
    public void OnActionDeactivated(AI.Action action)
    {
        int actionIndex = (int)action.GetID();
        if (actionIndex < timeActionsUsed.Length)
        {
            timeActionsUsed[actionIndex] = 0;
        }
    }

    public float GetTimeSinceLastUse(AI.Action action)
    {
        return GetTimeSinceLastUse((int)action.GetID());
    }

    public float GetTimeSinceLastUse(int actionID)
    {
        // Check if the action can even be stored
        float timeSinceLastUse;
        if (actionID < timeActionsUsed.Length)
        {
            timeSinceLastUse = timeActionsUsed[actionID];
        }
        else
        {
            // This action is not in the list, thus never deactivated (and so never used) before.
            timeSinceLastUse = 0;
        }

        return timeSinceLastUse;
    }

    #region Airduct

    public bool IsInUninterruptableAirductState()
    {
        // These four states move or teleport the actor along the duct, so they should not be cut
        // short. The opening and unlocking states are not in this list.
        return _airDuctUsageState == AirDuct.AirDuctUsageState.ENTERING
            || _airDuctUsageState == AirDuct.AirDuctUsageState.EXITING
            || _airDuctUsageState == AirDuct.AirDuctUsageState.TELEPORTING
            || _airDuctUsageState == AirDuct.AirDuctUsageState.WAITING;
    }

    public BioPhone GetOwnPhone()
    {
        // Only the player owns a BioPhone, and only while the BioCam manager exists. Every other
        // case returns null.
        return isPlayer && BioCamManager.Instance != null ? BioCamManager.Instance.BioPhoneComponent : null;
    }

    public AirDuct GetCurrentAirDuct()
    {
        return currentAirDuct;
    }

    /// <summary>
    /// Starts a duct traversal and picks the first state for UpdateAirduct. A duct that must be
    /// opened first goes through unlocking when a restriction applies and this actor satisfies it,
    /// or through plain opening when no restriction applies. Otherwise the actor starts entering at
    /// once. If a restriction applies and the actor does not satisfy it, the state is left as it
    /// was.
    /// </summary>
    public void BeginAirduct(AirDuct airDuct)
    {
        currentAirDuct = airDuct;

        if (InGameOptions.Instance.GamepadMode)
        {
            coverDetector.enabled = true;
        }

        if (airDuct != null)
        {
            timeTraversingAirduct = 0;
            
            //Disable the biophone when in the air duct for performance reasons
            BioPhone bioPhone = GetOwnPhone();
            if (bioPhone != null)
            {
                bioPhone.Obstructed = true;
            }


            if (currentAirDuct.RequiresOpeningBeforeEntering())
            {
                UsageRestrictions restriction = currentAirDuct.Restrictions;

                if (restriction != null && restriction.IsRestrictive())
                {
                    if (UsageRestrictions.IsSatisfied(restriction.DoesActorSatisfy(this, false)))
                    {
                        _airDuctUsageState = AirDuct.AirDuctUsageState.BEGIN_UNLOCKING;
                    }
                }
                else
                {
                    _airDuctUsageState = AirDuct.AirDuctUsageState.BEGIN_OPENING;
                }
            }
            else
            {
                _airDuctUsageState = AirDuct.AirDuctUsageState.ENTERING;
            }
        }
    }

    /// <summary>
    /// Holsters the weapon and keeps it holstered for the whole traversal. ExitingAirDuct releases
    /// the hold at the end. The BEGIN state moves on after one frame, so the animation bool is set
    /// only once.
    /// </summary>
    private void BeginUnlockingAirduct()
    {
        SetUnholsteredWeapon(null, true);
        shouldKeepWeaponHolstered = true;
        animator.SetBool(AnimHashes.unscrewAirduct, true);
        _airDuctUsageState = AirDuct.AirDuctUsageState.UNLOCKING;
    }

    private void UnlockingAirDuct()
    {
        // The duct opens once the curve on the animation passes 0.5. The !IsOpen check makes this
        // run once, and at that moment the restriction is consumed and marked permanently
        // satisfied, so the duct needs no unlocking next time.
        if(!currentAirDuct.IsOpen && animator.GetFloat(AnimHashes.openAirductCurve) > 0.5f)
        {
            currentAirDuct.Open(true);

            UsageRestrictions restriction = currentAirDuct.Restrictions;
            if (restriction != null && restriction.IsRestrictive())
            {
                restriction.OnUsed(this);
                restriction.SetPermaSatisfied();
            }
        }

        if (IsEndingAnimationTag(AnimHashes.unscrewAirduct))
        {
            animator.SetBool(AnimHashes.unscrewAirduct, false);
            _airDuctUsageState = AirDuct.AirDuctUsageState.ENTERING;
        }
    }

    private void BeginOpeningAirduct()
    {
        animator.SetBool(AnimHashes.openAirduct, true);
        _airDuctUsageState = AirDuct.AirDuctUsageState.OPENING;
    }

    private void OpeningAirDuct()
    {
        if (!currentAirDuct.IsOpen && animator.GetFloat(AnimHashes.openAirductCurve) > 0.5f)
        {
            currentAirDuct.Open(true);
        }

        if (IsEndingAnimationTag(AnimHashes.openAirduct))
        {
            animator.SetBool(AnimHashes.openAirduct, false);
            _airDuctUsageState = AirDuct.AirDuctUsageState.ENTERING;
        }
    }

    /// <summary>
    /// Crawls in a flat line toward the duct's teleport position. The duct's door closes once the
    /// actor is within 0.5 units of its trigger point (squared 0.25), and the teleport state begins
    /// within 0.5 units of the teleport position. Until then the moving parameter keeps the crawl
    /// animation running.
    /// </summary>
    private void EnteringAirDuct()
    {
        Vector3 direction = currentAirDuct.GetTeleportPosition() - transform.position;
        direction.y = 0;

        if (currentAirDuct.IsOpen)
        {
            Vector3 triggerDirection = currentAirDuct.DoorTriggerPoint.position - transform.position;
            triggerDirection.y = 0;

            float sqrDistanceOfDoor = triggerDirection.sqrMagnitude;
            if (sqrDistanceOfDoor < 0.25f)
            {
                currentAirDuct.Open(false);
            }
        }

        float currentSqrDistance = direction.sqrMagnitude;

        transform.forward = direction;
        crawlCoverStatus = CrawlCoverStatus.InCrawlCover;

        if (currentSqrDistance < 0.25f)
        {
            _airDuctUsageState = AirDuct.AirDuctUsageState.TELEPORTING;
        }
        else
        {
            animator.SetFloat(AnimHashes.moving, 1f);
        }
    }

    /// <summary>
    /// Moves the actor in one frame to the floor point of the connected duct, facing along its
    /// teleport point. A static dark fade can cover the jump if the target duct asks for it and no
    /// fade is already running. The timer is reset for WaitingAirduct.
    /// </summary>
    private void TeleportingAirDuct()
    {
        AirDuct target = currentAirDuct.ConnectedAirDuct;

        if ((target.ThrowUpAFade) &&
           (GlobalSingletonWrapper<ScreenColorFade>.Instance != null) &&
           (!GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeActive))
        {
            ScreenColorFade.StartGameFade(ScreenColorFade.Fade.DONT_CLEAR, BioCamManager.COLOR_SOLID_DARK, BioCamManager.COLOR_SOLID_DARK, 0f, ScreenColorFade.FadeType.STATIC);
        }

        Teleport(target.GetTeleportPositionOnFloor(), false);
        transform.forward = target.TeleportPoint.forward;

        timeTraversingAirduct = 0;
        _airDuctUsageState = AirDuct.AirDuctUsageState.WAITING;
    }

    /// <summary>
    /// The timer is checked before it is increased, so EXITING starts on the first frame after the
    /// timer reaches MinTimeToTeleport.
    /// </summary>
    private void WaitingAirduct()
    {
        if (timeTraversingAirduct < currentAirDuct.MinTimeToTeleport)
        {
            timeTraversingAirduct += Time.deltaTime;
        }
        else
        {
            _airDuctUsageState = AirDuct.AirDuctUsageState.EXITING;
        }
    }

    /// <summary>
    /// Crawls out toward the connected duct's alignment node. It returns true once within 0.25
    /// units (squared 0.0625) and then tears down all traversal state. currentAirDuct is read for
    /// the restriction before it is set to null, so those steps must stay in this order.
    /// </summary>
    private bool ExitingAirDuct()
    {
        bool endUsage;
        AirDuct target = currentAirDuct.ConnectedAirDuct;
        Vector3 direction = target.GetAlignmentNode().transform.position - transform.position;
        direction.y = 0;

        // If the current air duct is closed, open the connected one once its trigger point is close
        if (!currentAirDuct.IsOpen)
        {
            Vector3 triggerDirection = target.DoorTriggerPoint.position - transform.position;
            triggerDirection.y = 0;

            float sqrDistanceOfTriggerDistance = triggerDirection.sqrMagnitude;
            if (sqrDistanceOfTriggerDistance < 0.0625f)
            {
                target.Open(true);
            }
        }

        float currentSqrDistance = direction.sqrMagnitude;
        crawlCoverStatus = CrawlCoverStatus.InCrawlCover;

        if (currentSqrDistance < 0.0625f)//0.25f*0.25f
        {
            endUsage = true;
            UsageRestrictions restriction = currentAirDuct.ConnectedAirDuct.GetComponent<UsageRestrictions>();
            if (restriction != null)
            {
                restriction.SetPermaSatisfied();
            }

            _airDuctUsageState = AirDuct.AirDuctUsageState.NONE;
            currentAirDuct = null;
            animator.SetFloat(AnimHashes.moving, 0f);

            target.Open(false);
            shouldKeepWeaponHolstered = false;
            
            BioPhone bioPhone = GetOwnPhone();
            if (bioPhone != null)
            {
                bioPhone.Obstructed = false;
            }
        }
        else
        {
            endUsage = false;
            transform.forward = direction;
            animator.SetFloat(AnimHashes.moving, 1f);
        }
        
        return endUsage;
    }

    /// <summary>
    /// Runs one step of the duct traversal per call, chosen by _airDuctUsageState, and returns true
    /// once usage is over. Each state handler sets the next state, so the order is: open or unlock
    /// if needed, then enter, teleport, wait, exit. NONE or any other state returns true at once.
    /// </summary>
    public bool UpdateAirduct()
    {
        bool endUsage;

        if (_airDuctUsageState == AirDuct.AirDuctUsageState.NONE)
        {
            endUsage = true;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.BEGIN_UNLOCKING)
        {
            BeginUnlockingAirduct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.UNLOCKING)
        {
            UnlockingAirDuct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.BEGIN_OPENING)
        {
            BeginOpeningAirduct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.OPENING)
        {
            OpeningAirDuct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.ENTERING)
        {
            EnteringAirDuct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.TELEPORTING)
        {
            TeleportingAirDuct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.WAITING)
        {
            WaitingAirduct();
            endUsage = false;
        }
        else if (_airDuctUsageState == AirDuct.AirDuctUsageState.EXITING)
        {
            endUsage = ExitingAirDuct();
        }
        else
        {
            endUsage = true;
        }
        return endUsage;
    }

    #endregion

    #region Radio

    /// <summary>
    /// Alerts need a working radio, and the actor must not be holding a throw-type weapon, which
    /// the check treats as the radio being in use.
    /// </summary>
    public bool CanRaiseAlerts()
    {
        return CanUseRadio() &&
        (
            equippedWeapon == null || // unarmed or normal weapon
            equippedWeapon.GetAnimationType() != Weapon.AnimationType.Throw // not throwable, ie the radio is not used at the moment
        );
    }

    /// <summary>
    /// Queues a radio call. The animation and dialog are driven later by ExecuteRadioCall. Type 2
    /// registers with the call center and drops any lost target. Without a threat level manager it
    /// is cancelled at once, so IsRadioCallCanceled ends it. Other types start calling even without
    /// a manager.
    /// </summary>
    public void ActivateRadioCall(int radioCallType)
    {
        // This is the initial call, the actual animation will be played in the ExecuteRadioCall when the state is checked
        if (radioCallType != RadioCallType.NoCallRequired)
        {
            if(radioCallType == 2) // call for help
            {
                if (GlobalThreatLevelManager.Instance != null)
                {
                    GlobalThreatLevelManager.Instance.CallCenter.StartCall(this);
                    radioStatus = RadioStatus.STARTING_CALL;
                    
					// Remove lost target if calling for help.
					if (currentPerception.lostTarget != null)
					{
						ForgetLostTarget();
					}

                    hasRaisedGlobalThreatLevelAfterLastStimuli = true;
                }
                else 
                {
                    // Without a threat level manager the call could never be removed, leaving guards waiting forever.
                    radioStatus = RadioStatus.CANCELED;
                }
            }
            else // call to fix cameras or lasers
            {
                if (GlobalThreatLevelManager.Instance != null)
                {
                    GlobalThreatLevelManager.Instance.CallCenter.StartCall(this);
                }
                radioStatus = RadioStatus.STARTING_CALL;
            }

            scheduledRadioCall = radioCallType;
            triedToPlayDialogOnRadioAnimation = false;
        }
        else
        {
            // NoCallRequired is rejected, and the state is left untouched.
            Debug.LogError("Radio call activated but no radio call type specified!", this);
        }
    }

    /// <summary>
    /// Called every frame to advance the radio state. STARTING_CALL sets the radio animation bool
    /// until the tagged animation plays, then moves to CALLING while the bool is still set. CALLING
    /// moves to FINISHED_CALLING when the animation ends or stops, and plays the walkie-talkie cue
    /// and dialog once.
    /// </summary>
    public void ExecuteRadioCall()
    {
        if (radioStatus == RadioStatus.CALLING)
        {
            // Animation has ended or is not playing any more
            if (IsEndingAnimationTag(AnimHashes.useRadio) || !IsPlayingAnimationTag(AnimHashes.useRadio))
            {
                radioStatus = RadioStatus.FINISHED_CALLING;
            }

            if (!triedToPlayDialogOnRadioAnimation)
            {
                // Wait until part of the radio animation has played before signalling the start of a radio call
                Actor.AnimationStateInfo currentState = currentAnimationStateInfo[0];
                Actor.AnimationStateInfo nextState = nextAnimationStateInfo[0];
                const float radioAnimationFractionToStartDialogAt = 0.25f;
                // Example: dialog starts once either the current or the next layer-0 state is the
                // radio animation past 25% of its length, e.g. normalized time 0.3. If the
                // animation stops before then, the dialog plays on the frame it finishes.
                bool useRadioIsPlaying = (currentState.TagHash == AnimHashes.useRadio && currentState.NormalizedTime > radioAnimationFractionToStartDialogAt)
                    || (nextState.TagHash == AnimHashes.useRadio && nextState.NormalizedTime > radioAnimationFractionToStartDialogAt);

                if (useRadioIsPlaying || radioStatus == RadioStatus.FINISHED_CALLING)
                {
                    // play dynamic radio calls
                    if (scheduledRadioCall == 1)
                    {
                        AudioCuePlayer.PlayAudioCue("CHAR_Guard_Movement", "CHAR_Guard_WalkieTalkie", _personalRadio.transform.position);
                        PlayDialog("LockedDoorHelp");
                    }
                    else if (scheduledRadioCall == 2)
                    {
                        AudioCuePlayer.PlayAudioCue("CHAR_Guard_Movement", "CHAR_Guard_WalkieTalkie", _personalRadio.transform.position);
                        // The confirmed-enemy line needs a target that is a threat and that this
                        // actor is highly aware of. Otherwise the search line plays.
                        bool isConfirmed = (currentPerception.target != null && IsTargetAThreat(currentPerception.target) &&
                                            awarenessMgr.GetObjectAwarenessLevel(currentPerception.target) == AwarenessLevel.High);
                        PlayDialog(isConfirmed ? GuardDialogIds.raiseAlertEnemyConfirmed : "HopeSearch");
                    }

                    triedToPlayDialogOnRadioAnimation = true;
                }
            }
        }
        else if (radioStatus == RadioStatus.STARTING_CALL)
        {
            // Animation is not playing yet
            if (!IsPlayingAnimationTag(AnimHashes.useRadio))
            {
                animator.SetBool(AnimHashes.useRadio, true);
            }
            // Animation is playing
            else if (animator.GetBool(AnimHashes.useRadio))
            {
                radioStatus = RadioStatus.CALLING;
            }
        }
    }

    /// <summary>
    /// Closes the queued call and resets the radio state. A type 2 call counts as failed if the
    /// escort or struggle check fails, and reports the gauge's intended threat raise (or -1 without
    /// a gauge) to the call center. A type 1 call that succeeds starts hack solving on the door
    /// passed as context.
    /// </summary>
    public void DeactivateRadioCall(bool success, GameObject contextualData)
    {
        if (scheduledRadioCall == 2)
        {
            if (GlobalThreatLevelManager.Instance != null && suspicionGauge != null)
            {
                success &= !IsHopeBeingEscortedOrLosingStruggle();

                int intendedThreatLevelRaise = suspicionGauge != null ?
                    suspicionGauge.GetIntendedThreatLevelRaise() :
                    -1;

                GlobalThreatLevelManager.Instance.CallCenter.EndCall(this, intendedThreatLevelRaise, success);
            }
        }
        else if (scheduledRadioCall == 1)
        {
            if (GlobalThreatLevelManager.Instance != null)
            {
                GlobalThreatLevelManager.Instance.CallCenter.EndCall(this);
            }

            if (success && contextualData != null)
            {
                Door door = contextualData.GetComponent<Door>();
                door.StartSolvingHacks(this);
            }
        }

        // After this reset, scheduledRadioCall no longer matches any real call type, so
        // IsRadioCallCanceled returns true and IsRadioCallComplete returns false for the finished
        // call.
        radioStatus = RadioStatus.NO_CALL;
        scheduledRadioCall = RadioCallType.NoCallRequired;
        animator.SetBool(AnimHashes.useRadio, false);
    }

    public bool IsRadioCallComplete(int radioCallType)
    {
        return scheduledRadioCall == radioCallType && radioStatus == RadioStatus.FINISHED_CALLING;
    }

    /// <summary>
    /// Also true when a different call, or none, is scheduled. This is how a call replaced or
    /// cleared by DeactivateRadioCall reads as cancelled.
    /// </summary>
    public bool IsRadioCallCanceled(int radioCallType)
    {
        return scheduledRadioCall != radioCallType || radioStatus == RadioStatus.CANCELED;
    }

    public bool IsMakingRadioCall(int radioCallType)
    {
        return scheduledRadioCall == radioCallType && (radioStatus == RadioStatus.STARTING_CALL || radioStatus == RadioStatus.CALLING);
    }

    public bool IsRadioHacked()
    {
        return _personalRadio != null && _personalRadio.Jammed;
    }

    private bool CanUseRadio()
    {
        return _personalRadio != null && !_personalRadio.Jammed;
    }

    public PersonalRadio GetRadio()
    {
        return _personalRadio;
    }

    /// <summary>
    /// Sends the call to every other friendly actor with a working radio whose squared distance is
    /// below radioSqrRadius. Example: with radioSqrRadius 100, guards nearer than 10 units receive
    /// it.
    /// </summary>
    private void CallRadio(int radioCallType)
    {
        for (int actorIndex = 0; actorIndex < allActors.Count; ++actorIndex)
        {
            Actor guard = allActors[actorIndex];
            if (guard != this &&
                IsTargetFriendly(guard) &&
                guard.CanUseRadio())
            {
                float sqrDistance = (transform.position - guard.transform.position).sqrMagnitude;
                if (sqrDistance < radioSqrRadius)
                {
                    guard.ReceiveRadioCall(radioCallType);
                }
            }
        }
    }

    /// <summary>
    /// Actors already engaging ignore incoming calls, so their current perception is not
    /// overwritten.
    /// </summary>
    public void ReceiveRadioCall(int radioCallType)
    {
        if (engagementStatus != EngagementStatus.ENGAGING)
        {
            currentPerception.radioCallReceived = radioCallType;
        }
    }

    public void ResetRadioCallPerception()
    {
        // 0 marks that no radio call has been received.
        currentPerception.radioCallReceived = 0;
    }
    #endregion

    #region Actions/Urgency
    private void ResetPlayerCommandUrgency()
    {
        SetRunning(false);
    }

    public void SetRunning(bool shouldRun)
    {
        // blockRun always wins: while it is set, the actor will not intend to run even when asked
        // to.
        intentionToRun = shouldRun && !blockRun;
    }

    #endregion

    #region Navigation
    /// <summary>
    /// Marks the cached alignment selection data as stale so it will not be reused.
    /// </summary>
    private void ClearStoredAlignmentTests()
    {
        alignmentSelectionTestData.IsValid = false;
    }

    /// <summary>
    /// Calls the full overload with true, true, false for its extra flags.
    /// </summary>
    public GameObject GetEngagementAlignment(GameObject obj)
    {
        return GetEngagementAlignment(obj, true, true, false);
    }
    #endregion

}
