/*
 * Answers queries about an actor's escort, capture and confinement state and its current movement
 * goal, and drives three behaviours: walk-to obstructions and dialog cues for the player, the
 * inventory UI, and an automatic corner-peek state machine. The peek machine lives in
 * ultratechState: EnterUltratechState restarts timeinUltratechState and calls one Enter method per
 * state, and UpdateUltratech runs the matching handler each update, resetting everything when any
 * player command arrives. UpdateObstacleAvoidance classifies each nearby non-threatening actor
 * with DetectAvoidanceScenario and hands the scenario to AvoidActor. AvoidActor either bends this
 * actor's obstructed path points sideways or asks the other actor to step aside. The open
 * inventory window is held in _uiInventoryObj, which only the CloseInventory event clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using AI;


public partial class Actor : MonoBehaviour
{
	/// <summary>
	/// True while this actor holds a captive who is still conscious and not yet confined. Once the
	/// captive is in a cell or unconscious, the escort no longer counts, even though captive is
	/// still set.
	/// </summary>
	public bool IsEscorting()
	{
		return this.captive != null && !this.captive.IsUnconscious() && !this.captive.IsConfined();
	}
	
	public bool IsBeingEscorted()
	{
		// A captive who has been confined no longer counts as escorted, but IsCaptured stays true
		// as long as captor is set.
		return this.captor != null && !this.IsConfined();
	}
	
	public bool IsInEscortProcess()
	{
		return this.IsEscorting() || this.IsBeingEscorted();
	}
	
	public bool IsConfined()
	{
		// Confinement needs an assigned cell plus one of two things: the cell flag, or, when
		// remote capture is enabled, a guard in the cell's outer room.
		// ConfinementCellDoor_OnLockStateChange clears the flag when a cell door unlocks.
		return this.confinedCell != null && (this.isConfinedToCell || (Actor.EnableRemoteCapture() && this.confinedCell.IsGuardPresentInOuterRoom()));
	}
	
	public bool IsCaptured()
	{
		return this.captor != null;
	}
	
	public bool IsLockedInConfinement()
	{
		return this.IsConfined() && (!(this.confinedCell != null) || this.confinedCell.IsFullyLocked());
	}
	
	public void ConfinementCellDoor_OnLockStateChange(Door door, bool locked)
	{
		// Only an unlock changes the flag, and locking again does not restore it. After that,
		// IsConfined can stay true only through the remote-capture guard check.
		if (!locked)
		{
			this.isConfinedToCell = false;
		}
	}
	
	/// <summary>
	/// Subscribes ConfinementCellDoor_OnLockStateChange to the doors of this actor's cell, or with
	/// false removes it.
	/// </summary>
	void HookConfinementCellDoors(bool hook)
	{
		if (this.confinedCell != null)
		{
			foreach (Door door in this.confinedCell.CellDoors)
			{
				if (door != null)
				{
					// The handler is removed before it is added, so repeated hook calls leave at
					// most one subscription per door, and passing false only unsubscribes.
					door.OnLockStateChanged -= this.ConfinementCellDoor_OnLockStateChange;
					if (hook)
					{
						door.OnLockStateChanged += this.ConfinementCellDoor_OnLockStateChange;
					}
				}
			}
		}
	}
	
	public bool GetCurrentDestination(out Vector3 currentDestination)
	{
		// The goal point of the active path is preferred, then nextDestination's position. When
		// neither exists, the result is false and the output is Vector3.zero.
		currentDestination = Vector3.zero;
		if (this.currentPath != null && this.currentPath.GetGoalPoint(ref currentDestination))
		{
			return true;
		}
		if (this.nextDestination != null)
		{
			currentDestination = this.nextDestination.position;
			return true;
		}
		return false;
	}
	
	public bool IsHeadedToDestinationPoint(Vector3 destinationCheck, bool test2D)
	{
		// Only traversing or waiting actors count as headed anywhere, so an idle actor with a
		// leftover path returns false.
		if (this.traversalStatus == TraversalStatus.TRAVERSING || this.traversalStatus == TraversalStatus.WAITING)
		{
			Vector3 currentDestination;
			if (this.GetCurrentDestination(out currentDestination))
			{
				// In 2D mode the heights are dropped only when they agree within 3 units.
				// Otherwise they stay in the comparison, and the 0.1 tolerance then fails on the
				// height gap.
				if (test2D && MathAux.Approx(destinationCheck.y, currentDestination.y, 3f))
				{
					destinationCheck.y = 0f;
					currentDestination.y = 0f;
				}
				return MathAux.Approx(destinationCheck, currentDestination, 0.1f);
			}
		}
		return false;
	}
	
	public bool IsHeadedToDestinationPoint(Vector3 destinationCheck)
	{
		return this.IsHeadedToDestinationPoint(destinationCheck, false);
	}
	
	public bool IsHeadedToFinalConfinementPosition()
	{
		if (this.IsConfined())
		{
			// The final spot is the engagement alignment of the cell object. It is compared in 2D
			// so that small floor height differences do not matter.
			GameObject engagementAlignment = this.GetEngagementAlignment(this.confinedCell.gameObject);
			if (engagementAlignment != null && this.IsHeadedToDestinationPoint(engagementAlignment.transform.position, true))
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsInSafeRoom()
	{
		return this._safeRoom != null;
	}
	
	public bool IsLeaderFollowHandshakeComplete()
	{
		bool result = true;
		// The handshake is complete only once the delay timer has run out and no follower still
		// needs a handshake.
		if (this.followHandshakeDelayTimer > Mathf.Epsilon)
		{
			result = false;
		}
		for (int i = 0; i < this.followers.Count; i++)
		{
			Actor actor = this.followers[i];
			if (actor.needsFollowHandshake)
			{
				result = false;
			}
		}
		// This actor's own flag is cleared before the interruption check. An interrupted escort
		// therefore still marks the handshake done here, even though the method returns false.
		if (result)
		{
			this.needsFollowHandshake = false;
		}
		if (this.IsEscortInterrupted())
		{
			result = false;
		}
		return result;
	}
	
	public bool SetToGoToObstruction(GameObject obstruction)
	{
		// Only the player records walk-to obstructions; non-players always get false.
		if (this.isPlayer)
		{
			if (obstruction != null)
			{
				Door component = obstruction.GetComponent<Door>();
				// A door must be interactable, while a non-door object passes this test. Either
				// way the object needs an AINode with a selectable alignment node.
				if (component == null || component.IsInteractable)
				{
					AINode component2 = obstruction.GetComponent<AINode>();
					if (component2 != null)
					{
						AlignmentNode alignmentNode = this.SelectAlignment(component2.Alignments, false, true);
						if (alignmentNode != null)
						{
							// Stores the obstruction and its chosen alignment position together;
							// ClearGoToObstruction resets both.
							this.obstructionToWalkTo = obstruction;
							this.obstructionAlignmentPosition = alignmentNode.transform.position;
							return true;
						}
					}
				}
			}
			return false;
		}
		return false;
	}
	
	public void ClearGoToObstruction()
	{
		if (this.isPlayer)
		{
			this.obstructionToWalkTo = null;
			this.obstructionAlignmentPosition = Vector3.zero;
		}
	}
	
	public void PlayDialogForMovingToTarget(GameObject target)
	{
		if (this.isPlayer)
		{
			float squareDistance;
			if (this.currentPath != null)
			{
				// RoughDistance is squared so that both branches compare in squared units against
				// minSquareDistanceToPlayCue. Short walks play no cue.
				squareDistance = this.currentPath.RoughDistance * this.currentPath.RoughDistance;
			}
			else
			{
				squareDistance = Vector3.SqrMagnitude(target.transform.position - base.transform.position);
			}
			if (squareDistance >= minSquareDistanceToPlayCue)
			{
				// Target types are checked in order: point of interest, then air duct, then
				// item-based interactable. Only the first match is used, so a point of interest
				// that is not a hiding spot plays nothing.
				PointOfInterest component = target.GetComponent<PointOfInterest>();
				if (component != null)
				{
					// Hiding-spot lines play only while perceived threat is below IN_DANGER. When
					// the dialog sheet lacks the cue for that spot type, the generic cue plays
					// instead.
					if (component.IsHidingSpot && this.currentPerception.perceivedThreatLevel < Actor.PerceivedSafetyLevel.IN_DANGER)
					{
						string walkToCue;
						bool cueForWalkingToHidingSpot = HopeDialogIds.GetCueForWalkingToHidingSpot(component.HidingSpotType, out walkToCue);
						if (cueForWalkingToHidingSpot)
						{
							if (DialogManager.DoesCueExist(this.wildDialogSheet, walkToCue))
							{
								this.PlayDialog(walkToCue);
							}
							else
							{
								this.PlayDialog("HidingSpot_WalkTo_Generic");
							}
						}
					}
				}
				else
				{
					AirDuct component2 = target.GetComponent<AirDuct>();
					if (component2 != null)
					{
						this.PlayDialog("ConfirmVent");
					}
					else
					{
						ItemBasedInteractable component3 = target.GetComponent<ItemBasedInteractable>();
						if (component3 != null)
						{
							component3.PlayWalkToDialog(this);
						}
					}
				}
			}
		}
	}
	
	private void OpenInventoryUI()
	{
		// The window reports its closing through CloseInventory, which clears _uiInventoryObj.
		// ToggleInventoryMenu relies on that null check to allow reopening.
		UIInventory uiinventory = InventoryUIInstantiator.InstantiateInventoryUI(this.GetInventory(), this._passportXmlName);
		if (uiinventory != null)
		{
			this._uiInventoryObj = uiinventory.gameObject;
			uiinventory.CloseInventory += this.OnCloseInventoryUI;
		}
	}
	
	public void CloseInventoryUI()
	{
		if (this._uiInventoryObj != null)
		{
			// This only asks the window to close; _uiInventoryObj is cleared later, when the event
			// reaches OnCloseInventoryUI.
			InventoryUIInstantiator.CloseInventoryUI(this._uiInventoryObj);
		}
	}
	
	private void OnCloseInventoryUI(UIInventory uiInventory)
	{
		if (this._uiInventoryObj != null)
		{
			this._uiInventoryObj = null;
		}
		if (uiInventory != null)
		{
			// Detaches the handler from the closed window so it is not left subscribed.
			uiInventory.CloseInventory -= this.OnCloseInventoryUI;
		}
	}
	
	public void ToggleInventoryMenu()
	{
		// Despite its name, this only opens the inventory and does nothing while a window is
		// already open. Players can always open it, while other actors need the Inspect ability
		// unlocked. If no AbilityManager instance exists, nothing opens.
		if (this.GetInventory() != null)
		{
			bool canOpen;
			if (this.IsPlayer())
			{
				canOpen = true;
			}
			else
			{
				AbilityManager abilityManager = AbilityManager.Instance;
				if (abilityManager != null)
				{
					Ability ability = abilityManager.GetAbility(AbilityType.Inspect);
					canOpen = (ability != null && ability.Unlocked);
				}
				else
				{
					canOpen = false;
				}
			}
			if (canOpen && this._uiInventoryObj == null)
			{
				this.OpenInventoryUI();
			}
		}
	}
	
	public void OpenInventoryTapeMenu()
	{
		// Reuses or opens the window, switches it to the no-sidebar style, and then shows
		// communique content.
		UIInventory uiinventory = this.OpenInventoryNoSidebarHelper();
		uiinventory.ChangeContent(UIInventory.ContentType.Communique, true, null);
	}
	
	public void OpenInventoryEncodedPetriDishMenu()
	{
		UIInventory uiinventory = this.OpenInventoryNoSidebarHelper();
		// Shows petri dish content, limited by the filter delegate to encoded dishes.
		uiinventory.ChangeContent(UIInventory.ContentType.PetriDishes, true, new MasterInventory.ItemFilterDelegate(CommonItemFilters.GetEncodedPetriDishItems));
	}
	
	private UIInventory OpenInventoryNoSidebarHelper()
	{
		// An already open window is reused rather than opened a second time.
		if (this._uiInventoryObj == null)
		{
			this.OpenInventoryUI();
		}
		UIInventory component = this._uiInventoryObj.GetComponent<UIInventory>();
		component.SetInventoryStyle(UIInventory.InventoryStyle.FULL_INVENTORY_NO_SIDEBAR);
		return component;
	}
	
	private GameObject GetGoalTarget()
	{
		// Non-AI actors have no goal target. UltratechPeeking compares this against seen actors to
		// decide on SAW_TARGET.
		AICharacter component = base.GetComponent<AICharacter>();
		if (component != null)
		{
			return component.GetGoalTarget();
		}
		return null;
	}
	
	private void EnterUltratechNotActiveState()
	{
		// Leaving the peek machine clears both animator flags, so neither a corner peek nor a
		// shiver stays requested.
		this.ultratechState = Actor.UltratechState.NOT_ACTIVE;
		this.animator.SetBool(AnimHashes.canCornerPeek, false);
		this.animator.SetBool(AnimHashes.shiver, false);
	}
	
	private void EnterUltratechStartingPeekState()
	{
		this.ultratechState = Actor.UltratechState.STARTING_PEEK;
		this.animator.SetBool(AnimHashes.canCornerPeek, true);
		this.ultratechSawGuardTooFar = false;
		this.timeSinceLastPeek = 0f;
		// The peek interval is chosen at random between 8 and 16 seconds each time a peek starts.
		this.timeBetweenPeeks = UnityEngine.Random.Range(8f, 16f);
	}
	
	private void EnterUltratechApproachingCornerState()
	{
		this.ultratechState = Actor.UltratechState.APPROACHING_CORNER;
	}
	
	private void EnterUltratechPeekingState()
	{
		this.ultratechState = Actor.UltratechState.PEEKING;
	}
	
	private void EnterUltratechSawOtherState()
	{
		this.ultratechState = Actor.UltratechState.SAW_OTHER;
		this.PlayDialog("SeeFoe");
		// The shiver animation is requested only when standing still, meaning there is no path or
		// the path is empty.
		if (this.currentPath == null || this.currentPath.Empty())
		{
			this.animator.SetBool(AnimHashes.shiver, true);
		}
	}
	
	private void EnterUltratechSawTargetState()
	{
		this.ultratechState = Actor.UltratechState.SAW_TARGET;
		this.animator.SetBool(AnimHashes.canCornerPeek, false);
	}
	
	private void EnterUltratechWaitingForPlayerInput()
	{
		this.ultratechState = Actor.UltratechState.WAITING_FOR_PLAYER_INPUT;
		this.animator.SetBool(AnimHashes.shiver, true);
		this.animator.SetBool(AnimHashes.canCornerPeek, false);
	}
	
	private void EnterUltratechState(Actor.UltratechState targetState)
	{
		// Every transition restarts the state timer, which the PEEKING and
		// WAITING_FOR_PLAYER_INPUT handlers compare against 7 seconds.
		this.timeinUltratechState = 0f;
		switch (targetState)
		{
		case Actor.UltratechState.NOT_ACTIVE:
			this.EnterUltratechNotActiveState();
			break;
		case Actor.UltratechState.APPROACHING_CORNER:
			this.EnterUltratechApproachingCornerState();
			break;
		case Actor.UltratechState.STARTING_PEEK:
			this.EnterUltratechStartingPeekState();
			break;
		case Actor.UltratechState.PEEKING:
			this.EnterUltratechPeekingState();
			break;
		case Actor.UltratechState.SAW_OTHER:
			this.EnterUltratechSawOtherState();
			break;
		case Actor.UltratechState.SAW_TARGET:
			this.EnterUltratechSawTargetState();
			break;
		case Actor.UltratechState.WAITING_FOR_PLAYER_INPUT:
			this.EnterUltratechWaitingForPlayerInput();
			break;
		}
	}
	
	private void StartUltratechPeek()
	{
		// A peek never starts in gamepad mode, and only starts from NOT_ACTIVE, so a peek that is
		// already running is not restarted.
		if (!InGameOptions.Instance.GamepadMode && this.ultratechState == Actor.UltratechState.NOT_ACTIVE)
		{
			this.EnterUltratechState(Actor.UltratechState.APPROACHING_CORNER);
		}
	}
	
	private void ResetUltratech()
	{
		this.ultratechSawGuardTooFar = false;
		// The scheduled flag is cleared too, so a pending TryToPeek request does not survive a
		// reset.
		this.peekScheduled = false;
		this.animator.SetBool(AnimHashes.shiver, false);
		this.animator.SetBool(AnimHashes.canCornerPeek, false);
		this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
	}
	
	private void CancelPeek()
	{
		// Only the states before anything has been seen are cancelled; SAW_OTHER, SAW_TARGET and
		// the waiting state run to their own end.
		if (this.ultratechState == Actor.UltratechState.APPROACHING_CORNER || this.ultratechState == Actor.UltratechState.STARTING_PEEK || this.ultratechState == Actor.UltratechState.PEEKING)
		{
			this.ResetUltratech();
		}
	}
	
	private void UltratechApproachingCorner()
	{
		bool isMoving = this.traversalStatus == TraversalStatus.TRAVERSING || this.traversalStatus == TraversalStatus.WAITING;
		float distanceToCorner;
		// Other results leave the state at APPROACHING_CORNER so the test repeats next update.
		switch (this.TestPeekAlignment(out distanceToCorner))
		{
		case PeekAlignmentTestResult.ALIGNED:
			// A peek scheduled by TryToPeek skips the threat checks and starts as soon as the
			// actor is aligned.
			if (this.peekScheduled)
			{
				this.EnterUltratechState(Actor.UltratechState.STARTING_PEEK);
				this.peekScheduled = false;
			}
			else if (this.currentPerception.perceivedThreatLevel < Actor.PerceivedSafetyLevel.IN_DANGER)
			{
				// Without a scheduled peek, the actor peeks automatically only if three things
				// hold: it is not in danger, some threat could be visible past the corner, and no
				// influencer is too close.
				if (this.CouldSeeAThreatAroundCorner(this.coverFacing, distanceToCorner, false))
				{
					if (!this.TooCloseToInfluencerToPeek())
					{
						this.EnterUltratechState(Actor.UltratechState.STARTING_PEEK);
					}
					else
					{
						this.ResetUltratech();
					}
				}
				else
				{
					this.ResetUltratech();
				}
			}
			else
			{
				this.ResetUltratech();
			}
			break;
		case PeekAlignmentTestResult.TOO_FAR:
		case PeekAlignmentTestResult.TOO_CLOSE:
			// Being too close or too far is tolerated while still moving, since the actor may yet
			// reach a good spot. Once it has stopped, the attempt is abandoned.
			if (!isMoving)
			{
				this.ResetUltratech();
			}
			break;
		default:
			break;
		}
	}
	
	private void TryToPeek()
	{
		// Setting the flag before starting makes UltratechApproachingCorner bypass the automatic
		// threat checks once alignment is reached.
		this.peekScheduled = true;
		this.StartUltratechPeek();
	}
	
	private int TestPeekAlignment(out float distanceToCornerInFront)
	{
		// Compares the negated right axis, scaled by CoverFacingToFloat, with the most recent
		// cover normal. The actor counts as aligned to cover when they are within 10 degrees.
		float coverNormalAngle = MathAux.AngleSignedInDegrees(base.transform.right * this.CoverFacingToFloat() * -1f, this.mostRecentCoverNormal, base.transform.up);
		if (Mathf.Abs(coverNormalAngle) < 10f)
		{
			DoorCollider doorCollider;
			if (this.IsFacingOutsideCorner(this.coverFacing, out distanceToCornerInFront, out doorCollider))
			{
				if (doorCollider != null)
				{
					return PeekAlignmentTestResult.DOOR_BLOCKING;
				}
				// The corner must lie strictly between the two limits. For example, with limits of
				// 0.5 and 2, a corner 1.2 away is ALIGNED, one 2.5 away is TOO_FAR, and one 0.3
				// away is TOO_CLOSE.
				if (distanceToCornerInFront > this.ultratechMinimumCornerPeekDistnance)
				{
					if (distanceToCornerInFront < this.ultratechMaximumCornerPeekDistnance)
					{
						return PeekAlignmentTestResult.ALIGNED;
					}
					return PeekAlignmentTestResult.TOO_FAR;
				}
				return PeekAlignmentTestResult.TOO_CLOSE;
			}
			return PeekAlignmentTestResult.NOT_FACING_CORNER;
		}
		// No corner test was made, so the distance is reported as infinite.
		distanceToCornerInFront = float.PositiveInfinity;
		return PeekAlignmentTestResult.NOT_ALIGNED_TO_COVER;
	}
	
	private bool TooCloseToInfluencerToPeek()
	{
		List<Influencer> allInfluencers = this.influencee.GetAllInfluencers();
		if (allInfluencers != null && allInfluencers.Count > 0)
		{
			for (int i = 0; i < allInfluencers.Count; i++)
			{
				Influencer influencer = allInfluencers[i];
				Vector3 fromInfluencer = base.transform.position - influencer.transform.position;
				// An actor standing in front of an influencer needs more room: at least 4 units
				// (16 squared) in front, against 2 units (4 squared) behind.
				bool inFront = Vector3.Dot(influencer.transform.forward, fromInfluencer) > 0f;
				float sqrDistance = Vector3.SqrMagnitude(fromInfluencer);
				float minSqrDistance = (!inFront) ? 4f : 16f;
				if (sqrDistance < minSqrDistance)
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}
	
	private bool CouldSeeAThreatAroundCorner(Facing testFacing, float distanceToCorner, bool newThreatsOnly)
	{
		if (this.currentWaypoint != null)
		{
			List<Influencer> allInfluencers = this.influencee.GetAllInfluencers();
			if (allInfluencers != null && allInfluencers.Count > 0)
			{
				float horizontalSightAngle = this.sensors.HorizontalSightAngle;
				float sightDistanceSqr = this.sensors.SightDistanceSqr;
				// The view direction is tilted a quarter of the way from straight out of the cover
				// (the waypoint's back) toward the cover-facing side.
				Vector3 viewDirection = Vector3.Lerp(-this.currentWaypoint.transform.forward, this.currentWaypoint.transform.right * this.CoverFacingToFloat(), 0.25f);
				// The probe point sits just past the corner, at the corner distance plus 0.3 along
				// the tested side, and at sensor height.
				Vector3 probePoint = base.transform.position + base.transform.right * this.LeftRightFacingToFloat(testFacing) * (distanceToCorner + 0.3f);
				probePoint.y = this.sensors.transform.position.y;
				for (int i = 0; i < allInfluencers.Count; i++)
				{
					Influencer influencer = allInfluencers[i];
					Vector3 toInfluencer = influencer.transform.position - probePoint;
					// Height is dropped so that the angle and range tests are purely horizontal.
					toInfluencer.y = 0f;
					float angle = Vector3.Angle(viewDirection, toInfluencer);
					if (angle < horizontalSightAngle)
					{
						float sqrDistance = Vector3.SqrMagnitude(toInfluencer);
						if (sqrDistance < sightDistanceSqr)
						{
							if (this.IsTargetAThreat(influencer.gameObject))
							{
								// With newThreatsOnly, threats the sensors already know about are
								// skipped. UltratechApproachingCorner passes false, so any threat
								// counts there.
								if (!newThreatsOnly || !this.sensors.IsAwareOf(influencer.gameObject))
								{
									// Sight is tested from the probe point to 1.6 units above the
									// influencer's position, and any hit on a sight-blocking layer
									// hides the influencer.
									Vector3 sightTarget = influencer.transform.position + Vector3.up * 1.6f;
									RaycastHit raycastHit;
									if (!Physics.Linecast(probePoint, sightTarget, out raycastHit, RepubliqueCollision.BlockActorSightLayers))
									{
										return true;
									}
								}
							}
						}
					}
				}
				return false;
			}
			return false;
		}
		return false;
	}
	
	public void DebugTestPeek()
	{
		this.EnterUltratechStartingPeekState();
	}
	
	private void UltratechStartingPeek()
	{
		// Both checks run in the same update; if the pose value passes 0.1 and the animation is
		// also ending, the later transition wins and the state ends at NOT_ACTIVE.
		if (this.IsPlayingAnimationTag(AnimHashes.cornerPeek, 0, out _, true))
		{
			float ultratech = this.animator.GetFloat(AnimHashes.ultratech);
			if (ultratech > 0.1f)
			{
				this.EnterUltratechState(Actor.UltratechState.PEEKING);
			}
			if (this.IsEndingAnimationTag(AnimHashes.cornerPeek, 0))
			{
				this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
			}
		}
	}
	
	private void UltratechSawTarget()
	{
		// SAW_TARGET ends once the peek animation is ending or no longer playing.
		if (this.IsEndingAnimationTag(AnimHashes.cornerPeek, 0))
		{
			this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
		}
		else if (!this.IsPlayingAnimationTag(AnimHashes.cornerPeek, 0))
		{
			this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
		}
	}
	
	private void UltratechSawOther()
	{
		// Actors that are stopped or waiting move on to shiver and wait for input; moving actors
		// simply drop out of the peek.
		if (this.traversalStatus == TraversalStatus.COMPLETE || this.traversalStatus == TraversalStatus.WAITING)
		{
			this.EnterUltratechState(Actor.UltratechState.WAITING_FOR_PLAYER_INPUT);
		}
		else
		{
			this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
		}
	}
	
	private void UltratechPeeking()
	{
		float ultratech = this.animator.GetFloat(AnimHashes.ultratech);
		// A pose value above 0.1 means the peek is up, so detected actors are scanned. Otherwise
		// the peek is winding down.
		if (ultratech > 0.1f)
		{
			this.ultratechSawGuardTooFar = false;
			List<Sensors.CachedObjectComponents> objectsDetected = this.sensors.GetObjectsDetected();
			if (objectsDetected != null)
			{
				bool sawTarget = false;
				bool sawOther = false;
				for (int i = 0; i < objectsDetected.Count; i++)
				{
					Sensors.CachedObjectComponents cachedObjectComponents = objectsDetected[i];
					GameObject gameObject = cachedObjectComponents.gameObject;
					Actor actor = cachedObjectComponents.actor;
					// Only visible actors that are not the player and not incapacitated count.
					// Those 7 units (49 squared) or farther away only set ultratechSawGuardTooFar.
					if (actor != null && !actor.IsPlayer() && !actor.IsIncapacitated() && this.sensors.IsTargetVisible(gameObject))
					{
						float sqrDistance = Vector3.SqrMagnitude(this._cachedTransform.position - cachedObjectComponents.transform.position);
						if (sqrDistance < 49f)
						{
							// When not attacking, an actor noticed within the last 0.5 seconds
							// counts as other. During an attack that has not completed, the goal
							// target counts as target and anyone else as other.
							if (this.attackingStatus == AttackingStatus.NOT_ATTACKING)
							{
								sawOther = this.sensors.BecameAwareOfActorRecently(actor, 0.5f);
							}
							else if (sqrDistance < 49f && this.attackingStatus != AttackingStatus.COMPLETED_ATTACKING)
							{
								GameObject goalTarget = this.GetGoalTarget();
								if (goalTarget == gameObject)
								{
									sawTarget = true;
								}
								else
								{
									sawOther = this.sensors.BecameAwareOfActorRecently(actor, 0.5f);
								}
							}
						}
						else
						{
							this.ultratechSawGuardTooFar = true;
						}
					}
				}
				// Seeing the target takes priority over seeing someone else.
				if (sawTarget)
				{
					this.EnterUltratechState(Actor.UltratechState.SAW_TARGET);
				}
				else if (sawOther)
				{
					this.EnterUltratechState(Actor.UltratechState.SAW_OTHER);
				}
			}
		}
		else
		{
			if (this.ultratechSawGuardTooFar)
			{
				this.ultratechSawGuardTooFar = false;
			}
			// With an active path the peek is reset at once. Without one, it ends when the peek
			// animation ends or stops playing.
			if (this.currentPath == null || this.currentPath.Empty())
			{
				if (this.IsEndingAnimationTag(AnimHashes.cornerPeek, 0))
				{
					this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
				}
				else if (!this.IsPlayingAnimationTag(AnimHashes.cornerPeek, 0))
				{
					this.EnterUltratechState(Actor.UltratechState.NOT_ACTIVE);
				}
			}
			else
			{
				this.ResetUltratech();
			}
		}
		// Seven seconds in PEEKING force a reset, unless a transition above has just restarted the
		// timer.
		if (this.timeinUltratechState > 7f)
		{
			this.ResetUltratech();
		}
	}
	
	private void UltratechWaitingForPlayerInput()
	{
		// The peek flag is forced off on every update while waiting.
		this.animator.SetBool(AnimHashes.canCornerPeek, false);
		if (this.inputInformation.ReceivedAnyCommand)
		{
			this.ResetUltratech();
		}
		else if (this.IsEndingAnimationTag(AnimHashes.shiver, 0) || this.timeinUltratechState > 7f)
		{
			this.ResetUltratech();
		}
	}
	
	private void UpdateUltratech()
	{
		ProfileHelper.BeginiOSSample("UpdateUltratech");
		if (this.ultratechState != Actor.UltratechState.NOT_ACTIVE)
		{
			switch (this.ultratechState)
			{
			case Actor.UltratechState.APPROACHING_CORNER:
				this.UltratechApproachingCorner();
				break;
			case Actor.UltratechState.STARTING_PEEK:
				this.UltratechStartingPeek();
				break;
			case Actor.UltratechState.PEEKING:
				this.UltratechPeeking();
				break;
			case Actor.UltratechState.SAW_OTHER:
				this.UltratechSawOther();
				break;
			case Actor.UltratechState.SAW_TARGET:
				this.UltratechSawTarget();
				break;
			case Actor.UltratechState.WAITING_FOR_PLAYER_INPUT:
				this.UltratechWaitingForPlayerInput();
				break;
			}
		}
		// Any player command resets the machine after the state handler has run, including while
		// it is NOT_ACTIVE.
		if (this.inputInformation.ReceivedAnyCommand)
		{
			this.ResetUltratech();
		}
		ProfileHelper.EndiOSSample();
	}
	
	private bool ShouldDetectAvoidanceScenarios()
	{
		// Avoidance is detected only while traversing, and only if the actor is not already
		// avoiding, attacking or in a synced animation.
		return this.traversalStatus == TraversalStatus.TRAVERSING && this.avoidanceStatus == AvoidanceStatus.NOT_AVOIDING && this.attackingStatus == AttackingStatus.NOT_ATTACKING && this.syncAnimationStatus == SyncAnimationStatus.NOT_ACTIVE;
	}
	
	private bool CanMoveOutOfWayOfOthers()
	{
		// Escorts, incapacitated actors and gamepad players cannot step aside, and neither can
		// engaging actors unless they are being escorted.
		return this.syncAnimationStatus == SyncAnimationStatus.NOT_ACTIVE && this.attackingStatus == AttackingStatus.NOT_ATTACKING && (this.engagementStatus != Actor.EngagementStatus.ENGAGING || this.IsBeingEscorted()) && !this.IsIncapacitated() && !this.IsEscorting() && !this.IsGamepadPlayer();
	}
	
	private void UpdateObstacleAvoidance()
	{
		ProfileHelper.BeginiOSSample("UpdateObstacleAvoidance");
		if (this.obstacleAvoidanceTrigger != null && this.ShouldDetectAvoidanceScenarios() && this.nextDestination != null && this.obstacleAvoidanceTrigger.ActorsInTrigger.Count > 0)
		{
			bool closeOrFacingDestination;
			Vector3 toDestination = this.nextDestination.position - base.transform.position;
			// A destination less than 1 unit higher counts as close when it is within 0.4
			// horizontally (0.16 squared). Otherwise the actor must face within 15 degrees of it
			// for avoidance to run.
			if (toDestination.y < 1f)
			{
				closeOrFacingDestination = (MathAux.SqrMagnitudeIgnoreY(toDestination) < 0.16000001f);
			}
			else
			{
				closeOrFacingDestination = false;
			}
			if (!closeOrFacingDestination)
			{
				closeOrFacingDestination = (Vector3.Angle(base.transform.forward, toDestination) < 15f);
			}
			if (closeOrFacingDestination)
			{
				for (int i = 0; i < this.obstacleAvoidanceTrigger.ActorsInTrigger.Count; i++)
				{
					// The loop stops at the first actor that makes this one actively avoid.
					if (this.avoidanceStatus == AvoidanceStatus.ACTIVELY_AVOIDING)
					{
						break;
					}
					Actor actor = this.obstacleAvoidanceTrigger.ActorsInTrigger[i];
					// Actors already avoiding, unconscious actors and threats are left alone.
					if (actor.avoidanceStatus != AvoidanceStatus.ACTIVELY_AVOIDING)
					{
						if (!actor.IsUnconscious())
						{
							if (!this.IsTargetAThreat(actor))
							{
								List<PathPoint> obstructedPathpoints;
								ObstacleAvoidance.Scenario scenario = this.DetectAvoidanceScenario(actor, out obstructedPathpoints);
								this.AvoidActor(actor, obstructedPathpoints, scenario);
							}
						}
					}
				}
			}
		}
		ProfileHelper.EndiOSSample();
	}
	
	private void AvoidActor(Actor other, List<PathPoint> obstructedPathpoints, ObstacleAvoidance.Scenario scenario)
	{
		// The clearance is the sum of both capsule radii; for example, 0.3 + 0.3 gives 0.6.
		float moveDistance = this.GetCapsuleRadius() + other.GetCapsuleRadius();
		bool canMoveAside = this.CanMoveOutOfWayOfOthers();
		if (scenario == ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION)
		{
			// An actor standing on the destination itself has to move, while this actor keeps its
			// path.
			other.MoveOutOfActorsWay(this, moveDistance);
		}
		else if (scenario == ObstacleAvoidance.Scenario.STANDING_ON_PATHPOINT)
		{
			// Tries three steps in order. First this actor bends its own path points, then the
			// other actor is asked to move. Last comes a compromise where each moves by only its
			// own radius.
			if (!canMoveAside || !this.AvoidActorOnPathpoints(other, moveDistance, obstructedPathpoints))
			{
				if (!other.MoveOutOfActorsWay(this, moveDistance))
				{
					if (canMoveAside)
					{
						this.AvoidActorOnPathpoints(other, this.GetCapsuleRadius(), obstructedPathpoints);
						other.MoveOutOfActorsWay(this, other.GetCapsuleRadius());
					}
				}
			}
		}
		else if (scenario == ObstacleAvoidance.Scenario.STANDING_IN_PATH)
		{
			// Follows the same order as above, but sidesteps to the right within the path.
			if (!canMoveAside || !this.AvoidActorInPath(other, Facing.RIGHT, moveDistance, true))
			{
				if (!other.MoveOutOfActorsWay(this, moveDistance))
				{
					if (canMoveAside)
					{
						this.AvoidActorInPath(other, Facing.RIGHT, this.GetCapsuleRadius(), true);
						other.MoveOutOfActorsWay(this, other.GetCapsuleRadius());
					}
				}
			}
		}
		else if (scenario == ObstacleAvoidance.Scenario.MOVING_OPPOSITE)
		{
			Facing facing;
			// A signed angle above 10 degrees between the destination direction and the other
			// actor picks LEFT; otherwise, or with no destination, RIGHT. Both actors use the same
			// side.
			if (this.nextDestination != null)
			{
				Vector3 from = other.transform.position - base.transform.position;
				Vector3 to = this.nextDestination.position - base.transform.position;
				from.y = 0f;
				to.y = 0f;
				if (MathAux.AngleSignedInDegrees(to, from, Vector3.up) > 10f)
				{
					facing = Facing.LEFT;
				}
				else
				{
					facing = Facing.RIGHT;
				}
			}
			else
			{
				facing = Facing.RIGHT;
			}
			bool movedSelf = this.AvoidActorInPath(other, facing, moveDistance, false);
			bool movedOther = other.AvoidActorInPath(this, facing, moveDistance, false);
			// The opposite side is tried for both actors only when neither could step aside on the
			// first side.
			if (!movedSelf && !movedOther)
			{
				movedSelf |= this.AvoidActorInPath(other, this.ReverseLeftRightFacing(facing), moveDistance, false);
				movedOther |= other.AvoidActorInPath(this, this.ReverseLeftRightFacing(facing), moveDistance, false);
			}
		}
	}
	
	private bool AvoidActorOnPathpoints(Actor other, float moveDistance, List<PathPoint> obstructedPathpoints)
	{
		Vector3[] rightPoints = new Vector3[obstructedPathpoints.Count];
		Vector3[] leftPoints = new Vector3[obstructedPathpoints.Count];
		Vector3 travelDirection = (this.nextDestination != null) ? (this.nextDestination.position - base.transform.position) : base.transform.forward;
		travelDirection.y = 0f;
		// Removing height and negating the cross product with up gives the horizontal right-hand
		// side of travel.
		Vector3 rightSide = -Vector3.Cross(travelDirection, Vector3.up).normalized;
		Vector3 raisedPosition = base.transform.position + Vector3.up * 0.4f;
		bool rightFits = true;
		bool leftFits = true;
		for (int i = 0; i < obstructedPathpoints.Count; i++)
		{
			PathPoint previousPathpoint;
			Vector3 segmentEnd;
			// Each obstructed point is bounded by the next path point (or the destination, or the
			// raised position) and by the previous path point. A point not on the path uses the
			// raised position and the path's last point instead.
			if (this.currentPath != null && this.currentPath.Path != null && !this.currentPath.Empty())
			{
				if (this.currentPath.Path.Contains(obstructedPathpoints[i]))
				{
					int pathIndex = this.currentPath.Path.IndexOf(obstructedPathpoints[i]);
					if (pathIndex + 1 < this.currentPath.Path.Count)
					{
						PathPoint pathPoint = this.currentPath.Path[pathIndex + 1];
						if (pathPoint != null)
						{
							segmentEnd = pathPoint.position;
						}
						else if (this.nextDestination != null)
						{
							segmentEnd = this.nextDestination.position;
						}
						else
						{
							segmentEnd = raisedPosition;
						}
					}
					else
					{
						segmentEnd = base.transform.position;
					}
					if (pathIndex - 1 >= 0)
					{
						previousPathpoint = this.currentPath.Path[pathIndex - 1];
					}
					else
					{
						previousPathpoint = null;
					}
				}
				else
				{
					segmentEnd = base.transform.position + Vector3.up * 0.4f;
					previousPathpoint = this.currentPath.Path.Last<PathPoint>();
				}
			}
			else
			{
				segmentEnd = base.transform.position + Vector3.up * 0.4f;
				previousPathpoint = null;
			}
			// Both sides are tried for each point. A side drops out at its first failure, and the
			// loop stops once both have failed.
			if (rightFits)
			{
				Vector3 rightPoint;
				if (this.CanPlaceAvoidancePointBetween(obstructedPathpoints[i].position, rightSide, segmentEnd, previousPathpoint, moveDistance, out rightPoint))
				{
					rightPoints[i] = rightPoint;
				}
				else
				{
					rightFits = false;
					if (!leftFits)
					{
						break;
					}
				}
			}
			if (leftFits)
			{
				Vector3 leftPoint;
				if (this.CanPlaceAvoidancePointBetween(obstructedPathpoints[i].position, -rightSide, segmentEnd, previousPathpoint, moveDistance, out leftPoint))
				{
					leftPoints[i] = leftPoint;
				}
				else
				{
					leftFits = false;
					if (!rightFits)
					{
						break;
					}
				}
			}
		}
		// The right side is preferred. A side is applied only if every obstructed point fit, in
		// which case those shared path points are moved in place and flagged as avoidance points.
		if (rightFits)
		{
			for (int j = 0; j < obstructedPathpoints.Count; j++)
			{
				obstructedPathpoints[j].position = rightPoints[j];
				obstructedPathpoints[j].avoidancePoint = true;
			}
			this.avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
			return true;
		}
		if (leftFits)
		{
			for (int k = 0; k < obstructedPathpoints.Count; k++)
			{
				obstructedPathpoints[k].position = leftPoints[k];
				obstructedPathpoints[k].avoidancePoint = true;
			}
			this.avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
			return true;
		}
		// Nothing is changed when neither side fits, and the caller then falls back to moving the
		// other actor.
		return false;
	}
}
