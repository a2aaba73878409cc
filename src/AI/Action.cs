/*
 * Defines what every planner action shares: a precondition and an effect world state, cost terms,
 * a priority used by the action manager and a precedence used to order planner neighbors.
 * Subclasses fill preConditions and effects in Initialize. During planning, ApplyPreconditions
 * writes requirements into the goal state and ApplyEffects copies goal values into the current
 * state. At run time the manager calls Activate, then Execute on each pass until IsComplete, then
 * Deactivate, which reports back to the actor; per-actor state lives in ActionData objects that
 * the actor returns for dataType.
 */
using System;

namespace AI
{
    using UnityEngine.Scripting;

    /// <summary>
    /// [Preserve] keeps Unity code stripping from removing the type.
    /// </summary>
    [Preserve]
    public abstract class Action
    {
        protected WorldState preConditions;
        protected WorldState effects;
        protected bool canInterrupt;
        /// <summary>
        /// Link to the following action in a singly linked chain; GetLast and DeleteList walk it.
        /// </summary>
        public Action next;

        protected float baseCost;
        protected float distanceCostScaler;
        protected float timeCostScaler;
        protected float priority;
        protected float precedence;

        protected ActionID id;

        /// <summary>
        /// Type of the per-actor ActionData record; null means the action keeps no per-actor data,
        /// and GetData then returns null.
        /// </summary>
        protected Type dataType = null;

        public Action()
        {
            preConditions = new WorldState();
            effects = new WorldState();

            baseCost = 1;
            distanceCostScaler = 0;
            timeCostScaler = 0;
            // Stays Invalid unless a subclass constructor assigns its own ID, which ActionManager
            // uses as the slot index.
            id = ActionID.Invalid;
            precedence = 0;
            priority = 1;
        }

        public virtual void Initialize() { }

        public WorldState GetEffects()
        {
            return effects;
        }

        public ActionID GetID()
        {
            return id;
        }

        public virtual bool ValidateContextPreconditions(Actor context, WorldState goal)
        {
            return true;
        }

        /// <summary>
        /// Returns this when next is null, and otherwise the final action reached by following
        /// next.
        /// </summary>
        public Action GetLast()
        {
            Action last = this;
            if (next != null)
            {
                Action test = next;
                while (test != null)
                {
                    last = test;
                    test = test.next;
                }
            }
            else
            {
                last = this;
            }

            return last;
        }

        public float GetPriority()
        {
            return priority;
        }

        public float GetPrecedence()
        {
            return precedence;
        }

        public virtual bool CanInterrupt(Actor context)
        {
            return canInterrupt;
        }

        /// <summary>
        /// Defaults to false, so an action that does not override this makes IsPlanValid return
        /// false whenever it is active.
        /// </summary>
        public virtual bool IsValid(Actor context)
        {
            return false;
        }

        /// <summary>
        /// Defaults to true, so an action without an override completes on its first RunActive
        /// pass.
        /// </summary>
        public virtual bool IsComplete(Actor context, WorldState goal)
        {
            return true;
        }

        public virtual bool CanDoBoth(Action other)
        {
            return false;
        }

        public virtual void DeleteList()
        {
            if (next != null)
                next.DeleteList();
        }

        public virtual void Activate(Actor context, WorldState goal)
        {

        }

        public virtual void Execute(Actor context, WorldState goal)
        {
        }

        public virtual void Deactivate(Actor context, WorldState goal)
        {
            context.OnActionDeactivated(this);
        }

