/*
 * Walks the agent to an obstruction's alignment position on request. CalculateRelevance takes up
 * the owner's go-to-obstruction request, and OnSelected and OnExited bracket the run with
 * KeepRunFlag. OnCompleted reacts to the restrictive door once the goal completes.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class GoToObstructionGoal : Goal
    {
        private const float normalRelevence = 0.0f;
        private const float highRelevence   = 1.5f;

        private Vector3 target;
        
        private GameObject obstructionToGoTo;

        public GoToObstructionGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            // The base relevance is 0; the 1.5 used during a request is assigned directly in
            // CalculateRelevance.
            intrinsicRelevance = normalRelevence;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Vector3, target);
        }

        public override void CalculateRelevance()
        {
            if (contextOwner.ShouldGoToObstruction)
            {
                target             = contextOwner.ObstructionAlignmentPosition;
                obstructionToGoTo = contextOwner.ObstructionToWalkTo;
                
                relevance = highRelevence;

                // This is called only after the position and object have been copied, so later
                // steps act on the stored fields.
                contextOwner.ClearGoToObstruction();
            }
            else
            {
                relevance = 0.0f;
            }
        }

        public override void OnCompleted()
        {
            // obstructionToGoTo is not reset when there is no request, so it holds the last
            // requested obstruction.
            if (obstructionToGoTo != null)
            {
                contextOwner.RespondToRestrictiveDoor(obstructionToGoTo);
            }
        }

        public override void OnSelected()
        {
            base.OnSelected();
            contextOwner.KeepRunFlag = true;
        }

        public override void OnExited()
        {
            base.OnExited();
            contextOwner.KeepRunFlag = false;
        }
    }
}
