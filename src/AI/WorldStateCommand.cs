/*
 * Pairs a world-state property key with a GameObject in one value.
 */
using UnityEngine;

namespace AI
{
    public struct WorldStateCommand
    {
        public PROPERTY_KEY propertyKey;
        public GameObject gameObject;
    }
}
