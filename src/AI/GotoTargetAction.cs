using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
	/// <summary>
	/// Moves the actor to the AtTargetPosition object or position. While planning, it may add
	/// PathClear, Idling, DisturbanceExists or OutOfHidingSpot to the goal.
	/// </summary>
	[Preserve]
	public class GotoTargetAction : Action 
	{
		public GotoTargetAction() : base()
		{
			id = ActionID.GotoTarget;
			priority = 1.0f;
			canInterrupt = false;
			baseCost = 1.0f;

            precedence = 1.0f;
        }

		public override void Initialize()
		{
			base.Initialize();
			effects.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.AtTargetPosition);
		}

		public override bool CanDoBoth(Action other)
		{
			// Only Attack, Loot, Pickpocket and OpenDoor may run alongside this action.
			if (other.GetID() == ActionID.Attack || other.GetID() == ActionID.Loot || other.GetID() == ActionID.Pickpocket || other.GetID() == ActionID.OpenDoor)
				return true;
			return false;
		}

		public override void ApplyPreconditions (Actor context, WorldState worldStateGoal)
		{
			base.ApplyPreconditions (context, worldStateGoal);

			//Check the world state property of goal.
			WorldStateProperty atPosWSP = worldStateGoal.GetProperty(PROPERTY_KEY.AtTargetPosition);
			Vector3 goalPosition;
			Waypoint wp;
			// Goals are resolved in this order. With no object, use the stored position. For an
			// Actor, use its current waypoint, else the stored position. For a Waypoint, use that
			// waypoint. For an engagement alignment, use the alignment and any Waypoint on it.
			// Otherwise, use the object's own transform.
			if(atPosWSP.contextualData == null)
			{
				goalPosition = atPosWSP.position;
				wp = null;
			}
			else
			{
				Actor actor;
				GameObject alignment;
				if((actor = atPosWSP.contextualData.GetComponent<Actor>()) != null)
				{
					Waypoint wpToActor = actor.GetCurrentWaypoint();
                    if (wpToActor != null)
                    {
                        wp = wpToActor;
                        goalPosition = wpToActor.transform.position;
                    }
                    else
                    {
                        wp = null;
                        goalPosition = atPosWSP.position;
                    }
				}
				else if((wp = atPosWSP.contextualData.GetComponent<Waypoint>()) != null)
				{
                    goalPosition = wp.transform.position;
                }
                else if((alignment = context.GetEngagementAlignment(atPosWSP.contextualData)) != null)
                {
                    goalPosition = alignment.transform.position;
                    wp = alignment.GetComponent<Waypoint>();
                }
				else
				{
                    goalPosition = atPosWSP.contextualData.transform.position;
                }
			}

            //Check in-path worldstate. If there's a door, set a property.
            if (!context.IsPlayer())
            {
                //Only NPCs should be using this
                //Check if path is clear.
                GameObject doorOnPath;
				// A resolved waypoint is pathed to as a waypoint. Otherwise the goal position is
				// used.
				bool result = wp != null ? context.IsPathClear(wp, out doorOnPath) : context.IsPathClear(goalPosition, out doorOnPath);

                // If a blocked path has a door, the door goes into PathClear so a door action can
                // be planned. If it has no door, Idling is required instead.
                if (!result)
                {
                    if (doorOnPath != null)
                    {
                        worldStateGoal.SetProperty(PROPERTY_KEY.PathClear, PROPERTY_TYPE.Variable, doorOnPath);
                    }
                    else
                    {
                        worldStateGoal.SetProperty(PROPERTY_KEY.Idling, PROPERTY_TYPE.Boolean, true);
                    }
                }
            }

            //if the item is a distraction set a property to look at it if looking at distractions is enabled
            //also don't look at unconscious bodies if we're trying to be sneaky
            if (atPosWSP.contextualData != null && atPosWSP.contextualData.GetComponent<Distraction>() != null) {
                if (context.LookAtDistractionBeforeGoto) {
                    worldStateGoal.SetProperty(PROPERTY_KEY.DisturbanceExists, PROPERTY_TYPE.Variable, atPosWSP.contextualData);
                    context.LookAtDistractionBeforeGoto = false; //reset the bool so we don't look at the distraction every time we call goto
                }
            }
            else if (context.Captive != null && !context.Captive.IsConfined()) {
                // Reached only when the target is not a Distraction. A captive that is not
                // confined becomes the disturbance.
                worldStateGoal.SetProperty(PROPERTY_KEY.DisturbanceExists, PROPERTY_TYPE.Variable, context.Captive.gameObject);
            }
            else if (atPosWSP.contextualData != null && context.AwarenessMgr != null && context.AwarenessMgr.GetObjectAwarenessLevel(atPosWSP.contextualData) == AwarenessLevel.Low) {

            }
            else if (context.SuspicionGauge != null && context.SuspicionGauge.CurrentSuspicionStage <= SuspicionGauge.SuspicionStage.NO_SUSPICION && atPosWSP.contextualData != null) {
                // Reached only when the target's awareness level is not Low, since that branch
                // sets nothing and ends the chain. With no suspicion, an unconscious
                // Actor target becomes the disturbance.
                Actor act = atPosWSP.contextualData.GetComponent<Actor>();
                if (act != null && act.IsUnconscious())
                    worldStateGoal.SetProperty(PROPERTY_KEY.DisturbanceExists, PROPERTY_TYPE.Variable, atPosWSP.contextualData); //happens in regroup sequence after searching around a corner
            }

			if (context.IsInteractingWithHidingSpotForHiding())
			{
				worldStateGoal.SetProperty(PROPERTY_KEY.OutOfHidingSpot, PROPERTY_TYPE.Boolean, true);
			}
		}

		/// <summary>
		/// Only the player is checked for reachability here. NPCs always pass, and their blocked
		/// paths are handled by IsPathClear in ApplyPreconditions.
		/// </summary>
		public override bool ValidateContextPreconditions (Actor context, WorldState goal)
		{
			bool result;
			if(context.IsPlayer())
			{
				WorldStateProperty atPosWSP = goal.GetProperty(PROPERTY_KEY.AtTargetPosition);
				if(atPosWSP.contextualData != null)
				{
					result = context.IsAbleToPathTo(atPosWSP.contextualData);
				}
				else
				{
					result = context.IsAbleToPathTo(atPosWSP.position);
				}
			}
            else
            {
                result = true;
            }
			return result;
		}
		
		public override bool IsValid(Actor context)
		{
			bool result;
			TraversalStatus ts = context.GetTraversalStatus();
			// An interrupted escort keeps the action valid even with INVALID or NO_PATH traversal.
			if(context.IsInEscortProcess() && context.IsEscortInterrupted())
			{
				result = true;
			}
			else if(ts == TraversalStatus.INVALID || ts == TraversalStatus.NO_PATH)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		public override bool IsComplete(Actor context, WorldState goal)
		{
			bool result;
			// Arrival alone is not enough. Engagement must not be WAITING, and
			// CanCompleteGoToTarget must agree.
			if(context.GetTraversalStatus() == TraversalStatus.COMPLETE && context.GetEngagementStatus() != Actor.EngagementStatus.WAITING && context.CanCompleteGoToTarget())
			{
				result = true;
            }
            else
			{
				result = false;
			}
			return result;
		}
		
		public override void Activate(Actor context, WorldState goal)
		{

			//Set variable depending on the context. Update as other flags are correspondingly changed if a position is passed. (Or not changed if still traversing)
			//These flags will be used for playing traversal animations, as well as determining if the character will engage in combat while moving etc.
			WorldStateProperty atPosWSP = goal.GetProperty(PROPERTY_KEY.AtTargetPosition);
			if(atPosWSP.contextualData != null)
			{
				Vector3 newDestination;
				int result = context.GotoDestination(atPosWSP.contextualData, out newDestination);

                // A result of 0 means the path was found. Any other code goes to
                // RespondToFailedPathfind.
                if (result == 0)
                {
                    // play a random goto target dialog for the player
                    if (context.IsPlayer() &&
                        context.InputInformation.ReceivedAnyCommand &&
                        context.GetCurrentPerception().target == atPosWSP.contextualData)
					{
						context.PlayDialogForMovingToTarget(atPosWSP.contextualData);
					}
				}
				else
				{
					RespondToFailedPathfind(context, newDestination, result);
				}
			}
			else
			{
				Vector3 newDestination;
				Vector3 destination = atPosWSP.position;
				//Calculate path first
				int result = context.GotoDestination(destination, out newDestination);
				if(result != 0)
				{
					RespondToFailedPathfind(context, destination, result);
				}
			}
		}

		/// <summary>
		/// For the player, codes 1 and 2 first try walking to the obstructing door. Only if that is
		/// not set up does the code go to RespondToPathfindResult.
		/// </summary>
		private void RespondToFailedPathfind(Actor context, Vector3 destination, int result)
		{
			bool attemptedToGoTowardObstruction;
            if (context.IsPlayer() && (result == 2 || result == 1))
            {
                attemptedToGoTowardObstruction = TryGotoObstruction(context, destination);
            }
            else
            {
                attemptedToGoTowardObstruction = false;
            }

            if (!attemptedToGoTowardObstruction)
            {
                context.RespondToPathfindResult(result);
            }
		}

        /// <summary>
        /// Recomputes a path to the target and trims it at the closest door in
        /// PathfindObstructions. Returns false if the path fails or no such door lies on it.
        /// </summary>
        bool TryGotoObstruction(Actor context, Vector3 targetDestination)
        {
            Vector3 newDestination;
            TraversablePath path;
            int result = context.CalculatePathToDestination(targetDestination, out newDestination, false, false, out path);
            if (result == 0)
            {
                Door door;
                bool pathRestrictionFound = path.TrimPathToClosestDoorOnPathInSet(context.PathfindObstructions, out door);
                if (pathRestrictionFound)
                {
                    return context.SetToGoToObstruction(door.gameObject);
                }
            }
            return false;
        }

        public override void Execute(Actor context, WorldState goal)
		{
			context.GoToTargetUpdate();
		}
		
		public override void Deactivate(Actor context, WorldState goal)
		{
			base.Deactivate(context, goal);

            // kill the char's speed ASAP becuz of the animation delay
            if (context != null)
            {
                context.CompleteMovement();

                // call escorting stuff after the char is calmed
                if (context.IsEscorting())
                {
                    context.GoToTargetEscortDeactivate();
                }
            }
		}
	}
}
