/*
 * Tests waypoint pathfinding. BuildGraph places waypoints at the given positions, links each edge
 * both ways and hands the list to an InfluenceMap that is activated only afterwards. NewGuard
 * builds a guard with an A* pathfinder. The tests walk a guard along a path, check the distance
 * that A* settles on and run the escape search away from a threat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PathfindingTests
{
	/// <summary>
	/// Filled by BuildGraph in index order, so each waypoint's place in this list matches the index
	/// its connections use.
	/// </summary>
	readonly List<Waypoint> waypoints = new List<Waypoint>();

	public PathfindingTests()
	{
		EngineLoop.Reset();
	}

	// A scene's waypoint graph: two ways from 0 to 2, a short one through 1 and a long one
	// through 3 and 4, and 5 on its own.
	void BuildGraph()
	{
		Vector3[] positions = { new Vector3(0, 0.4f, 0), new Vector3(2, 0.4f, 0), new Vector3(4, 0.4f, 0), new Vector3(0, 0.4f, -3), new Vector3(4, 0.4f, -3), new Vector3(10, 0.4f, 10) };
		int[,] edges = { { 0, 1 }, { 1, 2 }, { 0, 3 }, { 3, 4 }, { 4, 2 } };
		BuildGraph(positions, edges);
	}

	void BuildGraph(Vector3[] positions, int[,] edges)
	{
		GameObject mapObject = new GameObject("InfluenceMap");
		mapObject.SetActive(false);
		InfluenceMap map = mapObject.AddComponent<InfluenceMap>();
		for (int i = 0; i < positions.Length; i++)
		{
			GameObject waypointObject = new GameObject("Waypoint" + i);
			waypointObject.transform.position = positions[i];
			Waypoint waypoint = waypointObject.AddComponent<Waypoint>();
			TestScene.SetField(waypoint, "index", i);
			TestScene.SetField(waypoint, "connections", new List<Connection>());
			waypoints.Add(waypoint);
		}
		for (int e = 0; e < edges.GetLength(0); e++)
		{
			// Each edge becomes a connection at both of its ends.
			waypoints[edges[e, 0]].Connections.Add(Link(edges[e, 0], edges[e, 1]));
			waypoints[edges[e, 1]].Connections.Add(Link(edges[e, 1], edges[e, 0]));
		}
		TestScene.SetField(map, "allWaypoints", waypoints);
		mapObject.SetActive(true);
	}

	static Connection Link(int from, int to)
	{
		Connection connection = new Connection();
		connection.fromNodeIndex = from;
		connection.endNodeIndex = to;
		return connection;
	}

	// A guard as its prefab holds it: hull, animator, sensors and its A* pathfinder.
	static Actor NewGuard()
	{
		GameObject go = new GameObject("Guard");
		go.SetActive(false);
		go.AddComponent<CharacterController>();
		go.AddComponent<Animator>();
		go.AddComponent<Character.ColliderData>();
		GameObject sensors = new GameObject("Sensors");
		sensors.transform.parent = go.transform;
		sensors.AddComponent<SphereCollider>();
		sensors.AddComponent<Sensors>();
		go.AddComponent(Type.GetType("PathfindAStar, Assembly-CSharp"));
		Actor actor = go.AddComponent<Actor>();
		go.SetActive(true);
		return actor;
	}

	[Fact]
	public void AGuardSentToAPointTraversesItsPathUntilItArrivesAndFindsNoneToAnUnlinkedPoint()
	{
		BuildGraph();
		Actor guard = NewGuard();
		TestScene.Run(1f / 64f);

		// A path to waypoint 2 exists; GotoDestination is expected to return 0 and the guard to
		// start traversing.
		Assert.Equal(0, guard.GotoDestination(waypoints[2].transform.position));
		Assert.Equal(TraversalStatus.TRAVERSING, guard.GetTraversalStatus());

		// The stand-in's animator plays no root motion: the guard is carried as its walk would carry it.
		TestScene.Run(0.25f);
		// The guard has not moved, so it is still traversing after 0.25 s; placed on waypoint 1 it
		// keeps going, and only on waypoint 2, the end, does the status turn COMPLETE.
		Assert.Equal(TraversalStatus.TRAVERSING, guard.GetTraversalStatus());
		guard.transform.position = waypoints[1].transform.position;
		TestScene.Run(1f / 16f);
		Assert.Equal(TraversalStatus.TRAVERSING, guard.GetTraversalStatus());
		guard.transform.position = waypoints[2].transform.position;
		TestScene.Run(1f / 16f);
		Assert.Equal(TraversalStatus.COMPLETE, guard.GetTraversalStatus());

		// Waypoint 5 has no links, so the status is NO_PATH at once, with no frame run.
		guard.GotoDestination(waypoints[5].transform.position);
		Assert.Equal(TraversalStatus.NO_PATH, guard.GetTraversalStatus());
	}

	// From 0 to 5: 2 is reached from 1 first, then more cheaply from 3 while it waits in the
	// queue; the short way 0-3-2-5 (about 11.95) beats the way through 4 (about 12.09).
	[Fact]
	public void AStarTakesTheShortestWayWhenAQueuedWaypointIsReachedMoreCheaply()
	{
		Vector3[] positions = { new Vector3(0, 0.4f, 0), new Vector3(3, 0.4f, -0.5f), new Vector3(6, 0.4f, 3), new Vector3(3, 0.4f, 2.5f), new Vector3(5, 0.4f, -3.4f), new Vector3(10, 0.4f, 0) };
		int[,] edges = { { 0, 1 }, { 1, 2 }, { 0, 3 }, { 3, 2 }, { 2, 5 }, { 0, 4 }, { 4, 5 } };
		BuildGraph(positions, edges);
		Actor guard = NewGuard();
		TestScene.Run(1f / 64f);

		Vector3 destination;
		TraversablePath path;
		Assert.Equal(0, guard.CalculatePathToDestination(positions[5], out destination, true, false, out path));

		// Through waypoint 1 instead, reaching 2 would cost about 3.04 + 4.61 = 7.65 against 3.91
		// + 3.04 = 6.95 through 3, making about 12.65 in all to 5.
		float shortest = Vector3.Distance(positions[0], positions[3]) + Vector3.Distance(positions[3], positions[2]) + Vector3.Distance(positions[2], positions[5]);
		Assert.Equal(shortest, path.RoughDistance, 3);
	}

	[Fact]
	public void EscapeClimbsAwayFromTheThreat()
	{
		BuildGraph();
		GameObject threatObject = new GameObject("Threat");
		Influencer threat = threatObject.AddComponent<Influencer>();
		threat.CurrentWaypoint = waypoints[0];
		TestScene.SetField(threat, "dangerToTouch", true);
		List<Waypoint> path = new List<Waypoint>();

		// Starting at waypoint 1, next to the threat on 0, the escape path is expected to run 1,
		// 2, 4: it follows the far side of the loop and passes neither 0 nor 3, the threat's other
		// neighbour.
		bool found = new PathfindEscape().CalculateEscapePath(waypoints[1], 10f, new List<Influencer> { threat }, path, new List<Door>());

		Assert.True(found);
		Assert.Equal(new[] { waypoints[1], waypoints[2], waypoints[4] }, path);
	}
}
