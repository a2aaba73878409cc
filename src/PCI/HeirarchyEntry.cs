using UnityEngine;

namespace PCI
{
    /// <summary>
    /// Serializable pairing of an Id with an integer tier in a hierarchy.
    /// </summary>
    [System.Serializable]
    public struct HeirarchyEntry
    {
        [SerializeField]
        public Id id;

        [SerializeField]
        public int tier;
    }
}
