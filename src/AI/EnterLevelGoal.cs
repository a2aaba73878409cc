/*
 * Drives an agent that has a SpawnPointTraverser into the level. CalculateRelevance reads the
 * traverser's status on each evaluation and records which spawn point to use.
 * ApplySatisfactionProperties turns that point into the EnteredArea goal state, and
 * CreateNewPlanWhenReselected keeps the running plan while entry is under way.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class EnterLevelGoal : Goal
    {
        private SpawnPoint       spawnPoint;

        public EnterLevelGoal()
        {
        }
        
        public override void Initialize()
        {
            base.Initialize();
            // float.MaxValue means no finite relevance can exceed this goal while it is active.
            intrinsicRelevance = float.MaxValue;
        }
        
        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.EnteredArea, PROPERTY_TYPE.Boolean, spawnPoint.gameObject);
        }
        
        public override void CalculateRelevance()
        {
            SpawnPointTraverser commuter = GetCommuter();
            
            if (commuter != null && commuter.enabled)
            {
                // When the agent is already entering, it keeps the point being traversed rather
                // than picking a new one.
                if (commuter.Status == SpawnPointTraverser.State.Entering)
                {
                    relevance = intrinsicRelevance;
                    spawnPoint = commuter.InteractingPoint;
                }
                else if (commuter.Status == SpawnPointTraverser.State.Outside && commuter.Plan.WantsToBeSpawned())
                {
                    // While the agent is outside but wants to spawn, a fresh random enter point is
                    // chosen on every evaluation in this state.
                    spawnPoint = commuter.Plan.SelectRandomEnterPoint();
                    relevance = intrinsicRelevance;
                }
                else
                {
                    relevance  = 0.0f;
                    spawnPoint = null;
                }
            }
            else
            {
                relevance  = 0.0f;
                spawnPoint = null;
            }
        }

        private SpawnPointTraverser GetCommuter()
        {
            return contextOwner.GetComponent<SpawnPointTraverser>();
        }

        public override bool CreateNewPlanWhenReselected()
        {
            // Returns false only while Entering, so reselection during entry continues the current
            // plan instead of replanning.
            return (GetCommuter().Status != SpawnPointTraverser.State.Entering);
        }
    }
}
