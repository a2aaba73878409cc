/*
 * Keeps a box trigger ahead of its owner and lists the other actors inside it. Initialize must run
 * first: it reads the BoxCollider, stores the extents and creates the list that the trigger
 * callbacks, the despawn handler and the per-physics-step validation all edit.
 * UpdateTriggerBasedOnSpeed then grows the box between the minimum and maximum extents, and pushes
 * it further forward along the move direction as speed rises.
 */
using UnityEngine;

public class AvoidanceTrigger : MonoBehaviour
{
    public System.Collections.Generic.List<Actor> ActorsInTrigger
    {
        get { return actorsInTrigger; }
    }

    /// <summary>
    /// Equals the forward offset of the box at full speed, because UpdateTriggerBasedOnSpeed uses
    /// m_minimumOffset plus size.z, and size.z reaches m_maxExtents.z there.
    /// </summary>
    public float MaxDistanceFromPivot
    {
        get { return m_maxExtents.z + m_minimumOffset; }
    }

    private System.Collections.Generic.List<Actor> actorsInTrigger;
    private Vector3 m_minExtents;
    private Vector3 m_maxExtents;
    private float m_minimumOffset;
    private float m_maxSpeed;
    private BoxCollider triggerBox;
    private float m_heightOffset;
    private Actor m_owner;

    public void Initialize(Vector3 minimumDimensions, Vector3 maximumDimensions, float distanceFromCenter,
        float maxSpeed, float heightOffset, Actor owner)
    {
        m_minExtents = minimumDimensions;
        m_maxExtents = maximumDimensions;
        m_minimumOffset = distanceFromCenter + m_minExtents.z;
        m_maxSpeed = maxSpeed;

        triggerBox = GetComponent<BoxCollider>();
        actorsInTrigger = new System.Collections.Generic.List<Actor>();

        if (triggerBox != null)
        {
            // Extents are half-sizes, so the collider size is twice them.
            triggerBox.size = m_minExtents * 2;
        }
        else
        {
            Debug.LogError("Avoidance trigger has no box collider!", this);
        }

        m_heightOffset = heightOffset;
        m_owner = owner;
    }

    void OnEnable()
    {
        Blackboard.RegisterForDespawnDelegate(OnGameObjectDespawned);
    }

    void OnDisable()
    {
        Blackboard.RemoveFromDespawnDelegate(OnGameObjectDespawned);
    }

    public void Clear()
    {
        if (actorsInTrigger != null)
        {
            actorsInTrigger.Clear();
        }
    }

    public void RemoveActor(Actor actorToRemove)
    {
        if (actorsInTrigger != null)
        {
            actorsInTrigger.Remove(actorToRemove);
        }
    }

    void FixedUpdate()
    {
        ValidateActorList();
    }

    private void ValidateActorList()
    {
        // Walks backward so RemoveAt does not shift entries that are not yet checked. An entry
        // goes when the actor is destroyed or its trigger helper is missing or disabled.
        for (int i = actorsInTrigger.Count - 1; i >= 0; i--)
        {
            if (actorsInTrigger[i] != null)
            {
                Collider triggerHelper = actorsInTrigger[i].GetTriggerHelper();
                if (triggerHelper != null)
                {
                    if (!triggerHelper.enabled)
                    {
                        actorsInTrigger.RemoveAt(i);
                    }
                }
                else
                {
                    actorsInTrigger.RemoveAt(i);
                }
            }
            else
            {
                actorsInTrigger.RemoveAt(i);
            }
        }
    }

    public void UpdateTriggerBasedOnSpeed(float averageSpeed, Vector3 pivotPoint, Vector3 dir)
    {
        //Determine size of trigger
        Vector3 size = Vector3.Lerp(m_minExtents, m_maxExtents, averageSpeed / m_maxSpeed);

        triggerBox.size = size * 2;

        //Determine the offset of trigger from the pivot point
        float offset = m_minimumOffset + size.z;

        //Update position and facing of the trigger
        Vector3 fwd = dir.normalized;
        Vector3 updatedPos = fwd * offset;
        // Replacing y keeps the box at a fixed height above the pivot, whatever vertical part dir
        // has.
        updatedPos.y = m_heightOffset;
        updatedPos += pivotPoint;

        transform.position = updatedPos;

        // A zero direction keeps the previous rotation, since LookRotation needs a non-zero
        // forward vector.
        if (dir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(fwd, Vector3.up);
        }
    }

    private void OnGameObjectDespawned(GameObject despawned)
    {
        if (actorsInTrigger != null)
        {
            for (int i = actorsInTrigger.Count - 1; i > -1; i--)
            {
                // The null test runs first, so .gameObject is never read from a destroyed actor.
                if (actorsInTrigger[i] == null || actorsInTrigger[i].gameObject == despawned)
                {
                    actorsInTrigger.RemoveAt(i);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other, true);
        // Contains keeps one entry per actor even when several of its colliders enter.
        if (actor != null && actor != m_owner && !actorsInTrigger.Contains(actor))
        {
            actorsInTrigger.Add(actor);
        }
    }


    void OnTriggerExit(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other, true);
        if (actor != null && actor != m_owner)
        {
            actorsInTrigger.Remove(actor);
        }
    }
}
