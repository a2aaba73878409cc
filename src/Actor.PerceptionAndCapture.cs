using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using VacuumShaders.CurvedWorld;

public partial class Actor : MonoBehaviour {
    /// <summary>
    /// Returns true when a change should trigger a replan. It also copies the compared fields from
    /// current into previous, so each change is reported once.
    /// </summary>
    private bool CompareAndUpdatePerceptions(ref AI.Perception previous, ref AI.Perception current) {
        bool hasNewPerceptionData = false;

        if (!isPlayer) {    // Player doesn't use goals, so reevaluation is meaningless
            // Check patrol wanting to change routes
            if (previous.assignedPatrol != currentPerception.assignedPatrol) {
                previous.assignedPatrol = currentPerception.assignedPatrol;
                hasNewPerceptionData = true;
            }

            // Check target change
            if (previous.target != current.target) {
                // Losing the target (becoming null) updates previous but does not on its own ask
                // for a replan.
                if (current.target != null)
                    hasNewPerceptionData = true;

                previous.target = current.target;
            }

            // Check for new distractions, but only accept them if we don't have an active target in combat
            if (CanBeAffectedByDistractions() &&
                (targetAINode == null || engagementStatus != EngagementStatus.ENGAGING || currentDistractionObject == null)) {
                for (int i = 0; i < current.distractions.Count; ++i) {
                    Distraction distraction = current.distractions[i];
                    if (!previous.distractions.Contains(distraction)) {
                        hasNewPerceptionData = true;
                        lookAtDistractionBeforeGoto = true;

                        // Only the first new distraction raises the event on a given call.
                        if (OnNewDistractionPerceived != null)
                            OnNewDistractionPerceived(distraction);
                        break;
                    }
                }
            }

            // Previous lists are refreshed even when the actor ignores distractions. Anything seen
            // while unaffected will not count as new later.
            previous.distractions.Clear();
            previous.distractions.AddRange(current.distractions);

            // Check for new pois
            if (IsWillingToUsePOI()) {
                for (int i = 0; i < current.pois.Count; ++i) {
                    if (InMoodFor(current.pois[i]) && !OnCooldown(current.pois[i])
                        && !previous.pois.Contains(current.pois[i])) {
                        hasNewPerceptionData = true;
                        break;
                    }
                }
            }

            previous.pois.Clear();
            previous.pois.AddRange(current.pois);

            // Check for still-engaged nodes that Actors can navigate to being counted as available
            for (int i = current.distractionsEngaged.Count - 1; i >= 0; --i) {
                Distraction distraction = current.distractionsEngaged[i];
                if (distraction != null && distraction.IsEnabledAndPerceptible()) {
                    AINode distractionNode = distraction.GetComponent<AINode>();
                    if (distractionNode != null) {
                        if (!distractionNode.IsReservedForEngagement()) {   // Check if the node is no longer claimed
                            // Still claimable, check if we have sight of it again
                            if (sensors.IsTargetVisible(distractionNode.gameObject)) {
                                hasNewPerceptionData = true;

                                // Remove from list so we don't keep checking it
                                current.distractionsEngaged.RemoveAt(i);
                            }
                        } else if (targetAINode == distractionNode && engagementStatus != EngagementStatus.ENGAGING) {
                            // We are trying to get to this node, since a target has been assigned but we've not
                            // yet started engagement from it
                            if (!previous.distractionsEngaged.Contains(distraction))
                                hasNewPerceptionData = true;
                        }
                    }
                } else {
                    // Actor that was at this node has died, remove
                    current.distractionsEngaged.RemoveAt(i);
                }
            }

            // Copy still-engaged nodes to previous list
            previous.distractionsEngaged.Clear();
            previous.distractionsEngaged.AddRange(current.distractionsEngaged);

            // Check for new radio calls
            if (currentPerception.radioCallReceived != 0) {
                hasNewPerceptionData = true;
            }
            previousPerception.radioCallReceived = currentPerception.radioCallReceived;

            // Check for lost target
            if (previousPerception.lostTarget != currentPerception.lostTarget) {
                previousPerception.lostTarget = currentPerception.lostTarget;
                if (currentPerception.lostTarget != null)
                    hasNewPerceptionData = true;
            }

            // Check suspicion stage
            if (previousPerception.suspicionStage != currentPerception.suspicionStage) {
                // Only rises in stage matter, and only while the global threat level is not
                // already at max and the intended raise exceeds the current level's distance from
                // default.
                if (currentPerception.suspicionStage > previousPerception.suspicionStage
                    && !GlobalThreatLevelManager.Instance.CurrentThreatLevelIsMax()) {   // Only care about increasing stage, full recovery doesn't matter all that much
                    // Only take it into consideration again if it impacts the global threat level, because otherwise
                    // there are no gameplay changes associated with SuspicionStage
                    int intendedThreatLevelRaise = suspicionGauge.GetIntendedThreatLevelRaise();

                    if (GlobalThreatLevelManager.Instance.CompareCurrentThreatLevelToDefault() < intendedThreatLevelRaise) {
                        hasNewPerceptionData = true;
                    }
                }
                previousPerception.suspicionStage = currentPerception.suspicionStage;
            }

            // Check hiding spot with target
            if (previousPerception.hidingSpotWithTargetInside != currentPerception.hidingSpotWithTargetInside) {
                previousPerception.hidingSpotWithTargetInside = currentPerception.hidingSpotWithTargetInside;
                hasNewPerceptionData = true;
            }
        }

        if (previous.primaryCombatEffect != null && current.primaryCombatEffect != null) {
            // A change of effect while one is present is recorded without requesting a replan.
            // Only an effect appearing or disappearing does.
            if (previous.primaryCombatEffect.Effect != current.primaryCombatEffect.Effect) {
                previous.primaryCombatEffect = current.primaryCombatEffect.Copy();
            }
        } else if (previous.primaryCombatEffect != null || current.primaryCombatEffect != null) {
            hasNewPerceptionData = true;
            previous.primaryCombatEffect = current.primaryCombatEffect != null ? current.primaryCombatEffect.Copy() : null;
        }

        // Check radio signal status, doesn't matter which actor is using, as radio scrambling is only for enemies
        current.radioJammed = IsRadioHacked();
        if (previous.radioJammed != current.radioJammed) {
            if (current.radioJammed && OnRadioJammed != null) {
                OnRadioJammed();
            }
            previous.radioJammed = current.radioJammed;
            hasNewPerceptionData = true;
        }

        if (previous.perceivedThreatLevel != current.perceivedThreatLevel) {
            previous.perceivedThreatLevel = current.perceivedThreatLevel;
            if (current.perceivedThreatLevel == PerceivedSafetyLevel.IN_DANGER) {
                // Entering IN_DANGER asks for a replan only when the actor is idle and standing
                // still.
                hasNewPerceptionData |= idle && !IsMoving();     // If the actor is moving, we don't want to trigger dialog, because they will be not talking much
            }
        }

        if (previousPerception.investigationTarget != currentPerception.investigationTarget) {
            previousPerception.investigationTarget = currentPerception.investigationTarget;
            hasNewPerceptionData |= (currentPerception.investigationTarget != null);
        }

        return hasNewPerceptionData;
    }

