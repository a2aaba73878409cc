/*
 * Lets an agent holding a conscious, unlocked captive take it to a confinement cell.
 * CalculateRelevance picks the cell, OnSelected starts the escort and stores the cell on the
 * owner, and IsFulfilled watches the TargetConfined flag.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class EscortPrisonerGoal : Goal
    {
        private ConfinementCell confinementCell;

        public EscortPrisonerGoal()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 16f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            // No satisfaction property is written when no cell was found.
            if (confinementCell != null)
            {
                worldState.SetProperty(PROPERTY_KEY.TargetConfined, PROPERTY_TYPE.Variable, confinementCell.gameObject);
            }
        }

        public override void CalculateRelevance()
        {
            if (contextOwner.Captive != null && !contextOwner.Captive.IsUnconscious() && !contextOwner.Captive.IsLockedInConfinement())
            {
                relevance = intrinsicRelevance;
                // The captive's own ConfinedCell is preferred; a cell is located from the owner's
                // position only when that is null.
                confinementCell = contextOwner.Captive.ConfinedCell ??
                                  ConfinementCell.LocateCurrentConfinementCell(contextOwner.transform.position);
            }
            else
            {
                relevance = 0f;
                confinementCell = null;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty worldStateProperty = state.GetProperty(PROPERTY_KEY.TargetConfined);

            // The goal is fulfilled only when the property exists and its boolValue is true; an
            // absent property counts as not confined.
            return worldStateProperty != null && worldStateProperty.boolValue;
        }

        public override void OnSelected()
        {
            contextOwner.StartEscortProcess(confinementCell);
            contextOwner.ConfinedCell = confinementCell;
        }

        /// <summary>
        /// Reselection never replans, so an escort in progress keeps its plan.
        /// </summary>
        public override bool CreateNewPlanWhenReselected()
        {
            return false;
        }
    }
}
