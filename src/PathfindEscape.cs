/*
 * Builds an escape route on the waypoint graph. It floods distances outward from the waypoints of
 * nearby dangerous threats, then climbs greedily away from them. CalculateEscapePath fills the
 * caller's path and door lists in walking order. Between calls the class keeps only a reusable
 * threat buffer and one distance calculator.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathfindEscape {

    private List<Waypoint> threatWaypoints;
    private DijkstraDistanceCalculator dijkstraAlgorithm;

    public PathfindEscape() {
        threatWaypoints = new List<Waypoint>(5);
        dijkstraAlgorithm = new DijkstraDistanceCalculator();
    }

    public bool CalculateEscapePath(Waypoint waypointStart, float maxDistance, List<Influencer> threats, List<Waypoint> path, List<Door> doorsInPath) {
        threatWaypoints.Clear();
        path.Clear();
        doorsInPath.Clear();

        // Threats a little beyond maxDistance still count, and the same cutoff bounds the flood;
        // with maxDistance 10 the cutoff is 11, compared squared against 121.
        float searchCutoff = 1.1f * maxDistance;

        // Find grid points near threats.
        for (int i = 0; i < threats.Count; ++i) {
            Influencer threat = threats[i];
            if (threat.DangerToTouch && Vector3.SqrMagnitude(threats[i].transform.position - waypointStart.CachedTransform.position) < searchCutoff * searchCutoff)
            {
                Waypoint threatWaypoint = threat.CurrentWaypoint;
                if (threatWaypoint != null) {
                    threatWaypoints.Add(threatWaypoint);
                }
            }
        }

        // The returned key is what each waypoint's record is read with below, so the distances
        // used come from this flood.
        var dijkstraKey = dijkstraAlgorithm.PropogateDistanceInflunce(threatWaypoints, searchCutoff);

        // Start from the patroling point and work our way outwards towards the threat, never reducing our distance
        Waypoint currentWaypoint = waypointStart;
        float maxDistanceSoFar = currentWaypoint.DijkstraRecord.GetDistance(dijkstraKey);

        while (currentWaypoint != null) {
            Waypoint nextWaypoint = null;
            Door doorInBetween = null;

            for (int i = 0; i < currentWaypoint.Connections.Count; ++i) {
                Connection connection = currentWaypoint.Connections[i];

                // This is a one-way door, we can't get there! Don't path!
                if (connection.DoorBetween != null && !connection.DoorBetween.CanBeOpened) {
                    continue;
                }

                Waypoint adjacentWaypoint = connection.GetEndNode();

                if (!adjacentWaypoint.UsableDuringEscape)
                {
                    continue;
                }

                float distanceForWaypoint = adjacentWaypoint.DijkstraRecord.GetDistance(dijkstraKey);

                // maxDistanceSoFar rises as candidates are taken, so the last accepted neighbour
                // is the farthest. Each step must gain more than 0.01, and that strict climb is
                // what ends the outer loop.
                if (distanceForWaypoint <= maxDistanceSoFar + .01f) {
                    continue;
                }
         
                nextWaypoint = adjacentWaypoint;
                maxDistanceSoFar = distanceForWaypoint;
                doorInBetween = connection.DoorBetween;
            }
            path.Add(currentWaypoint);
            // The door on the chosen connection is stored after the waypoint that the step leaves.
            if (doorInBetween != null) {
                doorsInPath.Add(doorInBetween);
            }
            currentWaypoint = nextWaypoint;
        }

        threatWaypoints.Clear();

        return (path.Count > 0);
    }
}
