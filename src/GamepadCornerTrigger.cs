using UnityEngine;

/// <summary>
/// A box around an outside corner of cover. While the gamepad player is inside it, the actor
/// tests whether to carry its cover round the corner through one of the two entry points.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class GamepadCornerTrigger : MonoBehaviour
{
    [SerializeField] private Transform cornerEntryA = null;
    [SerializeField] private Transform cornerEntryB = null;
    [SerializeField] private Transform cornerPoint = null;
    /// <summary>
    /// The agent radius the nav mesh round this corner was baked with.
    /// </summary>
    [SerializeField] private float navMeshAgentRadius = 0.3f;

    private BoxCollider trigger;

    public BoxCollider Trigger
    {
        get { return trigger; }
    }

    public Vector3 CornerEntryA
    {
        get { return cornerEntryA.position; }
    }

    public Vector3 CornerEntryB
    {
        get { return cornerEntryB.position; }
    }

    public Vector3 CornerPoint
    {
        get { return cornerPoint != null ? cornerPoint.position : transform.position; }
    }

    public float NavMeshAgentRadius
    {
        get { return navMeshAgentRadius; }
    }

    void Awake()
    {
        trigger = GetComponent<BoxCollider>();
    }

    private static Actor GetPlayer(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other);
        return actor != null && actor.IsPlayer() ? actor : null;
    }

    void OnTriggerEnter(Collider other)
    {
        Actor player = GetPlayer(other);
        if (player != null)
        {
            player.CornerTrigger = this;
        }
    }

    void OnTriggerStay(Collider other)
    {
        Actor player = GetPlayer(other);
        if (player != null)
        {
            player.EnterOutsideCorner(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        Actor player = GetPlayer(other);
        if (player != null)
        {
            player.ExitOutsideCorner(this);
            if (player.CornerTrigger == this)
            {
                player.CornerTrigger = null;
            }
        }
    }
}
