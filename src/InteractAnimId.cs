/*
 * Holds an Animator state hash that the constructor computes once from a name.
 */
using UnityEngine;

public class InteractAnimId : IInteractAnimId
{
    private int hash;

    public InteractAnimId(string fromString)
    {
        hash = Animator.StringToHash(fromString);
    }

    public int Hash => hash;
}
