using UnityEngine;

/// <summary>
/// A volume placed in the scene that can tell whether a point lies inside it.
/// </summary>
public abstract class AbstractPositionableBounds : MonoBehaviour
{
    public abstract bool ContainsPoint(Vector3 point);
}
