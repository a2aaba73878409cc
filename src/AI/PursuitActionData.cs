using UnityEngine;

namespace AI {
    public sealed class PursuitActionData : ActionData {
        
        public GameObject Target {
            get;
            set;
        }
        
        public float PathfindTime {
            get;
            set;
        }
        
        /// <summary>
        /// This is the last position pathfound to.
        /// This way we can check the target position a bit less frequently.
        /// </summary>
        public Vector3 PathfindTargetPosition {
            get;
            set;
        }
        
        public bool Completed {
            get;
            set;
        }
        
        public override void ResetToDefaults() {
            Target = null;
            // Negative infinity makes the first check of elapsed pathfind time always due, so a
            // fresh pursuit pathfinds at once. PathfindTargetPosition is not reset here.
            PathfindTime = float.NegativeInfinity;
            Completed = false;
        }

    }
    
}
