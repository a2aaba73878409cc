/*
 * Lets actors get out of each other's way on the navmesh, find the actor that owns a collider or
 * animator, and decide whether an NPC should use a point of interest, change patrol route after a
 * threat-level change, or be despawned or deprioritized. It also keeps one cached ActionData
 * object per type. DetectAvoidanceScenario sorts how another actor blocks this one.
 * AvoidActorInPath and MoveOutOfActorsWay then test candidate side-steps through
 * CanPlaceAvoidancePointBetween, CanPlaceAvoidancePoint and DirectConnectionWithCapsuleCast before
 * changing movement. The avoidance code reads and writes the shared movement state currentPath,
 * nextDestination, traversalStatus and avoidanceStatus, and a success always ends with
 * avoidanceStatus set to ACTIVELY_AVOIDING.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AI;

// base class for things that are characters
public partial class Actor : MonoBehaviour
{
	
	#region Obstacle avoidance

	/// <summary>
	/// Inserts a detour point beside the other actor so this actor can pass it. The heading is
	/// toward nextDestination, or transform.forward when there is none, flattened to the XZ plane.
	/// dirRelativeToOtherActor is the horizontal perpendicular: heading +Z gives -Cross((0,0,1),up)
	/// = (1,0,0). The other actor's position is projected onto the heading line, and the candidate
	/// is offset from there by moveDistance to the side chosen by attemptFacing. The opposite side
	/// is tried only when testBothDirections is set. Returns false without changing anything when
	/// currentPath is null or no side passes.
	/// </summary>
	private bool AvoidActorInPath(Actor other, Facing attemptFacing, float moveDistance, bool testBothDirections)
	{
		if (currentPath != null)
		{
			Vector3 dirToDestination = (nextDestination != null ? nextDestination.position - transform.position : transform.forward);
			dirToDestination.y = 0.0f;
			dirToDestination.Normalize();

			Vector3 dirRelativeToOtherActor = -Vector3.Cross(dirToDestination, Vector3.up);
			dirRelativeToOtherActor.Normalize();
			
			PathPoint sourcePoint;
			if (currentPath != null && !currentPath.Empty())
			{
				// Elsewhere in this file index 0 of Path is handled as the destination, so the
				// last entry is the next point to reach, and the detour must connect back to it.
				sourcePoint = currentPath.Path[currentPath.Path.Count - 1];
			}
			else
			{
				// With an empty path the detour must rejoin nextDestination instead, which may be
				// null; in that case the rejoin leg is not tested.
				sourcePoint = nextDestination;
			}

			Vector3 testPosition;
			Vector3 heightOffset = Vector3.up * Actor.minimumColliderHeight;
			bool intersects;
			// Intersecting the heading line through this actor with the perpendicular line through
			// the other actor gives the foot of the other actor on this actor's course. Example:
			// this actor at the origin heading +Z and the other at (0.5, 0, 3) give (0, 3).
			Vector2 intersectPoint2d = MathAux.InfiniteLinesIntersectIgnoreY(transform.position, transform.position + dirToDestination, other.transform.position, other.transform.position + dirRelativeToOtherActor, out intersects);
			// The point is raised by minimumColliderHeight above the other actor's feet, so the
			// navmesh and capsule tests are run at body height.
			Vector3 intersectPoint = new Vector3(intersectPoint2d.x, other.transform.position.y + Actor.minimumColliderHeight, intersectPoint2d.y);
			if (CanPlaceAvoidancePointBetween(intersectPoint, LeftRightFacingToFloat(attemptFacing) * dirRelativeToOtherActor, transform.position + heightOffset, sourcePoint, moveDistance, out testPosition))
			{
				avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
				if (currentPath != null && !currentPath.Empty())
				{
					currentPath.AddDynamicAvoidancePoint(testPosition);
				}
				else
				{
					// No path to extend, so a one-point path is built from nextDestination, and
					// the detour is added in front of that single point.
					List<PathPoint> pathSegment = new List<PathPoint>();
					pathSegment.Add(nextDestination);
					currentPath = new TraversablePath();
					currentPath.SetPath(pathSegment);
					currentPath.AddDynamicAvoidancePoint(testPosition);
				}
				// Cleared after the detour is stored in currentPath, so the actor stops heading
				// straight for the old target.
				nextDestination = null;
				return true;
			}
			else if (testBothDirections)
			{
				// Same placement and path update as the first side, with the side offset negated.
				if (testBothDirections && CanPlaceAvoidancePointBetween(intersectPoint, -LeftRightFacingToFloat(attemptFacing) * dirRelativeToOtherActor, transform.position + heightOffset, sourcePoint, moveDistance, out testPosition))
				{
					avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
					if (currentPath != null && !currentPath.Empty())
					{
						currentPath.AddDynamicAvoidancePoint(testPosition);
					}
					else
					{
						List<PathPoint> pathSegment = new List<PathPoint>();
						pathSegment.Add(nextDestination);
						currentPath = new TraversablePath();
						currentPath.SetPath(pathSegment);
						currentPath.AddDynamicAvoidancePoint(testPosition);
					}
					nextDestination = null;
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Accepts a detour point only if every leg is clear. First the point itself must pass
	/// CanPlaceAvoidancePoint with no height offset. Then the straight line from
	/// previousPointPosition to the point must stay on the navmesh and pass a capsule sweep. Then
	/// the line from the point to nextPoint must pass the same tests, and that sweep also includes
	/// ActorLayers, so another actor on the rejoin leg blocks it. With a null nextPoint only the
	/// first leg is needed. canMoveTo holds the candidate after the first check passes, even if a
	/// later leg fails, so callers must use it only when the method returns true.
	/// </summary>
	private bool CanPlaceAvoidancePointBetween(Vector3 pointPosition, Vector3 dirToMove, Vector3 previousPointPosition, PathPoint nextPoint, float distance, out Vector3 canMoveTo)
	{
		if (CanPlaceAvoidancePoint(pointPosition, dirToMove, distance, 0.0f, out canMoveTo))
		{
			NavMeshHit hit;
			// NavMesh.Raycast returns true when the line leaves the navmesh, so the negation means
			// the straight segment is walkable.
			if (!NavMesh.Raycast(previousPointPosition, canMoveTo, out hit, RepubliqueNavmesh.AllNavigableLayers))
			{
				Vector3 differenceVector = canMoveTo - previousPointPosition;
				// The sweep uses 95% of this actor's capsule radius, and the layer mask depends on
				// whether this actor is the player.
				if (DirectConnectionWithCapsuleCast(previousPointPosition, differenceVector, differenceVector.magnitude, GetCapsuleRadius() * 0.95f, RepubliqueCollision.GetActorStraightPathTestLayers(isPlayer)))
				{
					if (nextPoint != null)
					{
						if (!NavMesh.Raycast(nextPoint.position, canMoveTo, out hit, RepubliqueNavmesh.AllNavigableLayers))
						{
							Vector3 differenceVector2 = canMoveTo - nextPoint.position;
							if (DirectConnectionWithCapsuleCast(nextPoint.position, differenceVector2, differenceVector2.magnitude, GetCapsuleRadius() * 0.95f, RepubliqueCollision.GetActorStraightPathTestLayers(isPlayer) | RepubliqueCollision.ActorLayers))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return true;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// A SphereCollider is treated as a trigger helper on a child object, so its Actor is looked up
	/// on the parent, and a parentless sphere gives null. Any other collider resolves only when
	/// helperOnly is false, by looking up Actor on the collider's own object.
	/// </summary>
	public static Actor GetActorFromCollider(Collider c, bool helperOnly = true)
	{
		if (c is SphereCollider)
		{
			Transform parentTransform = c.transform.parent;
			if (parentTransform != null)
			{
				return parentTransform.GetComponent<Actor>();
			}
			else
			{
				return null;
			}
		}
		else if (!helperOnly)
		{
			return c.transform.GetComponent<Actor>();
		}
		else
		{
			return null;
		}
	}

	public static Actor GetActorFromHitbox(Collider targetCollider)
	{
		return GetActorFromHullCollider(targetCollider);
	}

	/// <summary>
	/// Only CharacterController and CapsuleCollider count as hull colliders. Any other type,
	/// including the sphere helper, returns null.
	/// </summary>
	public static Actor GetActorFromHullCollider(Collider targetCollider)
	{
		if (targetCollider is CharacterController || targetCollider is CapsuleCollider)
		{
			return targetCollider.GetComponent<Actor>();
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Goes from the animator to the RootMotionController on the same object, then to its Owner.
	/// Returns null if either step finds nothing.
	/// </summary>
	public static Actor GetFromAnimator(Animator animator)
	{
		RootMotionController rootMotion = animator != null ? animator.GetComponent<RootMotionController>() : null;
		return rootMotion != null ? rootMotion.Owner : null;
	}

	public Collider GetTriggerHelper()
	{
		return triggerHelperCollider;
	}

	public Collider GetHullCollider()
	{
		return colliderData.GetCollider();
	}

	/// <summary>
	/// Hitbox and hull are the same collider here, so these members forward to the hull versions.
	/// </summary>
	public bool IsHitBoxEnabled()
	{
		return IsHullCollisionEnabled();
	}

	public Collider GetHitBoxCollider()
	{
		return GetHullCollider();
	}

	/// <summary>
	/// Sweeps a flat bar, not a body-sized capsule. The end points sit ±radius along right =
	/// forward × transform.up and have a 0.01 radius, so the swept width is 2 × radius across the
	/// path. Example: radius 0.4 and direction +Z give end points at start ±(0.4, 0, 0), swept
	/// along +Z. Returns true when nothing in mask is hit within distance. If direction is parallel
	/// to up, right normalizes to zero and both end points coincide.
	/// </summary>
	private bool DirectConnectionWithCapsuleCast(Vector3 startPosition, Vector3 direction, float distance, float radius, int mask)
	{
		bool bumping;
		Vector3 upDir = transform.up;
		Vector3 forward = direction;
		forward.Normalize();
		Vector3 right = Vector3.Cross(forward, upDir);
		right.Normalize();
		Vector3 point1 = startPosition - right * radius;
		Vector3 point2 = startPosition + right * radius;
        RaycastHit hit;
		if (Physics.CapsuleCast(point1, point2, 0.01f, direction, out hit, distance, mask))
		{
			bumping = true;
		}
		else
		{
			bumping = false;
		}

		return !(bumping);
	}

	/// <summary>
	/// Candidate = pointPosition + dirToMove × distance. dirToMove is not normalized here, so its
	/// length scales the step. The candidate must pass three tests: the navmesh line to it is
	/// unbroken, the bar sweep from the point raised by testHeightOffset is clear, and no other
	/// actor's hull is within a full capsule radius of the raised candidate. On the first two
	/// failures canMoveTo is zeroed. On the overlap failure it keeps the rejected candidate.
	/// </summary>
	private bool CanPlaceAvoidancePoint(Vector3 pointPosition, Vector3 dirToMove, float distance, float testHeightOffset, out Vector3 canMoveTo)
	{
		Vector3 testHeight = Vector3.up * testHeightOffset;
		canMoveTo = pointPosition + dirToMove * distance;
		NavMeshHit hit;
		if (!NavMesh.Raycast(pointPosition, canMoveTo, out hit, RepubliqueNavmesh.AllNavigableLayers))
		{
			bool directConnection = DirectConnectionWithCapsuleCast(pointPosition + testHeight, canMoveTo - (pointPosition + testHeight), distance, GetCapsuleRadius() * 0.95f, RepubliqueCollision.GetActorStraightPathTestLayers(isPlayer));
			if (directConnection)
			{
				bool overlapping;

				Collider[] colliders = Physics.OverlapSphere(canMoveTo + testHeight, GetCapsuleRadius(), RepubliqueCollision.ActorLayers);
				if (colliders != null && colliders.Length > 0) 
				{
					overlapping = false;
					for (int i = 0; i < colliders.Length; ++i)
					{
						Collider col = colliders[i];
						// Only hull colliders map to actors, so helper spheres on the actor layers
						// are skipped, and this actor's own hull is excluded.
						Actor actor = GetActorFromHullCollider(col);
						if (actor != null && actor != this)
						{
							overlapping = true;
							break;
						}
					}
				}
				else
				{
					overlapping = false;
				}
				
				return !(overlapping);
			}
			else
			{
				canMoveTo = Vector3.zero;
				return false;
			}
		}
		else
		{
			canMoveTo = Vector3.zero;
			return false;
		}
	}

	/// <summary>
	/// Steps this actor aside for another actor, using the other's flattened heading. Example: with
	/// the other heading +Z, dirRight is Cross((0,0,1),up) = (-1,0,0) and dirLeft is (1,0,0).
	/// Nothing happens unless CanMoveOutOfWayOfOthers allows it and the actor is not already
	/// avoiding.
	/// </summary>
	private bool MoveOutOfActorsWay(Actor other, float moveDistance)
	{
		if (CanMoveOutOfWayOfOthers())
		{
			if (traversalStatus == TraversalStatus.TRAVERSING || traversalStatus == TraversalStatus.NO_PATH)
			{
				if (avoidanceStatus == AvoidanceStatus.NOT_AVOIDING)
				{
					Vector3 dirToDestination = other.nextDestination != null ? other.nextDestination.position - other.transform.position : other.transform.forward;
					Vector3 dirForward = dirToDestination;
					dirForward.y = 0.0f;
					dirForward.Normalize();
					Vector3 dirRight = Vector3.Cross(dirForward, Vector3.up);
					Vector3 dirLeft = -dirRight;
					// While traversing or with no path, the order is left, right, then forward.
					// Left uses MoveDirectlyToDestination with a 1.0f argument, and the other two
					// use MoveToDestination.
					if (IsPathToPositionDirect(transform.position + dirLeft * moveDistance, Vector3.up))
					{
						MoveDirectlyToDestination(transform.position + dirLeft * moveDistance, 1.0f);
						avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
						return true;
					}
					else if (IsPathToPositionDirect(transform.position + dirRight * moveDistance, Vector3.up))
					{
						MoveToDestination(transform.position + dirRight * moveDistance);
						avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
						return true;
					}
					else if (IsPathToPositionDirect(transform.position + dirForward * moveDistance, Vector3.up))
					{
						MoveToDestination(transform.position + dirForward * moveDistance);
						avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else if (traversalStatus == TraversalStatus.WAITING)
			{
				// While waiting, a path is required, because the side-step is added to
				// currentPath. The order here is right, left, then forward, and each candidate is
				// tested from body height.
				if (avoidanceStatus == AvoidanceStatus.NOT_AVOIDING && currentPath != null)
				{
					Vector3 dirToDestination = other.nextDestination != null ? other.nextDestination.position - other.transform.position : other.transform.forward;
					Vector3 dirForward = dirToDestination;
					dirForward.y = 0.0f;
					dirForward.Normalize();
					Vector3 dirRight = Vector3.Cross(dirForward, Vector3.up);
					Vector3 dirLeft = -dirRight;
					Vector3 testPosition;
					Vector3 heightOffset = Vector3.up * Actor.minimumColliderHeight;
					if (CanPlaceAvoidancePoint(transform.position + heightOffset, dirRight, moveDistance, Actor.minimumColliderHeight, out testPosition))
					{
						if (nextDestination != null)
						{
							// The interrupted target is put back into the path before the
							// avoidance point is added, so it is not lost when traversal restarts.
							currentPath.AddPathPointToBegining(nextDestination);
						}
						currentPath.AddDynamicAvoidancePoint(testPosition);
						StartTraversingPath(currentPath);
						avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
						return true;
					}
					else if (CanPlaceAvoidancePoint(transform.position + heightOffset, dirLeft, moveDistance, Actor.minimumColliderHeight, out testPosition))
					{
						if (nextDestination != null)
						{
							currentPath.AddPathPointToBegining(nextDestination);
						}
						currentPath.AddDynamicAvoidancePoint(testPosition);
						StartTraversingPath(currentPath);
						avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
						return true;
					}
					else if (CanPlaceAvoidancePoint(transform.position + heightOffset, dirForward, moveDistance, Actor.minimumColliderHeight, out testPosition))
					{
						if (nextDestination != null)
						{
							currentPath.AddPathPointToBegining(nextDestination);
						}
						currentPath.AddDynamicAvoidancePoint(testPosition);
						StartTraversingPath(currentPath);
						avoidanceStatus = AvoidanceStatus.ACTIVELY_AVOIDING;
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				// Any other traversal status is not handled by either branch, so it is logged and
				// refused.
				Debug.LogError("We are traversing but were told to avoid the other actor using a non-traversing scenario", this);
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Sorts how otherActor blocks this actor and fills obstructedPathpoints with the points it
	/// stands on. The list is always a new list and may be empty. INVALID means this actor has
	/// neither a path nor a next destination.
	/// </summary>
	private ObstacleAvoidance.Scenario DetectAvoidanceScenario(Actor otherActor, out List<PathPoint> obstructedPathpoints)
	{
		obstructedPathpoints = new List<PathPoint>();

		TraversalStatus otherTraversalStatus = otherActor.GetTraversalStatus();
		if (otherTraversalStatus == TraversalStatus.TRAVERSING)
		{
			Vector3 dirToDestination = nextDestination != null ? nextDestination.position - this.transform.position : this.transform.forward;
			Vector3 dirToOtherDestination = otherActor.nextDestination != null ? otherActor.nextDestination.position - otherActor.transform.position : otherActor.transform.forward;
			dirToDestination.y = 0.0f;
			dirToOtherDestination.y = 0.0f;
			dirToDestination.Normalize();
			dirToOtherDestination.Normalize();
			float angleBetweenPaths = Vector3.Angle(dirToDestination, dirToOtherDestination);
			// Only headings more than 145° apart count as roughly head-on. A 180° pass counts, and
			// a 90° crossing gives NO_AVOIDANCE.
			if (angleBetweenPaths > 145.0f)
			{
				// Despite their names, the otherActor... pair holds this actor's own position and
				// target, and position2d/nextDestination2d hold the other actor's. The two
				// segments are then tested for intersection with a 0.1 tolerance.
				Vector2 otherActorPosition2d = new Vector2(this.transform.position.x, this.transform.position.z);
				Vector2 otherActorNextDestination2d = nextDestination != null ? new Vector2(nextDestination.position.x, nextDestination.position.z) : new Vector2(transform.forward.x, transform.forward.z);

				Vector2 position2d = new Vector2(otherActor.transform.position.x, otherActor.transform.position.z);
				Vector2 nextDestination2d = otherActor.nextDestination != null ? new Vector2(otherActor.nextDestination.position.x, otherActor.nextDestination.position.z) : new Vector2(otherActor.transform.forward.x, otherActor.transform.forward.z);
				
				bool pathsIntersect = MathAux.LinesIntersectIgnoreY(otherActorPosition2d, otherActorNextDestination2d, position2d, nextDestination2d, 0.1f);
				if (pathsIntersect)
				{
					return ObstacleAvoidance.Scenario.MOVING_OPPOSITE;
				}
				else
				{
					return ObstacleAvoidance.Scenario.NO_AVOIDANCE;
				}
			}
			else
			{
				return ObstacleAvoidance.Scenario.NO_AVOIDANCE;
			}
		}
		else if (currentPath != null && !currentPath.Empty())
		{
			ObstacleAvoidance.Scenario scenario;
			scenario = ObstacleAvoidance.Scenario.STANDING_IN_PATH;
			// Every path point is checked. A point counts as occupied when it is within 0.5 in
			// height of the other actor (e.g. 1.2 vs 1.0 counts, 1.2 vs 0.4 does not) and within
			// stopping distance horizontally. Index 0 gives STANDING_ON_DESTINATION, and later
			// points cannot downgrade it. Other hits give STANDING_ON_PATHPOINT. With no hit the
			// result stays STANDING_IN_PATH.
			for (int i = 0; i < currentPath.Path.Count; ++i)
			{
				Vector3 pathPointPosition = currentPath.Path[i].position;
				float yDiff = pathPointPosition.y - otherActor.transform.position.y;
				// we are on the same ground (y-level wise)
				if (yDiff > -0.5f && yDiff < 0.5f)
				{
					pathPointPosition.y = otherActor.transform.position.y;
					if (Vector3.SqrMagnitude(pathPointPosition - otherActor.transform.position) < Actor.stoppingDistanceSqr)
					{
						if (i == 0)
						{
							scenario = ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION;
						}
						else if (scenario != ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION)
						{
							scenario = ObstacleAvoidance.Scenario.STANDING_ON_PATHPOINT;
						}
						obstructedPathpoints.Add(currentPath.Path[i]);
					}
					else if (scenario != ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION && scenario != ObstacleAvoidance.Scenario.STANDING_ON_PATHPOINT)
					{
						scenario = ObstacleAvoidance.Scenario.STANDING_IN_PATH;
					}
				}
				else
				{
					if (scenario != ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION && scenario != ObstacleAvoidance.Scenario.STANDING_ON_PATHPOINT)
					{
						scenario = ObstacleAvoidance.Scenario.STANDING_IN_PATH;
					}
				}
			}
			// The current nextDestination sits outside Path, so it is checked too. It can raise
			// the result to STANDING_ON_PATHPOINT, but never to STANDING_ON_DESTINATION.
			if (nextDestination != null)
			{
				Vector3 pathPointPosition = nextDestination.position;
				float yDiff = pathPointPosition.y - otherActor.transform.position.y;
				// we are on the same ground (y-level wise)
				if (yDiff > -0.5f && yDiff < 0.5f)
				{
					pathPointPosition.y = otherActor.transform.position.y;
					if (Vector3.SqrMagnitude(pathPointPosition - otherActor.transform.position) < Actor.stoppingDistanceSqr)
					{
						if (scenario != ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION)
						{
							scenario = ObstacleAvoidance.Scenario.STANDING_ON_PATHPOINT;
						}
						obstructedPathpoints.Add(nextDestination);
					}
				}
			}
			return scenario;
		}
		else if (nextDestination != null)
		{
			Vector3 pathPointPosition = nextDestination.position;
			float yDiff = pathPointPosition.y - otherActor.transform.position.y;
			// we are on the same ground (y-level wise)
			if (yDiff > -0.5f && yDiff < 0.5f)
			{
				pathPointPosition.y = otherActor.transform.position.y;
				if (Vector3.SqrMagnitude(pathPointPosition - otherActor.transform.position) < Actor.stoppingDistanceSqr)
				{
					// With no path, the destination only counts as blocked when this actor has
					// also nearly reached it. If the other actor holds the target while this actor
					// is still far away, the result is NO_AVOIDANCE.
					if ((pathPointPosition - transform.position).sqrMagnitude < Actor.stoppingDistanceSqr)
					{
						obstructedPathpoints.Add(nextDestination);
						return ObstacleAvoidance.Scenario.STANDING_ON_DESTINATION;
					}
					else
					{
						return ObstacleAvoidance.Scenario.NO_AVOIDANCE;
					}
				}
				else
				{
					return ObstacleAvoidance.Scenario.STANDING_IN_PATH;
				}
			}
			else
			{
				return ObstacleAvoidance.Scenario.STANDING_IN_PATH;
			}
		}
		else
		{
			return ObstacleAvoidance.Scenario.INVALID;
		}
	}

	#endregion

	#region API to Actor's dynamic Poi usage attribute

	/// <summary>
	/// The checks run in order: range, mood, cooldown, then path. Because of short-circuiting,
	/// pathing is tested only after the cheaper checks pass.
	/// </summary>
	public bool IsRelevant(PointOfInterest poi)
	{
		if (poi.IsActorInRange(this))
		{
			if (InMoodFor(poi) &&
			    !OnCooldown(poi))
			{
				return IsAbleToPathTo(poi.gameObject);
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	private bool OnCooldown(PointOfInterest poi)
	{
		POI_Info state;
		// A point of interest that has never been used has no entry and so is never on cooldown.
		if (pointsOfInterestInfos.TryGetValue(poi, out state))
		{
			return state.IsWithinCooldownTime();
		}
		else
		{
			return false;
		}
	}

	private bool InMoodFor(PointOfInterest poi)
	{
		PointOfInterest.PasiveUseMoodFlags moodFlags;
		PointOfInterest.PasiveUseBehaviourFlags behaviourFlags;

		// This relies on the order of the Mood values: anything at or above AGRO maps to Agro, at
		// or above SUSPICIOUS to Suspicious, and everything else to Passive.
		if (mood >= Mood.AGRO)
		{
			moodFlags = PointOfInterest.PasiveUseMoodFlags.Agro;
		}
		else if (mood >= Mood.SUSPICIOUS)
		{
			moodFlags = PointOfInterest.PasiveUseMoodFlags.Suspicious;
		}
		else
		{
			moodFlags = PointOfInterest.PasiveUseMoodFlags.Passive;
		}

		// A positive local-search countdown marks the actor as searching. Zero or negative means
		// passive.
		if (countdownOnLocalSearch > 0.0f)
		{
			behaviourFlags = PointOfInterest.PasiveUseBehaviourFlags.Searching;
		}
		else
		{
			behaviourFlags = PointOfInterest.PasiveUseBehaviourFlags.Passive;
		}

		return poi.SatisfiesMood(moodFlags, behaviourFlags);
	}
	
	public bool IsWillingToUsePOI()
	{
		// The player never uses points of interest. An NPC may use one once the elapsed time
		// reaches the interval, inclusive.
		return !isPlayer && timeSinceLastPoiUse >= intervalBetweenPoiUses;
	}
	#endregion
	
	#region AI GlobalThreatMeter related public methods
	// This method is called when the global threat level changes, to allow the NPC's to respond with appropriate Alert Animation, sounds and patrol behaviors.
	public void OnGlobalThreatLevelChange(GlobalThreatLevel newThreatLevel)
	{
		UpdateBasedOnGlobalThreatLevel(newThreatLevel);
	}
	#endregion
	#region AI GlobalThreatMeter related methods

	/// <summary>
	/// Reselects the patrol route, then refreshes sight.
	/// </summary>
	private void UpdateBasedOnGlobalThreatLevel(GlobalThreatLevel newThreatLevel)
	{
		UpdateCurrentPatrolRoute();
		UpdateSight();
	}

	private void UpdateCurrentPatrolRoute()
	{
		UpdateCurrentPatrolRoute(InGameOptions.Instance.GamepadMode);
	}

	/// <summary>
	/// Gamepad routes are used only in gamepad mode and only when they are defined; otherwise the
	/// standard set is used. In both sets the level is read from
	/// GlobalThreatLevelManager.Instance.CurrentThreatLevel. Any level other than SEVERE, HIGH or
	/// GUARDED falls to the Elevated route.
	/// </summary>
	private void UpdateCurrentPatrolRoute(bool gamepadMode)
	{
		PatrolRoute newRoute;
		if (gamepadMode && patrolRoutes.HasDefinedGamepadRoutes())
		{
			switch (GlobalThreatLevelManager.Instance.CurrentThreatLevel)
			{
				case GlobalThreatLevel.SEVERE:
					newRoute = patrolRoutes.GamepadPatrolRouteSevere;
					break;
				case GlobalThreatLevel.HIGH:
					newRoute = patrolRoutes.GamepadPatrolRouteHigh;
					break;
				case GlobalThreatLevel.GUARDED:
					newRoute = patrolRoutes.GamepadPatrolRouteGuarded;
					break;
				default:
					newRoute = patrolRoutes.GamepadPatrolRouteElevated;
					break;
			}
		}
		else
		{
			switch (GlobalThreatLevelManager.Instance.CurrentThreatLevel)
			{
				case GlobalThreatLevel.SEVERE:
					newRoute = patrolRoutes.PatrolRouteSevere;
					break;
				case GlobalThreatLevel.HIGH:
					newRoute = patrolRoutes.PatrolRouteHigh;
					break;
				case GlobalThreatLevel.GUARDED:
					newRoute = patrolRoutes.PatrolRouteGuarded;
					break;
				default:
					newRoute = patrolRoutes.PatrolRouteElevated;
					break;
			}
		}

		// The route is reassigned only when it differs by reference from the assigned patrol, so
		// an unchanged level does not restart the patrol.
		if (newRoute != currentPerception.assignedPatrol)
		{
			SetCurrentPatrolRoute(newRoute);
		}
	}
	#endregion

	#region Misc methods

	/// <summary>
	/// Picks where to stand when going to a door. The Door is found on the target or through a
	/// DoorCollider's DoorReference. An actor that does not intend to run first tries the door's
	/// standby points. A running actor, or one that got no standby point, uses an engagement
	/// alignment that knows whether the door is in PathfindObstructions. If no alignment is found,
	/// or there is no door, the target's own position is used.
	/// </summary>
	public UnityEngine.Vector3 PositionSelectionAtDoor(UnityEngine.GameObject gotoTarget)
	{
		Vector3 location;
		Door door = gotoTarget.GetComponent<Door>();
		if (door == null)
		{
			DoorCollider doorCollider = gotoTarget.GetComponent<DoorCollider>();
			if (doorCollider != null)
			{
				door = doorCollider.DoorReference;
			}
		}
		
		if (door != null)
		{
			GameObject alignment = null;
			if (!this.intentionToRun)
			{
				List<GameObject> standbyPoints = door.StandbyPoints;
				alignment = this.SelectPosition(standbyPoints, true, true);
			}
			
			if (alignment == null)
			{
				bool pathfindingObstructed = this.PathfindObstructions.Contains(door);
				alignment = this.GetEngagementAlignment(door.gameObject, false, pathfindingObstructed, true);
			}
			
			if (alignment != null)
			{
				location = alignment.transform.position;
			}
			else
			{
				location = gotoTarget.transform.position;
			}
		}
		else
		{
			Debug.LogError("[Actor][Door] No Door component on door. Cannot find where to go to. Attempting to send Hope to the door!", gotoTarget);
			location = gotoTarget.transform.position;
		}
		
		return location;
	}

	public bool IsApproxAtPosition(Vector3 targetPosition, float xzPlaneMaxDistance)
	{
		// Both overloads read _cachedTransform; the second also limits the vertical gap.
		return SpaceManager.ApproxAtPosition(_cachedTransform.position, targetPosition, xzPlaneMaxDistance);
	}

	public bool IsApproxAtPosition(Vector3 targetPosition, float xzPlaneMaxDistance, float yMaxDistance)
	{
		return SpaceManager.ApproxAtPosition(_cachedTransform.position, targetPosition, xzPlaneMaxDistance, yMaxDistance);
	}

	public float GetTimeLeftOnLocalSearch()
	{
		// The countdown can go below zero, so it is clamped to report 0 once the search is over.
		return Mathf.Max(countdownOnLocalSearch, 0.0f);
	}

	public bool HasDoorOnCurrentPath(Door door)
	{
		// Only counts while traversing. A null door list counts as no doors.
		if (traversalStatus == TraversalStatus.TRAVERSING && currentPath != null)
		{
			List<Door> doors = currentPath.GetDoors();
			return doors != null && doors.Contains(door);
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Builds a floating text gauge as a child of an NPC: 0.66 above the head and scaled to 0.3,
	/// with Arial loaded from Resources. It is shown only when the static debug flag is on. Without
	/// a head transform, the object keeps the position it was created at.
	/// </summary>
	private void CreateSuspicionGaugeDebug()
	{
		if (!isPlayer)
		{
			GameObject debugObj = new GameObject();
			debugObj.name = "DebugSuspicionGauge";
			debugObj.transform.parent = this.transform;
			if (this.headTransform != null)
			{
				debugObj.transform.position = this.headTransform.position + transform.up * 0.66f;
			}
			debugObj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			debugObj.AddComponent<TextMesh>();
			debugObj.AddComponent<MeshRenderer>();
			DebugSuspicionGauge debugCmp = debugObj.AddComponent<DebugSuspicionGauge>();
			if (debugCmp != null)
			{
				debugCmp.Init();
			}
			
			TextMesh textMesh = debugObj.GetComponent<TextMesh>();
			MeshRenderer meshRenderer = debugObj.GetComponent<MeshRenderer>();
			if (textMesh != null && meshRenderer != null)
			{
				textMesh.font = (Font)Resources.Load("Fonts/Arial", typeof(Font));
				meshRenderer.material = (Material)Resources.Load("Fonts/Arial", typeof(Material));
			}
			
			debugObj.SetActive(DebugSuspicionGauge.debugSuspicionGaugeOn);
		}
	}

	/// <summary>
	/// Same construction as the suspicion gauge, but for the awareness manager display and its own
	/// flag.
	/// </summary>
	private void CreateAwarenessMgrDebug()
	{
		if (!isPlayer)
		{
			GameObject debugObj = new GameObject();
			debugObj.name = "DebugAwarenessMgr";
			debugObj.transform.parent = this.transform;
			if (this.headTransform != null)
			{
				debugObj.transform.position = this.headTransform.position + transform.up * 0.66f;
			}
			debugObj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			debugObj.AddComponent<TextMesh>();
			debugObj.AddComponent<MeshRenderer>();
			DebugAwarenessMgr debugCmp = debugObj.AddComponent<DebugAwarenessMgr>();
			if (debugCmp != null)
			{
				debugCmp.Init();
			}
			
			TextMesh textMesh = debugObj.GetComponent<TextMesh>();
			MeshRenderer meshRenderer = debugObj.GetComponent<MeshRenderer>();
			if (textMesh != null && meshRenderer != null)
			{
				textMesh.font = (Font)Resources.Load("Fonts/Arial", typeof(Font));
				meshRenderer.material = (Material)Resources.Load("Fonts/Arial", typeof(Material));
			}

			debugObj.SetActive(DebugAwarenessMgr.debugAwarenessMgrOn);
		}
	}


	/// <summary>
	/// Returns time left only when the primary combat effect is an unconscious one; otherwise 0.
	/// </summary>
	public float GetUnconsciousCountdown()
	{
		if (currentPerception.primaryCombatEffect != null)
		{
			if (currentPerception.primaryCombatEffect.IsUnconsciousEffect())
			{
				return currentPerception.primaryCombatEffect.GetEffectCountdown();
			}
			else
			{
				return 0.0f;
			}                
		}
		else
		{
			return 0.0f;
		}
	}

	//--- Useful for making sure this does not despawn within the player's direct sight.
	public bool CanBeDespawned()
	{
		// Adds a visibility rule on top of deprioritization: an NPC within the player's sight
		// distance is kept. Example: sight 20 gives 400 squared, and an NPC 15 away gives 225,
		// which is below 400, so it is kept. With no player actor, only the deprioritization
		// result counts.
		bool readyForDeprioritization = CanBeDeprioritized();
		if (readyForDeprioritization && _playerActor != null)
		{
			float maxDistancePlayerSeesSqr = _playerActor.Sensors.SightDistanceSqr;
			if (Vector3.SqrMagnitude(_playerActor.transform.position - transform.position) < maxDistancePlayerSeesSqr)
			{
				readyForDeprioritization = false;
			}
		}
		
		return readyForDeprioritization;
	}

	/// <summary>
	/// True unless the actor is the player (which is logged), is escorting, or is engaging while
	/// targetAINode is the player's AINode. Engaging anything else, or having no perceived target,
	/// still allows deprioritization.
	/// </summary>
	public bool CanBeDeprioritized()
	{
		if (!isPlayer)
		{
			if (!IsEscorting())
			{
				if (engagementStatus == EngagementStatus.ENGAGING)
				{
					Actor playerActor = _playerActor;
					if (currentPerception.target != null && playerActor != null)
					{
						AINode playerNode = playerActor.GetComponent<AINode>();
						if (playerNode != null)
						{
							if (targetAINode == playerNode)
							{
								return false;
							}
							else
							{
								return true;
							}
						}
						else
						{
							return true;
						}
					}
					else
					{
						return true;
					}
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			Debug.LogError("[Actor] CanBeDespawned was called on Hope!  This shouldn't happend!", this);
			return false; //--- Player...
		}
	}

	public void InformOfDeprioitization()
	{
		if (!isPlayer)
		{
			// The player is never marked as deprioritized.
			deprioritized = true;
		}
	}

	public void ClearDeprioritization()
	{
		deprioritized = false;
	}

	/// <summary>
	/// Fills the single CharacterSpawner slot only when it is empty. Among actors waiting to spawn,
	/// the first one that cannot be deprioritized wins at once. Otherwise the one with the highest
	/// awareness of the player wins, where awareness must be strictly above None and ties go to the
	/// earliest. If nobody qualifies, the slot stays null.
	/// </summary>
	public static void SelectSingleExtraDeprioritizedGuard()
	{
		if (CharacterSpawner.SingleExtraDeprioritizedGuard == null)
		{
			Actor actor = null;
			AwarenessLevel highestPlayerAwarenessLevel = AwarenessLevel.None;
			if (CharacterSpawner.CurrentlyWaitingToSpawn != null && CharacterSpawner.CurrentlyWaitingToSpawn.Count > 0)
			{
				for (int i = 0; i < CharacterSpawner.CurrentlyWaitingToSpawn.Count; ++i)
				{
					Actor spawnWaitingActor = CharacterSpawner.CurrentlyWaitingToSpawn[i].Spawnee.GetComponent<Actor>();
					if (!spawnWaitingActor.CanBeDeprioritized())
					{
						actor = spawnWaitingActor;
						break;
					}
					else if (_playerActor != null)
					{
						AwarenessLevel alertnessOfSpawnWaitingActor = spawnWaitingActor.AwarenessMgr.GetObjectAwarenessLevel(_playerActor.gameObject);
						if (alertnessOfSpawnWaitingActor > highestPlayerAwarenessLevel)
						{
							highestPlayerAwarenessLevel = alertnessOfSpawnWaitingActor;
							actor = spawnWaitingActor;
						}
					}
				}

				if (actor != null)
				{
					CharacterSpawner.SingleExtraDeprioritizedGuard = actor;
				}
			}
		}
	}

	#endregion

	#region ActionData
	public T GetActionData<T>() where T : ActionData
	{
		return GetActionData(typeof(T)) as T;
	}

	/// <summary>
	/// Types that do not strictly derive from ActionData throw, and ActionData itself fails
	/// IsSubclassOf. The dictionary is created lazily. Each exact type gets one instance, made with
	/// its parameterless constructor on first request, and the same instance is returned on every
	/// later call.
	/// </summary>
	public ActionData GetActionData(Type type)
	{
		if (!type.IsSubclassOf(typeof(ActionData)))
		{
			throw new ArgumentException("Type must derive from ActionData.");
		}

		if (actionDataCollection == null)
		{
			actionDataCollection = new Dictionary<Type, ActionData>();
		}

		ActionData data;
		if (!actionDataCollection.TryGetValue(type, out data))
		{
			data = Activator.CreateInstance(type) as ActionData;
			actionDataCollection.Add(type, data);
		}

		return data;
	}

	/// <summary>
	/// Entries are reset in place rather than removed, so later GetActionData calls return the same
	/// reset objects.
	/// </summary>
	private void ClearActionData()
	{
		if (actionDataCollection != null)
		{
			// Clear out cached action data.
			var enumerator = actionDataCollection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var pair = enumerator.Current;
				pair.Value.ResetToDefaults();
			}
		}
	}
	#endregion

	#region Goal state machine

	private void HopeHasNewGoal(Goal goal)
	{
		UpdateStatusUIForGoal(goal);
	}

	/// <summary>
	/// Reads the current goal from the AICharacter on this object, and leaves the status UI
	/// unchanged when there is no goal.
	/// </summary>
	private void UpdateStatusUIOnCurrentGoal()
	{
		var aiChara = GetComponent<AICharacter>();
		var goal = aiChara.CurrentGoal;
		if (goal != null)
		{
			UpdateStatusUIForGoal(goal);
		}
	}
	
	#endregion
}
