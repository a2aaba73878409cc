using UnityEngine;

/// <summary>
/// Checks for what the nav mesh does not hold (characters, dynamic objects) on a straight move.
/// </summary>
public static class FreeMovementMotor
{
    /// <summary>
    /// Sweeps an upright capsule of the given radius, whose lower sphere sits at from, to the same
    /// place at to; true when it hits anything on the layers first.
    /// </summary>
    public static bool ThereIsObstacleCheckWithCapsuleCast(Vector3 from, Vector3 to, Vector3 up, float radius, int layerMask)
    {
        Vector3 move = to - from;
        float distance = move.magnitude;
        if (distance < Mathf.Epsilon)
        {
            return Physics.CheckCapsule(from, from + up * radius, radius, layerMask);
        }
        return Physics.CapsuleCast(from, from + up * radius, radius, move / distance, distance, layerMask);
    }
}