    public void SetInvestigationTarget(GameObject target) {
        // Don't change this when we've already found the player
        if (!HighlyAwareOfAnyThreat) {
            currentPerception.investigationTarget = target;
        }
    }

    public void ClearInvestigationTarget(GameObject target) {
        // Clears only when the given target is still current, so a stale caller cannot clear a
        // newer one.
        if (currentPerception.investigationTarget == target) {
            ClearInvestigationTarget();
        }
    }

    public void ClearInvestigationTarget() {
        currentPerception.investigationTarget = null;
    }

    public void ForceReplan() {
        forceReplan = true;
    }

    private void UpdateActionsUsedList() {
        float deltaTime = Time.deltaTime;
        for (int i = 0; i < timeActionsUsed.Length; ++i) {
            // Each entry accumulates the time since that action was last used.
            timeActionsUsed[i] += deltaTime;
        }
    }

    public bool HasPerceptionChanged() {
        return hasPerceptionChanged;
    }

    public bool CanBeAffectedByDistractions() {
        // Distractions are ignored only at GLOBAL_THREAT_LEVEL_3.
        return currentPerception.suspicionStage != SuspicionGauge.SuspicionStage.GLOBAL_THREAT_LEVEL_3;
    }

    public bool IsDistractionPerceptable(Distraction distraction) {
        return distraction != null && distraction.IsEnabledAndPerceptible() && distraction.TargetWithinRange(this);
    }

    public bool ShouldCareAboutDistraction(Distraction distraction) {
        return IsDistractionPerceptable(distraction) && CanBeAffectedByDistractions();
    }

    public List<Component> GetSmartObjects() {
        return smartObjectsInRange;
    }

    void LosePerceptionTarget() {
        // With no current target the previous lost target is kept.
        if (currentPerception.target != null) {
            currentPerception.lostTarget = currentPerception.target;
        }
    }

    void ForgetLostTarget() {
        currentPerception.lostTarget = null;
        currentPerception.timeSinceTargetLost = 0f;
    }

    public bool HasLostTarget() {
        return currentPerception.HasLostTarget();
    }

    public GameObject GetLostTarget() {
        return currentPerception.lostTarget;
    }

    public Vector3 GetLastKnownTargetPosition() {
        return currentPerception.lastKnownTargetPosition;
    }

    public void BeginCapture() {
        SetPursuitWaitingDistance(1.4f, 0.1f);

        attemptingCapture = true;
        EnterCombatStance();

        timeAttemptingCapture = 0f;
        // Only thrown weapons get a reconsider deadline. Infinity means the deadline is never
        // reached.
        nextTimeToReconsiderCapture = equippedWeapon != null && equippedWeapon.GetAnimationType() == Weapon.AnimationType.Throw
            ? timeToConsiderGrenadeThrowOnCapture
            : float.PositiveInfinity;
    }

    private bool AnimationsBlockingCapture(Actor targetActor) {
        return targetActor.attackingStatus == AttackingStatus.ACTIVELY_ATTACKING
            || targetActor.IsPlayingAnimationTag(AnimHashes.sync)
            || IsPlayingAnimationTag(AnimHashes.recovering);
    }

