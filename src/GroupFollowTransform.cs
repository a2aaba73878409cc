/*
 * Reparents each entry of _transforms onto the node at the same index in a NodeFinder and snaps it
 * to that node's origin. The finder comes from the direct reference or, when that is null and the
 * GUID is valid, from the GUID lookup. Linking happens once, in Start.
 */
using UnityEngine;

public class GroupFollowTransform :  MonoBehaviour
{
    [SerializeField]
    NodeFinder _nodeFinder = null;

    // Use this to reference a node finder in another scene.  Only used nodeFinder is null.
    [SerializeField]
    [Tooltip("Use this to reference a node finder in another scene.  Only used nodeFinder is null.")]
    SerializableGUID _nodeFinderGUID;

    // This array must have same length as array in the NodeFinder. Transforms are matched by index.
    [Tooltip("This array must have same length as array in the NodeFinder. Transforms are matched by index.")]
    [SerializeField]
    Transform[] _transforms = null;

    void Start ()
    {
        if (_nodeFinder == null
        && SerializableGUID.IsValid(_nodeFinderGUID))
        {
            _nodeFinder = _nodeFinderGUID.GetLinkedComponent<NodeFinder>();
        }
    
        AttemptToLinkTransforms();
    }

    void AttemptToLinkTransforms ()
    {
        if (_nodeFinder != null && _transforms != null)
        {
            // Only the shorter of the two lengths is linked, so extra entries on either side are
            // ignored. Null transforms and null nodes are skipped.
            int linkCount = Mathf.Min(_transforms.Length, _nodeFinder.NodeCount);

            for (int i = 0; i < linkCount; ++i)
            {
                Transform trans = _transforms[i];
                if (trans != null)
                {
                    Transform tomLocation = _nodeFinder.GetNode(i);
                    if (tomLocation != null)
                    {
                        AttachAsChild(trans, tomLocation);
                    }
                }
            }
        }
    }

    static void AttachAsChild(Transform child, Transform parent)
    {
        // The local values are reset after setting parent, so the child sits exactly on the node
        // with no offset, rotation or scale.
        child.parent        = parent;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale    = Vector3.one;
    }
}
