/*
 * Handles how an actor uses smart objects and points of interest: hiding spots, item containers
 * and air ducts, plus the animator helpers they share. Hiding runs as a state machine on
 * hidingSpotState. UseHidingSpotAction_Activate sets ABOUT_TO_ENTER, and its Execute moves to
 * ENTERING and then INSIDE as the entry animation starts and stops. ExitHidingSpot posts a leave
 * command. LeaveHidingSpotAction_Activate/Execute step through ABOUT_TO_LEAVE, LEAVING and
 * OUTSIDE, and Deactivate releases the spot. Item containers go through BeginUseItemContainer,
 * then UpdateUseItemContainer each frame until it returns true, then EndUseItemContainer, sharing
 * pickedUpItemsOnContainer, itemContainerAnimation and TimeUsingPoi. Every animation request
 * resolves an IInteractAnimId through interactionAnimations into playback data, which picks the
 * animator parameter to drive.
 */
using AI;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Actor : MonoBehaviour
{
    /// <summary>
    /// Succeeds only while engaging, when the object has an AINode holding a reservation for this
    /// actor, and the actor is within 1 unit of that reserved alignment node. In every other case
    /// it returns false.
    /// </summary>
    private bool BeginAlignmentToSmartObject_Validate(GameObject smartObject, out AlignmentNode alignment)
    {
        bool result;
        if (this.engagementStatus == Actor.EngagementStatus.ENGAGING)
        {
            AINode component = smartObject.GetComponent<AINode>();
            if (component != null)
            {
                // The reservation stays in alignment even when the distance test below fails, so a
                // false result can still come with a node.
                alignment = component.GetReservationBy(this);
                if (alignment != null)
                {
                    result = this.IsApproxAtPosition(alignment.transform.position, 1f);
                    return result;
                }
                result = false;
                return result;
            }
            else
            {
                result = false;
                alignment = null;
                return result;
            }
        }
        result = false;
        alignment = null;
        return result;
    }

    /// <summary>
    /// Plays the POI's dialog and counts one use in this actor's per-POI record. For an NPC at a
    /// hiding spot, it also tells the animator whether someone is inside. It then starts the POI's
    /// interaction animation.
    /// </summary>
    public void BeginPOIInteraction(PointOfInterest poi)
    {
        this.PlayDialog(poi);
        Actor.POI_Info pOI_Info;
        // Records are created on first use, so each POI gets exactly one POI_Info per actor, and
        // later calls reuse it.
        if (!this.pointsOfInterestInfos.TryGetValue(poi, out pOI_Info))
        {
            pOI_Info = new Actor.POI_Info(poi);
            this.pointsOfInterestInfos.Add(poi, pOI_Info);
        }
        pOI_Info.OnUse();
        if (!this.IsPlayer() && poi.IsHidingSpot)
        {
            // An occupied spot sets fugitiveFound to true and an empty one sets it to false, so
            // the search animation can branch on it.
            bool fugitiveFound = poi.ActorWithinHidingSpot != null;
            this.animator.SetBool(AnimHashes.fugitiveFound, fugitiveFound);
        }
        this.PlayInteractableAnimation(poi.GetAnimationId());
    }

    /// <summary>
    /// Passes the actor's animation progress to the POI so the object's own animation follows the
    /// actor's clip. When no curve drives poiState, the POI receives 0.
    /// </summary>
    public void UpdatePointOfInterestOnUse(PointOfInterest poi)
    {
        float timeInAnimation;
        if (this.animator.IsParameterControlledByCurve(AnimHashes.poiState))
        {
            timeInAnimation = this.animator.GetFloat(AnimHashes.poiState);
        }
        else
        {
            timeInAnimation = 0f;
        }
        poi.OnUse(timeInAnimation);
    }

    /// <summary>
    /// Returns true when alignment is finished or not needed: no target node, or no reservation for
    /// this actor. While the actor is not facing the reserved node's forward within
    /// smartObjectAlignmentAngle, it returns false. Once facing, it also waits until any
    /// destination match has expired.
    /// </summary>
    public bool UpdateSmartObjectAlignment()
    {
        bool result;
        if (this.targetAINode != null)
        {
            AlignmentNode reservationBy = this.targetAINode.GetReservationBy(this);
            if (reservationBy != null)
            {
                Vector3 forward = reservationBy.transform.forward;
                if (this.IsFacingHeading(forward, this.smartObjectAlignmentAngle))
                {
                    result = (this.destinationMatch == null || this.destinationMatch.IsExpired());
                    return result;
                }
                // The heading is requested only while hasRequestedHeading is false, so calling
                // this every frame during the turn does not re-issue it.
                if (!this.hasRequestedHeading)
                {
                    this.SetRequestedHeading(forward, true, this.smartObjectAlignmentAngle);
                    result = false;
                    return result;
                }
                result = false;
                return result;
            }
        }
        result = true;
        return result;
    }

    /// <summary>
    /// Deactivation reads targetAINode, so it runs before the engagement node is cleared. The smart
    /// object's work entry is then removed from the scheduler, if there is one.
    /// </summary>
    public void CompleteUseSmartObject(GameObject smartObject)
    {
        this.DeactivateEngagementNode(this.targetAINode);
        this.SetEngagementNode(null);
        if (this.workScheduler != null)
        {
            this.workScheduler.RemoveWork(smartObject, false);
        }
    }

    /// <summary>
    /// Restarts the POI cooldown. The next interval is a random float between the min and max,
    /// inclusive; for example, min 10 and max 30 give any value from 10 to 30.
    /// </summary>
    public void CompleteUsePOI()
    {
        this.timeSinceLastPoiUse = 0f;
        this.intervalBetweenPoiUses = UnityEngine.Random.Range(this.minTimeBetweenPoiUses, this.maxTimeBetweenPoiUses);
    }

    /// <summary>
    /// A threatening occupant gets a capture attempt whatever its hiding state, unlike
    /// EndInvestigateHidingSpot. Perception then forgets this spot if it was the remembered one.
    /// </summary>
    public void SuccessfullyInvestigatedHidingSpot(PointOfInterest poi)
    {
        if (poi.ActorWithinHidingSpot != null && this.IsTargetAThreat(poi.ActorWithinHidingSpot))
        {
            this.TryCaptureActorInHidingSpot(poi.ActorWithinHidingSpot);
        }
        if (this.currentPerception.hidingSpotWithTargetInside == poi)
        {
            this.currentPerception.hidingSpotWithTargetInside = null;
        }
    }

    /// <summary>
    /// Ending a search catches an occupant only when it is about to leave or already leaving. The
    /// remembered spot is forgotten when the spot is empty or its occupant is leaving or outside.
    /// It is kept while the occupant is still about to enter, entering or inside.
    /// </summary>
    public void EndInvestigateHidingSpot(PointOfInterest poi)
    {
        // An unconscious searcher changes nothing.
        if (!this.IsUnconscious())
        {
            if (poi.ActorWithinHidingSpot != null && this.IsTargetAThreat(poi.ActorWithinHidingSpot) && (poi.ActorWithinHidingSpot.hidingSpotState == Actor.HidingSpotState.ABOUT_TO_LEAVE || poi.ActorWithinHidingSpot.hidingSpotState == Actor.HidingSpotState.LEAVING))
            {
                this.TryCaptureActorInHidingSpot(poi.ActorWithinHidingSpot);
            }
            if (this.currentPerception.hidingSpotWithTargetInside == poi && (poi.ActorWithinHidingSpot == null || poi.ActorWithinHidingSpot.hidingSpotState == Actor.HidingSpotState.ABOUT_TO_LEAVE || poi.ActorWithinHidingSpot.hidingSpotState == Actor.HidingSpotState.LEAVING || poi.ActorWithinHidingSpot.hidingSpotState == Actor.HidingSpotState.OUTSIDE))
            {
                this.currentPerception.hidingSpotWithTargetInside = null;
            }
        }
    }

    /// <summary>
    /// The struggle check yields a weapon for the hidden actor. Null means the defense failed, so
    /// captor and captive are linked on both sides. Otherwise, if the target is still in any hiding
    /// phase, it strikes from hiding, this actor pauses, and its awareness of the target jumps to
    /// the maximum. A target with a weapon that is already OUTSIDE triggers nothing.
    /// </summary>
    private void TryCaptureActorInHidingSpot(Actor targetActor)
    {
        WeaponItem attackerWeaponToUse;
        WeaponItem weaponItem;
        targetActor.PerformsSuccessfulStruggleDefense(this, out attackerWeaponToUse, out weaponItem);
        if (attackerWeaponToUse == null)
        {
            this.SetCaptive(targetActor);
            targetActor.SetupCaptor(this);
        }
        else if (targetActor.IsInteractingWithHidingSpotForHiding())
        {
            targetActor.AttackFromHiding(this, attackerWeaponToUse);
            this.RequestPause(targetActor);
            this.awarenessMgr.SetTargetAwarenessRating(targetActor.gameObject, this.awarenessMgr.MaxRating);
        }
    }

    /// <summary>
    /// Stores the aggressor and weapon in attackFromHiding, which BeginAttacking consumes once. It
    /// then equips the item, switches to it and unholsters if automatic switching is allowed, and
    /// forces a replan so the planner can pick the attack.
    /// </summary>
    private void AttackFromHiding(Actor aggressor, WeaponItem defenderWeaponToUse)
    {
        this.attackFromHiding.targetActor = aggressor;
        this.attackFromHiding.weapon = defenderWeaponToUse.Weapon;
        this.attackFromHiding.active = true;
        this.GetInventory().EquipItem(defenderWeaponToUse);
        if (this.CanSwitchActiveWeaponAutomatically())
        {
            this.SetActiveWeapon(this.equippedWeapon);
            this.UnholsterActiveWeapon(true);
        }
        this.ForceReplan();
    }

    /// <summary>
    /// Resets both duct animator flags and the usage state. The duct is closed and its reference
    /// dropped only if one is set, so the method can be called with no duct in use.
    /// </summary>
    public void EndUseAirDuct()
    {
        this.animator.SetBool(AnimHashes.unscrewAirduct, false);
        this.animator.SetBool(AnimHashes.openAirduct, false);
        this._airDuctUsageState = AirDuct.AirDuctUsageState.NONE;
        if (this.currentAirDuct != null)
        {
            this.currentAirDuct.Open(false);
            this.currentAirDuct = null;
        }
    }

    /// <summary>
    /// Keeps POI user counts balanced: the previous POI loses one use and the new one gains one.
    /// For example, going from A to B calls A.ReleaseOneUse and then B.AddOneUse. Repeating the
    /// same POI changes nothing, and null only releases the current one.
    /// </summary>
    public void RequestPOIUse(PointOfInterest poi)
    {
        if (poi != this.usedPointOfInterest)
        {
            if (this.usedPointOfInterest != null)
            {
                this.usedPointOfInterest.ReleaseOneUse();
            }
            this.usedPointOfInterest = poi;
            if (this.usedPointOfInterest != null)
            {
                this.usedPointOfInterest.AddOneUse();
            }
        }
    }

    public void ClearPoiAnimationParameters(PointOfInterest poi)
    {
        if (poi != null)
        {
            this.ClearAnimationParameters(poi.GetAnimationId());
        }
    }

    /// <summary>
    /// Converts the legacy enum to an interaction id and reuses the id-based overload.
    /// </summary>
    public void ClearAnimationParameters(AnimHashes.AnimationType animationType)
    {
        this.ClearAnimationParameters(InteractAnimConverter.Convert(animationType));
    }

    /// <summary>
    /// Picks the engagement alignment nearest to positionReference on the horizontal plane. It then
    /// takes the signed angle, about the alcove's up axis, between the alcove-to-alignment offset
    /// and the alcove's forward. A positive angle gives RIGHT, and zero or negative gives LEFT.
    /// NONE comes back when there is no AINode or no alignments.
    /// </summary>
    private Facing DefineAlcoveSideFromPosition(PointOfInterest alcovePOI, Vector3 positionReference, out AlignmentNode alignmentSelected)
    {
        Facing result;
        AINode component = alcovePOI.GetComponent<AINode>();
        if (component != null)
        {
            // Starting at infinity accepts the first alignment. Because the comparison is strict,
            // the earlier alignment wins a tie. For example, squared distances 4, 1 and 1 select
            // the second alignment.
            float closestSqrDist = float.PositiveInfinity;
            List<AlignmentNode> engagementAlignments = component.GetEngagementAlignments();
            alignmentSelected = null;
            int count = engagementAlignments.Count;
            for (int i = 0; i < count; i++)
            {
                float sqrDist = MathAux.SqrMagnitudeIgnoreY(positionReference, engagementAlignments[i].transform.position);
                if (sqrDist < closestSqrDist)
                {
                    alignmentSelected = engagementAlignments[i];
                    closestSqrDist = sqrDist;
                }
            }
            // alignmentSelected is still null here only when the alignment list was empty.
            if (alignmentSelected != null)
            {
                Vector3 from = alignmentSelected.transform.position - alcovePOI.transform.position;
                float f = MathAux.AngleSignedInDegrees(from, alcovePOI.transform.forward, alcovePOI.transform.up);
                if (f > 0f)
                {
                    result = Facing.RIGHT;
                    return result;
                }
                result = Facing.LEFT;
                return result;
            }
            else
            {
                result = Facing.NONE;
            }
        }
        else
        {
            result = Facing.NONE;
            alignmentSelected = null;
        }
        return result;
    }

    /// <summary>
    /// Every phase other than OUTSIDE counts, including the entering and leaving animations.
    /// </summary>
    public bool IsInteractingWithHidingSpotForHiding()
    {
        return this.hidingSpotState != Actor.HidingSpotState.OUTSIDE;
    }

    /// <summary>
    /// True only when the target is the current perceived target, is an Actor in some hiding phase,
    /// and is in the same spot that perception remembers.
    /// </summary>
    public bool IsAwareOfTargetHidingLocation(GameObject target)
    {
        bool result = false;
        if (target != null && this.currentPerception.target == target)
        {
            Actor component = target.GetComponent<Actor>();
            if (component != null && component.IsInteractingWithHidingSpotForHiding() && this.currentPerception.hidingSpotWithTargetInside == component.CurrentHidingSpot)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Starts entering a hiding spot. It plays the entry animation, records the stat and, for
    /// alcoves, sets the side from where the actor stands. It then claims the spot, clears any
    /// heading request, optionally aligns the root, turns hull collision off, drops the engagement
    /// node and may play an entry line.
    /// </summary>
    public void UseHidingSpotAction_Activate(PointOfInterest hidingPOI)
    {
        IAnimationPlaybackData playbackData = this.GetPlaybackData(hidingPOI.GetAnimationId());
        this.PlayAnimation(playbackData);
        ProgressionMgr.StatTracker.CurrentEpisode.OnUseHidingSpot(hidingPOI.GetLegacyAnimType());
        AlignmentNode alignment;
        if (hidingPOI.GetAnimationId().Hash == InteractAnimConverter.Convert(AnimHashes.AnimationType.Alcove).Hash)
        {
            Facing alcoveSide = this.DefineAlcoveSideFromPosition(hidingPOI, base.transform.position, out alignment);
            this.animator.SetInteger(AnimHashes.alcoveSide, (int)alcoveSide);
        }
        else
        {
            AINode component = hidingPOI.GetComponent<AINode>();
            if (component != null)
            {
                alignment = this.SelectAlignment(component.GetEngagementAlignments(), false, true);
            }
            else
            {
                alignment = null;
            }
        }
        // The spot records its occupant already at ABOUT_TO_ENTER, so searchers and
        // IsAwareOfTargetHidingLocation treat the actor as hiding before the animation begins.
        this.hidingSpotState = Actor.HidingSpotState.ABOUT_TO_ENTER;
        this.currentHidingSpot = hidingPOI;
        this.currentHidingSpot.ActorWithinHidingSpot = this;
        this.ClearRequestedHeading();
        if (playbackData.ConfirmationType == AnimConfirmationType.Tag)
        {
            // Root matching is only used when the animation is confirmed by tag. The mask weights
            // X and Z position fully and rotation fully, leaving height to the animation.
            this.StartMatchTarget(playbackData.TagHash, hidingPOI.MatchTargetForHidingSpot.position, hidingPOI.MatchTargetForHidingSpot.rotation, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1f, 0f, 1f), 1f), 0.4f, 0.74f);
        }
        // Hull collision stays off until LeaveHidingSpotAction_Deactivate turns it back on at
        // OUTSIDE.
        this.EnableHullCollision(false);
        this.SetEngagementNode(null);
        // Speaks only when the perceived threat is below POTENTIAL_DANGER. A spot type with a cue
        // falls back to the generic line if the sheet lacks that cue. A type without a cue stays
        // silent.
        if (this.currentPerception.perceivedThreatLevel < Actor.PerceivedSafetyLevel.POTENTIAL_DANGER)
        {
            string nameCue;
            bool cueForEnteringHidingSpot = HopeDialogIds.GetCueForEnteringHidingSpot(hidingPOI.HidingSpotType, out nameCue);
            if (cueForEnteringHidingSpot)
            {
                if (DialogManager.DoesCueExist(this.GetWildDialogSheet(), nameCue))
                {
                    this.PlayDialog(nameCue);
                }
                else
                {
                    this.PlayDialog("HidingSpot_Enter_Generic");
                }
            }
        }
    }

    /// <summary>
    /// Per-frame step of entering. ABOUT_TO_ENTER becomes ENTERING once the spot's animation is
    /// playing with currentOnly set, and ENTERING becomes INSIDE once it no longer is. Only at
    /// INSIDE are the crouch flag and changing room updated.
    /// </summary>
    public void UseHidingSpotAction_Execute(PointOfInterest hidingPOI)
    {
        if (this.hidingSpotState == Actor.HidingSpotState.ABOUT_TO_ENTER)
        {
            if (this.IsPlayingAnimation(hidingPOI.GetAnimationId(), true))
            {
                this.hidingSpotState = Actor.HidingSpotState.ENTERING;
            }
        }
        else if (this.hidingSpotState == Actor.HidingSpotState.ENTERING && !this.IsPlayingAnimation(hidingPOI.GetAnimationId(), true))
        {
            this.hidingSpotState = Actor.HidingSpotState.INSIDE;
            // The &= keeps gamepad crouch only if it was already on and the spot is a Plant. Every
            // other spot type clears it, and nothing here turns it on.
            this.isGamepadCrouched &= (hidingPOI.GetAnimationId().Hash == InteractAnimConverter.Convert(AnimHashes.AnimationType.Plant).Hash);
            ChangingRoom component = this.currentHidingSpot.GetComponent<ChangingRoom>();
            if (component != null)
            {
                component.EnterRoom(this);
            }
        }
    }

    /// <summary>
    /// Looks for the tag on the current state first, then on the state being transitioned to, and
    /// outputs that state's normalized time. When neither matches, n is -1 and the method returns
    /// false.
    /// </summary>
    private static bool TryGetStateNormalizedTimeByTag(Animator animator, int stateHash, int layer, out float n)
    {
        if (animator.GetCurrentAnimatorStateInfo(layer).tagHash == stateHash)
        {
            n = animator.GetCurrentAnimatorStateInfo(layer).normalizedTime;
        }
        else if (animator.GetNextAnimatorStateInfo(layer).tagHash == stateHash)
        {
            n = animator.GetNextAnimatorStateInfo(layer).normalizedTime;
        }
        else
        {
            n = -1f;
        }
        // A matching state at normalized time 0 still counts as found because the test is >= 0.
        return n >= 0f;
    }

    public void UseHidingSpotAction_Deactivate(PointOfInterest hidingPOI)
    {
        this.ClearMatchTargetStarter();
    }

    /// <summary>
    /// Does not change hidingSpotState directly. It posts an OutOfHidingSpot world-state command so
    /// the planner runs the leave action, and it does so only when the actor is fully INSIDE.
    /// </summary>
    public void ExitHidingSpot()
    {
        if (this.hidingSpotState == Actor.HidingSpotState.INSIDE)
        {
            AI.WorldStateCommand leaveCommand = new AI.WorldStateCommand
            {
                propertyKey = AI.PROPERTY_KEY.OutOfHidingSpot,
                gameObject = null
            };
            this.inputInformation.WorldStateCommand = leaveCommand;
        }
    }

    /// <summary>
    /// Runs once per stay: the guard skips actors with no spot or already leaving or outside. It
    /// exits any changing room and clears the entry animation parameters so the animator can leave
    /// the hiding pose. It then chooses the exit side or alignment and starts root matching toward
    /// it.
    /// </summary>
    public void LeaveHidingSpotAction_Activate()
    {
        if (this.currentHidingSpot != null && this.hidingSpotState != Actor.HidingSpotState.ABOUT_TO_LEAVE && this.hidingSpotState != Actor.HidingSpotState.LEAVING && this.hidingSpotState != Actor.HidingSpotState.OUTSIDE)
        {
            this.hidingSpotState = Actor.HidingSpotState.ABOUT_TO_LEAVE;
            ChangingRoom component = this.currentHidingSpot.GetComponent<ChangingRoom>();
            if (component != null)
            {
                component.ExitRoom(this);
            }
            IInteractAnimId animationId = this.currentHidingSpot.GetAnimationId();
            this.ClearAnimationParameters(animationId);
            AlignmentNode alignmentNode;
            if (animationId.Hash == InteractAnimConverter.Convert(AnimHashes.AnimationType.Alcove).Hash)
            {
                Facing alcoveSide;
                if (this.captor != null)
                {
                    // While being captured, the alcove exit side is chosen toward the captor.
                    // Otherwise it is chosen toward the last click command point.
                    alcoveSide = this.DefineAlcoveSideFromPosition(this.currentHidingSpot, this.captor.transform.position, out alignmentNode);
                }
                else
                {
                    alcoveSide = this.DefineAlcoveSideFromPosition(this.currentHidingSpot, this.inputInformation.ClickCommand.point, out alignmentNode);
                }
                this.animator.SetInteger(AnimHashes.alcoveSide, (int)alcoveSide);
            }
            else
            {
                AINode component2 = this.currentHidingSpot.GetComponent<AINode>();
                if (component2 != null)
                {
                    alignmentNode = this.SelectAlignment(component2.GetEngagementAlignments(), false, true);
                }
                else
                {
                    alignmentNode = null;
                }
            }
            if (alignmentNode != null)
            {
                this.ClearMatchTargetStarter();
                if (animationId.Hash != InteractAnimConverter.Convert(AnimHashes.AnimationType.Plant).Hash)
                {
                    // Plant spots skip exit matching. Here rotation weight is 0, so only the
                    // horizontal position is pulled toward the node, unlike entry, which also
                    // matches rotation.
                    this.StartMatchTarget(AnimHashes.exitHidingSpot, alignmentNode.transform.position, alignmentNode.transform.rotation, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1f, 0f, 1f), 0f), 0.35f, 0.89f);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the entry step on the exitHidingSpot tag on layer 0: ABOUT_TO_LEAVE becomes LEAVING
    /// once the tag plays, and LEAVING becomes OUTSIDE once it stops. The POI is updated every call
    /// so the spot animates along with the actor.
    /// </summary>
    public void LeaveHidingSpotAction_Execute()
    {
        if (this.hidingSpotState == Actor.HidingSpotState.ABOUT_TO_LEAVE)
        {
            if (this.IsPlayingAnimationTag(AnimHashes.exitHidingSpot, 0, true))
            {
                this.hidingSpotState = Actor.HidingSpotState.LEAVING;
            }
        }
        else if (this.hidingSpotState == Actor.HidingSpotState.LEAVING && !this.IsPlayingAnimationTag(AnimHashes.exitHidingSpot, 0, true))
        {
            this.hidingSpotState = Actor.HidingSpotState.OUTSIDE;
        }
        if (this.currentHidingSpot != null)
        {
            this.UpdatePointOfInterestOnUse(this.currentHidingSpot);
        }
    }

    /// <summary>
    /// Cleans up only once OUTSIDE is reached. A leave that stops earlier keeps the spot claimed
    /// and hull collision off.
    /// </summary>
    public void LeaveHidingSpotAction_Deactivate()
    {
        if (this.hidingSpotState == Actor.HidingSpotState.OUTSIDE)
        {
            AnimHashes.AnimationType legacyAnimType = this.currentHidingSpot.GetLegacyAnimType();
            // Outside gamepad mode and for spots other than Plant, the actor is snapped to the
            // nearest alignment point, projected onto the floor and raised by 0.01.
            if (legacyAnimType != AnimHashes.AnimationType.Plant && !InGameOptions.Instance.GamepadMode)
            {
                AINode component = this.currentHidingSpot.GetComponent<AINode>();
                if (component != null)
                {
                    Vector3 closestAlignmentPositionUsingDirectDistance = component.GetClosestAlignmentPositionUsingDirectDistance(base.transform.position);
                    if (AlignmentNode.GetPointOnFloor(closestAlignmentPositionUsingDirectDistance, out closestAlignmentPositionUsingDirectDistance))
                    {
                        closestAlignmentPositionUsingDirectDistance += Vector3.up * 0.01f;
                        // The snap happens only beyond a squared distance of 0.2, about 0.45
                        // units. For example, 0.5 away gives 0.25 and teleports, while 0.4 away
                        // gives 0.16 and does not.
                        if (Vector3.SqrMagnitude(closestAlignmentPositionUsingDirectDistance - base.transform.position) > 0.2f)
                        {
                            this.Teleport(closestAlignmentPositionUsingDirectDistance, false);
                        }
                    }
                }
            }
            this.EnableHullCollision(true);
            this.ClearMatchTargetStarter();
            // Makes the spot this actor's used POI, releasing any previous one, before the
            // occupant link and reference are cleared.
            this.RequestPOIUse(this.currentHidingSpot);
            this.currentHidingSpot.ActorWithinHidingSpot = null;
            this.currentHidingSpot = null;
        }
    }

    /// <summary>
    /// Picks a refusal line from the object type and the failed restriction. Item containers: a
    /// hack gets its own line; a missing item gets an item-specific cue with a generic fallback, or
    /// silence if failedData is not a BaseItem; three other reasons get the generic line; any
    /// remaining value stays silent. Air ducts: a missing screwdriver gets its own line, and
    /// anything else gets the generic vent line. Other objects stay silent.
    /// </summary>
    public void PlayDialogForCantUseSmartObject(GameObject smartObject, UsageRestrictions.ESatisfaction satisfaction, object failedData)
    {
        if (smartObject.GetComponent<ItemContainer>() != null)
        {
            switch (satisfaction)
            {
                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACK:
                    this.PlayDialog("ItemBox_Locked_Hack");
                    break;
                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_ITEM:
                    {
                        BaseItem baseItem = failedData as BaseItem;
                        if (baseItem != null)
                        {
                            string cueForItemBoxLockedBy = ItemCueMapping.GetCueForItemBoxLockedBy(baseItem);
                            if (DialogManager.DoesCueExist(this.GetWildDialogSheet(), cueForItemBoxLockedBy))
                            {
                                this.PlayDialog(cueForItemBoxLockedBy);
                            }
                            else
                            {
                                this.PlayDialog("ItemBox_Locked_Generic");
                            }
                        }
                        break;
                    }
                case UsageRestrictions.ESatisfaction.NOT_SATISFIED:
                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_PIN:
                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACKERLEVEL:
                    this.PlayDialog("ItemBox_Locked_Generic");
                    break;
            }
        }
        else if (smartObject.GetComponent<AirDuct>() != null)
        {
            if (satisfaction == UsageRestrictions.ESatisfaction.NOT_SATISFIED_ITEM)
            {
                BaseItem baseItem2 = failedData as BaseItem;
                // Matches the item ID with an exact, case-sensitive ordinal comparison.
                if (baseItem2 != null && string.Equals(baseItem2.ID, "ScrewDriver", StringComparison.Ordinal))
                {
                    this.PlayDialog("CantOpenDoor_Screwdriver");
                }
                else
                {
                    this.PlayDialog("Vent_Locked_Generic");
                }
            }
            else
            {
                this.PlayDialog("Vent_Locked_Generic");
            }
        }
    }

    /// <summary>
    /// Unlocks a locked container with this actor as the unlocker. It then sets
    /// _unlockedItemContainer, which UpdateUseItemContainer requires before doing anything, and
    /// starts the opening animation.
    /// </summary>
    public void BeginUseItemContainer(PointOfInterest itemContainerPOI)
    {
        bool flag;
        ItemContainer itemContainer = itemContainerPOI.ItemContainer;
        flag = true;
        if (itemContainer.IsLocked)
        {
            itemContainer.Unlock(this);
        }
        if (flag)
        {
            this._unlockedItemContainer = true;
            this.BeginOpenItemContainer(itemContainerPOI);
        }
    }

    /// <summary>
    /// Resets the pickup flag and chooses the container animation. For an Int parameter, 1 means
    /// the container has items and 2 means it is empty, and the animation is kept either way. Other
    /// play types play and are kept only when items exist. A null itemContainerAnimation sends
    /// UpdateUseItemContainer down its timed path.
    /// </summary>
    private void BeginOpenItemContainer(PointOfInterest itemContainerPOI)
    {
        this.pickedUpItemsOnContainer = false;
        IAnimationPlaybackData playbackData = this.GetPlaybackData(itemContainerPOI.GetAnimationId());
        if (playbackData != null)
        {
            bool hasItems = itemContainerPOI.ItemContainer.GetItemCount() > 0;
            if (playbackData.PlayType == AnimParameterType.Int)
            {
                int containerState = hasItems ? 1 : 2;
                this.animator.SetInteger(playbackData.ParameterHash, containerState);
                this.itemContainerAnimation = playbackData;
            }
            else if (hasItems)
            {
                this.PlayAnimation(playbackData);
                this.itemContainerAnimation = playbackData;
            }
            else
            {
                this.itemContainerAnimation = null;
            }
        }
        else
        {
            this.itemContainerAnimation = null;
        }
    }

    /// <summary>
    /// Returns true when use is finished. Without the unlock flag, it returns false on every call.
    /// Items are picked up once the animator's pickedUpItem curve exceeds 0.25. With a container
    /// animation, use ends when that animation is ending. Otherwise a timed sequence on
    /// TimeUsingPoi runs instead.
    /// </summary>
    public bool UpdateUseItemContainer(PointOfInterest itemContainerPOI)
    {
        bool result;
        if (!this._unlockedItemContainer)
        {
            result = false;
        }
        else
        {
            if (!this.pickedUpItemsOnContainer)
            {
                float pickedUpItem = this.animator.GetFloat(AnimHashes.pickedUpItem);
                if (pickedUpItem > 0.25f)
                {
                    this.PickUpItemsFromContainer(itemContainerPOI);
                }
            }
            if (this.itemContainerAnimation != null)
            {
                this.UpdatePointOfInterestOnUse(itemContainerPOI);
                result = this.IsEndingAnimation(this.itemContainerAnimation, 0);
            }
            else
            {
                // The timed path runs while items remain or were already taken. For example, at
                // 0.5s the POI gets 1; at 1.0s items are picked up and the POI gets 0; from 1.33s
                // it gets -1; use ends once the time passes 2s.
                if (this.pickedUpItemsOnContainer || itemContainerPOI.ItemContainer.GetItemCount() > 0)
                {
                    if (this.TimeUsingPoi < 0.6666667f)
                    {
                        itemContainerPOI.OnUse(1f);
                    }
                    else if (this.TimeUsingPoi < 1.3333334f)
                    {
                        if (!this.pickedUpItemsOnContainer)
                        {
                            this.PickUpItemsFromContainer(itemContainerPOI);
                        }
                        itemContainerPOI.OnUse(0f);
                    }
                    else
                    {
                        itemContainerPOI.OnUse(-1f);
                    }
                    result = (this.TimeUsingPoi > 2f);
                }
                else
                {
                    // The empty line plays here and the flag is set, so PickUpItemsFromContainer
                    // does not play a second empty line.
                    this.PlayDialog("ItemBox_Empty");
                    result = true;
                    this.pickedUpItemsOnContainer = true;
                }
            }
            // The timer advances after the checks, so each call evaluates the time reached before
            // this frame.
            this.TimeUsingPoi += Time.deltaTime;
            // A finish without any pickup picks up now, so completing use does not leave the
            // container's items behind.
            if (result && !this.pickedUpItemsOnContainer)
            {
                this.PickUpItemsFromContainer(itemContainerPOI);
            }
        }
        return result;
    }

    private void PickUpItemsFromContainer(PointOfInterest itemContainerPOI)
    {
        // The flag is set before the null check, so this runs at most once per opening even when
        // the POI has no container.
        this.pickedUpItemsOnContainer = true;
        if (itemContainerPOI.ItemContainer != null)
        {
            if (itemContainerPOI.ItemContainer.GetItemCount() > 0)
            {
                itemContainerPOI.ItemContainer.PickUpItemsInside(this);
            }
            else
            {
                this.PlayDialog("ItemBox_Empty");
            }
        }
    }

    /// <summary>
    /// Returns the POI to its -1 state, turns the bolt cutter flag off and clears the container
    /// animation's parameters. With a null animation, there is nothing to clear.
    /// </summary>
    public void EndUseItemContainer(PointOfInterest itemContainerPOI)
    {
        itemContainerPOI.OnUse(-1f);
        this.animator.SetBool(AnimHashes.unlockBoltCutters, false);
        this.ClearAnimationParameters(this.itemContainerAnimation);
        this.itemContainerAnimation = null;
    }

    public void PlayInteractableAnimation(IInteractAnimId id)
    {
        IAnimationPlaybackData playbackData = this.GetPlaybackData(id);
        this.PlayAnimation(playbackData);
    }

    /// <summary>
    /// Drives the animator according to the playback type. Bool is set true, Int is set to its
    /// value, Trigger fires, and any other type plays the state directly by name hash. Null
    /// playback does nothing.
    /// </summary>
    public void PlayAnimation(IAnimationPlaybackData playback)
    {
        if (playback != null)
        {
            if (playback.PlayType == AnimParameterType.Bool)
            {
                this.animator.SetBool(playback.ParameterHash, true);
            }
            else if (playback.PlayType == AnimParameterType.Int)
            {
                this.animator.SetInteger(playback.ParameterHash, playback.ParamIntValue);
            }
            else if (playback.PlayType == AnimParameterType.Trigger)
            {
                this.animator.SetTrigger(playback.ParameterHash);
            }
            else if (playback.CrossfadeTime > 0f)
            {
                // CrossFade takes a fraction of the current layer-0 state, so seconds are divided
                // by its length. For example, 0.25s over a 2s state gives 0.125. A zero-length
                // state gives infinity and falls back to Play.
                float crossfadeFraction = playback.CrossfadeTime / this.animator.GetCurrentAnimatorStateInfo(0).length;
                if (!float.IsInfinity(crossfadeFraction))
                {
                    this.animator.CrossFade(playback.NameHash, crossfadeFraction, 0, 0f);
                }
                else
                {
                    this.animator.Play(playback.NameHash);
                }
            }
            else
            {
                this.animator.Play(playback.NameHash);
            }
        }
    }

    public void ClearAnimationParameters(IInteractAnimId id)
    {
        IAnimationPlaybackData playbackData = this.GetPlaybackData(id);
        this.ClearAnimationParameters(playbackData);
    }

    /// <summary>
    /// Resets Bool to false and Int to 0. Triggers and direct state plays have no parameter to
    /// reset.
    /// </summary>
    public void ClearAnimationParameters(IAnimationPlaybackData playback)
    {
        if (playback != null)
        {
            if (playback.PlayType == AnimParameterType.Bool)
            {
                this.animator.SetBool(playback.ParameterHash, false);
            }
            else if (playback.PlayType == AnimParameterType.Int)
            {
                this.animator.SetInteger(playback.ParameterHash, 0);
            }
        }
    }

    public void PlayInteractableAnimation(AnimHashes.AnimationType animType)
    {
        IInteractAnimId id = InteractAnimConverter.Convert(animType);
        IAnimationPlaybackData playbackData = this.GetPlaybackData(id);
        this.PlayAnimation(playbackData);
    }

    /// <summary>
    /// The result can be null, which PlayAnimation, ClearAnimationParameters and HasAnimation
    /// handle.
    /// </summary>
    public IAnimationPlaybackData GetPlaybackData(IInteractAnimId id)
    {
        return this.interactionAnimations.GetAnimation(id);
    }

    public bool IsPlayingAnimation(IInteractAnimId id, bool currentOnly = false)
    {
        return this.IsPlayingAnimation(this.GetPlaybackData(id), 0, currentOnly);
    }

    public bool IsPlayingAnimation(IInteractAnimId id, int layer, bool currentOnly = false)
    {
        return this.IsPlayingAnimation(this.GetPlaybackData(id), layer, currentOnly);
    }

    public bool IsPlayingAnimation(IInteractAnimId id, int layer, out float n, bool currentOnly = false)
    {
        return this.IsPlayingAnimation(this.GetPlaybackData(id), layer, out n, currentOnly);
    }

    public bool IsPlayingAnimation(IAnimationPlaybackData anim, bool currentOnly = false)
    {
        return this.IsPlayingAnimation(anim, 0, out _, currentOnly);
    }

    public bool IsPlayingAnimation(IAnimationPlaybackData anim, int layer, bool currentOnly = false)
    {
        return this.IsPlayingAnimation(anim, layer, out _, currentOnly);
    }

    /// <summary>
    /// anim is dereferenced without a null check, so the id-based overloads need playback data for
    /// their id. Tag-confirmed animations are matched by tag hash, and others by state name hash.
    /// </summary>
    public bool IsPlayingAnimation(IAnimationPlaybackData anim, int layer, out float n, bool currentOnly = false)
    {
        bool result;
        if (anim.ConfirmationType == AnimConfirmationType.Tag)
        {
            result = this.IsPlayingAnimationTag(anim.TagHash, layer, out n, currentOnly);
        }
        else
        {
            result = this.IsPlayingAnimationName(anim.NameHash, layer, out n, currentOnly);
        }
        return result;
    }

    public bool IsEndingAnimation(IInteractAnimId id, int layer = 0)
    {
        return this.IsEndingAnimation(this.GetPlaybackData(id), layer);
    }

    /// <summary>
    /// Same tag-or-name dispatch as IsPlayingAnimation, and the same need for non-null playback
    /// data.
    /// </summary>
    public bool IsEndingAnimation(IAnimationPlaybackData anim, int layer = 0)
    {
        bool result;
        if (anim.ConfirmationType == AnimConfirmationType.Tag)
        {
            result = this.IsEndingAnimationTag(anim.TagHash, layer);
        }
        else
        {
            result = this.IsEndingAnimationName(anim.NameHash, layer);
        }
        return result;
    }

    public bool HasAnimation(IInteractAnimId id)
    {
        return this.GetPlaybackData(id) != null;
    }

    /// <summary>
    /// Turns the hull collider and, if the actor has one, its TouchBlob on or off together.
    /// </summary>
    public void EnableHullCollision(bool enable)
    {
        this.colliderData.Enabled = enable;
        TouchBlob component = base.GetComponent<TouchBlob>();
        if (component != null)
        {
            component.ActivateTouchBlob(enable);
        }
    }

    public bool IsHullCollisionEnabled()
    {
        return this.colliderData.GetCollider().enabled;
    }

    /// <summary>
    /// Drops the engagement node unless the new plan still refers to it. Players then reset command
    /// urgency, but only when the goal changed, no command was received and KeepRunFlag is off;
    /// they return before the radio reset. NPCs reset their radio-call perception.
    /// </summary>
    public void OnReplan(List<PlanStep> newPlan, bool sameGoal)
    {
        if (this.targetAINode != null)
        {
            bool dropEngagementNode = true;
            // The engagement node is kept only if some step of the new plan still refers to its
            // object, through AtTargetPosition while engaging or through TargetFollowed or Struggle.
            // When AtTargetPosition is present and points elsewhere, the other two are not checked
            // for that step.
            for (int i = 0; i < newPlan.Count; i++)
            {
                PlanStep planStep = newPlan[i];
                WorldState worldState = planStep.worldState;
                if (worldState != null)
                {
                    WorldStateProperty worldStateProperty = worldState.GetWorldStateProperty(PROPERTY_KEY.AtTargetPosition);
                    if (worldStateProperty != null)
                    {
                        if (!(this.targetAINode == null) && this.engagementStatus == Actor.EngagementStatus.ENGAGING && worldStateProperty.contextualData == this.targetAINode.gameObject)
                        {
                            dropEngagementNode = false;
                        }
                    }
                    else if (this.targetAINode != null)
                    {
                        worldStateProperty = worldState.GetWorldStateProperty(PROPERTY_KEY.TargetFollowed);
                        if (worldStateProperty != null && worldStateProperty.contextualData == this.targetAINode.gameObject)
                        {
                            dropEngagementNode = false;
                        }
                        else
                        {
                            worldStateProperty = worldState.GetWorldStateProperty(PROPERTY_KEY.Struggle);
                            if (worldStateProperty != null && worldStateProperty.contextualData == this.targetAINode.gameObject)
                            {
                                dropEngagementNode = false;
                            }
                        }
                    }
                }
            }
            if (dropEngagementNode)
            {
                this.SetEngagementNode(null);
            }
        }
        if (this.isPlayer)
        {
            if (!sameGoal && !this.ReceivedCommand() && !this.KeepRunFlag)
            {
                this.ResetPlayerCommandUrgency();
            }
            return;
        }
        this.ResetRadioCallPerception();
    }

    /// <summary>
    /// True means the actor must close in first. That is the result when there is no target, no
    /// equipped weapon or no Actor on the target. Melee needs a squared reach of 1.44 (1.2 units),
    /// or 1.69 (1.3 units) when entering or in cover. Spray uses the weapon's squared range. Every
    /// other weapon type attacks from where the actor stands.
    /// </summary>
    public bool ShouldPursueBeforeAttacking(GameObject target)
    {
        bool result;
        if (target != null)
        {
            Weapon weapon = this.equippedWeapon;
            if (weapon != null)
            {
                Actor component = target.GetComponent<Actor>();
                if (component != null)
                {
                    switch (weapon.GetAnimationType())
                    {
                        case Weapon.AnimationType.Melee:
                            {
                                float meleeRangeSqr = (!this.EnteringOrInCover()) ? 1.44f : 1.6899998f;
                                result = !this.CheckInPositionToDoMeleeAttack(component, meleeRangeSqr);
                                break;
                            }
                        case Weapon.AnimationType.Spray:
                            result = !this.CheckInPositionToSprayAttack(component, weapon.RangeSqr);
                            break;
                        default:
                            result = false;
                            break;
                    }
                    return result;
                }
                result = true;
                return result;
            }
            result = true;
            return result;
        }
        result = true;
        return result;
    }

    public GameObject GetAttackTarget()
    {
        // Only attackInfo is null-checked, so attackInfo.TargetActor must be set once attackInfo
        // exists.
        return (this.attackInfo == null) ? null : this.attackInfo.TargetActor.gameObject;
    }

    /// <summary>
    /// Uses the weapon stored by AttackFromHiding once and clears that record, otherwise the
    /// equipped weapon. With no weapon, it only sets NO_WEAPON. attackInfo is reused after Clear
    /// and must target an Actor, because its visionReference is read next. The attack starts here
    /// only when the actor is already in position.
    /// </summary>
    public void BeginAttacking(GameObject target, bool alreadyInPosition)
    {
        Weapon weapon;
        if (this.attackFromHiding.active)
        {
            weapon = this.attackFromHiding.weapon;
            this.attackFromHiding.Clear();
        }
        else
        {
            weapon = this.equippedWeapon;
        }
        if (weapon == null)
        {
            this.attackingStatus = AttackingStatus.NO_WEAPON;
            return;
        }
        if (this.attackInfo == null)
        {
            this.attackInfo = new Character.AttackInfo();
        }
        else
        {
            this.attackInfo.Clear();
        }
        this.attackInfo.TargetActor = target.GetComponent<Actor>();
        this.SetActiveWeapon(weapon);
        if (this.isPlayer && this.traversalStatus == TraversalStatus.TRAVERSING)
        {
            this.PlayDialog("Attack", true);
        }
        this.minimumPerceivedSafetyLevel = Actor.PerceivedSafetyLevel.POTENTIAL_DANGER;
        this.LookAt(this.attackInfo.TargetActor.visionReference.gameObject, true);
        if (alreadyInPosition)
        {
            if (this.activeWeapon.GetAnimationType() != Weapon.AnimationType.Throw)
            {
                this.StartToAttack();
            }
            else
            {
                // Throws from cover work out a grenade rotation target and cover facing from the
                // target's position. In the open, the throw simply rotates toward the attack
                // target.
                if (this.EnteringOrInCover())
                {
                    this.attackInfo.CoverAttack = true;
                    Character.AttackInfo.RotationTarget attackRotationTarget;
                    Facing coverAttackFacing;
                    this.DetermineGrenadeRotationTarget(this.attackInfo.TargetActor.transform.position, out attackRotationTarget, out coverAttackFacing);
                    this.attackInfo.AttackRotationTarget = attackRotationTarget;
                    this.attackInfo.CoverAttackFacing = coverAttackFacing;
                }
                else
                {
                    this.attackInfo.CoverAttack = false;
                    this.attackInfo.AttackRotationTarget = Character.AttackInfo.RotationTarget.AttackTarget;
                }
                this.AttemptToStartAttacking();
            }
        }
    }
}