    private static bool EnableRemoteCapture() {
        return (int)InGameOptions.Instance.DifficultySetting < 100;
    }

    public void CaptureUpdate(GameObject target) {
        timeAttemptingCapture += Time.deltaTime;

        Vector3 toTarget = target.transform.position - transform.position;
        float sqDistanceToTarget = toTarget.sqrMagnitude;

        Actor targetActor = target.GetComponent<Actor>();
        AINode captureTargetAINode = target.GetComponent<AINode>();

        CaptureUpdate_UpdateWaitingDistance(targetActor, captureTargetAINode);

        // actors generally shouldn't capture someone if they cannot complete the animations required.
        // remote capture needs hysterisis because they will break line of sight upon cancelation
        bool startedCapture = false;
        if (!AnimationsBlockingCapture(targetActor) && !targetActor.IsInteractingWithHidingSpotForHiding() && !targetActor.IsInCaptureStruggle()) {
            // can certainly stand up from levitation before capture starts, but not in time
            if (!targetActor.CouldBeOutOfBounds()) {
                bool consideredRemoteCapture = false;
                // Remote capture applies only to a target inside its confinement cell. The captor
                // must hold the target's node or find it unreserved, and also see the target or
                // have a direct path to it.
                if (EnableRemoteCapture()) {
                    if (!captureTargetAINode.IsReservedForEngagement()
                        || (engagementStatus == Actor.EngagementStatus.ENGAGING && targetAINode == captureTargetAINode)) {
                        if (targetActor.confinedCell != null && targetActor.confinedCell.IsActorWithinConfinementCell(targetActor)) {
                            float timeUntilContact = float.NaN;
                            if (CanSeeTarget(target, ref timeUntilContact) || IsPathToTargetDirect(target)) {
                                targetActor.SetupCaptor(this);
                                SetCaptive(targetActor);
                                CompleteMovement();

                                startedCapture = true;
                            }
                            consideredRemoteCapture = true;
                        }
                    }
                }

                // 2.25 is 1.5 squared, so the close-range grapple needs the target within 1.5
                // units, a Ready stance and a direct path. It is skipped on any frame where remote
                // capture was considered, even if that attempt did not start.
                if (!consideredRemoteCapture && combatStance == CombatStance.Ready && sqDistanceToTarget < 2.25f && IsPathToTargetDirect(target)) {
                    Actor engagedActor = captureTargetAINode.GetFirstEngagementAlignment().GetReservedActor();
                    // The node is taken over from whichever actor had reserved it, and that
                    // actor's engagement is reset to NONE.
                    if (engagedActor != this) {
                        if (engagedActor != null) {
                            captureTargetAINode.ClearReservation(engagedActor);
                            engagedActor.ForceEngagementStatus(EngagementStatus.NONE);
                        }
                        SetEngagementNode(captureTargetAINode);

                        captureTargetAINode.ReserveEngagementAlignment(this);
                        engagementStatus = EngagementStatus.ENGAGING;
                    }

                    SetupGrappleInformation(targetActor);
                    startedCapture = true;
                }
            } else {
                CancelMovement();
            }
        }

        if (!startedCapture && engagementStatus == EngagementStatus.ENGAGING && captureTargetAINode == targetAINode
                && sqDistanceToTarget > MathAux.Square(captureTargetAINode.EngagementRadius + 1f)) {
            captureTargetAINode.ClearEngagementReservation(this);
            engagementStatus = EngagementStatus.NONE;
        }
    }

    private void CaptureUpdate_UpdateWaitingDistance(Actor targetActor, AINode captureTargetAINode) {
        float radiusToStopAt, radiusStoppedThreshold;
        // Stopping radius and threshold depend on state: 1.4/0.1 to commit, 4.5/2 around a target
        // already struggling, and 3/0.5 while another actor holds the node.
        if (engagementStatus == EngagementStatus.ENGAGING && captureTargetAINode == targetAINode) {
            // Come in close to commit to capture
            radiusToStopAt = 1.4f;
            radiusStoppedThreshold = 0.1f;
        } else if (targetActor.IsInCaptureStruggle()) {
            // We should keep the NPC away from "our" capturee
            radiusToStopAt = 4.5f;
            radiusStoppedThreshold = 2f;
        } else if (captureTargetAINode.IsReservedForEngagement()) {
            // Keep back until needed
            radiusToStopAt = 3f;
            radiusStoppedThreshold = 0.5f;
        } else {
            // Come in close to commit capture method
            radiusToStopAt = 1.4f;
            radiusStoppedThreshold = 0.1f;
        }

        SetPursuitWaitingDistance(radiusToStopAt, radiusStoppedThreshold);
    }

    public void EndCapture() {
        ResetPursuitWaitingDistance();
        attemptingCapture = false;
    }

    // ==== Combat Stance ====
    private void EnterCombatStance() {
        // Repeated calls while Entering or Ready do nothing, so the equip animation is not
        // restarted.
        if (combatStance != CombatStance.Entering && combatStance != CombatStance.Ready) {
            combatStance = CombatStance.Entering;

            if (ShouldEquipWeaponBeforePursuing()) {
                animator.SetInteger(AnimHashes.weaponEquipping, 1);
                animator.SetInteger(AnimHashes.weaponUnequipping, 0);
            }
        }
    }

