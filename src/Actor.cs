/*
 * Sets up and runs one character, player or guard, each frame. SetNonSerializedData returns
 * runtime fields to their starting values and subscribes the escort event handlers. OnDespawned
 * removes those same handlers and releases the weapon, particles and loot pouch.
 * LoadUniqueCharacterData pulls loadout, passport, dialog and patrol data from the spawner, and
 * CreateStateData and LoadStateData carry position, inventory and combat effect across a save.
 * Update drives awareness and perception first, then movement, cover, corner peeking and weapon
 * holstering, then animation parameters. Every step reads and writes the fields this partial class
 * shares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Actor : MonoBehaviour
{
	#region Initialization

	/// <summary>
	/// Resets every runtime field to a known start, so an actor that is spawned again carries no
	/// earlier path, target, weapon or cover state. It also adds event handlers. OnDespawned
	/// removes the same ones, so calling this twice with no despawn in between adds each handler
	/// twice.
	/// </summary>
	private void SetNonSerializedData()
	{
		alignmentSelectionTestData = new AlignmentSelectionTestData();
		HighlyAwareOfAnyThreat = false;
		finishingHolsterAnimation = false;
		idle = false;
		overGamepadControl = false;
		currentPath = null;

		targetOneShotTag = AnimHashes.noAnimation;
		targetOneShotParam = AnimHashes.noAnimation;
		targetOneShotLayer = -1;
		matchTargetStarter = null;
		doorAlignmentTransform = null;

		attackFromHiding = new AttackFromHidingData();
		attackFromHiding.Clear();

		decelerateToDestination = true;
		actorRequestingPause = null;
		timeOnCurrentWaitDirection = 0;
		currentWaitDirectionIndex = -1;
		playedAnimOnPatrolIdle = false;
		triedToPlayDialogOnRadioAnimation = false;

		explicitPOI = null;

		timeSinceLastCoverEvaluation = 0.0f;
		wasPreviouslySafe = true;
		timeSinceLastPeek = 0.0f;
		// Infinity makes the time since the last pathfind exceed any finite limit from the start.
		// Update only adds Time.deltaTime, so it stays infinite until another method resets it.
		timeSinceLastPathfind = float.PositiveInfinity;
		timeAttemptingCapture = 0f;
		timeSafeInCautious = 0f;

		waitingToConfirmWalkCommand = false;
		automaticCoverSelection = false;
		onAutoCoverMovement = false;
		enableAutoCoverMovement = false;

		EnableRootMotion = true;

		scheduledRadioCall = RadioCallType.NoCallRequired;

		radioStatus = RadioStatus.NO_CALL;

		hasRaisedGlobalThreatLevelAfterLastStimuli = false;

		timeWaitingForPathClearance = 0f;

		_uiInventoryObj = null;
		alignedToOpenDoor = false;
		currentAirDuct = null;
		smartObjectBeingUsed = null;
		coverStatus = global::CoverStatus.NotInCover;
		attackingStatus = AttackingStatus.NOT_ATTACKING;

		combatStance = CombatStance.NotReady;
		attemptingCapture = false;
		combatStanceExitTimer = 0.0f;
		crawlCoverStatus = CrawlCoverStatus.NotInCrawlCover;
		targetAINode = null;

		observationAlignment = null;

		engagementStatus = EngagementStatus.NONE;

		coverFacing = Facing.RIGHT;
		targetOneShotType = OneShotType.BOOLEAN;
		syncAnimationStatus = SyncAnimationStatus.NOT_ACTIVE;
		pairedAnimationPartner = null;
		avoidanceStatus = AvoidanceStatus.NOT_AVOIDING;
		rotationDirection = RotationDirection.Shortest;
		requestedRotationDirection = RotationDirection.Shortest;

		usedPointOfInterest = null;

		minimumPerceivedSafetyLevel = PerceivedSafetyLevel.SAFE;
		investigatedWhileUnconscious = false;

		equippedWeapon = null;
		unholsteredWeapon = null;
		activeWeapon = null;
		playHolsterAnimation = false;
		timeEquippingWeapon = 0;

		attackInfo = null;
		HighlyAwareOfAnyThreat = false;

		// Each actor draws its own interval once per reset. Starting the elapsed time at infinity
		// lets the first use happen whenever the other conditions allow it.
		intervalBetweenPoiUses = UnityEngine.Random.Range(minTimeBetweenPoiUses, maxTimeBetweenPoiUses);
		timeSinceLastPoiUse = float.PositiveInfinity;
		TimeUsingPoi = 0.0f;

		//Initialized data
		currentHidingSpot = null;
		currentDistractionObject = null;
		lookAtDistractionBeforeGoto = false;
		hidingSpotState = HidingSpotState.OUTSIDE;
		currentWaypoint = null;
		// Update relocates the current waypoint only after moving more than 0.1 units from this
		// snapshot, so it must start at the actor's present position.
		_lastWaypointUpdatePosition = _cachedTransform.position;
		tooFarWaypointSource = null;
		tooFarWaypointDestination = null;
		tooFarObstructions = null;

		ResetPursuitWaitingDistance();

		moving = 0;
		timePlayingMovementAnimations = 0;

		previousRotationDirection = RotationDirection.Clockwise;
		previousRotationSpeed = 0;

		captive = null;
		captor = null;
		confinedCell = null;
		isConfinedToCell = false;
		followHandshakeDelayTimer = 0f;
		confiningStatus = EConfiningStatus.NOT_CONFINING;
		confinedPerson = null;

		// Every actor handles the restrictive-door event, but only escort leaders listen for
		// distractions and radio jamming. OnDespawned checks IsEscortLeader again to unsubscribe,
		// so the result must be the same at both times.
		OnNewRestrictiveDoorPerceived += this.HandleEscortDoorLocked;
		if (IsEscortLeader())
		{
			OnNewDistractionPerceived += this.StartEscortInterruptByDistraction;
			OnRadioJammed += StartEscortInterruptByRadio;
		}
		needsLeaderToWait = false;
		needsToWaitForLeader = false;

		targetHeading = transform.forward;
		requestedHeading = transform.forward;
		maxAngleToMatchRequestedHeading = 0.0f;
		hasRequestedHeading = false;
		snapRotation = false;

		timeAttemptingAnimationTurn = 0.0f;
		animationTurnDir = 0;
		startAnimationTurn = false;
		startedMatchTargetForTurn = false;

		nextCoverHeight = initialColliderHeight;
		coverHeightEvaluationTimer = 0.0f;
		coverHeightMeasurementCountDifference = 0;
		desiredCapsuleHeight = initialColliderHeight;

		// Both branches set rubberBanding and smoothPath the same way. Only ignoreCover differs:
		// player routes take cover into account and all other routes ignore it.
		if (isPlayer)
		{
			pathfindOptions.ignoreCover = false;
			pathfindOptions.rubberBanding = true;
			pathfindOptions.smoothPath = true;
		}
		else
		{
			pathfindOptions.ignoreCover = true;
			pathfindOptions.rubberBanding = true;
			pathfindOptions.smoothPath = true;
		}
		hasPerceptionChanged = false;
		intentionToRun = false;
		blockRun = false;
		// Non-players start with covering blocked and aware of every point of interest. The player
		// starts with neither.
		blockCovering = !isPlayer;
		forceReplan = false;
		maxPeekDistanceSqr = 100.0f;
		peekScheduled = false;
		respectAnimationRotation = false;
		timeBetweenPeeks = 8f;
		peekEnabled = true;
		if (inputInformation != null)
		{
			inputInformation.Clear();
		}
		escapeCooldownTimer = 0.0f;

		awareOfAllPointsOfInterest = !isPlayer;

		if (isPlayer)
		{
			ultratechSawGuardTooFar = false;
			previousNumberOfInfluencers = 0;
		}

		mostRecentCoverPoint = null;
		_stealingStatus = EStealingStatus.NOT_STEALING;
		_lastTimeStoleFrome = float.NegativeInfinity;

		// Infinity marks an entry as having no recorded use. The loop writes exactly 38 entries,
		// so timeActionsUsed must hold at least that many or an IndexOutOfRangeException is
		// thrown.
		for (int i = 0; i < 38; ++i)
		{
			timeActionsUsed[i] = float.PositiveInfinity;
		}

		smartObjectsInRange.Clear();

		followers.Clear();

		// The list is static and shared by all actors. It is created once with room for every
		// known door, and after that each actor's reset clears it for every actor.
		if (Actor.allRestrictiveDoors == null)
		{
			Actor.allRestrictiveDoors = new List<Door>(Door.AllDoors.Count);
		}
		else
		{
			Actor.allRestrictiveDoors.Clear();
		}

		currentHeightNormalized = 1.0f;

		if (coverDetector != null && coverDetector.enabled)
		{
			coverDetector.SetTestDistance(0.8f);
		}

		// This stores the square of twice the capsule radius, so it can be compared with
		// sqrMagnitude values without a square root. For example, a radius of 0.3 gives 0.6
		// squared, which is 0.36.
		sqrDistanceToUpdatePath = GetCapsuleRadius() * 2f * GetCapsuleRadius() * 2f;

		if (pathFinderAStar != null)
		{
			// The pathfinder must know whether this actor can use cover, because route costs
			// differ.
			pathFinderAStar.SetAbleToCover(CanTakeCover());
		}

		ClearActionData();
	} // SetNonSerializedData()

	/// <summary>
	/// Copies the configured sight and hearing values into the sensors and the influencer, each
	/// only if present. In gamepad mode only the close-range fields of view are widened by the
	/// adjustments, and the normal cones stay unchanged. The influencer receives only the normal
	/// distance and horizontal angle.
	/// </summary>
	private void ApplyGuardConfigDependentData()
	{
		if (sensors != null)
		{
			sensors.SightDistance = normalSightDistance;
			sensors.CloseSightDistance = closeRangeSightDistance;
			if(InGameOptions.Instance.GamepadMode)
				sensors.SetFieldOfViews(normalHorizontalFOV, normalVerticalFOV, closeRangeHorizontalFOV+gamepadCloseHorizontalFOVAdjustment, closeRangeVerticalFOV+gamepadCloseVerticalFOVAdjustment);
			else 
				sensors.SetFieldOfViews(normalHorizontalFOV, normalVerticalFOV, closeRangeHorizontalFOV, closeRangeVerticalFOV);

			sensors.MaximumHearingDistance = maximumHearingDistance;
		}

		if (influencer != null)
		{
			influencer.SetSightDistance(normalSightDistance);
			influencer.SetSightFieldOfView(normalHorizontalFOV);
		}
	}

	/// <summary>
	/// Reads per-character data from whichever spawner created this actor, and does nothing without
	/// a Spawnee. The generic spawner part, the CharacterSpawner part and the IPatrolRoutes part
	/// are checked independently, so one spawner object can supply any mix of them.
	/// </summary>
	public void LoadUniqueCharacterData()
	{
		Spawnee spawnee = GetComponent<Spawnee>();
		if (spawnee != null)
		{
			Spawner spawner = spawnee.Spawner;
			if (spawner != null)
			{
				analyticsId = spawner.name;
				NonInventoryLoadoutMgr nonInventoryLoadoutMgr = spawner.GetComponent<NonInventoryLoadoutMgr>();
				if (nonInventoryLoadoutMgr != null)
				{
					nonInventoryLoadoutMgr.CopyDataTo(nonInventoryLoadout);
				}
				else
				{
					// Clearing here stops a loadout from an earlier spawn from surviving when the
					// new spawner has no loadout manager.
					nonInventoryLoadout.Clear();
				}
				Resistances resistances = spawner.GetComponent<Resistances>();
				if (resistances != null)
				{
					// Resistances are written after the loadout manager's copy, into the same
					// loadout object, and only then is the equipment set up from it.
					resistances.CopyDataTo(nonInventoryLoadout);
				}
				SetUpNonInventoryEquipment();
			}

			CharacterSpawner characterSpawner = spawnee.Spawner as CharacterSpawner;
			if (characterSpawner != null)
			{
				_passportXmlName = characterSpawner.PassportXmlName;
				LoadPassportData();
				wildDialogSheet = characterSpawner.GetDialogSheetName();
				// The requester is pointed at the new sheet before Request, so the load is for
				// this character's dialog.
				wildDialogSheetRequester.Reassign(wildDialogSheet);
				wildDialogSheetRequester.Request();
			}


			IPatrolRoutes iPatrolRoutes = spawnee.Spawner as IPatrolRoutes;
			if (iPatrolRoutes != null)
			{
				SetPatrolRoutesForGlobalThreatLevels(iPatrolRoutes);
			}
		}
	}

	/// <summary>
	/// Looks up the labelname entry in the passport XML items. It falls back to the fixed
	/// placeholder name when the key is missing or its value is empty, then pushes the result to
	/// the body scan component if there is one.
	/// </summary>
	private void LoadPassportData()
	{
		Dictionary<string, string> items = UILoadPassportXML.GetXmlItems(_passportXmlName, true);
		string passportNameFromXml;
		if (items.TryGetValue("labelname", out passportNameFromXml))
		{
			if (string.IsNullOrEmpty(passportNameFromXml) == false)
			{
				_passportName = passportNameFromXml;
			}
			else
			{
				_passportName = "Me, Change";
			}
		}
		else
		{
			_passportName = "Me, Change";
		}
		if (bodyScanHack != null)
		{
			bodyScanHack.UpdatePassportName(_passportName);
		}
	} // LoadPassportData

	private void ClearPerceptionData()
	{
		currentPerception.Clear();
		previousPerception.Clear();
	}
	#endregion

	#region State Saving/Loading
	/// <summary>
	/// Restores a saved character. Elapsed time is measured in scaled gameplay time since the data
	/// was written. A saved effect with 20 left and 5 elapsed is restored with 15 left. An expired
	/// effect is dropped. The saved pose is applied if the effect is still running, or if less than
	/// 15.0 has passed. A null stateData is treated as a conscious actor with nothing restored.
	/// </summary>
	public void LoadStateData(CharacterStateData stateData)
	{
		bool wasUnconscious;
		if (stateData != null)
		{
			double timeSinceDataWritten = ProgressionMgr.Instance.ScaledGamePlayTime - stateData.TimeDataWritten;
			bool wasLoadAppropriate;
			if (stateData.PrimaryCombatEffect != null)
			{
				double timeLeftOnEffect = stateData.PrimaryCombatEffect.TimeLeft - timeSinceDataWritten;
				if (timeLeftOnEffect > 0.0)
				{
					currentPerception.primaryCombatEffect = stateData.PrimaryCombatEffect.Copy();
					currentPerception.primaryCombatEffect.TimeLeft = (float)timeLeftOnEffect;
					wasUnconscious = currentPerception.primaryCombatEffect.IsUnconsciousEffect();
					wasLoadAppropriate = true;
				}
				else
				{
					wasUnconscious = false;
					wasLoadAppropriate = timeSinceDataWritten < 15.0;
				}
			}
			else
			{
				wasUnconscious = false;
				wasLoadAppropriate = timeSinceDataWritten < 15.0;
			}

			if (wasLoadAppropriate)
			{
				//since we're loading position into an object that shouldn't be mangled by physics, just move it.
				transform.position = stateData.Position;
				transform.rotation = stateData.Rotation;
			}

			if (stateData.Inventory != null)
			{
				// The inventory is created lazily, then replaced as a whole by the saved one. A
				// loot pouch is set up only if the actor has a Spawnee.
				if (_nonPlayerInventory == null)
				{
					_nonPlayerInventory = new MasterInventory(this, null);
				}
				_nonPlayerInventory.ReplaceWithInventory(stateData.Inventory, false);
				Spawnee spawnee = GetComponent<Spawnee>();
				if (spawnee != null)
				{
					SetupLootPouch(spawnee);
				}
			}
		}
		else
		{
			wasUnconscious = false;
		}

		// An unconscious load forces the animator straight into the unconscious state and shrinks
		// the capsule to its minimum. Otherwise the wake flag is set and the height is restored,
		// so the animator flag and the collider always agree.
		if (wasUnconscious)
		{
			animator.SetBool(AnimHashes.wake, false);
			animator.Play("SleepGasUnconscious");
			SetCapsuleHeight(minimumColliderHeight);
		}
		else
		{
			SetCapsuleHeight(initialColliderHeight);
			animator.SetBool(AnimHashes.wake, true);
		}
	} // LoadStateData



	/// <summary>
	/// If the actor is unconscious and has dropped a pouch, the pouch's pose and inventory are
	/// saved instead of the body's, so a later LoadStateData places the actor where the pouch was.
	/// The timestamp lets LoadStateData compute elapsed time.
	/// </summary>
	public CharacterStateData CreateStateData()
	{
		if (IsUnconscious() && spawnedPouch != null)
		{
			return new CharacterStateData(CombatEffect.Copy(currentPerception.primaryCombatEffect), spawnedPouch.transform.position, spawnedPouch.transform.rotation, spawnedPouch.Inventory, ProgressionMgr.Instance.ScaledGamePlayTime);
		}
		return new CharacterStateData(CombatEffect.Copy(currentPerception.primaryCombatEffect), transform.position, transform.rotation, _nonPlayerInventory, ProgressionMgr.Instance.ScaledGamePlayTime);
	}
	#endregion

	#region Callbacks

	/// <summary>
	/// Undoes what SetNonSerializedData and spawning set up. It must check IsEscortLeader the same
	/// way, or the leader-only handlers stay attached.
	/// </summary>
	private void OnDespawned()
	{
		analyticsId = string.Empty;

		if (voice != null)
		{
			voice.ReleaseCurrentPlayingDialog();
		}

		UnRegisterDelegates();

		OnNewRestrictiveDoorPerceived -= this.HandleEscortDoorLocked;
		if (IsEscortLeader())
		{
			OnNewDistractionPerceived -= this.StartEscortInterruptByDistraction;
			OnRadioJammed -= this.StartEscortInterruptByRadio;
		}

		UnloadWeapon();

		StopCombatEffectParticles();

		// The pouch goes back to the LootSpawner when one exists and is destroyed otherwise. The
		// reference is then cleared so CreateStateData no longer saves from it.
		if (spawnedPouch != null)
		{
			if (LootSpawner.Instance != null)
			{
				LootSpawner.Instance.Despawn(spawnedPouch);
			}
			else
			{
				Destroy(spawnedPouch.gameObject);
			}
			spawnedPouch = null;
		}
	}

	private void StopCombatEffectParticles()
	{
		if (combatEffectParticles != null)
		{
			for (int i = 0; i < combatEffectParticles.Length; ++i)
			{
				combatEffectParticles[i].Stop();
			}
		}
	}

	/// <summary>
	/// Clears static references that point at this actor so they do not keep a destroyed object. It
	/// also unregisters callbacks. The null checks on the singleton managers let this run when
	/// those managers no longer exist.
	/// </summary>
	private void OnDestroy()
	{
		if (this == _playerActor)
		{
			_playerActor = null;
		}

		if(this == CharacterSpawner.SingleExtraDeprioritizedGuard)
		{
			CharacterSpawner.SingleExtraDeprioritizedGuard = null;
		}

		FinalizeMovementSounds();

		wildDialogSheetRequester.Dispose();

		if (_uiInventoryObj != null)
		{
			CloseInventoryUI();
		}

		TimeManager.UnregisterOnPlaySpeedChangedCallback(OnPlaySpeedChanged);

		if (isPlayer)
		{
			if (SaveLoadMgr.Instance != null)
			{
				SaveLoadMgr.Instance.UnregisterBlockSerializationFn(ShouldBlockSerialization);
			}
			if (ProgressionMgr.Instance != null && ProgressionMgr.Instance.CostumeWearer.GameplayChar == this)
			{
				ProgressionMgr.Instance.CostumeWearer.GameplayChar = null;
			}
		}

		if (sensors != null)
		{
			sensors.OnNormalHorizontalConeAngleChanged -= BubbleUpHorizontalFOVEvent;
			sensors.OnNormalVerticalConeAngleChanged -= BubbleUpVerticalFOVEvent;
			sensors.OnSightDistanceChanged -= SightDistanceChanged;
		}
	}

	/// <summary>
	/// Drops every reference to another actor that was despawned: from the followers, from the
	/// avoidance trigger, and from the attack-from-hiding target. The influencer is also removed
	/// from this actor's influencee.
	/// </summary>
	private void OnGameObjectDespawned(GameObject other)
	{
		Actor actor = other.GetComponent<Actor>();
		if (actor != null)
		{
			followers.Remove(actor);
			if (obstacleAvoidanceTrigger != null)
			{
				obstacleAvoidanceTrigger.RemoveActor(actor);
			}
			if (attackFromHiding.targetActor == actor)
			{
				attackFromHiding.Clear();
			}
		}

		if (influencee != null)
		{
			Influencer influencer = other.GetComponent<Influencer>();
			influencee.RemoveInfluencer(influencer);
		}
	}



	/// <summary>
	/// Instantiates the AvoidanceTrigger resource at the actor's pose as a child, so it moves with
	/// the actor. Its sizes come from the capsule. With radius 0.4 and height 1.8, the widths are
	/// 0.28 and 0.32, each half-height term is 0.45, and the last height argument is 0.9.
	/// </summary>
	private void LoadAvoidanceTrigger()
	{
		UnityEngine.Object avoidanceTriggerResource = Resources.Load("AvoidanceTrigger");
		if (avoidanceTriggerResource != null)
		{
			GameObject avoidanceTriggerInstance = (GameObject)Instantiate(avoidanceTriggerResource);
			if (avoidanceTriggerInstance != null)
			{
				avoidanceTriggerInstance.transform.position = transform.position;
				avoidanceTriggerInstance.transform.rotation = transform.rotation;
				avoidanceTriggerInstance.transform.parent = transform;

				obstacleAvoidanceTrigger = avoidanceTriggerInstance.GetComponent<AvoidanceTrigger>();
				if (obstacleAvoidanceTrigger != null)
				{
					obstacleAvoidanceTrigger.Initialize(new Vector3(GetCapsuleRadius() * 0.7f, 0.25f * GetCurrentCapsuleHeight(), soundEventResetThreshold), new Vector3(GetCapsuleRadius() * 0.8f, 0.25f * GetCurrentCapsuleHeight(), 0.6f), 0.1f, 1.0f,  0.5f*GetCurrentCapsuleHeight(), this);
				}

			}
		}
	}
	#endregion

	#region Update
	/// <summary>
	/// Runs only when traversal is complete and animation rotation is not being kept. A check
	/// happens at most every 0.5 units of time, and only at waypoints flagged as outside corners.
	/// Corners on both sides turn the actor toward the nearest threat and peek only if no turn was
	/// needed. A corner only ahead leads to a peek. A corner only behind leads to Turn180. A peek
	/// also needs timeSinceLastPeek above timeBetweenPeeks.
	/// </summary>
	private void HandleCorners()
  {
    ProfileHelper.BeginiOSSample("UpdateCorners");
    if (traversalStatus == TraversalStatus.COMPLETE && !respectAnimationRotation)
    {

      if (timeSinceLastCornerFacingCheck >= 0.5f && currentWaypoint != null)
      {
        float unused;
        CornerType cornerType = (CornerType)currentWaypoint.GetCornerType();
        if ((cornerType & CornerType.OUTSIDE_CORNER) != CornerType.NONE)
        {
          bool isFacingOutsideCornerInCurrentFacingDirection = IsFacingOutsideCorner(coverFacing, out unused);
          bool isFacingOutsideCornerInReverseFacingDirection = IsFacingOutsideCorner(ReverseLeftRightFacing(coverFacing), out unused);

          bool shouldUseUltratech;
          if (isFacingOutsideCornerInCurrentFacingDirection && isFacingOutsideCornerInReverseFacingDirection)
          {
            shouldUseUltratech = !FaceGuardInCover();
          }
          else if (isFacingOutsideCornerInCurrentFacingDirection)
          {
            shouldUseUltratech = true;
          }
          else
          {
            if (isFacingOutsideCornerInReverseFacingDirection)
            {
              Turn180();
            }
            shouldUseUltratech = false;
          }

          if (shouldUseUltratech && timeSinceLastPeek > timeBetweenPeeks)
          {
            StartUltratechPeek();
          }
          // The timer resets only after an outside-corner check. At other waypoints it keeps
          // growing, so the next corner waypoint is checked at once.
          timeSinceLastCornerFacingCheck = 0f;
        }
      }
      timeSinceLastCornerFacingCheck += Time.deltaTime;
    }
    else
    {
      // Leaving the completed state zeroes the timer, so a new stop waits the full 0.5 before its
      // first check.
      timeSinceLastCornerFacingCheck = 0f;
    }
    ProfileHelper.EndiOSSample();
  }

	/// <summary>
	/// Uses the signed angle from the cover normal to the flat direction of the nearest threat.
	/// Angles between -170 and -10 need LEFT facing, and angles between 10 and 170 need RIGHT
	/// facing. For example, 45 while facing LEFT turns the actor. Threats within 10 degrees of the
	/// normal or its reverse never cause a turn. Returns whether Turn180 was called.
	/// </summary>
	private bool FaceGuardInCover()
	{
		GameObject closestThreat = GetClosestThreatObject();
		bool didTurn;

		if (closestThreat != null)
		{
			Vector3 directionToGuard = MathAux.DirectionIgnoreY(closestThreat.transform.position, transform.position);
			float angleToGuard = MathAux.AngleSignedInDegrees(GetCoverNormal(), directionToGuard, transform.up);

			if (angleToGuard < -10.0f && angleToGuard > -170.0f)
			{
				didTurn = coverFacing != Facing.LEFT;
			}
			else if (angleToGuard > 10.0f && angleToGuard < 170.0f)
			{
				didTurn = coverFacing != Facing.RIGHT;
			}
			else
			{
				didTurn = false;
			}
		}
		else
		{
			didTurn = false;
		}

		if (didTurn)
		{
			Turn180();
		}
		return didTurn;
	}

	/// <summary>
	/// Only threats closer than maxPeekDistanceSqr count, and the comparison is strict. With the
	/// default of 100, a threat exactly 10 units away is ignored. Returns null when no influencer
	/// is a threatening actor in range.
	/// </summary>
	private GameObject GetClosestThreatObject()
	{
		List<Influencer> influencers = influencee.GetAllInfluencers();
		GameObject threat = null;

		if (influencers != null && influencers.Count > 0)
		{
			float closestDist = maxPeekDistanceSqr;
			for (int i = 0; i < influencers.Count; ++i)
			{
				Influencer influencer = influencers[i];
				if (influencer != null)
				{
					Actor actor = influencer.GetComponent<Actor>();
					if (actor != null && IsTargetAThreat(actor))
					{
						//This distance check is literally the only reason we're going through all the influencers
						float currDist = Vector3.SqrMagnitude(influencer.transform.position - transform.position);
						if (currDist < closestDist)
						{
							threat = influencer.gameObject;
							closestDist = currDist;
						}
					}
				}
			}
		}

		return threat;
	}


	/// <summary>
	/// The same test, with the door collider result thrown away.
	/// </summary>
	private bool IsFacingOutsideCorner(Facing testFacing, out float distanceToCorner)
	{
		DoorCollider unusedCollider;
		return IsFacingOutsideCorner(testFacing, out distanceToCorner, out unusedCollider);
	}

	/// <summary>
	/// Works only while in cover next to a detected object, and otherwise reports no corner with a
	/// NaN distance. The side test vector is the hit normal turned 90 degrees about up, negated for
	/// LEFT.
	/// </summary>
	private bool IsFacingOutsideCorner(Facing testFacing, out float distanceToCorner, out DoorCollider doorColliderHit)
	{
		bool isFacingOutsideCorner;
		if (this.coverStatus == global::CoverStatus.InCover)
		{
			CoverDetector.AdjacentObject closestAdjacentObject = this.coverDetector.GetClosestAdjacentObject();
			if (closestAdjacentObject.csa != null)
			{
				// raycast from a position just above the ground, not from the ground.
				Vector3 raycastOrigin = transform.position;
				// These three steps lift the ray to the collider bottom plus 10% of its height.
				// With center 0.9 and height 1.8, that is 0.9 minus 0.9 plus 0.18, so 0.18 above
				// the transform.
				raycastOrigin.y += initialColliderCenterY;
				raycastOrigin.y -= initialColliderHeight * 0.5f;
				raycastOrigin.y += initialColliderHeight * 0.1f;

				Quaternion rotation = Quaternion.AngleAxis(90.0f, transform.up);
				Vector3 testVector = rotation * closestAdjacentObject.hit.normal;

				Vector3 normal = -closestAdjacentObject.hit.normal;
				Vector3 flatNormal = normal;
				flatNormal.y = 0;

				Vector3 originToHitInfoPoint = closestAdjacentObject.hit.point - raycastOrigin;
				originToHitInfoPoint.y = 0;

				// The angle is the tilt of the surface normal from horizontal. The cosine scales
				// the flat distance to the hit point, and 0.017453292 converts degrees to radians.
				// A flat distance of 0.5 with no tilt gives 0.501.
				float angle = MathAux.AngleSignedInDegrees(normal, flatNormal, Vector3.up);
				float distanceToHitInfoPoint = originToHitInfoPoint.magnitude;

				// from how far away do we check for an outside corner.
				float distanceToCheckForCorner = distanceToHitInfoPoint * Mathf.Cos(0.017453292f * angle) + 0.001f;
				// getting raycast's origin and direction right will keep slowdown small
				float forwardPrediction = timeToDelayFollowHandshake;

				float sidePrediction = timeToDelayFollowHandshake;

				if (testFacing == Facing.LEFT)
				{
					testVector = -testVector;
				}

				float descendingLadderPrediction = timeToDelayFollowHandshake;

				RaycastHit raycastHit;

				isFacingOutsideCorner = CoverDetector.GetDistanceToNearestOutsideCorner(
					raycastOrigin,
					testVector,
					forwardPrediction,
					sidePrediction,
					normal,
					descendingLadderPrediction,
					distanceToCheckForCorner,
					RepubliqueCollision.NavigationCollisionLayers,
					out distanceToCorner,
					out raycastHit,
					out doorColliderHit,
					true);
			}
			else
			{
				// HACK: Handling the extremely rare case that we look for a corner but there is no object nearby.
				doorColliderHit = null;
				distanceToCorner = float.NaN;
				isFacingOutsideCorner = false;
			}
		}
		else
		{
			doorColliderHit = null;
			isFacingOutsideCorner = false;
			distanceToCorner = float.NaN;
		}

		return isFacingOutsideCorner;
	}

	/// <summary>
	/// Gamepad mode reads the normal of the last cover raycast hit. Other modes use the stored most
	/// recent normal, so the two modes can disagree.
	/// </summary>
	public Vector3 GetCoverNormal()
	{
		if (InGameOptions.Instance.GamepadMode == true)
		{
			return lastCoverHit.normal;
		}
		else
		{
			return this.mostRecentCoverNormal;
		}
	}

	/// <summary>
	/// Compares the forward direction with the along-cover direction, flipped by the facing sign.
	/// The result is true only for angles strictly below maxAngle.
	/// </summary>
	private bool IsAlignedToCover(float maxAngle)
	{
		float angleToNormal = Vector3.Angle(transform.forward, GetRightOfCoverNormal() * CoverFacingToFloat());
		return angleToNormal < maxAngle;
	}

	/// <summary>
	/// Crossing up with the normal gives a horizontal vector perpendicular to the cover normal,
	/// along the cover surface.
	/// </summary>
	public Vector3 GetRightOfCoverNormal()
	{
		return Vector3.Cross(Vector3.up, GetCoverNormal());
	}

	/// <summary>
	/// Starts the holster sequence only once. Repeated calls while it is pending do not restart the
	/// equip timer.
	/// </summary>
	private void PlayWeaponHolsterAnimation()
	{
		if (!playHolsterAnimation)
		{
			playHolsterAnimation = true;
			timeEquippingWeapon = 0;
		}
	}

	/// <summary>
	/// Holsters the previous weapon only when it differs from the new one, then unholsters the new
	/// one. Passing null just puts the current weapon away. When the target is the active weapon,
	/// the animation request ends.
	/// </summary>
	private void SetUnholsteredWeapon(Weapon weaponToUnholster, bool playEffects)
	{
		if (unholsteredWeapon != null && unholsteredWeapon != weaponToUnholster)
		{
			unholsteredWeapon.Holster(playEffects);
		}
		unholsteredWeapon = weaponToUnholster;
		if (weaponToUnholster != null)
		{
			weaponToUnholster.Unholster(playEffects);
		}
		if (weaponToUnholster == activeWeapon)
		{
			animator.SetInteger(AnimHashes.weaponEquipping, 0);
			playHolsterAnimation = false;
		}
	}

	/// <summary>
	/// Update calls this only for the player. The target weapon is null when the weapon should stay
	/// holstered, and the active weapon otherwise. A mismatch starts the animated sequence. While
	/// the actor is hiding in gamepad mode, it instead swaps instantly once fully inside with
	/// displacement under 0.1.
	/// </summary>
	private void UpdateWeaponHolstering()
	{
		if (!EquippedWeaponIsActive() && CanSwitchActiveWeaponAutomatically())
		{
			SetActiveWeapon(equippedWeapon);
		}
		if (unholsteredWeapon != null && unholsteredWeapon.Holstered)
		{
			unholsteredWeapon = null;
		}
		if (finishingHolsterAnimation)
		{
			// Stays set while layer 0, or layer 2 when the animator has at least three layers,
			// still plays an equipping-tagged state. This blocks a new swap until the animation
			// ends.
			finishingHolsterAnimation = IsPlayingAnimationTag(AnimHashes.weaponEquipping, 0, true) || animator.layerCount >= 3 && IsPlayingAnimationTag(AnimHashes.weaponEquipping, 2, true);
		}
		Weapon requestedWeaponToHolster = shouldKeepWeaponHolstered ? null : activeWeapon;
		bool isNotUnHolestering = unholsteredWeapon != requestedWeaponToHolster;
		if (playHolsterAnimation)
		{
			if (isNotUnHolestering && !finishingHolsterAnimation)
			{
				// Forces the swap if the animation has not done it within maxTimeToEquipWeapon, so
				// the weapon cannot get stuck.
				if (timeEquippingWeapon > maxTimeToEquipWeapon)
				{
					SetUnholsteredWeapon(requestedWeaponToHolster, true);
					playHolsterAnimation = false;
				}
				else
				{
					float currentHolsterAnimationTime;
					if (!IsPlayingAnimationTag(AnimHashes.weaponEquipping, 0, out currentHolsterAnimationTime, true) && (animator.layerCount < 3 || !IsPlayingAnimationTag(AnimHashes.weaponEquipping, 2, out currentHolsterAnimationTime, true)))
					{
						animator.SetInteger(AnimHashes.weaponEquipping, 1);
					}
					else if (currentHolsterAnimationTime > 0.5f)
					{
						SetUnholsteredWeapon(requestedWeaponToHolster, true);
						playHolsterAnimation = false;
						finishingHolsterAnimation = true;
					}
				}
				// The timer stops during attack animations, so an attack does not count toward the
				// timeout.
				if (!IsPlayingAttackAnimation())
				{
					timeEquippingWeapon += Time.deltaTime;
				}
			}
			else
			{
				playHolsterAnimation = false;
				animator.SetInteger(AnimHashes.weaponEquipping, 0);
			}
		} // if playHolsterAnimation
		else if (isNotUnHolestering)
		{
			if (InGameOptions.Instance.GamepadMode == true &&
				IsInteractingWithHidingSpotForHiding())
			{
				if ((hidingSpotState == HidingSpotState.INSIDE) && currentHidingSpot.GetEstimatedDisplacement() < 0.1f)
				{
					SetUnholsteredWeapon(requestedWeaponToHolster, true);
				}
			}
			else
			{
				PlayWeaponHolsterAnimation();
			}
		} // else


		// do NOT put this inside brackets
		animator.SetBool(AnimHashes.weaponEquipped, unholsteredWeapon != null);

	} // UpdateWeaponHolstering

	/// <summary>
	/// Checks only layer 0, for the tasing, spraying or throwing tags.
	/// </summary>
	public bool IsPlayingAttackAnimation()
	{
		return IsPlayingAnimationTag(AnimHashes.tasing, 0) || IsPlayingAnimationTag(AnimHashes.spraying, 0) || IsPlayingAnimationTag(AnimHashes.throwing, 0);
	}

	/// <summary>
	/// Awareness is updated before perception, and the previous awareness is stored after it, so
	/// UpdatePerception sees this frame's awareness. Cover and corner handling and the capsule
	/// height change run only while Time.timeScale is above zero.
	/// </summary>
	private void Update()
	{


		// make gamepad stuff less ridiculous
		if (IsPlayer() && InGameOptions.Instance.GamepadMode && hopeInput == null)
		{
			hopeInput = RewiredWrapper.Hope;
		}

		if (InGameOptions.Instance.GamepadMode == true &&
		 isPlayer == true)
		{
			CheckGamepadCommands();
		}

		UpdateCombatEffect();

		if (awarenessMgr != null)
		{
			awarenessMgr.UpdateTargetAwareness();
		}

		UpdatePerception();

		if (awarenessMgr != null)
		{
			awarenessMgr.UpdatePreviousTargetAwareness();
		}

		UpdatePerceptionOfThreats();

		UpdateActionsUsedList();

		UpdateEngagementStatus();
		UpdateObstacleAvoidance();
		// Moving more than 0.1 units, compared as 0.01 squared, triggers a new waypoint lookup.
		if ((_cachedTransform.position - _lastWaypointUpdatePosition).sqrMagnitude > 0.1f * 0.1f)
		{
			LocateCurrentWaypoint();
		}
		// Player.
		if (isPlayer)
		{
			inputInformation.TimeSinceLastInput += Time.deltaTime;
			// Two tapping: if the player wanted to catwalk but has yet to double tap, determine what to do since the timer has expired.
			if (waitingToConfirmWalkCommand && inputInformation.TimeSinceLastInput > (AbcController.WaitTimeForDoubleTap * 0.5f))
			{
				OnConfirmWalkCommand();
				waitingToConfirmWalkCommand = false;
			}

			if (!InGameOptions.Instance.GamepadMode)
			{
				UpdateQuickEscapeToCover();
				UpdateAutomaticCoverSelection();
			}
			if (escapeCooldownTimer > 0.0f)
			{
				escapeCooldownTimer -= Time.deltaTime;
			}

			UpdateWeaponHolstering();
		}
		// Guard.
		else
		{
			if (InGameOptions.Instance.GamepadMode)
			{
        // if we started the frame being off, but we're now on
        if (!guardTracked && !IsIncapacitated())
        {
          UINetworkBar.RegisterActiveGuard(this);
          guardTracked = true;
        }
        // if we started the frame on, but we're now off
        else if (guardTracked && IsIncapacitated())
        {
          UINetworkBar.UnRegisterActiveGuard(this);
          guardTracked = false;
        }
			}

			UpdateCombatStance(Time.deltaTime);

		}

		if (isPlayer &&
		  InGameOptions.Instance.GamepadMode &&
        NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay)
		{
			if (IsGamepadPlayer())
			{
				UpdateGamepadMovement();
			}
			// HACK: If its during the window before the Gamepad character has broken free, 
			// invoke the following function to check for an escape when the user presses a movement buttons
			// on the gamepad.
			else if (IsInEscortEscapeWindow())
			{
				CheckForEscapeEscortByGamepad();
			}
		}

		// Pathfinding movement is skipped while the gamepad moves the character, so the two do not
		// fight over motion.
		if (traversalStatus != TraversalStatus.MOVING_BY_GAMEPAD && pathFinderAStar != null)
		{
			UpdatePathfindingMovement();
		}


		if (CanTakeCover() && !IsGamepadPlayer())
		{
			if (!onAutoCoverMovement)
			{
				UpdateUltratech();
			}
			// If custom movements are used for covering, ultratech needs to be reset
			else
			{
				ResetUltratech();
			}
		}

		if (Time.timeScale > 0.0f)
		{
			if (CanTakeCover())
			{
				HandleCover();

				//This should never be on when the main control is the gamepad, only viewing while standing still should get corner checking.
				if (!InGameOptions.Instance.GamepadMode)
				{
					HandleCorners();
				}
				timeSinceLastPeek += Time.deltaTime;
			}
			else
			{
				// Actors that cannot take cover return to full height while able. When
				// incapacitated, their height follows the head, starting from the minimum collider
				// height.
				bool shouldRestoreDefaultHeight = !IsIncapacitated();
				if (shouldRestoreDefaultHeight)
				{
					desiredCapsuleHeight = initialColliderHeight;
				}
				else
				{

					desiredCapsuleHeight = MathAux.StickTo(CalculateColliderHeightToMatchHead(minimumColliderHeight), desiredCapsuleHeight, soundEventResetThreshold);
				}
				SetCapsuleHeight(desiredCapsuleHeight);
			}
		}



		if (CanTakeCover())
		{
			CalculateCurrentHeightNormalized();
		}

		if (overGamepadControl)
		{
			UpdateMovementSpeed(overGamepadControl);
		}

		UpdateTargetHeading();
		UpdateAnimationParameters(Time.deltaTime);

		if (isPlayer && currentWaypoint != null)
		{
			wasPreviouslySafe = !currentWaypoint.IsPotentiallyDangerous();
		}

		if (!isPlayer)
		{
			timeSinceLastPoiUse += Time.deltaTime;
		}
		timeSinceMoveStarted += Time.deltaTime;
		// Only a gamepad player who is moving accumulates this. Any other frame resets it to zero.
		if (!IsGamepadPlayer() || !IsMoving())
		{
			timeSinceMoveStarted = 0f;
		}

		timeSinceLastPathfind += Time.deltaTime;

		if (isPlayer && InGameOptions.Instance.GamepadMode)
		{
			// If we're in control, show controls
			if (overGamepadControl)
			{
				UpdateIcons();
			}

			else if (hidingSpotState == HidingSpotState.INSIDE &&
				NetworkMode.GetUserControlState() == NetworkMode.UserControlState.Gameplay)
			{
				UpdateHidingIcon();
			}

			else if (characterIcon != null)
			{
				characterIcon.HideIcon();
			}
		}

		if (breathEffectController != null)
		{
			// Breath updates unless an outfitter is present and blocks breath.
			if ((outfitter == null || outfitter.BlocksBreath == false))
				breathEffectController.Update(Time.deltaTime);
		}

	} // Update()  
	#endregion
}
