/*
 * Gives an actor its weapon cache, voice-line playback, and goal-driven movement over the waypoint
 * graph. Dialog calls all funnel into one PlayDialog overload, which checks mute requests before
 * handing the cue to the voice. Movement starts from GotoDestination or MoveToDestination. These
 * choose a destination waypoint, optionally shifted to safe cover, then run the A* pathfinder
 * through the CalculatePath overloads and hand the result to StartTraversingPath, which sets
 * traversalStatus, nextDestination and nextCover. A failed move remembers a single too-far
 * waypoint pair and its obstructions, which IsAbleToPathTo and IsPathClear consult before asking
 * SceneAnalyzer.
 */
using AI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class Actor : MonoBehaviour
{
/// <summary>
/// The &amp;&amp; binds tighter than ||, so StopForwardMovement only affects the gamepad case; a
/// TRAVERSING actor always counts as moving.
/// </summary>
private bool IsMoving()
	{
		return traversalStatus == TraversalStatus.TRAVERSING || traversalStatus == TraversalStatus.MOVING_BY_GAMEPAD && !StopForwardMovement;
	}

/// <summary>
/// Debug helper that adds a fixed set of item IDs to this actor's inventory through AddItems_Debug.
/// </summary>
public void DebugLoadArsenal()
	{
		string[] itemIds = new string[]
		{
			"Taser_a_01",
			"PepperSpray",
			"SleepMine",
			"EP4Phone"
		};
		this.AddItems_Debug(itemIds);
	}
/// <summary>
/// Loads the weapon asset, binds it to this actor and caches it under its asset name. The cache is
/// only written when the load succeeds. A failed name is therefore retried by the next GetWeapon
/// call rather than cached as null.
/// </summary>
private Weapon LoadWeapon(string assetName)
	{
		Weapon weapon = Weapon.Load(assetName);
		if (weapon != null)
		{
			weapon.SetOwner(this);
			// Socket alignment is optional; an actor without a weaponSocket still owns and caches
			// the weapon.
			if (this.weaponSocket != null)
			{
				weapon.AlignWithWeaponSocket(this.weaponSocket);
			}
			// Dictionary.Add throws on a duplicate key, so callers must check the cache first, as
			// GetWeapon does.
			this.weapons.Add(assetName, weapon);
			
		}
		else
		{
			UnityEngine.Debug.LogError(string.Format("[Actor] {0} is not a weapon but is being loaded as if it is a weapon.", assetName), this);
		}
		return weapon;
	}



	/// <summary>
	/// Returns a cached weapon, or loads it when load is true; with load false a missing weapon
	/// yields null. The dictionary is created lazily on the first loading call, so weapons may be
	/// null until then.
	/// </summary>
	public Weapon GetWeapon(string assetName, bool load)
	{
		Weapon weapon;
		if (this.weapons != null)
		{
			if (!this.weapons.TryGetValue(assetName, out weapon))
			{
				weapon = ((!load) ? null : this.LoadWeapon(assetName));
			}
		}
		else if (load)
		{
			this.weapons = new Dictionary<string, Weapon>();
			weapon = this.LoadWeapon(assetName);
		}
		else
		{
			weapon = null;
		}
		return weapon;
	}


	public Voice GetVoice()
	{
		return this.voice;
	}

	public string GetWildDialogSheet()
	{
		return this.wildDialogSheet;
	}

	/// <summary>
	/// Pickup lines come from the wild dialog sheet and are always flagged important, so the
	/// unimportant-VO mute does not silence them.
	/// </summary>
	public void PlayItemPickupDialog(string cueName)
	{
		this.PlayDialog(this.GetWildDialogSheet(), cueName, true);
	}

	public void PlayDialog(PointOfInterest poi)
	{
		this.PlayDialog(poi.DialogLabel);
	}

	public void PlayDialog(string cueName)
	{
		this.PlayDialog(cueName, false);
	}

	public void PlayDialog(string cueName, bool important)
	{
		this.PlayDialog(this.wildDialogSheet, cueName, important);
	}

	public void PlayDialog(string cueSheet, string cueName)
	{
		this.PlayDialog(cueSheet, cueName, false, false);
	}

	public void PlayDialog(string cueSheet, string cueName, bool important)
	{
		this.PlayDialog(cueSheet, cueName, important, false);
	}

	/// <summary>
	/// Every PlayDialog overload ends here. Player and non-player actors are checked against
	/// separate mute triggers. Unimportant cues are additionally muted while MuteUnimportantWildVO
	/// has requests. An actor with no voice silently plays nothing.
	/// </summary>
	public void PlayDialog(string cueSheet, string cueName, bool important, bool forceLoad)
	{
		if (this.voice != null)
		{
			bool muted = (!this.isPlayer) ? MuteTrigger.MuteGuardWildVO.HasRequests() : MuteTrigger.MuteHopeWildVO.HasRequests();
			muted |= (!important && MuteTrigger.MuteUnimportantWildVO.HasRequests());
			if (!muted)
			{
				this.voice.PlayDialog(cueSheet, cueName, important, forceLoad);
			}
		}
	}

	public void StopPlayingCurrentDialog()
	{
		if (this.voice != null)
		{
			this.voice.StopDialog(true);
		}
	}

	/// <summary>
	/// Unlike the low-priority version, the suspicious music stinger plays even while Hope is
	/// escorted or in a struggle; only the voice line is suppressed.
	/// </summary>
	public void LookAtMediumPriorityEnter()
	{
		if (!Actor.IsHopeBeingEscortedOrInStruggle())
		{
			this.PlayDialog("HopeSuspicious");
		}
		MusicStingerManager.PlaySuspiciousStinger();
	}

	public void LookAtLowPriorityEnter()
	{
		if (!Actor.IsHopeBeingEscortedOrInStruggle())
		{
			if (this.currentPerception.target != null)
			{
				Actor component = this.currentPerception.target.GetComponent<Actor>();
				TargetAwarenessRating targetAwarenessRating = this.awarenessMgr.GetTargetAwarenessRating(this.currentPerception.target);
				// The Detect line plays unless the target is a disguised Actor that this actor has
				// actually seen. Non-Actor targets and unseen disguised targets both get the line.
				if (component == null || !component.Disguised || (targetAwarenessRating.Sensed & SenseTypes.Seen) == SenseTypes.None)
				{
					this.PlayDialog("Detect");
				}
			}
			MusicStingerManager.PlaySuspiciousStinger();
		}
	}

	/// <summary>
	/// Guards only. With a lost target, a search line plays when that target is a threat. Otherwise
	/// a disguised player who has not been seen triggers Detect. Any other case plays
	/// HopeSuspicious.
	/// </summary>
	public void BeginLookAround()
	{
		if (!this.isPlayer && !Actor.IsHopeBeingEscortedOrInStruggle())
		{
			if (this.currentPerception.lostTarget != null)
			{
				if (this.IsTargetAThreat(this.currentPerception.lostTarget))
				{
					float sqrDistance = Vector3.SqrMagnitude(this.currentPerception.lostTarget.transform.position - this._cachedTransform.position);
					// 2.25 is 1.5 squared, so the line is skipped when the lost target was last
					// within 1.5 units.
					if (sqrDistance > 2.25f)
					{
						this.PlayDialog(GuardDialogIds.searchLostTarget);
					}
				}
			}
			else if (Actor.GetPlayer() != null && Actor.GetPlayer().Disguised)
			{
				TargetAwarenessRating targetAwarenessRating = this.awarenessMgr.GetTargetAwarenessRating(Actor.GetPlayer().gameObject);
				if (targetAwarenessRating != null && (targetAwarenessRating.Sensed & SenseTypes.Seen) == SenseTypes.None)
				{
					this.PlayDialog("Detect");
				}
			}
			else
			{
				this.PlayDialog("HopeSuspicious");
			}
		}
	}

	/// <summary>
	/// Only acts when a lost target exists. Forgetting it zeroes the combat stance exit timer and
	/// starts the local search countdown at 30.
	/// </summary>
	public void CompleteLookAround()
	{
		if (this.currentPerception.lostTarget != null)
		{
			this.ForgetLostTarget();
			this.combatStanceExitTimer = 0f;
			this.countdownOnLocalSearch = 30f;
		}
	}

	/// <summary>
	/// Returns false and leaves stateInfo untouched when the layer is past the cached array; only
	/// the upper bound is checked.
	/// </summary>
	private bool GetCurrentAnimationStateInfo(int layer, ref Actor.AnimationStateInfo stateInfo)
	{
		bool result;
		if (layer < this.currentAnimationStateInfo.Length)
		{
			stateInfo = this.currentAnimationStateInfo[layer];
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Snapshots each animator layer into the cached arrays, so later reads avoid querying the
	/// Animator. nextAnimationStateInfo must be at least as long as currentAnimationStateInfo.
	/// </summary>
	private void GatherAnimationSystemData()
	{
		for (int i = 0; i < this.currentAnimationStateInfo.Length; i++)
		{
			AnimatorStateInfo currentAnimatorStateInfo = this.animator.GetCurrentAnimatorStateInfo(i);
			this.currentAnimationStateInfo[i].TagHash = currentAnimatorStateInfo.tagHash;
			this.currentAnimationStateInfo[i].Length = currentAnimatorStateInfo.length;
			this.currentAnimationStateInfo[i].NameHash = currentAnimatorStateInfo.shortNameHash;
			this.currentAnimationStateInfo[i].NormalizedTime = currentAnimatorStateInfo.normalizedTime;
			this.currentAnimationStateInfo[i].Loop = currentAnimatorStateInfo.loop;
			if (!this.animator.IsInTransition(i))
			{
				// Outside a transition the next-state slot is filled with sentinels (noAnimation
				// tag, empty name, NaN length and time). Readers can then tell "no next state"
				// from real data.
				this.nextAnimationStateInfo[i].TagHash = AnimHashes.noAnimation;
				this.nextAnimationStateInfo[i].Length = float.NaN;
				this.nextAnimationStateInfo[i].NameHash = AnimHashes.empty;
				this.nextAnimationStateInfo[i].NormalizedTime = float.NaN;
				this.nextAnimationStateInfo[i].Loop = false;
			}
			else
			{
				AnimatorStateInfo nextAnimatorStateInfo = this.animator.GetNextAnimatorStateInfo(i);
				this.nextAnimationStateInfo[i].TagHash = nextAnimatorStateInfo.tagHash;
				this.nextAnimationStateInfo[i].Length = nextAnimatorStateInfo.length;
				this.nextAnimationStateInfo[i].NameHash = nextAnimatorStateInfo.shortNameHash;
				this.nextAnimationStateInfo[i].NormalizedTime = nextAnimatorStateInfo.normalizedTime;
				this.nextAnimationStateInfo[i].Loop = nextAnimatorStateInfo.loop;
			}
		}
	}

	/// <summary>
	/// Picks the next cover point and the height to crouch to there. nextDestination wins when it
	/// is cover or crawl cover; otherwise the path is asked for its next cover point.
	/// StartTraversingPath pops nextDestination before calling this, so the order there matters.
	/// </summary>
	private void FindNextCoverPoint()
	{
		if (this.nextDestination != null && (this.nextDestination.IsCover || this.nextDestination.crawlCover))
		{
			this.nextCover = this.nextDestination;
		}
		else if (this.currentPath != null)
		{
			this.nextCover = this.currentPath.GetNextCoverPoint();
		}
		else
		{
			this.nextCover = null;
		}
		if (this.nextCover != null)
		{
			if (this.nextCover.crawlCover)
			{
				// Crawl cover uses a fixed 0.5 height; regular cover is probed by the cover
				// detector starting 0.3 below the cover point, against its cover normal.
				this.nextCoverHeight = 0.5f;
			}
			else
			{
				this.nextCoverHeight = this.coverDetector.GetCoverHeightAtPosition(this.nextCover.position + Vector3.down * 0.3f, this.nextCover.coverNormal, Vector3.up, 0.8f, this.initialColliderHeight, this.desiredCapsuleHeight);
			}
		}
		else
		{
			// With no cover ahead the actor keeps its full initial collider height.
			this.nextCoverHeight = this.initialColliderHeight;
		}
	}


	private float GetCurrentPathSearchLimit()
	{
		return (!this.IsInEscortProcess()) ? this.pathfindingSearchLimit : this.pathfindingSearchLimitEscort;
	}

	/// <summary>
	/// Shorthand overloads: forceShortestPath defaults to false, useKnownRestrictiveDoors to true,
	/// and the destination waypoint comes from the default filter.
	/// </summary>
	private int CalculatePath(Vector3 finalPointDest, out List<GameObject> obstructions, out TraversablePath path)
	{
		return this.CalculatePath(finalPointDest, false, out obstructions, out path);
	}

	private int CalculatePath(Vector3 finalPointDest, bool forceShortestPath, out List<GameObject> obstructions, out TraversablePath path)
	{
		return this.CalculatePath(finalPointDest, forceShortestPath, true, out obstructions, out path);
	}



	private int CalculatePath(Vector3 finalPointDest, bool forceShortestPath, bool useKnownRestrictiveDoors, out List<GameObject> obstructions, out TraversablePath path)
	{
		Waypoint destinationWaypointWithDefaultFilter = this.LocateDestinationWaypointWithDefaultFilter(finalPointDest);
		return this.CalculatePath(finalPointDest, destinationWaypointWithDefaultFilter, forceShortestPath, useKnownRestrictiveDoors, out obstructions, out path);
	}

	private int CalculatePath(Vector3 finalPointDest, Waypoint destinationWaypoint, bool forceShortestPath, out List<GameObject> obstructions, out TraversablePath path)
	{
		return this.CalculatePath(finalPointDest, destinationWaypoint, forceShortestPath, true, out obstructions, out path);
	}

	/// <summary>
	/// The escort door list is only built while escorting, and null means no escort restriction.
	/// With useKnownRestrictiveDoors false, Door.NoDoors is passed so known restrictive doors are
	/// not avoided. Without an A* pathfinder, both outputs are null and 5 is returned.
	/// </summary>
	private int CalculatePath(Vector3 finalPointDest, Waypoint destinationWaypoint, bool forceShortestPath, bool useKnownRestrictiveDoors, out List<GameObject> obstructions, out TraversablePath path)
	{
		int result;
		if (this.pathFinderAStar != null)
		{
			IList<Door> escortUnusableDoors = (!this.IsInEscortProcess()) ? null : Door.UpdateDoorsUnusableDuringEscort();
			IList<Door> obstructionsToAvoid = (!useKnownRestrictiveDoors) ? Door.NoDoors : this.PathfindObstructions;
			result = this.pathFinderAStar.CalculatePath(base.transform, finalPointDest, this.currentWaypoint, destinationWaypoint, this.pathfindOptions.ignoreCover, this.ShouldTryToMoveDestinationsToCover(), this.pathfindOptions.rubberBanding, this.pathfindOptions.smoothPath, forceShortestPath, this.GetCurrentPathSearchLimit(), obstructionsToAvoid, escortUnusableDoors, out obstructions, out path);
			// Only the player's paths get peek points marked.
			if (path != null && this.isPlayer)
			{
				path.MarkPotentialPeekPoints();
			}
		}
		else
		{
			path = null;
			obstructions = null;
			result = 5;
		}
		return result;
	}



	/// <summary>
	/// Plans straight to the waypoint with no door lists, no cover handling, rubber banding or
	/// smoothing, and forceShortestPath set. Doors therefore never block this result.
	/// </summary>
	private int CalculatePathIgnoringDoors(Waypoint destination, out TraversablePath path)
	{
		List<GameObject> obstructions;
		return this.pathFinderAStar.CalculatePath(base.transform, destination.transform.position, this.currentWaypoint, destination, false, false, false, false, true, this.GetCurrentPathSearchLimit(), null, null, out obstructions, out path);
	}

	/// <summary>
	/// Resolves the target to something pathable. A Waypoint is used directly and an Actor via its
	/// current waypoint. Any other object is reachable if any one of its engagement alignments is
	/// reachable, and falls back to its own position when it has none.
	/// </summary>
	public bool IsAbleToPathTo(GameObject target)
	{
		Waypoint component = target.GetComponent<Waypoint>();
		bool result;
		if (component != null)
		{
			result = this.IsAbleToPathTo(component);
		}
		else
		{
			Actor component2 = target.GetComponent<Actor>();
			if (component2 != null)
			{
				result = this.IsAbleToPathTo(component2.currentWaypoint);
			}
			else
			{
				List<AlignmentNode> engagementAlignments = AINode.GetEngagementAlignments(target);
				if (engagementAlignments != null && engagementAlignments.Count > 0)
				{
					result = false;
					for (int i = 0; i < engagementAlignments.Count && !result; i++)
					{
						if (engagementAlignments[i] != null)
						{
							result = this.IsAbleToPathTo(engagementAlignments[i].transform.position);
						}
					}
				}
				else
				{
					result = this.IsAbleToPathTo(target.transform.position);
				}
			}
		}
		return result;
	}

	public bool IsAbleToPathTo(Vector3 targetPosition)
	{
		return this.IsAbleToPathTo(Waypoint.LocateNearWaypoint(targetPosition, true));
	}

	/// <summary>
	/// Returns false for a null target, for a crawl-cover target when this actor has no cover
	/// detector, when the actor has no current waypoint, or when this pair already failed as too
	/// far. With no SceneAnalyzer instance every remaining case counts as reachable.
	/// </summary>
	public bool IsAbleToPathTo(Waypoint targetWaypoint)
	{
		bool result;
		if (targetWaypoint != null)
		{
			bool coverAllowed = this.CanTakeCover() || !targetWaypoint.GetIsCrawlCover();
			if (coverAllowed && this.currentWaypoint != null)
			{
				if (!this.PreviouslyTooFar(this.currentWaypoint, targetWaypoint))
				{
					result = (SceneAnalyzer.Instance == null || SceneAnalyzer.Instance.ExistPath(this.currentWaypoint, targetWaypoint));
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Works on area IDs and takes known locked doors and escort-unusable doors into account. On
	/// failure it reports the nearest blocking object. A pair that previously failed as too far
	/// returns false at once, with the nearest of the obstructions stored at that failure.
	/// </summary>
	public bool IsPathClear(Waypoint waypoint, out GameObject closestObstruction)
	{
		bool escorting = this.IsInEscortProcess();
		bool result;
		if (!this.PreviouslyTooFar(this.currentWaypoint, waypoint))
		{
			IList<Door> escortUnusableDoors = (!this.IsInEscortProcess()) ? null : Door.UpdateDoorsUnusableDuringEscort();
			IList<Door> knownLockedDoors = this.PathfindObstructions;
			List<GameObject> obstructingObjects = null;
			bool pathExists = SceneAnalyzer.Instance.ExistPath(this.currentWaypoint.AreaID, waypoint.AreaID, knownLockedDoors, escortUnusableDoors, ref obstructingObjects);
			if (pathExists || obstructingObjects == null)
			{
				closestObstruction = null;
			}
			else
			{
				closestObstruction = this.TryGetClosestObstruction(obstructingObjects, escorting);
			}
			result = pathExists;
		}
		else
		{
			result = false;
			closestObstruction = this.TryGetClosestObstruction(this.tooFarObstructions, escorting);
		}
		return result;
	}

	/// <summary>
	/// Picks the obstruction with the smallest squared distance to this actor; a null list gives
	/// null. When escorting, doors flagged DoNotUseForEscort are skipped, so an escort can end with
	/// null even though obstructions exist.
	/// </summary>
	private GameObject TryGetClosestObstruction(List<GameObject> obstructions, bool escort = false)
	{
		GameObject result = null;
		if (obstructions != null)
		{
			float closestSqrDistance = float.PositiveInfinity;
			for (int i = 0; i < obstructions.Count; i++)
			{
				float sqrDistance = Vector3.SqrMagnitude(obstructions[i].transform.position - base.transform.position);
				if (sqrDistance < closestSqrDistance)
				{
					if (escort)
					{
					Door component = obstructions[i].GetComponent<Door>();
					if (!(component == null || !component.DoNotUseForEscort))
					{
						continue;
					}
				}
					closestSqrDistance = sqrDistance;
					result = obstructions[i];
				}
			}
		}
		return result;
	}

	public bool IsPathClear(Vector3 position, out GameObject closestObstruction)
	{
		Waypoint waypoint = Waypoint.LocateNearWaypoint(position, true);
		bool result;
		if (waypoint != null)
		{
			result = this.IsPathClear(waypoint, out closestObstruction);
		}
		else
		{
			result = false;
			closestObstruction = null;
		}
		return result;
	}

	/// <summary>
	/// Matches either direction against the single remembered pair. Only the latest failure from
	/// MoveToDestination is kept, and a later success does not clear it.
	/// </summary>
	private bool PreviouslyTooFar(Waypoint source, Waypoint destination)
	{
		bool result;
		if (source == this.tooFarWaypointSource && destination == this.tooFarWaypointDestination)
		{
			result = true;
		}
		else if (source == this.tooFarWaypointDestination && destination == this.tooFarWaypointSource)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Crawl cover is always filtered out. With auto cover movement enabled, outside corners are
	/// excluded too. If the first lookup finds nothing, the same filter is retried with the final
	/// flag false.
	/// </summary>
	private Waypoint LocateDestinationWaypointWithDefaultFilter(Vector3 destination)
	{
		Func<Waypoint, bool> waypointFilter;
		if (this.CanTakeCover())
		{
			if (this.ShouldTryToMoveDestinationsToCover())
			{
				waypointFilter = new Func<Waypoint, bool>(Waypoint.IsNotOutsideCornerOrCrawlCover);
			}
			else
			{
				waypointFilter = new Func<Waypoint, bool>(Waypoint.NotCrawlCover);
			}
		}
		else
		{
			waypointFilter = new Func<Waypoint, bool>(Waypoint.NotCrawlCover);
		}
		Waypoint waypoint = Waypoint.LocateNearWaypoint(destination, waypointFilter, true);
		if (waypoint == null)
		{
			waypoint = Waypoint.LocateNearWaypoint(destination, waypointFilter, false);
		}
		return waypoint;
	}

	private int MoveToDestination(Vector3 destination)
	{
		return this.MoveToDestination(destination, false);
	}

	private int MoveToDestination(Vector3 destination, bool forceShortestPath)
	{
		return this.MoveToDestination(destination, this.LocateDestinationWaypointWithDefaultFilter(destination), forceShortestPath);
	}

	private int MoveToDestination(Waypoint destinationWaypoint)
	{
		return this.MoveToDestination(destinationWaypoint.transform.position, destinationWaypoint, false);
	}

	/// <summary>
	/// Results 1 and 4 record the current and destination waypoints plus obstructions as the
	/// too-far pair. StartTraversingPath runs even for a null path, which sets status to NO_PATH.
	/// </summary>
	private int MoveToDestination(Vector3 destination, Waypoint destinationWaypoint, bool forceShortestPath)
	{
		List<GameObject> obstructions;
		TraversablePath path;
		int pathResult = this.CalculatePath(destination, destinationWaypoint, forceShortestPath, out obstructions, out path);
		if (pathResult == 1 || pathResult == 4)
		{
			this.tooFarWaypointSource = this.currentWaypoint;
			this.tooFarWaypointDestination = destinationWaypoint;
			this.tooFarObstructions = obstructions;
		}
		this.StartTraversingPath(path);
		return pathResult;
	}



	/// <summary>
	/// Only an unescorted player reacts, and only result 1 plays the important OutOfRange line.
	/// </summary>
	public void RespondToPathfindResult(int result)
	{
		if (this.isPlayer && !this.IsBeingEscorted())
		{
			if (result == 1)
			{
				this.PlayDialog("OutOfRange", true);
			}
		}
	}

	/// <summary>
	/// An override idle line also schedules its next play time on AbcController; the default Idle
	/// line leaves that timer alone.
	/// </summary>
	public void RespondToPlayerIdle()
	{
		if (this.isPlayer && !this.IsMoving())
		{
			if (this.overrideIdleVO != null)
			{
				this.PlayDialog(this.overrideIdleVO.CueSheet, this.overrideIdleVO.CueName);
				if (AbcController.Instance != null)
				{
					AbcController.Instance.TimeToPlayHopeIdleVO = this.overrideIdleVO.GetNextTimeToPlay();
				}
			}
			else
			{
				this.PlayDialog("Idle");
			}
		}
	}

	/// <summary>
	/// Setting an override resets its counter and schedules from it. Clearing it with null sets the
	/// next idle VO time back to 30.
	/// </summary>
	public void SetHopeIdleVO(HopeIdleVOEvent.HopeIdleVO newIdleVO)
	{
		this.overrideIdleVO = newIdleVO;
		if (this.overrideIdleVO != null)
		{
			this.overrideIdleVO.ResetTimeToPlayCounter();
			if (AbcController.Instance != null)
			{
				AbcController.Instance.TimeToPlayHopeIdleVO = this.overrideIdleVO.GetNextTimeToPlay();
			}
		}
		else if (AbcController.Instance != null)
		{
			AbcController.Instance.TimeToPlayHopeIdleVO = 30f;
		}
	}



	private Actor.ObstructionType ClassifyObstructionType(GameObject obstructingObject)
	{
		return Actor.ObstructionType.LOCK;
	}

	/// <summary>
	/// Chooses a "can't open door" line for the player outside escort. A hacked-shut door gives the
	/// hack line. No usage restrictions gives the generic line. A custom no-access cue takes
	/// priority. Otherwise the line depends on which requirement the player fails.
	/// </summary>
	public void RespondToRestrictiveDoor(GameObject restrictiveDoorObj)
	{
		if (this.isPlayer)
		{
			if (!this.IsInEscortProcess())
			{
				Door component = restrictiveDoorObj.GetComponent<Door>();
				if (!(component == null))
				{
					if (component.IsHackedShut)
					{
						this.PlayDialog("CantOpenDoor_Hack");
					}
					else
					{
						UsageRestrictions usageRestrictions = component.UsageRestrictions;
						if (usageRestrictions == null)
						{
							this.PlayDialog("CantOpenDoor_Generic");
						}
						else if (!string.IsNullOrEmpty(usageRestrictions.CustomNoAccessResonse))
						{
							this.PlayDialog(usageRestrictions.CustomNoAccessResonse);
						}
						else
						{
							object missingRequirement;
							UsageRestrictions.ESatisfaction satisfaction = usageRestrictions.DoesActorSatisfy(this, out missingRequirement, true);
							switch (satisfaction)
							{
							case UsageRestrictions.ESatisfaction.NOT_SATISFIED_ITEM:
							{
								BaseItem baseItem = missingRequirement as BaseItem;
								if (baseItem != null)
								{
									// Collectible types PinCode, ThumbPrint and VoiceCode get
									// their own lines; Gear, any other type and items without
									// collectible data fall back to the generic line.
									CollectibleItem.ConstructData collectibleData = ItemDatabase.Instance.GetCollectibleData(baseItem.ID);
									if (collectibleData != null)
									{
										CollectibleItem.ECollectibleType collectibleType = collectibleData._collectibleType;
										switch (collectibleType)
										{
										case CollectibleItem.ECollectibleType.PinCode:
											this.PlayDialog("CantOpenDoor_PinCode");
											break;
										case CollectibleItem.ECollectibleType.ThumbPrint:
											this.PlayDialog("CantOpenDoor_ThumbPrint");
											break;
										case CollectibleItem.ECollectibleType.VoiceCode:
											this.PlayDialog("CantOpenDoor_VoiceCode");
											break;
										case CollectibleItem.ECollectibleType.Gear:
											this.PlayDialog("CantOpenDoor_Generic");
											break;
										default:
											this.PlayDialog("CantOpenDoor_Generic");
											break;
										}
									}
									else
									{
										this.PlayDialog("CantOpenDoor_Generic");
									}
								}
								break;
							}
							case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACK:
								this.PlayDialog("CantOpenDoor_Hack");
								break;
							case UsageRestrictions.ESatisfaction.NOT_SATISFIED_PIN:
								this.PlayDialog("CantOpenDoor_PinCode");
								break;
							case UsageRestrictions.ESatisfaction.NOT_SATISFIED:
							case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACKERLEVEL:
							{
								DoorHack componentInChildren = restrictiveDoorObj.GetComponentInChildren<DoorHack>();
								// The door is presented as hackable only if it has a DoorHack
								// child whose level is within the chapter's maximum hacker level.
								bool hackable = componentInChildren != null && componentInChildren.HackerLevel <= ProgressionDatabase.GetMaxHackerLevelInSpacesForChapter();
								this.PlayDialog((!hackable) ? "CantOpenDoor_Generic" : "CantOpenDoor_Hack");
								break;
							}
							default:
								this.PlayDialog("CantOpenDoor_Hack");
								break;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a one-point path straight to the destination, bypassing pathfinding.
	/// </summary>
	private void MoveDirectlyToDestination(Vector3 destination, float speed)
	{
		List<PathPoint> pathPoints = new List<PathPoint>();
		pathPoints.Add(new PathPoint(destination));
		TraversablePath traversablePath = new TraversablePath();
		traversablePath.SetPath(pathPoints);
		this.StartTraversingPath(traversablePath);
	}

	/// <summary>
	/// Resets timeSinceLastPathfind even for a null path. A pending pause request starts the path
	/// in WAITING instead of TRAVERSING. The first point is popped into nextDestination before
	/// FindNextCoverPoint, which reads it. OnPathTraversalStarted fires only for a non-null path.
	/// </summary>
	private void StartTraversingPath(TraversablePath path)
	{
		this.currentPath = path;
		this.timeSinceLastPathfind = 0f;
		if (this.currentPath != null)
		{
			if (!this.IsPauseMovementRequested())
			{
				this.traversalStatus = TraversalStatus.TRAVERSING;
			}
			else
			{
				this.traversalStatus = TraversalStatus.WAITING;
			}
			this.currentPath.PopNextPathPoint(out this.nextDestination);
			if (this.CanTakeCover())
			{
				this.FindNextCoverPoint();
				this.timeSinceLastCoverEvaluation = 0f;
			}
			this.ClearDestinationMatch();
			if (this.OnPathTraversalStarted != null)
			{
				this.OnPathTraversalStarted(this.currentPath);
			}
		}
		else
		{
			this.traversalStatus = TraversalStatus.NO_PATH;
		}
	}

	public int GotoDestination(GameObject destination)
	{
		Vector3 actualDestination;
		return this.GotoDestination(destination, out actualDestination);
	}

	/// <summary>
	/// For an AINode, the actor moves to its engagement alignment and only claims the node as
	/// engagement node once traversal actually started. A node it already reserves, and is within 1
	/// unit of horizontally, completes at once with 5. A node with no alignment returns 4 and
	/// INVALID. Non-node objects go by position, and a null destination returns 4 without touching
	/// traversalStatus.
	/// </summary>
	public int GotoDestination(GameObject destination, out Vector3 actualDestination)
	{
		int result;
		if (destination != null)
		{
			AINode component = destination.GetComponent<AINode>();
			if (component != null)
			{
				bool holdsReservation = component.HasAnyReservationBy(this);
				if (!holdsReservation || MathAux.SqrMagnitudeIgnoreY(destination.transform.position, base.transform.position) > 1f)
				{
					GameObject alignedGameObject = this.GetEngagementAlignment(destination);
					if (alignedGameObject != null)
					{
						actualDestination = alignedGameObject.transform.position;
						Waypoint component2 = alignedGameObject.GetComponent<Waypoint>();
						if (component2 != null)
						{
							result = this.MoveToDestination(actualDestination, component2, false);
						}
						else
						{
							result = this.MoveToDestination(actualDestination);
						}
						if (this.traversalStatus == TraversalStatus.TRAVERSING)
						{
						this.SetEngagementNode(component);
					}
					}
					else
					{
						result = 4;
						actualDestination = base.transform.position;
						this.traversalStatus = TraversalStatus.INVALID;
					}
				}
				else
				{
					result = 5;
					actualDestination = base.transform.position;
					this.traversalStatus = TraversalStatus.COMPLETE;
				}
			}
			else
			{
				result = this.GotoDestination(destination.transform.position, out actualDestination);
			}
		}
		else
		{
			result = 4;
			actualDestination = base.transform.position;
		}
		return result;
	}
	public int GotoDestination(Vector3 destination)
	{
		Vector3 actualDestination;
		return this.GotoDestination(destination, out actualDestination, false);
	}

	public int GotoDestination(Vector3 destination, bool forceShortestPath)
	{
		Vector3 actualDestination;
		return this.GotoDestination(destination, out actualDestination, forceShortestPath);
	}

	public int GotoDestination(Vector3 destination, out Vector3 actualDestination)
	{
		return this.GotoDestination(destination, out actualDestination, false);
	}

	/// <summary>
	/// A cover-adjusted waypoint, when found, replaces both the target position and waypoint;
	/// otherwise the default-filter waypoint is used.
	/// </summary>
	public int GotoDestination(Vector3 destination, out Vector3 actualDestination, bool forceShortestPath)
	{
		int result;
		Waypoint waypoint = this.FindBetterDestinationForGoto(destination, out actualDestination);
		if (waypoint != null)
		{
			result = this.MoveToDestination(actualDestination, waypoint, forceShortestPath);
		}
		else
		{
			result = this.MoveToDestination(destination, forceShortestPath);
		}
		return result;
	}

	/// <summary>
	/// When no better waypoint is found, the caller's waypoint and position are used unchanged.
	/// </summary>
	public int GotoDestination(Vector3 destination, Waypoint waypointDestination, out Vector3 actualDestination, bool forceShortestPath)
	{
		Waypoint waypoint = this.FindBetterDestinationForGoto(waypointDestination, out actualDestination);
		if (waypoint != null)
		{
			destination = actualDestination;
		}
		else
		{
			waypoint = waypointDestination;
			actualDestination = destination;
		}
		return this.MoveToDestination(actualDestination, waypoint, forceShortestPath);
	}

	private bool ShouldTryToMoveDestinationsToCover()
	{
		return this.CanTakeCover() && this.enableAutoCoverMovement;
	}

	/// <summary>
	/// Cover behaviour hinges solely on having a cover detector.
	/// </summary>
	private bool CanTakeCover()
	{
		return this.coverDetector != null;
	}

	/// <summary>
	/// Returns null when auto cover movement is off. Otherwise it returns the safe-cover result,
	/// which may be null or the original. actualDestination moves only when that result is a
	/// different waypoint.
	/// </summary>
	private Waypoint FindBetterDestinationForGoto(Waypoint originalDestinationWaypoint, out Vector3 actualDestination)
	{
		Waypoint waypoint;
		if (this.ShouldTryToMoveDestinationsToCover())
		{
			waypoint = this.MoveDestinationWaypointToSafeCover(originalDestinationWaypoint);
			if (waypoint != null && waypoint != originalDestinationWaypoint)
			{
				actualDestination = waypoint.transform.position;
			}
			else
			{
				actualDestination = originalDestinationWaypoint.transform.position;
			}
		}
		else
		{
			actualDestination = originalDestinationWaypoint.transform.position;
			waypoint = null;
		}
		return waypoint;
	}

	/// <summary>
	/// A destination whose nearest waypoint is not cover yields null, leaving the original position
	/// in place.
	/// </summary>
	private Waypoint FindBetterDestinationForGoto(Vector3 originalDestination, out Vector3 actualDestination)
	{
		Waypoint waypoint;
		if (this.ShouldTryToMoveDestinationsToCover())
		{
			waypoint = this.LocateDestinationWaypointWithDefaultFilter(originalDestination);
			waypoint = this.MoveDestinationWaypointToSafeCover(waypoint);
			if (waypoint != null)
			{
				actualDestination = waypoint.transform.position;
			}
			else
			{
				actualDestination = originalDestination;
			}
		}
		else
		{
			waypoint = null;
			actualDestination = originalDestination;
		}
		return waypoint;
	}

	/// <summary>
	/// Only cover waypoints are adjusted; anything else returns null. A nearby safe waypoint is
	/// searched to coverSelectionSearchDepth. Then a smart corner on the same edge is preferred, if
	/// one exists, over the safe waypoint.
	/// </summary>
	private Waypoint MoveDestinationWaypointToSafeCover(Waypoint destinationWaypoint)
	{
		Waypoint result;
		if (destinationWaypoint != null)
		{
			if (destinationWaypoint.IsCover)
			{
				Waypoint waypoint = Waypoint.CheckSafeWaypointNearby(destinationWaypoint, 0f, this.coverSelectionSearchDepth, false, true, false, false, false);
				// The end of cover is targeted when the actor has no recent cover, is heading to a
				// different cover edge, or the destination is already an end of cover; otherwise
				// an outside corner is targeted.
				bool aimForEndOfCover = this.mostRecentCoverPoint == null || destinationWaypoint.CoverAdjacentID != this.mostRecentCoverPoint.coverAdjacentID || ((CornerType)destinationWaypoint.GetCornerType() & CornerType.END_OF_COVER) != CornerType.NONE;
				Waypoint smartCorner = this.FindSmartCornerOnSameEdge(waypoint ?? destinationWaypoint, (int)((!aimForEndOfCover) ? CornerType.OUTSIDE_CORNER : CornerType.END_OF_COVER));
				if (smartCorner != null)
				{
					waypoint = smartCorner;
				}
				result = waypoint;
			}
			else
			{
				result = null;
			}
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Same destination adjustment as GotoDestination but only plans: no traversal starts and the
	/// too-far pair is not recorded. The caller decides whether known restrictive doors are
	/// avoided.
	/// </summary>
	public int CalculatePathToDestination(Vector3 destination, out Vector3 actualDestination, bool forceShortestPath, bool useKnownRestrictiveDoors, out TraversablePath path)
	{
		Waypoint waypoint = this.FindBetterDestinationForGoto(destination, out actualDestination);
		if (waypoint == null)
		{
			actualDestination = destination;
		}
		List<GameObject> obstructions;
		return this.CalculatePath(actualDestination, forceShortestPath, useKnownRestrictiveDoors, out obstructions, out path);
	}

	private void ResetPursuitWaitingDistance()
	{
		this.SetPursuitWaitingDistance(0.5f, 0.1f);
	}

	/// <summary>
	/// Both thresholds are stored squared. For example, the reset values 0.5 and 0.1 give 0.25 and
	/// 0.6 squared, 0.36.
	/// </summary>
	private void SetPursuitWaitingDistance(float distance, float hysteresis)
	{
		this.pursuitWaitingDistanceSqr = distance * distance;
		float outerDistance = distance + hysteresis;
		this.pursuitWaitingDistanceWithHysteresisSqr = outerDistance * outerDistance;
	}

	/// <summary>
	/// Plans the shortest path to the target's current position and records it on the pursuit
	/// action data. It may pause movement when already close and the path is direct, and may voice
	/// a pursuit line.
	/// </summary>
	public void BeginPursuit(GameObject target)
	{
		if (target != null)
		{
			PursuitActionData actionData = this.GetActionData<PursuitActionData>();
			Actor component = target.GetComponent<Actor>();
			if (component)
			{
				this.LookAt(component.VisionReference.gameObject, false);
			}
			Vector3 pursuitDestination = target.transform.position;
			actionData.PathfindTargetPosition = pursuitDestination;
			float sqrMagnitude = (pursuitDestination - base.transform.position).sqrMagnitude;
			this.MoveToDestination(pursuitDestination, true);
			// ignoreCover is set after the path was planned, so it affects later pathfinds, and it
			// is not reset here.
			if (this.CanTakeCover() && this.activeWeapon != null && sqrMagnitude > this.activeWeapon.MaxSqrDistanceToStayInCover)
			{
				this.pathfindOptions.ignoreCover = true;
			}
			if (this.traversalStatus == TraversalStatus.TRAVERSING && sqrMagnitude < this.pursuitWaitingDistanceSqr && this.IsPathToTargetDirect(target))
			{
				this.PauseMovement();
			}
			this.SetEngagementNode(target.GetComponent<AINode>());
			// Guards only: the line needs a traversing pursuer and a free Actor target (not
			// struggling, not confined). No global threat raise may have happened since the last
			// stimulus. The target must be more than about 1.41 units away (squared 2), and
			// pursuit unused for over 16.
			if (!this.isPlayer && this.traversalStatus == TraversalStatus.TRAVERSING && component != null && !component.IsInCaptureStruggle() && component.confinedCell == null && !this.hasRaisedGlobalThreatLevelAfterLastStimuli && sqrMagnitude > 2f && this.GetTimeSinceLastUse((int)ActionID.Pursuit) > 16f)
			{
				this.PlayDialog("HopePursuing", true);
			}
		}
	}

	private void ResetEscapeCooldownTimer()
	{
		this.escapeCooldownTimer = 0f;
	}

	/// <summary>
	/// The cooldown is set to its full length before the escape path is planned.
	/// </summary>
	public void EscapeEnter()
	{
		this.escapeCooldownTimer = this.escapeCooldownTime;
		this.PlanEscapePath();
	}

	/// <summary>
	/// Searches for an escape route from the current waypoint within escapeSearchRadius, given all
	/// influencers, and converts it into a traversable path. If none is found the current path is
	/// kept. Either way, escape movement runs without deceleration, ignores cover, and resets the
	/// pathfind timer.
	/// </summary>
	private bool PlanEscapePath()
	{
		List<Waypoint> escapeWaypoints = new List<Waypoint>();
		List<Door> escapeDoors = new List<Door>();
		bool foundEscapePath = this.pathFinderEscape.CalculateEscapePath(this.currentWaypoint, this.escapeSearchRadius, this.influencee.GetAllInfluencers(), escapeWaypoints, escapeDoors);
		if (foundEscapePath)
		{
			TraversablePath path = this.pathFinderAStar.CreateTraversablePath(escapeWaypoints, escapeDoors, true, true);
			this.StartTraversingPath(path);
		}
		this.decelerateToDestination = false;
		this.pathfindOptions.ignoreCover = true;
		this.SetRunning(true);
		this.timeSinceLastPathfind = 0f;
		return foundEscapePath;
	}
}
