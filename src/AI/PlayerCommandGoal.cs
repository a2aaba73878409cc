using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    /// <summary>
    /// Walks the player to a tapped point. A new tap makes it relevant; it stays so while it is
    /// being resumed, until its plan completes.
    /// </summary>
    [Preserve]
    public class PlayerCommandGoal : Goal
    {
        /// <summary>
        /// Above escaping (1.2) and idling (1), below gamepad control (1.4) and walking to an
        /// obstruction (1.5), so a blocked walk gives way to the obstruction.
        /// </summary>
        private const float commandRelevance = 1.3f;

        private Vector3 target;

        public PlayerCommandGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = commandRelevance;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Vector3, target);
        }

        public override void CalculateRelevance(bool tryToResume)
        {
            if (contextOwner.IsPlayer() && contextOwner.ReceivedCommand() && contextOwner.InputInformation.ReceivedClick)
            {
                ClickInformation click = contextOwner.InputInformation.ClickCommand;
                target = RepubliqueNavmesh.MoveClickedPointToNavMesh(click.gameObject, click.point, click.normal);
                relevance = intrinsicRelevance;
            }
            else if (!tryToResume)
            {
                relevance = 0f;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty property = state.GetProperty(PROPERTY_KEY.AtTargetPosition);
            return property != null && property.boolValue;
        }

        public override void OnCompleted()
        {
            relevance = 0f;
        }
    }
}
