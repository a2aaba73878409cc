/*
 * Plans and runs a chase toward the object held in the goal's AtTargetPosition property. During
 * planning, ValidateContextPreconditions accepts only a live, conscious perceived target.
 * ApplyPreconditions may then add PathClear (holding the blocking object) or OutOfHidingSpot to
 * the goal, so the planner must satisfy those first. At run time Activate stores the target in the
 * per-actor PursuitActionData and starts the chase, and Execute updates it each tick. IsComplete
 * reads the Completed flag from that same data, and Deactivate resets the data and stops the
 * actor's look-at and movement.
 */
using System;
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class PursuitAction : Action
	{
		public PursuitAction()
		{
			id = ActionID.Pursuit;
			priority = 1.0f;
			canInterrupt = false;
			baseCost = 0f;
			precedence = 1.0f;
			// dataType tells the base class which per-actor data object GetData returns, so the
			// PursuitActionData casts below depend on it.
			dataType = typeof(PursuitActionData);
		}

		public override void Initialize()
		{
			base.Initialize ();
			// The effect is marked Variable and points back at the AtTargetPosition key rather
			// than holding a fixed value.
			effects.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.AtTargetPosition);	
		}

		public override bool CanDoBoth(Action other)
		{
			// Pursuit may run alongside attacking, capturing or pickpocketing; any other action id
			// gives false.
			bool canDoBoth = other.GetID () == ActionID.Attack ||
			                 other.GetID () == ActionID.Capture ||
			                 other.GetID () == ActionID.Pickpocket;
			return canDoBoth;
		}

		public override bool ValidateContextPreconditions(Actor context, WorldState goal)
		{
			bool isValid;
			WorldStateProperty goalPos = goal.GetWorldStateProperty(PROPERTY_KEY.AtTargetPosition); // Goal position only has one world state property
			
			if ( goalPos != null )
			{
				if( goalPos.contextualData != null )
				{
					Perception currentAwareness = context.GetCurrentPerception();
					// Valid only if every check passes: the goal target is the current perception
					// target, that target has an Actor that is not incapacitated, the awareness
					// test passes, and the target is conscious.
					if(goalPos.contextualData == currentAwareness.target)
					{
						if(currentAwareness.target != null )
						{
							Actor targetActor = currentAwareness.target.GetComponent<Actor>();
							if(targetActor != null && !targetActor.IsIncapacitated())
							{
								// A null AwarenessMgr skips the awareness test rather than failing
								// it; otherwise awareness must be at least High.
								if(context.AwarenessMgr == null || context.AwarenessMgr.GetObjectAwarenessLevel(currentAwareness.target) >= AwarenessLevel.High)
								{
									isValid = targetActor.IsConscious();
								}
								else
								{
									isValid =false;
								}

							}
							else
							{
								isValid = false;
							}

						}
						else
						{
							isValid = false;
						}
					}
					else
					{
						isValid = false;
					}
				}
				else
				{
					isValid = false;
				}
				
			}else
			{
				Debug.Log("Property AtTargetPosition not set in goalWorldState in PursuitAction.");
				isValid = false;
			}
			return isValid;
		}

		public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
		{
			base.ApplyPreconditions(context, worldStateGoal);

			// If we have a fixed target, test if pathfinding would work there.
			// If it wouldn't, it is likely that we are wandering in a closed room or prison cell or something.
			// In such cases, hack the used door to open if we haven't done it yet.

			WorldStateProperty goalTarget = worldStateGoal.GetProperty(PROPERTY_KEY.AtTargetPosition);

			if(goalTarget.contextualData != null)
			{
				// Players skip the path test entirely; only the hiding-spot check below applies to
				// them.
				if(!context.IsPlayer())
				{
					bool isPathClear;
					GameObject obstruction;

					// For an actor target, the path is tested to its current waypoint, falling
					// back to its position; for other objects it is tested to the engagement
					// alignment point, falling back to the object's position.
					Actor actorTarget = goalTarget.contextualData.GetComponent<Actor>();
					if(actorTarget != null)
					{
						Waypoint targetWaypoint = actorTarget.GetCurrentWaypoint();
						if(targetWaypoint != null)
						{
							isPathClear = context.IsPathClear(targetWaypoint, out obstruction);
						}
						else
						{
							isPathClear = context.IsPathClear(goalTarget.contextualData.transform.position, out obstruction);
						}
					}
					else
					{
						GameObject engagementPoint = context.GetEngagementAlignment(goalTarget.contextualData);
						if(engagementPoint != null)
						{
							isPathClear = context.IsPathClear(engagementPoint.transform.position, out obstruction);
						}
						else
						{
							isPathClear = context.IsPathClear(goalTarget.contextualData.transform.position, out obstruction);
						}
					}

					if(!isPathClear)
					{
						if(obstruction != null)
						{
							// Putting the blocking object into the goal's PathClear property means
							// the planner must satisfy PathClear before this pursuit can run.
							worldStateGoal.SetProperty(PROPERTY_KEY.PathClear, PROPERTY_TYPE.Variable, obstruction);
						}
						else
						{
							Debug.LogError("[Pursuit] Path is not clear, but no obstruction for it was given.");
						}
					}
				}

				if(context.IsInteractingWithHidingSpotForHiding())
				{ 
					// A hiding actor must also leave its hiding spot before pursuing.
					worldStateGoal.SetProperty(PROPERTY_KEY.OutOfHidingSpot, PROPERTY_TYPE.Boolean, true);
				}
			}
			else
			{
				Debug.LogError("PursuitAction doesn't have a target.");
			}
		}

		public override bool IsValid(Actor context)
		{
			TraversalStatus status = context.GetTraversalStatus();
			// The action stays valid while a path exists; an INVALID or NO_PATH traversal status
			// makes it fail.
			return status != TraversalStatus.INVALID && status != TraversalStatus.NO_PATH;
		}
		
		public override bool IsComplete(Actor context, WorldState goal)
		{
			PursuitActionData data = (GetData(context) as PursuitActionData); 
			// Completion comes only from the per-actor data, not from the goal.
			return data.Completed;
		}

		public override void Activate(Actor context, WorldState goal)
		{
			WorldStateProperty targetProperty = goal.GetProperty (PROPERTY_KEY.AtTargetPosition);
			if(targetProperty != null)
			{
				PursuitActionData data = GetData(context) as PursuitActionData;
				// The target is stored in the actor's data before the chase begins.
				if (data != null) data.Target = targetProperty.contextualData;
				context.BeginPursuit (targetProperty.contextualData);
			}
		}
		
		public override void Execute(Actor context, WorldState goal)
		{
			WorldStateProperty targetProperty = goal.GetProperty (PROPERTY_KEY.AtTargetPosition);
			if(targetProperty != null)
			{
				// The target is re-read from the goal on each tick, so a changed contextualData is
				// followed without reactivating.
				context.PursuitUpdate(targetProperty.contextualData);
			}
		}
		
		public override void Deactivate (Actor context, WorldState goal)
		{ 
			base.Deactivate(context, goal);

			// Teardown resets the data and stops look-at and movement; for players it also
			// unblocks covering.
			PursuitActionData data = (GetData(context) as PursuitActionData);
			if(data!= null)
				data.ResetToDefaults();
			context.StopLookAt();
			context.CompleteMovement();
			if(context.IsPlayer()) context.BlockCovering = false;
		}
	}
}