        public virtual void ApplyPreconditions(Actor context, WorldState worldStateGoal)
        {
            WorldStateProperty preconditionProperty;
            int count = 31;
            for (int i = 0; i < count; i++)
            {
                preconditionProperty = preConditions.GetWorldStateProperty(i);

                if (preconditionProperty == null)
                    continue;

                // Fixed-value preconditions are copied into the goal with their bool value.
                if (preconditionProperty.type != PROPERTY_TYPE.Variable)
                {
                    worldStateGoal.SetProperty(preconditionProperty.key, preconditionProperty.type, preconditionProperty.boolValue);
                    continue;
                }

                // A variable precondition takes the type and contextual data of the goal property
                // named by variableWorldStatekey. If the goal lacks that property, nothing is
                // written for this slot.
                WorldStateProperty variableWorldStateProperty = worldStateGoal.GetProperty(preconditionProperty.variableWorldStatekey);

                if (variableWorldStateProperty != null)
                    worldStateGoal.SetProperty(preconditionProperty.key, variableWorldStateProperty.type, variableWorldStateProperty.contextualData);

            }
        }

        /// <summary>
        /// True as soon as one effect is not already met in current, meaning the property is
        /// missing, differs in bool or type, or has type Unset or InvalidType. False when all
        /// effects are met or there are none.
        /// </summary>
        public bool ValidateEffects(WorldState current, WorldState goal)
        {
            WorldStateProperty effectProperty, currentProperty;
            bool same = false;
            int count = 31;
            for (int i = 0; i < count; i++)
            {
                effectProperty = effects.GetWorldStateProperty(i);

                if (effectProperty == null)
                    continue;

                // A missing current property, or one whose type is Unset or InvalidType, counts as
                // unmet even when the bools match.
                currentProperty = current.GetProperty(effectProperty.key);
                if (currentProperty != null && currentProperty.boolValue == effectProperty.boolValue && currentProperty.type == effectProperty.type &&
                    currentProperty.type != PROPERTY_TYPE.Unset && currentProperty.type != PROPERTY_TYPE.InvalidType)
                    continue;

                same = true;
                break;
            }
            
            return same; 
        }

        public void ApplyEffects(WorldState worldStateCurrent, WorldState worldStateGoal)
        {
            WorldStateProperty effectProperty, goalProperty;
            int count = 31;
            for (int i = 0; i < count; i++)
            {
                effectProperty = effects.GetWorldStateProperty(i);
                if (effectProperty == null)
                    continue;
                // Current takes the goal's property for each effect key, so afterwards the two
                // states agree on those keys. Effect keys absent from the goal leave current
                // unchanged.
                goalProperty = worldStateGoal.GetProperty(effectProperty.key);
                if (goalProperty != null)
                {
                    worldStateCurrent.SetProperty(effectProperty.key, goalProperty);
                }
            }
        }

        protected virtual float GetBaseCost(Actor context)
        {
            return baseCost;
        }

        protected virtual float GetDistanceCost(Actor context, WorldState worldStateGoal)
        {
            return 0;
        }

        /// <summary>
        /// Grows the more recently the action was used: with timeCostScaler 2 and 4 seconds since
        /// last use, 1/4 * 2 = 0.5. A scaler of 0 or less, or a non-positive elapsed time, adds
        /// nothing.
        /// </summary>
        protected virtual float GetTimeCost(Actor context)
        {
            if (timeCostScaler <= 0)
            {
                return 0;
            }

            float timeSinceLast = context.GetTimeSinceLastUse(this);

            if (timeSinceLast <= 0)
            {
                return 0;
            }

            return (1 / timeSinceLast) * timeCostScaler;
        }

        /// <summary>
        /// Sums the three virtual terms: with the default base 1, distance 0 and the 0.5 time cost
        /// above, the total is 1.5.
        /// </summary>
        public float GetCost(Actor context, WorldState worldStateGoal)
        {
            float distanceCost = GetDistanceCost(context, worldStateGoal);
            float timeCost = GetTimeCost(context);
            float totalCost = GetBaseCost(context) + distanceCost + timeCost;

            return totalCost;

        }

        protected ActionData GetData(Actor context)
        {
            return (dataType != null) ? context.GetActionData(dataType) : null;
        }
    }


    /// <summary>
    /// ResetToDefaults is called from the base constructor, so a derived override runs after the
    /// derived field initializers but before the derived constructor body.
    /// </summary>
    public abstract class ActionData
    {
        public abstract void ResetToDefaults();

        public ActionData()
        {
            ResetToDefaults();
        }
    }
}
