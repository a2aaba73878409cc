/*
 * Editor helper: the SnapEmitter context menu moves the emitter onto the line from origin through
 * this object, exactly distance units from origin.
 */
using UnityEngine;

namespace TorbeRen
{
    public class HaystackStar : MonoBehaviour
    {
        [SerializeField]
        private Transform origin;
        [SerializeField]
        private Transform emitter;
        
        [SerializeField] 
        private float distance = 62;

        [ContextMenu("SnapEmitter")]
        private void SnapEmitter()
        {
            if(origin != null && emitter != null)
                emitter.position = Vector3.LerpUnclamped(origin.position, transform.position, distance / (origin.position - transform.position).magnitude);
        }
    }
}
