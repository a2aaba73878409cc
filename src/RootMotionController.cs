using UnityEngine;

/// <summary>
/// Sits on the animator's object below an actor and hands the animator's root motion and IK
/// callbacks up to that actor.
/// </summary>
public class RootMotionController : MonoBehaviour
{
    private Actor owner;

    public Actor Owner
    {
        get { return owner; }
    }

    void Awake()
    {
        owner = GetComponentInParent<Actor>();
    }

    void OnAnimatorMove()
    {
        if (owner != null && owner.gameObject != gameObject)
        {
            owner.OnAnimatorMove();
        }
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (owner != null && owner.gameObject != gameObject)
        {
            owner.OnAnimatorIK(layerIndex);
        }
    }
}
