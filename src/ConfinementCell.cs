using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell that captives are escorted to and locked in. The cell volume lies inside the room
/// volume; the space between them is the outer room where the guards stand.
/// </summary>
public class ConfinementCell : PlayerRespawnPoint
{
    public delegate void LockedUpHandler(ConfinementCell cell);

    /// <summary>
    /// Raised after a cell has locked its doors on a captive.
    /// </summary>
    public static event LockedUpHandler OnLockedUp;

    private static List<ConfinementCell> allCells = new List<ConfinementCell>();

    [SerializeField] private List<Door> cellDoors = new List<Door>();
    [SerializeField] private Collider cellVolume = null;
    [SerializeField] private Collider roomVolume = null;
    /// <summary>
    /// How close, ignoring height, an actor must stand to the inside alignment to count as there.
    /// </summary>
    [SerializeField] private float insideAlignmentTolerance = 0.5f;

    public List<Door> CellDoors
    {
        get { return cellDoors; }
    }

    void Awake()
    {
        for (int i = 0; i < cellDoors.Count; ++i)
        {
            if (cellDoors[i] != null)
            {
                cellDoors[i].SetupAsConfinementCellDoor();
            }
        }
    }

    void OnEnable()
    {
        allCells.Add(this);
    }

    void OnDisable()
    {
        allCells.Remove(this);
    }

    /// <summary>
    /// A captive led into the cell her captor is bound for has this cell recorded as hers.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < Actor.allActors.Count; ++i)
        {
            Actor actor = Actor.allActors[i];
            if (actor != null && actor.Captor != null && actor.Captor.ConfinedCell == this && IsActorWithinConfinementCell(actor))
            {
                actor.ConfinedCell = this;
            }
        }
    }

    /// <summary>
    /// The first enabled cell whose room or cell volume holds the position, or null.
    /// </summary>
    public static ConfinementCell LocateCurrentConfinementCell(Vector3 position)
    {
        for (int i = 0; i < allCells.Count; ++i)
        {
            if (allCells[i].IsPointWithinConfinementRoom(position) || allCells[i].IsPointWithinConfinementCell(position))
            {
                return allCells[i];
            }
        }

        return null;
    }

    public bool IsPointWithinConfinementCell(Vector3 point)
    {
        return cellVolume != null && cellVolume.bounds.Contains(point);
    }

    private bool IsPointWithinConfinementRoom(Vector3 point)
    {
        return roomVolume != null && roomVolume.bounds.Contains(point);
    }

    public bool IsActorWithinConfinementCell(Actor actor)
    {
        return actor != null && IsPointWithinConfinementCell(actor.transform.position);
    }

    public bool IsActorWithinConfinementRoom(Actor actor)
    {
        return actor != null && IsPointWithinConfinementRoom(actor.transform.position);
    }

    /// <summary>
    /// The inside alignment is the cell's first engagement alignment. Without one, being inside
    /// the cell volume counts.
    /// </summary>
    public bool IsActorAtInsideAlignment(Actor actor)
    {
        AlignmentNode insideAlignment = AINode.GetFirstEngagementAlignment(gameObject);
        if (insideAlignment == null)
        {
            return IsActorWithinConfinementCell(actor);
        }

        Vector3 offset = actor.transform.position - insideAlignment.transform.position;
        offset.y = 0.0f;
        return offset.sqrMagnitude <= insideAlignmentTolerance * insideAlignmentTolerance;
    }

    /// <summary>
    /// True while a conscious non-player actor stands in the room but outside the cell.
    /// </summary>
    public bool IsGuardPresentInOuterRoom()
    {
        for (int i = 0; i < Actor.allActors.Count; ++i)
        {
            Actor actor = Actor.allActors[i];
            if (actor != null && !actor.IsPlayer() && !actor.IsUnconscious()
                && IsActorWithinConfinementRoom(actor) && !IsActorWithinConfinementCell(actor))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsClosed()
    {
        for (int i = 0; i < cellDoors.Count; ++i)
        {
            if (cellDoors[i] != null && cellDoors[i].IsOpen())
            {
                return false;
            }
        }

        return true;
    }

    public bool IsFullyLocked()
    {
        for (int i = 0; i < cellDoors.Count; ++i)
        {
            if (cellDoors[i] != null && !cellDoors[i].IsLocked)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A door that is held open by someone in its way pauses while closing.
    /// </summary>
    public bool IsDoorCrushing()
    {
        for (int i = 0; i < cellDoors.Count; ++i)
        {
            if (cellDoors[i] != null && cellDoors[i].IsPausedClosing)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Locks every cell door; with shutImmediately each door is also snapped shut.
    /// </summary>
    public void LockUp(bool shutImmediately)
    {
        for (int i = 0; i < cellDoors.Count; ++i)
        {
            if (cellDoors[i] != null)
            {
                if (shutImmediately)
                {
                    cellDoors[i].TryLockAndShutImmediate();
                }
                else
                {
                    cellDoors[i].TrySetLock(true);
                }
            }
        }

        if (OnLockedUp != null)
        {
            OnLockedUp(this);
        }
    }
}
