/*
 * Moves an actor out of the level through a spawn point that the goal names in its LeftArea
 * property. Initialize declares that the action needs AlignedToTarget bound to the LeftArea key
 * and that it makes LeftArea true. ApplyPreconditions then adds a per-goal AtTargetPosition
 * requirement on that spawn point. Activate starts the SpawnPointTraverser leaving and sets up the
 * exit animation before the base class runs it, and Deactivate tells the traverser to complete the
 * exit.
 */
using UnityEngine;

namespace AI
{
	//==================================
	[UnityEngine.Scripting.Preserve]
	public class LeaveLevelAction : AnimateBaseAction
	{
		//--------------------------------
		public LeaveLevelAction() : base()
		{
			id = ActionID.LeaveLevel;
			priority = 1f; 
			canInterrupt = false;
		}
		
		//--------------------------------
		public override bool IsValid(Actor context)
		{
			// Always valid, so whether it is chosen depends only on the preconditions and goal
			// matching.
			return true;
		}

		//--------------------------------
		public override void Initialize()
		{
			base.Initialize();
			
			// The value is the LeftArea key marked as Variable rather than a literal, so alignment
			// is tied to whatever target the goal's LeftArea carries.
			preConditions.SetProperty(PROPERTY_KEY.AlignedToTarget, PROPERTY_TYPE.Variable, PROPERTY_KEY.LeftArea);
			effects.SetProperty(PROPERTY_KEY.LeftArea, PROPERTY_TYPE.Boolean, true);
		}

		//--------------------------------
		SpawnPoint GetSpawnPoint(WorldState goal)
		{
			WorldStateProperty  prop	= goal.GetProperty(PROPERTY_KEY.LeftArea);
			// The spawn point's GameObject travels as the contextualData of the goal's LeftArea
			// property.
			GameObject   spawnPointObj  = (prop != null) ? prop.contextualData : null;
			SpawnPoint 	 spawnPoint 	= spawnPointObj.GetComponent<SpawnPoint>();

			return spawnPoint;
		}
		//--------------------------------
		public override void ApplyPreconditions(Actor context, WorldState worldStateGoal )  
		{ 

			base.ApplyPreconditions( context, worldStateGoal);

			SpawnPoint spawnPoint = GetSpawnPoint(worldStateGoal);
			// Set here rather than in Initialize because the spawn point differs per goal, so the
			// actor must first reach that particular spawn point's position.
			preConditions.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, spawnPoint.gameObject);
		}
		//--------------------------------
		public override void Activate(Actor context, WorldState goal)
		{
			// Hull collision is switched off before the traverser starts moving the actor out.
			context.EnableHullCollision(false);			

			SpawnPointTraverser traverser   = context.GetComponent<SpawnPointTraverser>();
			SpawnPoint			spawnPoint  = GetSpawnPoint(goal);

			traverser.BeginLeaving(spawnPoint);
			
			AnimateBaseActionData    animData	= GetAnimateData(context);
			animData.PlayType 			= AnimParameterType.Int;
			animData.ParameterHash      = Animator.StringToHash("ExitLevel");
			// The int value chosen for the ExitLevel parameter comes from the spawn point, so each
			// spawn point picks its own exit animation.
			animData.ParamIntValue		= spawnPoint.ExitAnimParamValue;
			animData.ConfirmationType	= AnimConfirmationType.Tag;
			// Completion is confirmed by an animator state tagged ExitLevel rather than by the
			// parameter alone.
			animData.TagHash 			= Animator.StringToHash("ExitLevel");
			
			// The animation data is filled in before base.Activate runs, so the base class acts on
			// these settings.
			base.Activate(context, goal);
		}

		//--------------------------------
		public override void Execute(Actor context, WorldState goal)  
		{
			base.Execute(context, goal);
		}

		//--------------------------------
		public override void Deactivate(Actor context, WorldState goal)
		{
			SpawnPointTraverser traverser   = context.GetComponent<SpawnPointTraverser>();
			// The traverser finishes the exit on deactivation, after the animation handled by the
			// base class has ended.
			traverser.CompleteExit();

			base.Deactivate(context, goal);
		}
	}
}
