using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits the waypoint graph into areas that doors separate, so a path query can first ask
/// whether the two areas connect through doors that may be used before running A*. Each
/// waypoint's AreaID and each door's ConnectedArea are filled by BuildSceneMap.
/// </summary>
public class SceneAnalyzer
{
    private static readonly SceneAnalyzer instance = new SceneAnalyzer();

    /// <summary>
    /// The doors that touch each area, by area id.
    /// </summary>
    private List<List<Door>> doorsOfArea;
    /// <summary>
    /// The group of areas joined when every door may be used, by area id.
    /// </summary>
    private int[] islandOfArea;

    public static SceneAnalyzer Instance
    {
        get { return instance; }
    }

    public void BuildSceneMap()
    {
        ClearSceneMap();

        List<Waypoint> waypoints = InfluenceMap.GetAllWaypoints();
        if (waypoints == null)
        {
            return;
        }

        // Waypoints joined by a door-free connection, either way, share an area.
        int[] parent = new int[waypoints.Count];
        for (int i = 0; i < parent.Length; ++i)
        {
            parent[i] = i;
        }
        for (int i = 0; i < waypoints.Count; ++i)
        {
            List<Connection> connections = waypoints[i].Connections;
            for (int c = 0; connections != null && c < connections.Count; ++c)
            {
                int end = connections[c].endNodeIndex;
                if (connections[c].DoorBetween == null && end >= 0 && end < waypoints.Count)
                {
                    parent[Find(parent, i)] = Find(parent, end);
                }
            }
        }

        Dictionary<int, int> areaOfRoot = new Dictionary<int, int>();
        for (int i = 0; i < waypoints.Count; ++i)
        {
            int root = Find(parent, i);
            int area;
            if (!areaOfRoot.TryGetValue(root, out area))
            {
                area = areaOfRoot.Count;
                areaOfRoot.Add(root, area);
            }
            waypoints[i].AreaID = area;
        }

        HashSet<Door> linkedDoors = new HashSet<Door>();
        doorsOfArea = new List<List<Door>>(areaOfRoot.Count);
        for (int a = 0; a < areaOfRoot.Count; ++a)
        {
            doorsOfArea.Add(new List<Door>());
        }
        for (int i = 0; i < waypoints.Count; ++i)
        {
            List<Connection> connections = waypoints[i].Connections;
            for (int c = 0; connections != null && c < connections.Count; ++c)
            {
                Door door = connections[c].DoorBetween;
                int end = connections[c].endNodeIndex;
                if (door != null && end >= 0 && end < waypoints.Count)
                {
                    if (linkedDoors.Add(door))
                    {
                        door.ConnectedArea = new List<int>();
                    }
                    LinkDoor(door, waypoints[i].AreaID);
                    LinkDoor(door, waypoints[end].AreaID);
                }
            }
        }

        islandOfArea = new int[areaOfRoot.Count];
        for (int a = 0; a < islandOfArea.Length; ++a)
        {
            islandOfArea[a] = -1;
        }
        for (int a = 0; a < islandOfArea.Length; ++a)
        {
            if (islandOfArea[a] < 0)
            {
                MarkReachable(a);
            }
        }
    }

    public void ClearSceneMap()
    {
        doorsOfArea = null;
        islandOfArea = null;
    }

    /// <summary>
    /// True when the areas connect through doors that are neither known locked nor unusable. On
    /// false, obstructingObjects lists the doors that stopped the search, or is null when none did.
    /// Without a map every area counts as connected.
    /// </summary>
    public bool ExistPath(int fromArea, int toArea, IList<Door> lockedDoorsKnown, IList<Door> unusableDoors, ref List<GameObject> obstructingObjects)
    {
        if (fromArea == toArea || !IsValidArea(fromArea) || !IsValidArea(toArea))
        {
            return fromArea == toArea || islandOfArea == null;
        }

        List<GameObject> blockingDoors = null;
        bool[] visited = new bool[islandOfArea.Length];
        Queue<int> open = new Queue<int>();
        visited[fromArea] = true;
        open.Enqueue(fromArea);
        while (open.Count > 0)
        {
            int area = open.Dequeue();
            if (area == toArea)
            {
                return true;
            }

            List<Door> doors = doorsOfArea[area];
            for (int d = 0; d < doors.Count; ++d)
            {
                Door door = doors[d];
                if ((lockedDoorsKnown != null && lockedDoorsKnown.Contains(door)) || (unusableDoors != null && unusableDoors.Contains(door)))
                {
                    if (blockingDoors == null)
                    {
                        blockingDoors = new List<GameObject>();
                    }
                    if (!blockingDoors.Contains(door.gameObject))
                    {
                        blockingDoors.Add(door.gameObject);
                    }
                    continue;
                }

                for (int n = 0; n < door.ConnectedArea.Count; ++n)
                {
                    int next = door.ConnectedArea[n];
                    if (!visited[next])
                    {
                        visited[next] = true;
                        open.Enqueue(next);
                    }
                }
            }
        }

        obstructingObjects = blockingDoors;
        return false;
    }

    /// <summary>
    /// True when the waypoints connect with every door usable. Without a map every pair counts as
    /// connected.
    /// </summary>
    public bool ExistPath(Waypoint from, Waypoint to)
    {
        if (from == null || to == null)
        {
            return false;
        }
        if (!IsValidArea(from.AreaID) || !IsValidArea(to.AreaID))
        {
            return islandOfArea == null || from.AreaID == to.AreaID;
        }
        return islandOfArea[from.AreaID] == islandOfArea[to.AreaID];
    }

    private bool IsValidArea(int area)
    {
        return islandOfArea != null && area >= 0 && area < islandOfArea.Length;
    }

    private void LinkDoor(Door door, int area)
    {
        if (!door.ConnectedArea.Contains(area))
        {
            door.ConnectedArea.Add(area);
        }
        if (!doorsOfArea[area].Contains(door))
        {
            doorsOfArea[area].Add(door);
        }
    }

    /// <summary>
    /// Gives every area reachable from start, with every door usable, start's island.
    /// </summary>
    private void MarkReachable(int start)
    {
        Queue<int> open = new Queue<int>();
        islandOfArea[start] = start;
        open.Enqueue(start);
        while (open.Count > 0)
        {
            List<Door> doors = doorsOfArea[open.Dequeue()];
            for (int d = 0; d < doors.Count; ++d)
            {
                for (int n = 0; n < doors[d].ConnectedArea.Count; ++n)
                {
                    int next = doors[d].ConnectedArea[n];
                    if (islandOfArea[next] < 0)
                    {
                        islandOfArea[next] = start;
                        open.Enqueue(next);
                    }
                }
            }
        }
    }

    private static int Find(int[] parent, int i)
    {
        while (parent[i] != i)
        {
            parent[i] = parent[parent[i]];
            i = parent[i];
        }
        return i;
    }
}
