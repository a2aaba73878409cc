using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// Phase 2's orbs: one at each spawn point when the phase starts, holding still; a tap picks the
    /// next orb of the settings for the last phase.
    /// </summary>
    public class OrbSpawnerPhaseTwo : OrbSpawner
    {
        [SerializeField]
        private Transform[] spawnPoints = new Transform[0];

        private bool spawned;

        protected override int Phase
        {
            get { return 2; }
        }

        protected override float OrbSpeed
        {
            get { return 0f; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!spawned)
            {
                spawned = true;
                for (int i = 0; i < spawnPoints.Length; ++i)
                {
                    Spawn(transform.InverseTransformPoint(spawnPoints[i].position));
                }
            }
        }
    }
}
