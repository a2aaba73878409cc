using UnityEngine;

/// <summary>
/// Where a commuting character should be: brought in through one of the enter points, or taken
/// out through one of the exit points. Setting a target raises TargetChangedFlag, which the actor
/// reads as a change of perception.
/// </summary>
public class SpawnPointPlan
{
    private class SpawnPointArray : ISpawnPoints
    {
        private readonly SpawnPoint[] points;

        public SpawnPointArray(SpawnPoint[] points)
        {
            this.points = points;
        }

        public int Length
        {
            get { return points.Length; }
        }

        public SpawnPoint this[int index]
        {
            get { return points[index]; }
        }
    }

    private ISpawnPoints targetEnterPoints;
    private ISpawnPoints targetExitPoints;

    public bool TargetChangedFlag { get; set; }

    public ISpawnPoints TargetExitPoints
    {
        get { return targetExitPoints; }
    }

    /// <summary>
    /// Asks for the character to come in through any of the points.
    /// </summary>
    public void SetEnterTarget(params SpawnPoint[] enterPoints)
    {
        targetEnterPoints = new SpawnPointArray(enterPoints);
        targetExitPoints = null;
        TargetChangedFlag = true;
    }

    /// <summary>
    /// Asks for the character to leave through the nearest reachable of the points.
    /// </summary>
    public void SetExitTarget(params SpawnPoint[] exitPoints)
    {
        targetEnterPoints = null;
        targetExitPoints = new SpawnPointArray(exitPoints);
        TargetChangedFlag = true;
    }

    public bool WantsToBeSpawned()
    {
        return targetEnterPoints != null && targetEnterPoints.Length > 0;
    }

    public bool WantsToDespawn()
    {
        return targetExitPoints != null && targetExitPoints.Length > 0;
    }

    public SpawnPoint SelectRandomEnterPoint()
    {
        return WantsToBeSpawned() ? targetEnterPoints[Random.Range(0, targetEnterPoints.Length)] : null;
    }

    /// <summary>
    /// The enter target is met once the character is in.
    /// </summary>
    public void EnteredLevel(SpawnPoint enteredPoint)
    {
        targetEnterPoints = null;
    }

    /// <summary>
    /// The exit target stays, so the spawner despawns the character now outside.
    /// </summary>
    public void ExitedLevel(SpawnPoint exitedPoint)
    {
        targetEnterPoints = null;
    }

    public void Clear()
    {
        targetEnterPoints = null;
        targetExitPoints = null;
        TargetChangedFlag = true;
    }
}