    private void UpdateCombatStance(float deltaTime) {
        bool enterStance;
        if (mood == Mood.AGRO) {
            // While AGRO the exit timer is held at 8 seconds with a weapon, or 2 without. It
            // counts down only after AGRO ends.
            combatStanceExitTimer = equippedWeapon != null ? 8f : 2f;
            enterStance = true;
        } else {
            combatStanceExitTimer -= deltaTime;
            enterStance = false;
        }

        switch (combatStance) {
            case CombatStance.NotReady:
            default:
                if (enterStance) {
                    EnterCombatStance();
                }
                break;
            case CombatStance.Entering:
                if (ShouldEquipWeaponBeforePursuing()) {
                    if (IsPlayingAnimationTag(AnimHashes.weaponEquipping, 0)) {
                        // The trigger is cleared once the equip state is playing, so it does not
                        // play again.
                        animator.SetInteger(AnimHashes.weaponEquipping, 0);

                        float normalizedTime;
                        if (IsPlayingAnimationTag(AnimHashes.weaponEquipping, 0, out normalizedTime)
                            && normalizedTime > 0.5f) {
                            combatStance = CombatStance.Ready;
                            if (equippedWeapon != null) {
                                equippedWeapon.Unholster(playEffects : true);
                            }
                        }
                    } else if (animator.GetInteger(AnimHashes.weaponEquipping) == 0) {
                        // Should already have played past equipping, move to Ready
                        combatStance = CombatStance.Ready;
                        if (equippedWeapon != null) {
                            equippedWeapon.Unholster(playEffects : true);
                        }
                    } else if (!enterStance && combatStanceExitTimer < Mathf.Epsilon) {
                        // Should cancel out qf equipping, probably target escaped
                        combatStance = CombatStance.NotReady;
                    }
                } else {
                    // Without a weapon to draw, Entering becomes Ready on the next update.
                    combatStance = CombatStance.Ready;
                }
                break;
            case CombatStance.Ready:
                // ShouldEquipWeaponBeforePursuing guarantees equippedWeapon is not null here. A
                // weapon found holstered while Ready drops the stance straight to NotReady.
                bool failed = ShouldEquipWeaponBeforePursuing() && equippedWeapon.Holstered;
                if (failed) {
                    ForceNotReadyCombatStance();
                } else if (!enterStance && (combatStanceExitTimer < Mathf.Epsilon || _playerActor != null && !IsTargetAThreat(_playerActor))) {
                    // Sheath their weapon when out of danger
                    ExitCombatStance();
                }
                break;
            case CombatStance.Exiting:
                if (equippedWeapon != null) {
                    if (!equippedWeapon.Holstered) {
                        // If they aren't holstered yet
                        if (IsPlayingAnimationTag(AnimHashes.weaponUnequipping, 0)) {
                            animator.SetInteger(AnimHashes.weaponUnequipping, 0);

                            float normalizedTime;
                            if (IsPlayingAnimationTag(AnimHashes.weaponUnequipping, 0, out normalizedTime)
                                && normalizedTime > 0.5f) {
                                combatStance = CombatStance.NotReady;
                                equippedWeapon.Holster(playEffects : true);
                            }
                        } else if (animator.GetInteger(AnimHashes.weaponUnequipping) == 0) {
                            // Already finished unequipping, go to NotReady and holster
                            combatStance = CombatStance.NotReady;
                            equippedWeapon.Holster(playEffects : true);
                        } else if (enterStance) {
                            // Changed mind, go back to Ready
                            combatStance = CombatStance.Ready;
                            animator.SetInteger(AnimHashes.weaponUnequipping, 0);
                        }
                    } else {
                        combatStance = CombatStance.NotReady;
                        animator.SetInteger(AnimHashes.weaponUnequipping, 0);
                    }
                } else {
                    combatStance = CombatStance.NotReady;
                }
                break;
        }
    }

    private bool ShouldEquipWeaponBeforePursuing() {
        // They don't have a weapon, or are going to throw a grenade from out of sight
        return equippedWeapon != null
            && !(equippedWeapon.GetAnimationType() == Weapon.AnimationType.Throw);
    }

    private void ExitCombatStance() {
        if (combatStance != CombatStance.NotReady && combatStance != CombatStance.Exiting) {
            combatStance = CombatStance.Exiting;
            if (equippedWeapon != null) {
                animator.SetInteger(AnimHashes.weaponUnequipping, 1);
            }
            // Clears any pending equip so a half-started draw does not play after exiting.
            animator.SetInteger(AnimHashes.weaponEquipping, 0);
        }
    }

    private void ForceNotReadyCombatStance() {
        combatStance = CombatStance.NotReady;
        // Zeroing the timer means a later non-AGRO update cannot keep the stance alive. The weapon
        // holsters at once, without a pose.
        combatStanceExitTimer = 0f;

        if (equippedWeapon != null) {
            animator.SetInteger(AnimHashes.weaponEquipping, 0);
            animator.SetInteger(AnimHashes.weaponUnequipping, 0);
            equippedWeapon.Holster(playEffects : false);
        }
    }

