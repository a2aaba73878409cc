using UnityEngine;

namespace AI
{
    /// <summary>
    /// A tap on the world: the object hit, the point hit and the surface normal there.
    /// </summary>
    public struct ClickInformation
    {
        public GameObject gameObject;
        public Vector3 point;
        public Vector3 normal;
    }
}
