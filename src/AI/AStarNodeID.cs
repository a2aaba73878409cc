/*
 * Holds only an Invalid value, -1, for A* node identifiers.
 */
using UnityEngine;

namespace AI
{
    public enum AStarNodeID
    {
        Invalid = -1,
    }
} 
