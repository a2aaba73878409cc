/*
 * Satisfied only when the GUID links to a component that implements ISatisfiable and that
 * component reports satisfied.
 */
using UnityEngine;

public class GUIDSatisfiable : MonoBehaviour, ISatisfiable
{
    [SerializeField] private SerializableGUID _guid;

    public bool IsSatisfied()
    {
        var component = _guid != null ? _guid.GetLinkedComponent(typeof(ISatisfiable)) as ISatisfiable : null;
        return (component != null) && component.IsSatisfied();
    }
}
