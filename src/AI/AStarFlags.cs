/*
 * Values for A* search flags, from unchecked through open and closed to not passable.
 */
using UnityEngine;

namespace AI
{
    public enum AStarFlags
    {
        Unchecked,
        Open,
        Closed,
        OpenOrClosed,
        NotPassable,
    };
}