    // ==== Combat ====
    public Facing DetectIncomingAttackFacing(Vector3 attackerPosition) {
        // No previous facing, so no hysteresis is applied.
        return DetectIncomingAttackFacing(transform.position, attackerPosition, Facing.NONE);
    }

    // NOTE: Current algorithm is not very good at differentiating, favors forwards a lot, but untested rigorously
    private Facing DetectIncomingAttackFacing(Vector3 testPosition, Vector3 attackerPosition, Facing previousFacing) {
        float forwardHalfAngle = 80f;
        float backwardHalfAngle = 22.5f;
        float hysteresisAngle = 3;

        return DetectFacingWithHysteresis(testPosition, transform.forward, transform.right, attackerPosition, forwardHalfAngle, backwardHalfAngle, hysteresisAngle, previousFacing);
    }

    private static Facing DetectFacingWithHysteresis(Vector3 sourcePosition, Vector3 sourceForward, Vector3 sourceRight, Vector3 targetPosition, float forwardHalfAngle, float backwardHalfAngle, float hysteresisAngle, Facing previousFacing) {
        // Hysteresis widens the zone of the previous result by 3 degrees. After FORWARD the
        // forward zone is under 83. After LEFT or RIGHT the sides span 77 to 160.5. After BACK,
        // back starts above 154.5.
        switch (previousFacing) {
            case Facing.NONE:
                // Nothing to change, use defaults
                break;
            case Facing.FORWARD:
                // Previous facing was forward, bias soward forward
                forwardHalfAngle += hysteresisAngle;
                break;
            case Facing.LEFT:
            case Facing.RIGHT:
                // Previous facing was sideways, bias toward sideways
                forwardHalfAngle -= hysteresisAngle;
                backwardHalfAngle -= hysteresisAngle;
                break;
            case Facing.BACK:
                // Previous facing was back, bias toward backwards
                backwardHalfAngle += hysteresisAngle;
                break;
        }

        return DetectFacing(sourcePosition, sourceForward, sourceRight, targetPosition, forwardHalfAngle, backwardHalfAngle);
    }

    private static Facing DetectFacing(Vector3 sourcePosition, Vector3 sourceForward, Vector3 sourceRight, Vector3 targetPosition, float forwardHalfAngle, float backwardHalfAngle) {
        Facing facing;
        Vector3 toTarget = targetPosition - sourcePosition;
        // Height is ignored. Only the horizontal direction decides the side.
        toTarget.y = 0f;

        float angle = Vector3.Angle(sourceForward, toTarget);
        // Vector3.Angle returns 0 to 180. With the defaults, under 80 is FORWARD, over 157.5 is
        // BACK, and the rest is a side. A zero vector (attacker at the same spot or straight
        // above) gives 0, so FORWARD.
        if (angle < forwardHalfAngle) {
            facing = Facing.FORWARD;
        } else if (angle > 180f - backwardHalfAngle) {
            facing = Facing.BACK;
        } else {
            float dot = Vector3.Dot(sourceRight, toTarget);
            // A dot of exactly 0 falls through to LEFT.
            if (dot > 0f) {
                facing = Facing.RIGHT;
            } else {
                facing = Facing.LEFT;
            }
        }
        return facing;
    }

    // ==== Inventory ====
    public bool HasAnyItems(MasterInventory.ItemFilterDelegate itemFilterDelegate) {
        List<BaseItemInstance> filteredItems;
        GetInventory().GetFilteredItems(itemFilterDelegate, out filteredItems);

        // A null list is treated as no items.
        return filteredItems != null && filteredItems.Count > 0;
    }

    private bool HasInventoryItem(string itemId) {
        BaseItem baseItem;
        BaseItemInstance baseItemInstance;
        GetInventoryItem(itemId, out baseItem, out baseItemInstance);

        return baseItemInstance != null;
    }

    private void GetInventoryItem(string itemId, out BaseItem baseItem, out BaseItemInstance baseItemInstance) {
        baseItem = ItemDatabase.Instance.GetBaseItem(itemId);
        // An unknown id yields null for both outputs.
        if (baseItem != null) {
            baseItemInstance = GetInventory().GetItemInstanceIfExists(baseItem);
        } else {
            baseItemInstance = null;
        }
    }

    public WeaponItem GetUsableWeaponItem(BaseItem baseItem) {
        MasterInventory masterInventory = GetInventory();
        // Players may use any weapon they carry. Other actors only the equipped one, when it
        // matches baseItem.
        if (CanUseWeaponsFromInventory()) {
            BaseItemInstance baseItemInstance = masterInventory.GetItemInstanceIfExists(baseItem);
            return (baseItemInstance as WeaponItem);
        } else {
            WeaponItem equippedWeaponItem = masterInventory.EquippedWeaponItem;
            return (equippedWeaponItem != null && baseItem == equippedWeaponItem.BaseItem ? equippedWeaponItem : null);
        }
    }

    private bool CanUseWeaponsFromInventory() {
        return isPlayer;
    }

