/*
 * Plans and runs an attack on the target carried in the goal's AttackExecuted property, handing
 * the attack itself to the actor's attacking routines. During planning it is offered only when the
 * equipped weapon can be used, and it asks for AtTargetPosition only when the actor must pursue
 * first or is using a hiding spot. At run time it begins the attack on Activate, updates it on
 * each Execute until the actor reports it completed, and ends it on Deactivate.
 */
using UnityEngine;

namespace AI
{
    using UnityEngine.Scripting;

    [Preserve]
    public class AttackAction : Action
    {
        public AttackAction() : base()
        {
            id = ActionID.Attack;
            // Priority 2 ranks it above actions left at the default 1 in the pending list, and it
            // never interrupts running steps.
            priority = 2;
            canInterrupt = false;
        }

        public override bool IsValid(Actor context)
        {
            AttackingStatus attackingStatus = context.GetAttackingStatus();
            if (attackingStatus == AttackingStatus.INVALID)
            {
                return false;
            }

            // Without an active weapon, the attack stays valid only while already attacking or
            // just finished.
            if (!context.EquippedWeaponIsActive())
            {
                if (attackingStatus != AttackingStatus.ACTIVELY_ATTACKING && attackingStatus != AttackingStatus.COMPLETED_ATTACKING)
                {
                    return false;
                }
            }

            if (!context.UpdateAttacking_Validate())
            {
                return false;
            }

            // Being too far is acceptable while the actor can still traverse to the target.
            if (attackingStatus == AttackingStatus.TOO_FAR && context.GetTraversalStatus() == TraversalStatus.INVALID)
            {
                return false;
            }

            return true;

        }

        public override bool ValidateContextPreconditions(Actor context, WorldState goal)
        {
            bool valid = context.EquippedWeapon != null && context.EquippedWeapon.CanBeUsed();

            return valid;

        }


        public override void Initialize()
        {
            base.Initialize();
            preConditions.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.AttackExecuted);
            effects.SetProperty(PROPERTY_KEY.AttackExecuted, PROPERTY_TYPE.Variable, PROPERTY_KEY.AttackExecuted);

        }

        public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
        {
            WorldStateProperty enemyProperty = worldStateGoal.GetProperty(PROPERTY_KEY.AttackExecuted);
            // Only a variable AttackExecuted with a target leads to a position requirement;
            // otherwise the goal gains no AtTargetPosition.
            if (enemyProperty != null && enemyProperty.type == PROPERTY_TYPE.Variable &&
                enemyProperty.contextualData != null)
            {
                if (context.ShouldPursueBeforeAttacking(enemyProperty.contextualData) ||
                    context.IsInteractingWithHidingSpotForHiding()) 
                {
                    worldStateGoal.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable,
                        enemyProperty.contextualData);
                }
            }
        }

        public override bool CanDoBoth(Action other)
        {
            // Runs in parallel only with Pursuit or GotoTarget, and the manager also needs those
            // actions to accept it back.
            bool canDoBoth = other.GetID() == ActionID.Pursuit || other.GetID() == ActionID.GotoTarget;
            return canDoBoth;
        }
        public override bool IsComplete(Actor context, WorldState goal)
        {

            AttackingStatus status =  context.GetAttackingStatus();
            bool isComplete = (status == AttackingStatus.COMPLETED_ATTACKING);
            return isComplete;
        }

        public override void Activate(Actor context, WorldState goal)
        {
            
            WorldStateProperty attackProperty = goal.GetProperty(PROPERTY_KEY.AttackExecuted);

            // Expects the goal to hold AttackExecuted. causeHaltAtTargetPos is true when planning
            // added no AtTargetPosition to the goal.
            if (attackProperty.contextualData != null)
            {
                bool causeHaltAtTargetPos = goal.GetProperty(PROPERTY_KEY.AtTargetPosition) == null;

                context.BeginAttacking(attackProperty.contextualData, causeHaltAtTargetPos);
            }
        }

        public override void Execute(Actor context, WorldState goal)
        {
            context.UpdateAttacking();
        }

        public override void Deactivate(Actor context, WorldState goal)
        {

            // Ends the attack before the base notifies the actor of deactivation.
            context.EndAttacking();
            base.Deactivate(context, goal);
        }
    }
}
