using UnityEngine;

/// <summary>
/// The last engagement alignment an actor picked for an AINode, with what the pick depended on, so
/// the same question from the same waypoint is answered without pathfinding again.
/// </summary>
public class AlignmentSelectionTestData
{
    public bool IsValid { get; set; }
    public AINode TargetAINode { get; set; }
    public Waypoint FromWaypoint { get; set; }
    public bool TestedAccessible { get; set; }
    public bool TestedClosest { get; set; }
    public GameObject ResultingAlignment { get; set; }
}
