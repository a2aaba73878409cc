/*
 * The goal becomes relevant at 3 when the actor has received a command and perceives an object
 * that is a pick-up able to be taken, or an item container. It targets that object and asks the
 * planner for HasItem on it. It is fulfilled once HasItem is true and drops to 0 when completed.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    /// <summary>
    /// Takes a commanded item: a pick-up lying in the world or the contents of an item container.
    /// </summary>
    [Preserve]
    public class PickupItemGoal : Goal
    {
        private GameObject target;

        public PickupItemGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 3f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.HasItem, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance(bool tryToResume)
        {
            GameObject perceived = contextOwner.GetCurrentPerception().target;

            if (contextOwner.ReceivedCommand() && perceived != null && IsPickup(perceived))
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

        private static bool IsPickup(GameObject perceived)
        {
            PickUpItem item = perceived.GetComponent<PickUpItem>();
            // A PickUpItem decides alone; a point of interest on the same object is then not
            // consulted.
            if (item != null)
                return item.CanBePickedUp();

            PointOfInterest poi = perceived.GetComponent<PointOfInterest>();
            return poi != null && poi.IsItemContainer;
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty property = state.GetProperty(PROPERTY_KEY.HasItem);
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
