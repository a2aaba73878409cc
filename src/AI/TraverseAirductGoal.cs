/*
 * The goal takes the actor through an air duct. While the actor is in an uninterruptable duct
 * state with a current duct, relevance is float.MaxValue and the target is that duct. Otherwise a
 * command on a perceived AirDuct gives relevance 3. It asks for TraversedVent on the target, is
 * fulfilled when that is true and resets relevance to 0 on completion.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    /// <summary>
    /// Goes through a commanded air duct. Once inside a step that cannot be interrupted, nothing
    /// outranks finishing it.
    /// </summary>
    [Preserve]
    public class TraverseAirductGoal : Goal
    {
        private const float uninteruptableRelevance = float.MaxValue;

        private GameObject target;

        public TraverseAirductGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 3f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.TraversedVent, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance(bool tryToResume)
        {
            GameObject perceived = contextOwner.GetCurrentPerception().target;

            // Tested before the command, so a new command on another object cannot replace the
            // duct while the actor is inside an uninterruptable step.
            if (contextOwner.IsInUninterruptableAirductState() && contextOwner.GetCurrentAirDuct() != null)
            {
                relevance = uninteruptableRelevance;
                target    = contextOwner.GetCurrentAirDuct().gameObject;
            }
            else if (contextOwner.ReceivedCommand() && perceived != null && perceived.GetComponent<AirDuct>() != null)
            {
                relevance = intrinsicRelevance;
                target    = perceived;
            }
            else if (!tryToResume)
            {
                relevance = 0f;
                target    = null;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty property = state.GetProperty(PROPERTY_KEY.TraversedVent);
            return property != null && property.boolValue;
        }

        public override void OnCompleted()
        {
            relevance = 0f;
        }

        public override GameObject GetGoalTarget()
        {
            return target;
        }
    }
}
