/*
 * Holds the per-actor state of one smart object use: the target object, its AI node, the component
 * found on it, the use state and whether its animation has started.
 */
using UnityEngine;

namespace AI {
    public class UseSmartObjectActionData : ActionData {
        
        public GameObject SmartObject {
            get;
            set;
        }
        
        public AINode AiNode {
            get;
            set;
        }

        public Component Component {
            get;
            set;
        }

        public Actor.SmartObjectUseState State {
            get;
            set;
        }
        
        /// <summary>
        /// This turns true after IsPlayingAnimation is true or when animation is present.
        /// </summary>
        public bool StartedAnimation {
            get;
            set;
        }
        
        /// <summary>
        /// Sets every field back to empty, with State None, so a reused instance starts with no
        /// leftover target or state.
        /// </summary>
        public override void ResetToDefaults() {
            SmartObject = null;
            Component = null;
            AiNode = null;
            State = Actor.SmartObjectUseState.None;
            StartedAnimation = false;
        }
    }
    
}
