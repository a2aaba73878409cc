using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	// This Action encapsulates the linked 
	// behaviour between using a Door and 
	// an Actor to open and move through it.
	// It is NOT a Simple Action because it
	// can fail.
	[Preserve]
	public abstract class BasePathClearAction : Action
	{
		public BasePathClearAction()
		{
			dataType = typeof(PathClearActionData);
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}

		public override void Initialize()
		{
			base.Initialize();

			//preConditions
			preConditions.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.PathClear);

			// Effects
			effects.SetProperty(PROPERTY_KEY.PathClear, PROPERTY_TYPE.Variable, PROPERTY_KEY.PathClear);
		}

		// Override the privates in Action
		// for specific behaviour
		protected override float GetDistanceCost(Actor context, WorldState worldStateGoal)
		{
			//The cost is how far away the door is
			float d;
			var pathClearGoal = worldStateGoal.GetProperty(PROPERTY_KEY.PathClear);
			if (pathClearGoal != null && pathClearGoal.contextualData != null)
			{
				d = (context.transform.position - pathClearGoal.contextualData.transform.position).magnitude;
				// For example, a door 4 units away with a scaler of 2 gives a cost of 8.
				d *= distanceCostScaler;
			}
			else
			{
				// Without a door target the cost is the largest float, so this action is never
				// picked over one with a known door.
				d = float.MaxValue;
			}

			return d;
		}


		public override bool IsComplete(Actor context, WorldState goal)
		{
			Door obstacle = GetObstacle(context);
			// The action counts as finished once the stored door can be opened, or when no door
			// was stored.
			bool complete = (obstacle == null || obstacle.CanBeOpened);
			return complete;
		}

		public override void Activate(Actor context, WorldState goal)
		{
			//Save off the door from the world state goal
			//Activate happens before getting the location from the goal, so we don't know where this thing is until now
			PathClearActionData data = (PathClearActionData)GetData(context);
			// The door is read from the goal here and kept, because IsComplete has only the actor
			// and reads the stored door.
			data.Obstacle = GetObstacle(goal);
		}

		protected Door GetObstacle(Actor context)
		{
			PathClearActionData data = (PathClearActionData)GetData(context);
			var door = data.Obstacle;
			return door;
		}

		protected Door GetObstacle(WorldState goal)
		{
			WorldStateProperty pathClearGoal = goal.GetProperty(PROPERTY_KEY.PathClear);
			Door obstacle;
			if (pathClearGoal != null && pathClearGoal.contextualData != null)
			{
				obstacle = pathClearGoal.contextualData.GetComponent<Door>();
			}
			else
			{
				obstacle = null;
			}

			return obstacle;
		}

		public override void Deactivate(Actor context, WorldState goal)
		{
			// Cleanup reads the door from the goal again, not from the stored data, so the goal
			// must still hold the same door.
			Door obstacle = GetObstacle(goal);
			if (obstacle != null)
			{
				if (obstacle.CanBeOpened)
				{
					AINode engagementNode = obstacle.GetComponent<AINode>();
					context.DeactivateEngagementNode(engagementNode);
				}

				// The engagement node is cleared whenever a door is found, even when it could not
				// be opened.
				context.SetEngagementNode(null);
			}			

			base.Deactivate(context, goal);
		}

		// CLASS-SPECIFIC
		protected class PathClearActionData : ActionData
		{
			public PathClearActionData()
			{ }

			// Will be set on activation
			public Door Obstacle { get; set; }
			

			// Base class
			public override void ResetToDefaults()
			{
				this.Obstacle = null;
			}
		}
	}
}
