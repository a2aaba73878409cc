/*
 * Describes a named drone data point by its transform and bounding box.
 */
using UnityEngine;

namespace Drone
{
    public interface IDroneDataPoint
    {
        string Name { get; }
        Transform Transform { get; }
        Bounds Bounds { get; }
    }
}