    private bool PerformsSuccessfulStruggleDefense(Actor attacker, out WeaponItem defenseWeapon, out WeaponItem offenseWeapon) {
        // Find ALL non-firearm weapons, check to see if we have another one
        // (don't use GetUsableWeaponItem, you get the best weaponItem in inventory)
        // Attacker shouldn't have the same one (or any at all if they're player, their equipment always gets dropped)
        WeaponItem taserWeaponItem;
        WeaponItem pepperSprayWeaponItem;

        BaseItem baseItem;
        BaseItemInstance baseItemInstance;

        GetInventoryItem("Taser_a_02", out baseItem, out baseItemInstance);
        taserWeaponItem = baseItemInstance as WeaponItem;
        // Taser_a_02 is preferred, with Taser_a_01 as the fallback.
        if (taserWeaponItem == null) {
            GetInventoryItem("Taser_a_01", out baseItem, out baseItemInstance);
            taserWeaponItem = baseItemInstance as WeaponItem;
        }

        GetInventoryItem("PepperSpray", out baseItem, out baseItemInstance);
        pepperSprayWeaponItem = baseItemInstance as WeaponItem;

        WeaponItem equippedWeaponItem = GetEquippedWeaponItem();
        // With a weapon equipped, only that equipped item can defend. Carried tasers or spray that
        // are not equipped are discarded. With nothing equipped, any carried one counts.
        if (equippedWeaponItem != null) {
            if (equippedWeaponItem != taserWeaponItem) {
                taserWeaponItem = null;
            }
            if (equippedWeaponItem != pepperSprayWeaponItem) {
                pepperSprayWeaponItem = null;
            }
        }

        Weapon.AnimationType equippedWeaponAnimationType = attacker.equippedWeapon != null ? attacker.equippedWeapon.GetAnimationType() : Weapon.AnimationType.NONE;
        BaseItemInstance toUse = null;

        bool success = false;
        // Pepper spray is preferred. The taser is tried only if spray is absent, empty or useless
        // against a blind-resistant attacker.
        if (pepperSprayWeaponItem != null && pepperSprayWeaponItem.CanFire()
            && !attacker.IsResistantToCombatEffectType(CombatEffect.EffectType.Blind)) {
            toUse = pepperSprayWeaponItem;
            success = true;
        }
        if (!success && taserWeaponItem != null && taserWeaponItem.CanFire()) {
            if (!attacker.IsResistantToCombatEffectType(CombatEffect.EffectType.Tase)) {
                success = true;
                toUse = taserWeaponItem;
            } else if (toUse == null && equippedWeaponAnimationType == Weapon.AnimationType.NONE) {
                toUse = taserWeaponItem;
                success = false;    // Tase will not succeed, but they are not just unarmed, maybe conditional animation later on, but would rather get some implemented right!
            }
        }
        defenseWeapon = toUse as WeaponItem;

        // The attacker's weapon is used only when the defense fails and the attacker holds
        // something that is not thrown.
        bool startWithOffenseWeapon = !success && equippedWeaponAnimationType != Weapon.AnimationType.Throw && equippedWeaponAnimationType != Weapon.AnimationType.NONE;
        offenseWeapon = startWithOffenseWeapon ? attacker.GetEquippedWeaponItem() : null;

        return success;
    }

    private void SetupGrappleInformation(Actor targetActor) {
        // Any grapple left from an earlier attempt is disposed before being replaced.
        if (grappleInfo != null) {
            grappleInfo.Dispose();
        }

        grappleInfo = new GrappleInfo(this, targetActor);

        WeaponItem captureeWeapon, captorWeapon;
        // Captor: this
        // Capturee: targetActor
        bool captorLosesStruggle = targetActor.PerformsSuccessfulStruggleDefense(this, out captureeWeapon, out captorWeapon);
        Actor winner = captorLosesStruggle ? targetActor : this;
        grappleInfo.SetWinner(winner);

        grappleInfo.Initiator.SetWeapon(captorWeapon);
        // Only the winning side fires, exactly one shot. The loser is given zero shots.
        grappleInfo.Initiator.ShotsToBeFired = captorLosesStruggle ? 0 : 1;
        grappleInfo.Initiator.NonWeaponAttackEffect = unarmedDamageType;

        grappleInfo.Defender.SetWeapon(captureeWeapon);
        grappleInfo.Defender.ShotsToBeFired = captorLosesStruggle ? 1 : 0;
        grappleInfo.Defender.NonWeaponAttackEffect = targetActor.unarmedDamageType;

        ForceReplan();

        // Both actors share one GrappleInfo instance. Both are forced to replan so each picks up
        // the grapple on its next plan.
        targetActor.grappleInfo = grappleInfo;
        targetActor.CancelAttacking();
        targetActor.ForceReplan();
    }

