/*
 * Takes an agent with an enabled SpawnPointTraverser out of the level. While it is already
 * leaving, the goal stays on the point being traversed at float.MaxValue. While it is inside and
 * wants to despawn, the goal picks the nearest reachable exit at 6.5. The chosen point becomes the
 * LeftArea goal state.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class LeaveLevelGoal : Goal
    {
        private const float UNSTOPPABLE_RELEVANCE = float.MaxValue;
        private const float NORMAL_RELEVANCE = 6.5f;
        
        private SpawnPoint spawnPoint;

        public LeaveLevelGoal()
        {
        }
        
        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = UNSTOPPABLE_RELEVANCE;
        }
        
        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.LeftArea, PROPERTY_TYPE.Boolean, spawnPoint.gameObject);
        }
        
        public override void CalculateRelevance()
        {
            SpawnPointTraverser commuter = GetCommuter();
            
            if (commuter != null && commuter.enabled)
            {
                if (commuter.Status == SpawnPointTraverser.State.Leaving)
                {
                    spawnPoint = commuter.InteractingPoint;

                    relevance = UNSTOPPABLE_RELEVANCE;
                }
                else if (commuter.Status == SpawnPointTraverser.State.Inside && commuter.Plan.WantsToDespawn())
                {
                    ISpawnPoints despawnPoints = commuter.Plan.TargetExitPoints;

                    // The point is cleared before the search, so an empty list or no reachable
                    // exit yields null and relevance 0.
                    spawnPoint = null;

                    float closestDistance = float.PositiveInfinity;
                    for (int index = 0; index < despawnPoints.Length; index++)
                    {
                        Transform alignmentPoint = despawnPoints[index].GetAlignmentInside();
                        
                        // Squared distance keeps the ordering of real distance without a square
                        // root; a missing alignment point scores infinity.
                        float distance = alignmentPoint != null ? Vector3.SqrMagnitude(alignmentPoint.position - contextOwner.transform.position) : float.PositiveInfinity;

                        // Infinity is never less than closestDistance, so the short-circuit skips
                        // alignmentPoint.gameObject when the alignment is null. Equal distances
                        // keep the earlier index. Example: with exits at squared distances 9 and 4
                        // and the nearer one unreachable, the exit at 9 is chosen.
                        if (distance < closestDistance && contextOwner.IsAbleToPathTo(alignmentPoint.gameObject))
                        {
                            spawnPoint = despawnPoints[index];
                            closestDistance = distance;
                        }
                    }

                    relevance = (spawnPoint != null) ? NORMAL_RELEVANCE : 0.0f;
                }
                else
                {
                    spawnPoint = null;
                    relevance  = 0.0f;
                }
            }
            else
            {
                spawnPoint = null;
                relevance  = 0.0f;
            }
        }

        private SpawnPointTraverser GetCommuter()
        {
            return contextOwner.GetComponent<SpawnPointTraverser>();
        }

        public override bool CreateNewPlanWhenReselected()
        {
            // Returns false only while Leaving, so the current exit plan continues.
            return (GetCommuter().Status != SpawnPointTraverser.State.Leaving);
        }
    }
}
