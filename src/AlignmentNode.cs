using UnityEngine;

/// <summary>
/// A spot an actor stands on to engage or observe an AINode. One actor at a time may hold it.
/// </summary>
public class AlignmentNode : MonoBehaviour
{
    /// <summary>
    /// How far above and below a point the floor is searched for.
    /// </summary>
    private const float floorSearchHeight = 2.0f;

    private Actor reservedActor;

    /// <summary>
    /// The heading an actor takes on this spot.
    /// </summary>
    public Vector3 forward
    {
        get { return transform.forward; }
    }

    public void Reserve(Actor actor)
    {
        reservedActor = actor;
    }

    public bool IsReserved()
    {
        return reservedActor != null;
    }

    public Actor GetReservedActor()
    {
        return reservedActor;
    }

    public void ClearReservation()
    {
        reservedActor = null;
    }

    /// <summary>
    /// Casts down from above the point onto the navigation collision layers. On a miss the point is left as is
    /// and false is returned.
    /// </summary>
    public static bool GetPointOnFloor(Vector3 position, out Vector3 pointOnFloor)
    {
        RaycastHit hit;
        if (Physics.Raycast(position + Vector3.up * floorSearchHeight, Vector3.down, out hit, floorSearchHeight * 2.0f, RepubliqueCollision.NavigationCollisionLayers))
        {
            pointOnFloor = hit.point;
            return true;
        }

        pointOnFloor = position;
        return false;
    }
}
