/*
 * Handles what an actor does after a grapple and while holding a captive, plus patrol-point
 * waiting and a few input and alignment helpers. A finished grapple goes through
 * ApplyGrappleWinLoseEffects: the loser takes damage, and an escort leader who wins becomes the
 * loser's captor. The shared GrappleInfo reference is then cleared on both actors.
 * UpdatePairedAnimations moves both grapplers into position and starts their paired clips through
 * the syncAnimationStatus states POSITIONING, WAITING_FOR_ANIMATION_TO_START, ACTIVE and
 * NOT_ACTIVE. Confinement moves through confiningStatus, driven from outside by
 * AttemptToStartConfining, then UpdateConfine each frame, then TryCompleteConfinement, then
 * EndConfine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
using VacuumShaders.CurvedWorld;
using EP4Puzzle;

public partial class Actor : MonoBehaviour {
    /// <summary>
    /// Resolves a finished grapple. An armed winner deals its weapon's effect for the weapon's
    /// incapacitation duration. An unarmed winner deals its unarmed damage type with infinite
    /// duration, unless that type is NoEffect. After damage, the unconscious check stops the
    /// loser's wake animation flag, and an escort-leading winner links the two actors as captor and
    /// captive.
    /// </summary>
    private static void ApplyGrappleWinLoseEffects(GrappleInfo grappleInfo) {
		if (grappleInfo.Winner.Weapon != null)
		{
			// Armed damage uses the weapon's own IncapacitationDuration, so it can wear off,
			// unlike the unarmed case below.
			grappleInfo.LosingActor.ReceiveDamage(grappleInfo.WinningActor, grappleInfo.Winner.Weapon.EffectType, true, grappleInfo.Winner.Weapon.IncapacitationDuration, Facing.NONE);
		}
		else if(grappleInfo.WinningActor.unarmedDamageType != CombatEffect.EffectType.NoEffect)
		{
			grappleInfo.LosingActor.ReceiveDamage(grappleInfo.WinningActor, grappleInfo.WinningActor.unarmedDamageType, true, float.PositiveInfinity, Facing.NONE);
		}
		
		// This runs after the damage above, so it sees any unconsciousness the hit just caused.
		if(grappleInfo.LosingActor.IsUnconscious())
		{
			grappleInfo.LosingActor.animator.SetBool(AnimHashes.wake, false);
		}

        // Both sides of the link are set: the winner records the captive, and the loser records
        // its captor and drops its own weapons and movement.
        if (grappleInfo.WinningActor.IsEscortLeader())
        {
            grappleInfo.WinningActor.SetCaptive(grappleInfo.LosingActor);
            grappleInfo.LosingActor.SetupCaptor(grappleInfo.WinningActor);
			if (grappleInfo.LosingActor.IsUnconscious())
			{
				BroadcastFugitiveConfined(false);
			}
        }

        // Just in case firing a shot hit during a grapple, clean up the inventory anyway
        if (grappleInfo.Winner.WeaponItem != null && grappleInfo.Winner.ShotsRemaining > 0)
        {
            // Shots still loaded on the winner are removed as ammo from the inventory item. For
            // example, 2 remaining shots at 3 AmmoPerShot reduce the quantity by 6.
            grappleInfo.Winner.WeaponItem.AdjustQuantity(-grappleInfo.Winner.ShotsRemaining * grappleInfo.Winner.WeaponItem.AmmoPerShot);
        }

        // Clearing goes through the initiator, which also nulls the partner's reference when both
        // share this GrappleInfo.
        grappleInfo.InitiatorActor.ClearGrappleInfo();
    }

    /// <summary>
    /// Used when the grapple stops. Besides dropping grapple data, it releases any AI engagement
    /// node this actor was heading to, so the node does not stay reserved.
    /// </summary>
    public void OnGrappleDeactivate()
    {
        ClearGrappleInfo();

        if(targetAINode != null)
        {
            DeactivateEngagementNode(targetAINode);
            SetEngagementNode(null);
        }
    }

    /// <summary>
    /// Dispose runs before GetOtherActor and before the fields are nulled. The partner's field is
    /// cleared only when it still holds this same instance, so a partner already in another grapple
    /// keeps its own data. Calling this twice is harmless because of the null check.
    /// </summary>
    public void ClearGrappleInfo()
    {
        if (grappleInfo != null)
        {
			grappleInfo.Dispose();
            Actor otherActor = grappleInfo.GetOtherActor(this);
            if (otherActor != null && otherActor.grappleInfo == grappleInfo)
            {
                otherActor.grappleInfo = null;
            }

            grappleInfo = null;
        }
    }

    /// <summary>
    /// Statistics and analytics events are recorded only for a non-null captive, so passing null
    /// just clears the link.
    /// </summary>
    private void SetCaptive(Actor captiveObj)
    {
        captive = captiveObj;

        if (captiveObj != null)
        {
            ProgressionMgr.StatTracker.CurrentEpisode.CapturedCount++;
            AnalyticsManager.NewEvent("Design:Combat_CapturedWhere", captiveObj.transform.position);
            AnalyticsManager.NewEvent("Design:Combat:CapturedBy:" + analyticsId);
        }
    }

    /// <summary>
    /// Puts the captive into a passive state: weapons are forced away, current movement stops,
    /// gamepad crouch is reset, and ForceReplan makes its AI plan again under the new captor.
    /// </summary>
    private void SetupCaptor(Actor captorObj)
    {
        captor = captorObj;

        ForceWeaponsUnequipped();
        CancelMovement();

        if (InGameOptions.Instance.GamepadMode)
        {
            isGamepadCrouched = false;
        }

        ForceReplan();
    }

    /// <summary>
    /// Called on the initiator. The defender becomes its partner, and the defender's own partner
    /// link is cleared, so only the initiator drives the paired update.
    /// </summary>
    void SynchronizePairedAnimation(GrappleInfo grappleInfo)
    {
        if (grappleInfo != null)
        {
            pairedAnimationPartner = grappleInfo.DefenderActor;
            pairedAnimationPartner.ClearPairedAnimationPartner();

            // Big time cheaters.
            CancelMovement();
            pairedAnimationPartner.CancelMovement();

            // Decide which turn around animation we should play
            bool backFacing = Vector3.Dot(pairedAnimationPartner.transform.right, grappleInfo.Defender.LerpStart.heading) > 0.0f;
            int turnAround = GrappleInfo.GetStruggleTurnaroundAnimationValue(backFacing);

            grappleInfo.DefenderActor.PlayOneShotAnimationInt(AnimHashes.struggleEnter, AnimHashes.struggleEnter, 0, turnAround);

            // Both actors enter POSITIONING together; UpdatePairedAnimations_Validate fails if
            // either one is NOT_ACTIVE.
            syncAnimationStatus = SyncAnimationStatus.POSITIONING;
            pairedAnimationPartner.syncAnimationStatus = SyncAnimationStatus.POSITIONING;
        }
    }

    /// <summary>
    /// Runs the paired state machine from the initiator's side and moves both actors. In
    /// POSITIONING both are interpolated from LerpStart to LerpEnd over GrappleInfo.SlerpTime. Then
    /// they are snapped to the end, the paired clips start frozen at speed 0, and the status
    /// becomes WAITING_FOR_ANIMATION_TO_START. Once both animators sit in a sync-tagged state
    /// outside a transition, they are realigned and released at speed 1 (ACTIVE). Any failed
    /// validation, or either side leaving the sync tag while ACTIVE, ends the pairing.
    /// </summary>
    void UpdatePairedAnimations()
    {
        if (UpdatePairedAnimations_Validate())
        {
            if (syncAnimationStatus == SyncAnimationStatus.POSITIONING)
            {
                // The epsilon test catches a zero SlerpTime, which would otherwise make the ratio
                // below divide by zero; in that case positioning finishes at once.
                if (grappleInfo.CurrentSlerpTime > GrappleInfo.SlerpTime || GrappleInfo.SlerpTime < Mathf.Epsilon)
                {
                    UpdatePairedAnimations_SafeAlign(grappleInfo.Initiator.LerpEnd);
                    pairedAnimationPartner.UpdatePairedAnimations_SafeAlign(grappleInfo.Defender.LerpEnd);

                    syncAnimationStatus = SyncAnimationStatus.WAITING_FOR_ANIMATION_TO_START;
                    pairedAnimationPartner.syncAnimationStatus = SyncAnimationStatus.WAITING_FOR_ANIMATION_TO_START;

                    InterruptMatchTarget(false);
                    pairedAnimationPartner.InterruptMatchTarget(false);

                    int animHashes;
                    int animHashesPaired;
                    grappleInfo.GetAnimationHashes(out animHashes, out animHashesPaired);

                    // Both clips are started while speed is 0, so neither actor advances until
                    // both reach the sync tag. This keeps the two animations in step.
                    animator.Play(animHashes, 0);
                    pairedAnimationPartner.CancelOneShotAnimation(AnimHashes.struggleEnter);
                    pairedAnimationPartner.animator.Play(animHashesPaired, 0);

                    SetAnimatorSpeed(0.0f);
                    pairedAnimationPartner.SetAnimatorSpeed(0.0f);

                    ForceAnimatorUpdate(0.0f);
                    pairedAnimationPartner.ForceAnimatorUpdate(0.0f);

                    ForceAnimatorUpdate(0.0f);
                    pairedAnimationPartner.ForceAnimatorUpdate(0.0f);
                }
                else
                {
                    // The time is added after the interpolation, so the first frame uses ratio 0.
                    // For example, with SlerpTime 0.5 and CurrentSlerpTime 0.25, the ratio is 0.5
                    // and both actors sit midway between start and end.
                    float lerpRatio = grappleInfo.CurrentSlerpTime / GrappleInfo.SlerpTime;

                    UpdatePairedAnimations_LerpAlignment(grappleInfo.Initiator, lerpRatio);
                    pairedAnimationPartner.UpdatePairedAnimations_LerpAlignment(grappleInfo.Defender, lerpRatio);

                    grappleInfo.CurrentSlerpTime += Time.deltaTime;
                }
            }
            //If the animation starts to play then we know both initiator & defender have reached the syncAnimation state 
            //(this way we don't proceed to the next syncAnimation until both animations are active).
            if (syncAnimationStatus == SyncAnimationStatus.WAITING_FOR_ANIMATION_TO_START || syncAnimationStatus == SyncAnimationStatus.ACTIVE)
            {
                bool isAnimInitiatorPlayingTagSync = animator.GetCurrentAnimatorStateInfo(0).tagHash == AnimHashes.sync && !animator.IsInTransition(0);
                bool isAnimDefenderPlayingTagSync = pairedAnimationPartner.animator.GetCurrentAnimatorStateInfo(0).tagHash == AnimHashes.sync && !pairedAnimationPartner.animator.IsInTransition(0);

                if (syncAnimationStatus == SyncAnimationStatus.WAITING_FOR_ANIMATION_TO_START && isAnimInitiatorPlayingTagSync && isAnimDefenderPlayingTagSync)
                {
                    syncAnimationStatus = SyncAnimationStatus.ACTIVE;
                    pairedAnimationPartner.syncAnimationStatus = SyncAnimationStatus.ACTIVE;

                    // A second snap to LerpEnd at release corrects any drift while waiting, so the
                    // clips start from the exact paired positions.
                    UpdatePairedAnimations_SafeAlign(grappleInfo.Initiator.LerpEnd);
                    pairedAnimationPartner.UpdatePairedAnimations_SafeAlign(grappleInfo.Defender.LerpEnd);

                    SetAnimatorSpeed(1.0f);
                    pairedAnimationPartner.SetAnimatorSpeed(1.0f);
                }

                if (syncAnimationStatus == SyncAnimationStatus.ACTIVE)
                {
                    // Either actor leaving the sync-tagged state while ACTIVE ends the pairing for
                    // both.
                    if (!isAnimInitiatorPlayingTagSync || !isAnimDefenderPlayingTagSync)
                    {
                        //Case IN which someone broke free in the middle of the Grappling
                        ClearPairedAnimationPartner();
                    }
                }
            }
        }
        else
        {
            ClearPairedAnimationPartner();
        }
    }

    /// <summary>
    /// All four conditions are combined. Any false one makes UpdatePairedAnimations tear the
    /// pairing down.
    /// </summary>
    bool UpdatePairedAnimations_Validate()
    {
        bool retval = true;

        retval &= grappleInfo != null;
        retval &= syncAnimationStatus != SyncAnimationStatus.NOT_ACTIVE;
        retval &= pairedAnimationPartner.syncAnimationStatus != SyncAnimationStatus.NOT_ACTIVE;
        retval &= pairedAnimationAttachPoint != null;

        return retval;
    }

    // Unity's Interpolation with a a character controller was leading to situations where inconsistent rotation leads to bugged positioning
    void UpdatePairedAnimations_SafeAlign(GrappleInfo.Alignment align)
    {
        // Position goes through the collider data's SafeMoveTo instead of writing
        // transform.position directly; heading is set exactly.
        SafeMoveTo(align.position, Time.deltaTime);
        transform.forward = align.heading;
    }

    /// <summary>
    /// Rotation is interpolated between yaw-only look rotations built around world up. Position is
    /// lerped with the same ratio, so turning and moving finish together at ratio 1.
    /// </summary>
    void UpdatePairedAnimations_LerpAlignment(GrappleInfo.Participant info, float lerpRatio)
    {
        Quaternion rotStart = Quaternion.LookRotation(info.LerpStart.heading, Vector3.up);
        Quaternion rotEnd = Quaternion.LookRotation(info.LerpEnd.heading, Vector3.up);
        transform.rotation = Quaternion.Lerp(rotStart, rotEnd, lerpRatio);

        SafeMoveTo(Vector3.Lerp(info.LerpStart.position, info.LerpEnd.position, lerpRatio), Time.deltaTime);
    }

    void SafeMoveTo(Vector3 position, float deltaTime)
    {
        colliderData.SafeMoveTo(position, deltaTime);
    }

    /// <summary>
    /// Restores normal animator speed on both actors, because the paired sequence may have frozen
    /// them at 0. It also clears the defender's struggle-enter one-shot, which
    /// SynchronizePairedAnimation started.
    /// </summary>
    private void ClearPairedAnimationPartner()
    {
        SetAnimatorSpeed(1.0f);
        syncAnimationStatus = SyncAnimationStatus.NOT_ACTIVE;

        if (pairedAnimationPartner != null)
        {
            pairedAnimationPartner.SetAnimatorSpeed(1.0f);
            pairedAnimationPartner.syncAnimationStatus = SyncAnimationStatus.NOT_ACTIVE;
            pairedAnimationPartner.CancelOneShotAnimation(AnimHashes.struggleEnter);

            pairedAnimationPartner = null;
        }
    }

	/// <summary>
	/// Starts confining the current captive. The check asks whether this actor is inside its
	/// confinedCell or inside any of the cell's door triggers. If it is neither, confinement begins
	/// where it stands, with confiscation allowed. Otherwise it walks to an alignment point in
	/// front of the cell's first non-null door. If no such door or point exists, it falls back to a
	/// radio-only confinement. Without a cell it confines at once.
	/// </summary>
	public void AttemptToStartConfining() {
		if(captive != null)
		{
			ConfinementCell confinementCell = confinedCell;

			if(confinementCell != null)
			{
				bool hopeInsideCell;
				if(confinementCell.IsActorWithinConfinementCell(this))
				{
					hopeInsideCell = true;
				}
				else
				{
					hopeInsideCell = false;

					// The loop stops at the first door trigger containing this actor.
					for(int index = 0; index < confinementCell.CellDoors.Count && !hopeInsideCell; ++index)
					{
						Door cellDoor = confinementCell.CellDoors[index];
						hopeInsideCell |= cellDoor.IsActorWithinTrigger(this);
					}
				}

				if(!hopeInsideCell)
				{
					BeginConfine(true);
				}
				else
				{
					// Marks the sequence as started before pathing, so UpdateConfine's
					// NOT_CONFINING branch does not restart it while walking.
					confiningStatus = EConfiningStatus.GETTING_IN_POSITION;

					Door doorToConfineTo = null;
					for(int index = 0; index < confinementCell.CellDoors.Count; ++index)
					{
						if(confinementCell.CellDoors[index] != null)
						{
							doorToConfineTo = confinementCell.CellDoors[index];
							break;
						}
					}

					if(doorToConfineTo != null)
					{
						AINode doorAINode = doorToConfineTo.GetComponent<AINode>();

						List<AlignmentNode> engagementAlignments = doorAINode.GetEngagementAlignments();

						if(engagementAlignments != null && engagementAlignments.Count > 0)
						{
							AlignmentNode engagementAlignNode = null;
							for(int index = 0; index < engagementAlignments.Count; ++index)
							{
								// Only alignment nodes outside the cell are used, so the actor
								// stands on the outside of the door.
								if(engagementAlignments[index] != null && !confinementCell.IsPointWithinConfinementCell(engagementAlignments[index].transform.position))
								{
									engagementAlignNode = engagementAlignments[index];
									break;
								}
							}

							if(engagementAlignNode != null)
							{
								// The chosen node is kept in doorAlignmentTransform so
								// BeginConfine can later line up in front of the door. EndConfine
								// clears it.
								doorAlignmentTransform = engagementAlignNode.transform;

								GotoDestination(OffsetAlignmentTowardsDoor(doorAlignmentTransform.position, doorToConfineTo));
							}
							else
							{
								BeginConfine(false);
							}
						}
						else
						{
							BeginConfine(false);
						}
					}
					else
					{
						BeginConfine(false);
					}
				}
			}
			else
			{
				// No confinement cell, immediately confine
				BeginConfine(false);
			}
		}

	}

	/// <summary>
	/// Turns the actor toward the captive on the horizontal plane; y is zeroed before normalizing
	/// so height differences do not tilt the heading. Confiscation happens only when the caller
	/// allows it and ShouldConfine_ValidToConfiscate passes. Otherwise it goes straight to the
	/// radio step.
	/// </summary>
	void BeginConfine(bool shouldConfiscate)
	{
		if(captive != null)
		{
			Vector3 toCaptive = captive.transform.position - transform.position;
			toCaptive.y = 0;
			toCaptive.Normalize();

			SetRequestedHeading(toCaptive, true, 10.0f);

			if(shouldConfiscate && ShouldConfine_ValidToConfiscate())
			{
				BeginConfineConfiscation();

				// When confining at a door, the actor is also moved onto a point offset from the
				// door alignment along its forward direction, over coverHeightEvaluationInterval.
				if(doorAlignmentTransform != null)
				{
					Vector3 confinementFacePosition = OffsetAlignmentTowardsDoor(doorAlignmentTransform.position, doorAlignmentTransform.forward);
                    
                    destinationMatch = new Character.DestinationMatch(confinementFacePosition, transform.position, coverHeightEvaluationInterval, coverHeightEvaluationInterval);
				}
			}
			else 
			{
				BeginConfineRadio();
			}
		}
	}

	/// <summary>
	/// Every condition must hold, checked in order and stopping at the first failure. Confiscation
	/// must be enabled for the difficulty and chapter, the captive must carry confiscatable items,
	/// it must be within 2.0 units, and there must be a direct path to it.
	/// </summary>
	bool ShouldConfine_ValidToConfiscate() {
		return IsConfiscationEnabled()
		&& captive.HasAnyItems(CommonItemFilters.GetConfiscatableItems)
		&& IsApproxAtPosition(captive._cachedTransform.position, 2.0f)
		&& IsPathToTargetDirect(captive.gameObject);
	}

	/// <summary>
	/// Leaves the ready combat stance before raising the confiscating animator flag, so the
	/// confiscation animation is not played from a combat pose.
	/// </summary>
	void BeginConfineConfiscation() {
		ForceNotReadyCombatStance();
		
		confiningStatus = EConfiningStatus.BEGINING_CONFISCATION;
		animator.SetBool(AnimHashes.confiscating, true);
	}

	/// <summary>
	/// Also clears the confiscating flag, because this is reached both directly and at the end of
	/// confiscation.
	/// </summary>
	void BeginConfineRadio()
	{
		confiningStatus = EConfiningStatus.BEGINING_RADIO;
		animator.SetBool(AnimHashes.useRadio, true);
		animator.SetBool(AnimHashes.confiscating, false);
	}

	/// <summary>
	/// Moves the confinement sequence forward one step per call while a captive exists.
	/// NOT_CONFINING with finished traversal starts it with confiscation allowed.
	/// BEGINING_CONFISCATION waits for the confiscation clip to play, then takes the items.
	/// ENDING_CONFISCATION moves to the radio once the clip ends or its out value passes 0.799.
	/// BEGINING_RADIO plays the confinement dialog once the radio clip is playing. ENDING_RADIO is
	/// handled by TryCompleteConfinement.
	/// </summary>
	public void UpdateConfine() {
		if(captive != null) {
			if(confiningStatus == EConfiningStatus.NOT_CONFINING)
			{
				if(traversalStatus == TraversalStatus.COMPLETE)
				{
					BeginConfine(true);
				}
			}
			else if(confiningStatus == EConfiningStatus.BEGINING_CONFISCATION)
			{	
				if( IsPlayingAnimationTag(AnimHashes.confiscating, 0, true) ) {
					// The status changes before the items are taken, so the captive's inventory is
					// taken at most once per confiscation, even across later frames.
					confiningStatus = EConfiningStatus.ENDING_CONFISCATION;

					if(!IsEscortInterrupted())
                    {
						ConfiscateCaptiveInventory(true);
					}

					float dummyFloat = 0;
					// Repeats the ENDING_CONFISCATION test in the same frame, so a clip that is
					// already far along can go to the radio without waiting a frame.
					if( IsEndingAnimationTag(AnimHashes.confiscating, 0) || 
					   (IsPlayingAnimationTag(AnimHashes.confiscating, 0, out dummyFloat, true) && dummyFloat > 0.799f) ) {
						BeginConfineRadio();
					}
				}
			}
			else if(confiningStatus == EConfiningStatus.ENDING_CONFISCATION)
			{
				float dummyFloat = 0;
				if( IsEndingAnimationTag(AnimHashes.confiscating, 0) ||
					(IsPlayingAnimationTag(AnimHashes.confiscating, 0, out dummyFloat, true) && dummyFloat > 0.799f) ) {
					BeginConfineRadio();
				}
			}
			else if(confiningStatus == EConfiningStatus.BEGINING_RADIO)
			{
				if( IsPlayingAnimationTag(AnimHashes.useRadio, 0, true) )
				{
					confiningStatus = EConfiningStatus.ENDING_RADIO;

					PlayDialog(GuardDialogIds.hopeInConfinement, true);
				}
			}
		}
	}

	/// <summary>
	/// Resets every animator flag, heading request, destination match and door alignment set up
	/// during confinement. If a captive is still held here, for example when no cell was found, it
	/// is released from escort. After a successful TryCompleteConfinement, captive is already null.
	/// </summary>
	public void EndConfine()
	{
		confiningStatus = EConfiningStatus.NOT_CONFINING;
		animator.SetBool(AnimHashes.useRadio, false);
		animator.SetBool(AnimHashes.confiscating, false);
		ClearRequestedHeading();
		ClearDestinationMatch();
		doorAlignmentTransform = null;

		BroadcastFugitiveConfined();

		if(captive != null)
		{
			captive.EscapeEscort(false);
		}
	}

	/// <summary>
	/// Returns true when there is nothing left to do: no captive, or the radio clip has stopped or
	/// is ending. If the captive has a cell, it is marked confined, hooked to the cell doors, and
	/// the cell is locked. The stat is counted, and the captive is moved from captive to
	/// confinedPerson. Without a cell, the captive is released instead. Returns false while the
	/// radio step is still running or confinement is in another state.
	/// </summary>
	public bool TryCompleteConfinement()
	{
		bool exitConfinement = false;

		if(captive != null)
		{
			if(confiningStatus == EConfiningStatus.ENDING_RADIO)
			{
				if(!IsPlayingAnimationTag(AnimHashes.useRadio, 0) || IsEndingAnimationTag(AnimHashes.useRadio, 0))
				{
					exitConfinement = true;

					// COMPLETED_CONFINING is set in both branches, so this completion runs once
					// until the status is reset by EndConfine.
					confiningStatus = EConfiningStatus.COMPLETED_CONFINING;

					if(captive.confinedCell != null)
					{
						captive.isConfinedToCell = true;
						captive.HookConfinementCellDoors(true);
		            	captive.confinedCell.LockUp(false);
                        ProgressionMgr.StatTracker.CurrentEpisode.ConfinedCount++;
                        AnalyticsReportConfined(captive.confinedCell.name);

						// Both directions of the escort link are cleared here, so the confined
						// actor no longer refers to a captor.
						captive.captor = null;
                        captive.ClearPrimaryCombatEffect();
						confinedPerson = captive;
						captive = null;
					}
					else
					{
						captive.EscapeEscort(false);
					}
				}
			}
		}
		else
		{
			exitConfinement = true;
		}

		return exitConfinement;
	}

	/// <summary>
	/// A full reset: door hooks, cell membership, both escort links, and the follow and wait
	/// handshake flags.
	/// </summary>
	public void ClearEscortAndConfinementData() {
        HookConfinementCellDoors(false);
        confinedCell = null;
        isConfinedToCell = false;
		captor = null;
		captive = null;
		needsFollowHandshake = false;
        needsLeaderToWait = false;
		needsToWaitForLeader = false;
	}

	/// <summary>
	/// Clears only cell membership and door hooks, and keeps captor, captive and handshake flags,
	/// unlike ClearEscortAndConfinementData.
	/// </summary>
	public void ClearConfinementData()
	{
		HookConfinementCellDoors(false);
		confinedCell = null;
		isConfinedToCell = false;
	}

	/// <summary>
	/// Moves the items that pass the filter from rhsActor's inventory into this actor's, then
	/// refreshes the network view of the inventory. A null source is skipped.
	/// </summary>
	void TakeActorInventory(Actor rhsActor, MasterInventory.ItemFilterDelegate itemFilterDelegate, MasterInventory.OnItemDelegate onItemTransferDelegate)
	{
		if(rhsActor != null)
		{
			GetInventory().SwapInInventory(rhsActor.GetInventory(), itemFilterDelegate, onItemTransferDelegate, false, true);
			UpdateNetviewInventoryObject();
		}
	}

	/// <summary>
	/// The cue sheet is always this actor's wild dialog sheet, but a name is chosen only for a dead
	/// target. The "BoltCutters" item takes priority over other confiscatable items, and a body
	/// with neither gets "HopeCaptured". A living target yields an empty cue name.
	/// </summary>
	public void GetConfiscateInventoryCue(Actor targetActor, out string cueName, out string cueSheet) {
		cueSheet = GetWildDialogSheet();

		bool isTargetActorDead = targetActor.IsDead();

		if(isTargetActorDead)
		{

			bool hasBoltCutters 			= targetActor.GetInventory().HasItem("BoltCutters");
			bool hasConfiscateableItems 	= targetActor.HasAnyItems(CommonItemFilters.GetConfiscatableItems);

			if(hasBoltCutters)
			{
				// Special case for EP4.
				// If a body with the item BoltCutters is in the inventory, play the special line
				// about grabbing the bolt cutters specifically. Applies to any wild unawares AND
				// hostiles, as long as they're in their underwear
				cueName = "EP4_GrabBoltCutters";
			}
			else if(hasConfiscateableItems)
			{
				// It's normal.
				// If there's a BEEP or RADIO in the body's inventory, play that line because hope
				// is "taking" something.
				cueName = "Confiscate";
			}
			else
			{
				// Special.
				// If there is no BEEP or RADIO nor BoltCutters in the inventory, play the 
				// special "I'm captured" line, because then the body wasn't clean.
				cueName = "HopeCaptured";
			}
		}
		else
		{
			cueName = string.Empty;
		}
	}

	/// <summary>
	/// The order of checks matters. The EASY mask returns false before the chapter check, so even
	/// in CH4 easy difficulties never confiscate. For example, Hard outside CH4 falls through to
	/// false, while anything above Hard returns true.
	/// </summary>
	private bool IsConfiscationEnabled() {
		if(InGameOptions.Instance.DifficultySetting.GetIsOnMask(DifficultyMask.EASY))
		{
			// No confiscation on EASY/EASIER difficulty.
			return false;
		}
		
		if((Difficulty)InGameOptions.Instance.DifficultySetting > Difficulty.Hard)
		{
			// Confiscation enabled on VERY HARD or INSANE difficulty.
			return true;
		}
		
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null &&
			GlobalSingletonWrapper<ProgressionMgr>.Instance.GetOwnerChapter() == ProgressionDatabase.EChapter.CH4)
		{
			// Chapter 4 enabled on all difficulties.
			return true;
		}

		return false;
	}

	private bool ConfiscateCaptiveInventory(bool playDialog)
	{
		return ConfiscateInventory(captive, playDialog);
	}

	/// <summary>
	/// The three flags are read before any items move, so the later checks see the target's
	/// inventory as it was before confiscation. Returns whether anything was confiscatable, whether
	/// or not it was actually moved.
	/// </summary>
	private bool ConfiscateInventory(Actor targetActor, bool playDialog)
	{
		bool isTargetActorDead = targetActor.IsDead();
		bool hasBoltCutters = targetActor.GetInventory().HasItem("BoltCutters");
		bool hasConfiscateableItems = targetActor.HasAnyItems(CommonItemFilters.GetConfiscatableItems);

		if(hasConfiscateableItems)
		{
			TakeActorInventory(targetActor, CommonItemFilters.GetConfiscatableItems, OnItemConfiscated);

			// And now we gotta do a really nasty little thing where we set the loot pouch up so the AI isn't dumb.
			Spawnee spawnee = GetComponent<Spawnee>();
			if(spawnee != null)
			{
				SetupLootPouch(spawnee);
			}
			
			if(playDialog)
			{
				PlayDialog("Confiscate");
			}
		}

		// Follow-up phone calls are only for a player target. A dead player in CH4 may get a
		// garden redo call, which also marks the respawn event as triggered. A dead player who
		// lost the "BoltCutters" item gets one key-taken call, unless either key call has already
		// happened. Otherwise a dead player gets the respawn call unless the combined call already
		// happened. A living player who lost items gets the confinement call.
		if( targetActor.isPlayer )
		{
			if(isTargetActorDead)
			{
				// We don't make you a collection call in the garden as the Chapter 4 Broker doesn't talk to you in there, we just do it inline
				if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null &&
					GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter == ProgressionDatabase.EChapter.CH4)
				{
					if (AudioCollectionPuzzle.Instance != null &&
						GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("CH4_GARDEN_PUZZLE_SUCCESS_ONCE") &&
						!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("CH4_GARDEN_DOOR_UNLOCKED"))
					{
						DynamicPhoneCallLauncher.AttemptToLaunchPhoneCall(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN_GARDEN_PUZZLE_REDO);
						GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN.EventName);
					}

					if (hasConfiscateableItems && hasBoltCutters)
					{
						if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(DynamicPhoneCallLauncher.BROKER_CALL_KEY_TAKEN.EventName) &&
							!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN_AND_KEY_TAKEN.EventName))
						{
							// The plain key-taken call is used only when the respawn call already
							// happened; otherwise the combined call covers both.
							if (GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN.EventName))
							{
								DynamicPhoneCallLauncher.LaunchPhoneCall(DynamicPhoneCallLauncher.BROKER_CALL_KEY_TAKEN, true);
							}
							else
							{
								DynamicPhoneCallLauncher.LaunchPhoneCall(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN_AND_KEY_TAKEN, true);
							}
						}
					}
					else if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN_AND_KEY_TAKEN.EventName))
					{
						DynamicPhoneCallLauncher.AttemptToLaunchPhoneCall(DynamicPhoneCallLauncher.BROKER_CALL_RESPAWN);						
					}
				}
			}
			else
			{
				if(hasConfiscateableItems)
				{
					DynamicPhoneCallLauncher.AttemptToLaunchPhoneCall(DynamicPhoneCallLauncher.COOPER_CALL_CONFINEMENT);
				}
			}
		}

		return hasConfiscateableItems;
	}

	private void OnItemConfiscated(BaseItemInstance baseItemInstance)
	{

	}

    /// <summary>
    /// Always false in gamepad mode; otherwise only a player who is neither escorted nor in a
    /// capture struggle qualifies.
    /// </summary>
    public bool CanPickUpItemsOnProximity()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            return false;
        }

        return isPlayer && !IsBeingEscorted() && !IsInCaptureStruggle();
    }

    public GameObject GetSmartObjectThatClearsPath()
    {
        GameObject retval = null;

        return retval;
    }

	/// <summary>
	/// Sets up waiting at a patrol point and returns how long to stay. With wait directions, the
	/// total is the sum of their wait times, and the actor turns to the first direction. For
	/// example, directions of 2 s and 4 s give 6 s total and a 4 s maximum. Without directions, a
	/// random time between minWaitTime and maxWaitTime is used, and the actor faces the point's
	/// forward only if it carries an AlignmentNode. The maximum single wait decides whether the
	/// radio report animation is used.
	/// </summary>
	public float BeginLookAtPatrolPoint(PatrolPoint patrolPoint)
	{
		float totalPatrolPointTimeExtension;
		float maximumPatrolPointTimeExtension = 0.0f;

		// Resets the progress that UpdateLookAtPatrolPoint advances, so each visit starts at the
		// first direction.
		timeOnCurrentWaitDirection = 0;
		currentWaitDirectionIndex = 0;

		if(patrolPoint.WaitDirections != null && patrolPoint.WaitDirections.Count > 0)
		{
			totalPatrolPointTimeExtension = 0;
			for(int waitDirectionIndex = 0; waitDirectionIndex < patrolPoint.WaitDirections.Count; ++waitDirectionIndex)
			{
				totalPatrolPointTimeExtension += patrolPoint.WaitDirections[waitDirectionIndex].WaitTime;
				maximumPatrolPointTimeExtension = Mathf.Max(maximumPatrolPointTimeExtension, 
				                                                patrolPoint.WaitDirections[waitDirectionIndex].WaitTime);
			}
			
			Vector3 headingRelativeToPatrol = patrolPoint.GetRelativeVector(patrolPoint.WaitDirections[currentWaitDirectionIndex].Facing);
			SetRequestedHeading(headingRelativeToPatrol,
			                          patrolPoint.WaitDirections[currentWaitDirectionIndex].RotationDirection, true);

            // When close enough to the patrol point, match onto it.
            if (destinationMatch == null)
            {
                // In this case, we do a 0.36 because we're looking for a full on 0.6 distance.
                float allowableDistanceForSmartLittleMatch = 0.36f;
                // The squared horizontal distance is compared with 0.36, which is 0.6 squared, so
                // no square root is needed.
                if (MathAux.SqrMagnitudeIgnoreY(patrolPoint.transform.position, _cachedTransform.position) < allowableDistanceForSmartLittleMatch)
                {
                    // The match onto the point takes at most 0.25 s, and less if the first
                    // direction's wait is shorter.
                    float slittlewittleTime = Mathf.Min(0.25f, patrolPoint.WaitDirections[currentWaitDirectionIndex].WaitTime);
                    destinationMatch = new Character.DestinationMatch(patrolPoint.transform.position, transform.position, slittlewittleTime, slittlewittleTime);
                }
            }

            // Sentries with a single wait direction pause for a while.
            if (currentPerception.assignedPatrol != null)
            {
                PatrolRoute patrol = currentPerception.assignedPatrol;
                // Sentries with one direction or fewer wait at least 10 s; longer totals are kept.
                if (patrol.Sentry && patrolPoint.WaitDirections.Count <= 1)
                {
                    totalPatrolPointTimeExtension = Mathf.Max(totalPatrolPointTimeExtension, 10.0f);
                }
            }
		}
		else
		{
			totalPatrolPointTimeExtension = UnityEngine.Random.Range(patrolPoint.minWaitTime, patrolPoint.maxWaitTime);

			timeOnCurrentWaitDirection = 0;
			maximumPatrolPointTimeExtension = totalPatrolPointTimeExtension;

			if(patrolPoint.GetComponent<AlignmentNode>() != null)
			{
				Vector3 alignmentPatrolDirection = patrolPoint.transform.forward;
				SetRequestedHeading(alignmentPatrolDirection, true);
			}
		}

		// The minimum Wait Time of 3 seconds is arbitraryish
		playRadioAnimOnPatrolPoint = _personalRadio != null && maximumPatrolPointTimeExtension >= 3.0f && patrolPoint.ReportIn;

		// A point's dialog cue plays on arrival only when no radio report is planned and the mood
		// is SUSPICIOUS or calmer.
		if(!playRadioAnimOnPatrolPoint && mood <= Mood.SUSPICIOUS)
		{
			PlayDialog(patrolPoint.DialogCue);
		}

		// These flags are reset per visit, so each patrol point can start one radio idle and try
		// one radio dialog.
		playedAnimOnPatrolIdle = false;
		triedToPlayDialogOnRadioAnimation = false;

		return totalPatrolPointTimeExtension;
	}

	/// <summary>
	/// Called each frame while waiting. When the time on the current direction exceeds its wait
	/// time, the next direction is used and the actor turns to it. Once the index passes the last
	/// direction, nothing more happens until the next Begin. Without directions, only the time
	/// grows, and reporting treats the direction as never ending.
	/// </summary>
	public void UpdateLookAtPatrolPoint(PatrolPoint patrolPoint)
	{
		if(currentWaitDirectionIndex >= 0)
		{
			if(patrolPoint.WaitDirections != null && patrolPoint.WaitDirections.Count > 0)
			{
				if(currentWaitDirectionIndex < patrolPoint.WaitDirections.Count)
				{
					if(playRadioAnimOnPatrolPoint)
					{
						UpdateLookAtPatrolPoint_Reporting(patrolPoint, timeOnCurrentWaitDirection,
							patrolPoint.WaitDirections[currentWaitDirectionIndex].WaitTime);
					}

					timeOnCurrentWaitDirection += Time.deltaTime;
					if(timeOnCurrentWaitDirection > patrolPoint.WaitDirections[currentWaitDirectionIndex].WaitTime)
					{
						currentWaitDirectionIndex++;
						timeOnCurrentWaitDirection = 0;
						// The radio idle is dropped at each direction change;
						// UpdateLookAtPatrolPoint_Reporting may restart it for the next direction.
						animator.SetBool(AnimHashes.radioIdle, false);

						if(currentWaitDirectionIndex < patrolPoint.WaitDirections.Count)
						{
							Vector3 headingRelativeToPatrol = patrolPoint.GetRelativeVector(patrolPoint.WaitDirections[currentWaitDirectionIndex].Facing);
							SetRequestedHeading(headingRelativeToPatrol,
							                          patrolPoint.WaitDirections[currentWaitDirectionIndex].RotationDirection, true);
						}
					}
				}
			}
			else
			{
				if(playRadioAnimOnPatrolPoint)
				{
					UpdateLookAtPatrolPoint_Reporting(patrolPoint, timeOnCurrentWaitDirection, float.PositiveInfinity);
				}

				timeOnCurrentWaitDirection += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// The radio idle starts only after 0.5 s into the direction and only if at least 3 s remain.
	/// For example, with a 5 s direction it starts at 0.5 s, where 5 − 0 ≥ 3. After 2.5 s adjusted
	/// time, 2.5 s would remain and it would not start. Once it is running, one dialog attempt is
	/// made per visit, and it plays only when the conditions below hold.
	/// </summary>
	private void UpdateLookAtPatrolPoint_Reporting(PatrolPoint patrolPoint, float time, float directionTime)
	{
		bool hasStartedRadioIdle 	= animator.GetBool(AnimHashes.radioIdle);

		if(hasStartedRadioIdle == false)
		{
			// start radio idle, but only if there's plenty of time left in this wait direction
			float adjustedTime = time - 0.5f;
			if(adjustedTime >= 0.0f)
			{
				float remainingTime = directionTime - adjustedTime;
				if(remainingTime >= 3.0f)
				{
					animator.SetBool(AnimHashes.radioIdle, true);
				}
			}
		}
		else
		{
			if(!triedToPlayDialogOnRadioAnimation)
			{
				if (time > closeRangeSightDistance)
				{
					triedToPlayDialogOnRadioAnimation = true;

					bool isHopeBeingEscortedOrInStruggle = IsHopeBeingEscortedOrInStruggle();
					// The mood limit is SUSPICIOUS without a threat-level manager. With one, the
					// manager's minimum mood is the limit.
					if (!isHopeBeingEscortedOrInStruggle &&
						(GlobalThreatLevelManager.Instance == null && mood <= Actor.Mood.SUSPICIOUS ||
						 GlobalThreatLevelManager.Instance != null && mood <= GlobalThreatLevelManager.Instance.GetMinimumMood()))
					{
                        // Radio chatter plays only when there is no threat-level manager or the
                        // threat level is not above its default, and the actor can use its radio.
                        // The point's own cue is preferred over generic chatter.
                        bool quiet = GlobalThreatLevelManager.Instance == null || !GlobalThreatLevelManager.Instance.CurrentThreatLevelIsHigherThanDefault();
						if(quiet && CanUseRadio())
						{
							if(!string.IsNullOrEmpty(patrolPoint.DialogCue))
							{
								PlayDialog(patrolPoint.DialogCue);
							}
							else
							{
								PlayDialog(GuardDialogIds.radioChatter);
							}

							AudioCuePlayer.PlayAudioCue("CHAR_Guard_Movement", "CHAR_Guard_WalkieTalkie", _personalRadio.transform.position);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The point's follow-up POI is set only if the actor is in the mood for it; otherwise
	/// explicitPOI is left as it was.
	/// </summary>
	public void EndLookAtPatrolPoint(PatrolPoint patrolPoint)
	{
		animator.SetBool(AnimHashes.radioIdle, false);
		playRadioAnimOnPatrolPoint = false;

		if (patrolPoint.POIToUseAfter != null)
		{
			if (InMoodFor(patrolPoint.POIToUseAfter))
			{
				explicitPOI = patrolPoint.POIToUseAfter;
			}
		}
	}

	/// <summary>
	/// Returns a fixed 3 s duration. The fugitive broadcast is made with false at the start and
	/// with its default argument at the end, and only while a captive is held.
	/// </summary>
	public float BeginLookAtWithCaptive() {
		PlayDialog("HopeCaptured");

		if(captive != null)
		{
			BroadcastFugitiveConfined(false);
		}

		return 3.0f;
	}

	public void EndLookAtWithCaptive() {
		if(captive != null)
		{
			BroadcastFugitiveConfined();
		}
	}

	/// <summary>
	/// Returns a fixed 2 s duration for the report; the matching end call adds medium suspicion.
	/// </summary>
	public float BeginLookAtUnconsciousGuard() {
		PlayDialog("ReportSleepingGuard");
		
		return 2.0f;
	}
	
	public void EndLookAtUnconsciousGuard() {
		AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.MEDIUM);
	}

	/// <summary>
	/// The look is complete when the target is no threat, when it is out of sight, or when its
	/// awareness level is at least None. Losing sight of a target adds low suspicion unless it is a
	/// disguised Actor; a target without an Actor component also adds it.
	/// </summary>
	public bool IsLookAtOnLowAwarenessComplete(GameObject lookAtTarget)
	{
		bool isComplete;

		if (!IsTargetAThreat(lookAtTarget)) {
			isComplete = true;
        } else if(!sensors.IsTargetVisible(lookAtTarget)) {
			isComplete = true;

			// SPECIAL CASE. Give suspicion passively when checking out a guard that disappeared.
			Actor lookAtActor = lookAtTarget.GetComponent<Actor>();
			if (lookAtActor == null || !lookAtActor.Disguised)
				AddSuspicionStimuli(SuspicionGauge.SuspicionWeight.LOW);
		} else {
			AwarenessLevel awareness = awarenessMgr.GetObjectAwarenessLevel(lookAtTarget);

			if(awareness >= AwarenessLevel.None) {
				isComplete = true;
			} else {
				isComplete = false;
			}
		}

		return isComplete;
	}

	/// <summary>
	/// Queues the use request as a world-state command for the AI to act on; it is dropped when
	/// there is no input information or the player is being ignored.
	/// </summary>
	public void UseObject(GameObject interactableObject)
	{
		if(inputInformation != null && !ShouldIgnorePlayerBasedOnOwnContext()) {
			inputInformation.WorldStateCommand = new AI.WorldStateCommand { propertyKey = AI.PROPERTY_KEY.UsingObject, gameObject = interactableObject };
		}
	}
	
	public void PlaceMine()
	{
		if(inputInformation != null && !ShouldIgnorePlayerBasedOnOwnContext()) {
			BaseItemInstance equippedItem = GetInventory().EquippedItem;
			
			// The mine command is queued only when the equipped item is the "SleepMine" base item.
			if(equippedItem != null && equippedItem.CompareBaseItem("SleepMine")) {
				inputInformation.WorldStateCommand = new AI.WorldStateCommand { propertyKey = AI.PROPERTY_KEY.PlacedMine, gameObject = null };
			}
		}
	}

	/// <summary>
	/// Returns whether alignment to the smart object began. On success, covering is blocked and
	/// cover status reset, the actor turns to the engagement node's forward, and it is matched onto
	/// the node. Item containers use a fixed 0.30 s match duration, and other objects use
	/// coverHeightEvaluationInterval. On failure, the interaction alignment is cleared so no stale
	/// node is kept.
	/// </summary>
	public bool BeginAlignmentToSmartObject(GameObject smartObject) {
		AlignmentNode engagementNode;
		bool retval;

		if (BeginAlignmentToSmartObject_Validate(smartObject, out engagementNode)) {

			if(coverDetector != null) {
				blockCovering = true;
				coverStatus = CoverStatus.NotInCover;
			}

			Vector3 alignmentPatrolDirection = engagementNode.transform.forward;

			SetRequestedHeading(alignmentPatrolDirection, true, smartObjectAlignmentAngle);

			float duration = smartObject.GetComponent<ItemContainer>() == null ? coverHeightEvaluationInterval : 0.30f;

			destinationMatch = new Character.DestinationMatch(engagementNode.transform.position, transform.position, 
			                                               coverHeightEvaluationInterval, duration);

			interactAnimAlignment.Alignment = engagementNode.transform;
			retval = true;
		} else {
			interactAnimAlignment.Alignment = null;
			retval = false;
		}

		return retval;
	}
}
