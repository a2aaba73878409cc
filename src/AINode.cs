/*
 * Keeps a set of alignment slots around an object and hands them out to actors as exclusive
 * reservations. The first slot, plus an optional second one picked by index, are engagement slots;
 * the rest are observation slots that ReserveObservationAlignment gives out. A single counter
 * tracks how many slots are held: each reserve path raises it and each clear path lowers it or
 * resets it. Awake must run first, because it builds the engagement list that most queries read.
 * Despawning, respawning or deactivation releases every reservation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AINode : MonoBehaviour
{
    [SerializeField]
    List<AlignmentNode> alignments;
    /// <summary>
    /// Count of slots currently held, shared by every reserve and clear path. It is reset to zero
    /// only by Awake and ClearAllReservations.
    /// </summary>
    int countAlignmentsReserved;

    [SerializeField]
    int secondEngagementNodeIndex = -1; // Actors can have additional engagements. This is the second engagement alignment, the only other engagement alignment than the first (index 0), which must always be engaged.
    [SerializeField]
    float engagementRadius = 2.50f;

    /// <summary>
    /// Holds alignments[0] and, when valid, the second engagement slot. Built once in Awake, so
    /// later edits to the serialized list are not reflected here.
    /// </summary>
    List<AlignmentNode> engagementAlignments;

    /// <summary>
    /// Squared once in Awake. Changing engagementRadius afterwards does not update this value; for
    /// example, a radius of 2.5 gives 6.25.
    /// </summary>
    float engagementSqrRadius;
    bool activatedForEngagement;
    bool requireObservationAlignmentsToWait;

    public List<AlignmentNode> Alignments { get { return alignments; } }
    public int SecondEngagementNodeIndex { get { return secondEngagementNodeIndex; } }
    public float EngagementRadius { get { return engagementRadius; } }
    public float EngagementSqrRadius { get { return engagementSqrRadius; } }
    public bool RequireObservationAlignmentsToWait { get { return requireObservationAlignmentsToWait; } }

    void OnSpawned()
    {
        // engagementAlignments is only non-null after Awake, so this skips clearing on an object
        // that was never initialized.
        if (engagementAlignments != null)
        {
            ClearAllReservations();
        }
    }

    void Awake()
    {
        engagementSqrRadius = engagementRadius * engagementRadius;
        activatedForEngagement = false;
        InitializeListOfAlignments();

        countAlignmentsReserved = 0;
    }

    void InitializeListOfAlignments()
    {
        // A capacity of 2 matches the at most two engagement slots. Null entries are left out, so
        // the list can end up empty.
        engagementAlignments = new List<AlignmentNode>(2);
        if (alignments != null && alignments.Count > 0)
        {
            if (alignments[0] != null)
            {
                engagementAlignments.Add(alignments[0]);
            }
            // The lower bound of > 0 keeps index 0 from being added twice.
            if (secondEngagementNodeIndex > 0 && secondEngagementNodeIndex < alignments.Count)
            {
                if (alignments[secondEngagementNodeIndex] != null)
                {
                    engagementAlignments.Add(alignments[secondEngagementNodeIndex]);
                }
            }
        }
    }

    void Start()
    {
        // True unless the object has a Door component or is tagged "Player". Because it is set in
        // Start, it reads false before Start runs.
        requireObservationAlignmentsToWait = GetComponent<Door>() == null && !gameObject.CompareTag("Player");
    }

    void OnDespawned()
    {
        if (alignments != null)
        {
            ClearAllReservations();
        }
    }

    public bool IsThereAlignmentAvailable()
    {
        // Compares against the full list size, including engagement slots and null entries, not
        // just the free observation slots.
        return countAlignmentsReserved < alignments.Count;
    }

    public bool HasOnlyOneEngagementAlignment()
    {
        // Returns false both with two engagement slots and with none.
        return engagementAlignments.Count == 1;
    }

    public List<AlignmentNode> GetEngagementAlignments()
    {
        return engagementAlignments;
    }

    public AlignmentNode GetFirstEngagementAlignment()
    {
        return engagementAlignments.Count < 1 ? null : engagementAlignments[0];
    }

    public AlignmentNode GetFirstAlignment()
    {
        return alignments.Count <= 0 ? null : alignments[0];
    }

    public bool HasAnyReservationBy(Actor actor)
    {
        return GetReservationBy(actor) != null;
    }

    public AlignmentNode GetReservationBy(Actor actor)
    {
        AlignmentNode node = null;

        for (int i = 0; i < alignments.Count; ++i)
        {
            AlignmentNode curNode = alignments[i];
            // Returns the first match in list order, covering both engagement and observation
            // slots.
            if (curNode != null && curNode.GetReservedActor() == actor)
            {
                node = curNode;
                break;
            }
        }

        return node;
    }

    public bool IsReservedForEngagement()
    {
        bool reserved = false;

        for (int i = 0; i < engagementAlignments.Count; ++i)
        {
            AlignmentNode node = engagementAlignments[i];
            // Unlike the other loops, this one has no null check. That is because
            // InitializeListOfAlignments never adds null entries.
            if (node.IsReserved())
            {
                reserved = true;
                break;
            }
        }

        return reserved;
    }

    public Vector3 GetClosestAlignmentPositionUsingDirectDistance(Vector3 position)
    {
        // Also returned when the list holds only null entries.
        Vector3 closestPosition = this.transform.position; // Return this node's position if something goes wrong.

        if (alignments != null)
        {
            float closestSqrMagnitude = float.MaxValue;

            for (int i = 0; i < alignments.Count; ++i)
            {
                AlignmentNode curAlignment = alignments[i];
                if (curAlignment != null)
                {
                    Vector3 alignmentPosition = curAlignment.transform.position;
                    float distanceSqrMagnitude = (alignmentPosition - position).sqrMagnitude;
                    // Straight-line distance only, ignoring reservations and obstacles. The strict
                    // < keeps the earlier slot when two are equally close.
                    if (distanceSqrMagnitude < closestSqrMagnitude)
                    {
                        closestPosition = alignmentPosition;
                        closestSqrMagnitude = distanceSqrMagnitude;
                    }
                }
            }
        }

        return closestPosition;
    }

    public bool IsReservedForEngagementWithinDistance(float maximumDistance)
    {
        bool reservedAndWithinDistance = false;
        // Squared distances avoid a square root. For example, a maximum of 3 gives 9, and a
        // reserved actor offset by (2, 0, 2) gives 8, which is under 9 and counts as within
        // distance.
        float maxDistSqr = maximumDistance * maximumDistance;

        for (int i = 0; i < engagementAlignments.Count; ++i)
        {
            AlignmentNode node = engagementAlignments[i];
            if (node.IsReserved())
            {
                // See if the distance between the reserved actor and the alignment's position is smaller than the requested distance.
                Actor reservedActor = node.GetReservedActor();
                if (reservedActor != null)
                {
                    Vector3 difference = reservedActor.transform.position - node.transform.position;
                    if (difference.sqrMagnitude < maxDistSqr)
                    {
                        reservedAndWithinDistance = true;
                        break;
                    }
                }
            }
        }

        return reservedAndWithinDistance;
    }

    public void ClearEngagementReservation(Actor actor)
    {
        for (int i = 0; i < alignments.Count; ++i)
        {
            AlignmentNode node = alignments[i];
            
            if (node != null && node.GetReservedActor() == actor)
            {
                node.ClearReservation();
                // Decrements only when a slot held by this actor is found. The loop stops at the
                // first match, so an actor holding two slots releases just one per call.
                countAlignmentsReserved--;
                break;
            }
        }
    }

    public void ClearReservation(Actor actor)
    {
        for (int i = 0; i < alignments.Count; ++i)
        {
            AlignmentNode node = alignments[i];

            if (node != null && node.GetReservedActor() == actor)
            {
                node.ClearReservation();
                countAlignmentsReserved--;
                break;
            }
        }
    }

    public void ClearAllReservations()
    {
        for (int i = 0; i < alignments.Count; ++i)
        {
            AlignmentNode node = alignments[i];
            if (node != null)
            {
                node.ClearReservation();
            }
        }

        // Reset directly rather than decremented, so the counter matches the cleared slots.
        countAlignmentsReserved = 0;
    }

    public AlignmentNode ReserveObservationAlignment(Actor reservingActor)
    {
        AlignmentNode reservedNode;
        if (countAlignmentsReserved < alignments.Count)
        {
            int index;
            if (engagementAlignments.Count > 1)
            {
                // With two engagement slots, the actor chooses one, and the search for an
                // observation slot starts at that slot's position in alignments. A selection not
                // found in the list yields -1, and nothing is reserved.
                AlignmentNode selectedAlignment = reservingActor.SelectAlignment(engagementAlignments, true, true);
                index = alignments.IndexOf(selectedAlignment);
            }
            else
            {
                index = 0;
            }

            AlignmentNode nonReservedNode = null;
            if (index > -1)
            {
                reservedNode = null;

                // Example with five slots and a second engagement index of 3. Selecting slot 3
                // searches only index 4, while starting at 0 searches indexes 1, 2 and 4.
                for (int i = index; i < alignments.Count; ++i) // Don't iterate through the first alignment, because it's reserved for engagement.
                {
                    if (alignments[i] != null && i != 0 && i != secondEngagementNodeIndex)
                    {
                        // A slot the actor already holds is returned without raising the counter,
                        // so repeated calls by one actor do not double-count.
                        if (alignments[i].GetReservedActor() == reservingActor)
                        {
                            reservedNode = alignments[i];
                            break;
                        }
                        else if (nonReservedNode == null && !alignments[i].IsReserved())
                        {
                            nonReservedNode = alignments[i];
                        }
                    }
                }
            }
            else
            {
                reservedNode = null;
            }

            // Otherwise the first free slot found in the scan is reserved.
            if (reservedNode == null && nonReservedNode != null)
            {
                reservedNode = nonReservedNode;
                reservedNode.Reserve(reservingActor);
                countAlignmentsReserved++;
            }
        }
        else
        {
            reservedNode = null;
        }

        return reservedNode;
    }

    public AlignmentNode ReserveEngagementAlignment(Actor actor)
    {
        AlignmentNode node;
        // The actor decides which slot to use. This method only checks that the slot has an
        // AlignmentNode and is free, returning null without changing the counter otherwise.
        GameObject nodeGO = actor.GetEngagementAlignment(gameObject);
        if (nodeGO != null)
        {
            AlignmentNode alignmentNode = nodeGO.GetComponent<AlignmentNode>();
            if (alignmentNode != null)
            {
                if (!alignmentNode.IsReserved())
                {
                    alignmentNode.Reserve(actor);
                    node = alignmentNode;
                    countAlignmentsReserved++;
                }
                else
                {
                    node = null;
                }
            }
            else
            {
                node = null;
            }
        }
        else
        {
            node = null;
        }

        return node;
    }

    public void SetActivated(bool activating)
    {
        // Reservations are dropped only on a change from active to inactive. Calling with false
        // while already inactive does nothing.
        if (activatedForEngagement && !activating)
        {
            ClearAllReservations();
        }

        activatedForEngagement = activating;
    }

    public bool IsActivated()
    {
        return activatedForEngagement;
    }

    public static List<AlignmentNode> GetEngagementAlignments(GameObject go)
    {
        List<AlignmentNode> list;
        AINode node = go.GetComponent<AINode>();
        if (node != null)
        {
            // Returns the component's own list object, not a copy, so callers that modify it
            // change this node's engagement slots.
            list = node.engagementAlignments;
        }
        else
        {
            list = null;
        }

        return list;
    }

    public static List<AlignmentNode> GetEngagementAlignments(Component comp)
    {
        List<AlignmentNode> list;
        AINode node = comp.GetComponent<AINode>();
        if (node != null)
        {
            list = node.engagementAlignments;
        }
        else
        {
            list = null;
        }

        return list;
    }

    public static AlignmentNode GetFirstEngagementAlignment(GameObject go)
    {
        AlignmentNode align;
        AINode node = go.GetComponent<AINode>();
        if (node != null)
        {
            // Returns null when the object has no AINode or no engagement slots.
            align = node.GetFirstEngagementAlignment();
        }
        else
        {
            align = null;
        }

        return align;
    }

    public static AlignmentNode GetFirstEngagementAlignment(Component comp)
    {
        AlignmentNode align;
        AINode node = comp.GetComponent<AINode>();
        if (node != null)
        {
            align = node.GetFirstEngagementAlignment();
        }
        else
        {
            align = null;
        }

        return align;
    }
}
