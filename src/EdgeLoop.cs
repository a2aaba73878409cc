using System;
using UnityEngine;

/// <summary>
/// An outline drawn by hand as a loop of edges.
/// </summary>
public static class EdgeLoop
{
    /// <summary>
    /// One edge of the loop, from pointA to pointB.
    /// </summary>
    [Serializable]
    public class Edge
    {
        public Vector3 pointA;
        public Vector3 pointB;
    }
}