    /// <summary>1. Find the direction to satisfy the capturee. Evaluate a few directions and find one that is open.</summary>
    /// <summary>2. Find the place we've captured the capturee. Evaluate a few positions and find one that is open.</summary>
    /// <summary>3. Find a position for the capturer where the two actors are in harmony.</summary>
    private void SetupGrappleAlignmentInfo(GrappleInfo info) {
        Vector3 captorActorToTargetActor = info.DefenderActor.transform.position - transform.position;
        captorActorToTargetActor.y = 0f;

        // Flattened direction scaled to 2 units. That is the probe distance for every path and
        // capsule test below.
        Vector3 dirToDefenderActor = captorActorToTargetActor.normalized * 2f;

        Vector3 finalLerpForward, finalLerpPosition;

        // The capturee should naturally enter the capturer from the direct path if the automatic pathfinding is free in that line
        if (IsPathToPositionDirect(transform.position + dirToDefenderActor, transform.up)) {
            finalLerpForward = dirToDefenderActor;
            finalLerpPosition = transform.position;
        } else {
            Vector3 nonDirectPosition = Vector3.zero;   // Default

            // 1. Capturee's direction of approach. We want to position the captor so that the capturee can grab the captor in a manner that looks good.
            if (CheckForGrapplePartnerPositions(dirToDefenderActor, transform.position, numTestsPerDirection: 2, maxAngle: maxAngleToRotateCapturee, distance: 2f, openPosition: ref nonDirectPosition, partner: info.DefenderActor)) {
                // Found an almost direct approach direction
                finalLerpForward = (nonDirectPosition - transform.position);
                finalLerpPosition = transform.position;
            } else {
                // 2. Capturer's direction of approach. We need a position to position the capturer in, so the capturer should be as close to this point as it can.
                Vector3 captorAlignmentPosition;
                RaycastHit captorRaycastHit;
                if (Physics.CapsuleCast(info.DefenderActor.transform.position + Vector3.up * coverHeightEvaluationInterval,
                        info.DefenderActor.transform.position + Vector3.up * (initialColliderHeight - coverHeightEvaluationInterval),
                        GetCapsuleRadius(), dirToDefenderActor, out captorRaycastHit, 2f, RepubliqueCollision.GetActorStraightPathTestLayers(testNavblockers: true))) {
                    // Stops one defender capsule radius short of the hit point, so the captor is
                    // not placed inside the obstacle.
                    captorAlignmentPosition = captorRaycastHit.point - dirToDefenderActor.normalized * info.DefenderActor.GetCapsuleRadius();
                    captorAlignmentPosition.y = transform.position.y;
                } else {
                    captorAlignmentPosition = info.DefenderActor.transform.position + dirToDefenderActor;
                    captorAlignmentPosition.y = transform.position.y;
                }

                // Either capturer or capturee can be entering directly from the pathfinding path
                // (we iterate by who needs to change less)
                if (IsPathToPositionDirect(captorAlignmentPosition - dirToDefenderActor, transform.up)) {
                    finalLerpPosition = (captorAlignmentPosition - dirToDefenderActor);
                    finalLerpForward = dirToDefenderActor;
                } else {
                    finalLerpPosition = transform.position;
                    if (!info.DefenderActor.CheckForGrapplePartnerPositions(-dirToDefenderActor, captorAlignmentPosition, 3, maxAngleToRotateCapturer, 2f, ref finalLerpPosition, partner: this)) {
                        // If we expand max angle tests this would be less of a problem, especially if we tried other directions, but this is good enough
                        Debug.LogError("[Actor] We couldn't figure out where to put the actors who are grappling! This could shove them through walls!", this);
                    }

                    finalLerpForward = captorAlignmentPosition - finalLerpPosition;
                    finalLerpForward.y = 0f;
                }
            }
        }

        finalLerpForward.Normalize();

        // Caution this assumes a lot about the origin of the animation clips
        info.Initiator.LerpStart = new GrappleInfo.Alignment(transform.position, transform.forward);
        info.Initiator.LerpEnd = new GrappleInfo.Alignment(finalLerpPosition, finalLerpForward);

        info.Defender.LerpStart = new GrappleInfo.Alignment(info.DefenderActor.transform.position, info.DefenderActor.transform.forward);
        // The defender is placed ahead of the captor by the attach point's local z, facing back
        // toward it, so the pair stand face to face.
        info.Defender.LerpEnd = new GrappleInfo.Alignment(finalLerpPosition + finalLerpForward * pairedAnimationAttachPoint.localPosition.z, -finalLerpForward);
    }

    /// <param name="dirToPartner">The Vector from this actor in the direction of their grapple partner (doesn't need to be exact).</param>
    /// <param name="rotatePosition">We'll rotate by a few amounts around this point, to find an open position.</param>
    /// <param name="openPosition">The return value if we find an open path. We will look for open paths for this actor, and the partner.</param>
    private bool CheckForGrapplePartnerPositions(Vector3 dirToPartner, Vector3 rotatePosition, int numTestsPerDirection, float maxAngle, float distance, ref Vector3 openPosition, Actor partner) {
        bool foundLine = false;

        // Angles are tried alternately on both sides and grow outward. For maxAngle 60 and two
        // tests: +30, -30, +60, -60. Angle 0 is never tested. If numTestsPerDirection is 0 the
        // loop does not run, and the method returns false with openPosition unchanged.
        float deltaAngle = maxAngle / numTestsPerDirection;
        
        for (int i = 1; i < numTestsPerDirection + 1; ++i) {
            Vector3 testPosition = rotatePosition + (Quaternion.AngleAxis(i * deltaAngle, transform.up) * dirToPartner);
            // Both actors need a direct path to the same point, because both are lerped toward it.
            if (IsPathToPositionDirect(testPosition, transform.up) && partner.IsPathToPositionDirect(testPosition, partner.transform.up)) {
                openPosition = testPosition;
                foundLine = true;
                break;
            }

            testPosition = rotatePosition + (Quaternion.AngleAxis(-i * deltaAngle, transform.up) * dirToPartner);
            if (IsPathToPositionDirect(testPosition, transform.up) && partner.IsPathToPositionDirect(testPosition, partner.transform.up)) {
                openPosition = testPosition;
                foundLine = true;
                break;
            }
        }

        return foundLine;
    }

