using UnityEngine;

/// <summary>
/// Finds the named nodes (bones, attach points) of a character, by index in its list or by name
/// anywhere under it.
/// </summary>
public class NodeFinder : MonoBehaviour
{
    [SerializeField]
    private Transform[] nodes = new Transform[0];

    public int NodeCount
    {
        get { return nodes.Length; }
    }

    public Transform GetNode(int index)
    {
        return index >= 0 && index < nodes.Length ? nodes[index] : null;
    }

    /// <summary>
    /// The listed node of that name, or else the first transform of that name under this one;
    /// null when there is none.
    /// </summary>
    public Transform GetNode(string nodeName)
    {
        for (int i = 0; i < nodes.Length; ++i)
        {
            if (nodes[i] != null && nodes[i].name == nodeName)
            {
                return nodes[i];
            }
        }

        foreach (Transform child in GetComponentsInChildren<Transform>(true))
        {
            if (child.name == nodeName)
            {
                return child;
            }
        }
        return null;
    }
}