    public bool IsCaptureComplete() {
        // Remote capture sets captive, while close capture creates grapple info. Either counts as
        // done.
        return captive != null || StartedCaptureGrapple();
    }

    public bool IsCaptureValid() {
        if(IsUnconscious())
            return false;

        // With no target node there is nothing to invalidate the capture.
        if (targetAINode == null)
            return true;

        if (traversalStatus != TraversalStatus.COMPLETE || engagementStatus == EngagementStatus.WAITING) {
            Actor targetActor = targetAINode.GetComponent<Actor>();
            // Targets that are not Actors, or that were partially disabled for a vignette, keep
            // the capture valid. Otherwise it is valid only while the target is a threat.
            if (targetActor != null && !targetActor.WasPartiallyDisabledForVignette())
            {
                return IsTargetAThreat(targetActor);
            }
            else
                return true;
        }

        // Reached when not traversing and not waiting.
        return false;
    }

    private bool StartedCaptureGrapple() {
        return grappleInfo != null;
    }

    public void OnGrappleActivate() {
        CancelMovement();
        ClearDestinationMatch();
        coverStatus = CoverStatus.NotInCover;
        attackFromHiding.Clear();

        // Any pause requested by the partner is cleared before the paired animation starts.
        ClearRequestedPause(grappleInfo.GetOtherActor(this));

        if (isPlayer) {
            BioCamManager.Instance.FindHope();
            PlayDialog("Danger", important : true);
        } else if (this == grappleInfo.WinningActor) {
            MusicStingerManager.PlayHopeCapturedStinger();
        }

        GetInventory().EquipItem(grappleInfo.GetInfo(this).WeaponItem);
        SetActiveWeapon(equippedWeapon);
        UnholsterActiveWeapon(true);

        _forcedUnequipForSteal = false;

        // Only the initiator computes alignment and starts the paired animation, so this happens
        // once per pair.
        if (grappleInfo.InitiatorActor == this) {
            SetupGrappleAlignmentInfo(grappleInfo);
            SynchronizePairedAnimation(grappleInfo);
        }
    }

    public void GrappleExecute() {
        float normalizedTime;
        if (grappleInfo != null && IsPlayingAnimationTag(AnimHashes.sync, 0, out normalizedTime)) {
            GrappleExecute_CheckFiring(normalizedTime);

            if (GrappleExecute_IsTimeToApplyEffects(normalizedTime)) {
                ApplyGrappleWinLoseEffects(grappleInfo);
            }
        }
    }

    private bool GrappleExecute_IsTimeToApplyEffects(float normalizedTime) {
        // Effects apply at the earliest of three points: the pairedSync curve falling below 0.1,
        // the winner passing 95% of the sync clip, or the sync clip ending.
        if (animator.IsParameterControlledByCurve(AnimHashes.pairedSync) && animator.GetFloat(AnimHashes.pairedSync) < 0.1f) {
            return true;
        } else if (this == grappleInfo.WinningActor && normalizedTime > 0.95f) {
            // This is just a fallback for if updating a pairedSync curve fails
            // (defender winning has no effects, winner should have dealt the last move before this is set off)
            return true;
        } else if (IsEndingAnimationTag(AnimHashes.sync)) {
            return true;
        }

        return false;
    }

    private void GrappleExecute_CheckFiring(float normalizedTime) {
        GrappleInfo.Participant info = grappleInfo.GetInfo(this);

        if (info != null && info.Weapon != null && info.ShotsAlreadyFired < info.ShotsToBeFired && info.CheckFiring()) {
            int nextAlreadyFiredCount = info.ShotsAlreadyFired + 1;
            // Only the winner's final shot counts as the last bullet. That shot triggers the other
            // actor's hurt sound.
            bool isLastBullet = this == grappleInfo.WinningActor && nextAlreadyFiredCount == info.ShotsToBeFired;
            
            if (info.Weapon.CinematicFire(grappleInfo.GetOtherActor(this), isLastBullet, useAmmo : this == grappleInfo.WinningActor)) {    // true if they hear
                // The count only advances when CinematicFire returns true. Otherwise the same shot
                // is retried on a later frame.
                info.ShotsAlreadyFired = nextAlreadyFiredCount;

                if (isLastBullet) {
                    grappleInfo.GetOtherActor(this).PlayHurtSound(info.Weapon.EffectType);

                    if (isPlayer) {
                        MusicStingerManager.PlayCombatStinger();
                    }
                }
            }
        }
    }
}
