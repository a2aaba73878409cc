/*
 * Stores an ordered list of patrol points and answers index queries over it: the nearest point,
 * the next point in looping or back-and-forth order, and whether a position lies on a point. Each
 * query first strips art-only points from the list, once per instance, while the application is
 * playing. At runtime indices therefore refer to the stripped list, but in the editor to the full
 * list. RenderPathPoint records positions of a drawn path and marks which of them must stay on the
 * final path.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolRoute : MonoBehaviour {

	[System.Serializable]
	public class RenderPathPoint
	{
		[SerializeField]
		private Vector3 position;
		[SerializeField]
		private bool isPatrolPoint;
		[SerializeField]
		private bool isArtPoint;

        public RenderPathPoint() : this(Vector3.zero, false, false) { }
		public RenderPathPoint(RenderPathPoint point) : this(point.Position, point.IsPatrolPoint, point.IsArtPoint) {}
        public RenderPathPoint(Vector3 position, bool isPatrolPoint) : this(position, isPatrolPoint, false) { }
		public RenderPathPoint( Vector3 position, bool isPatrolPoint, bool isArtPoint )
		{
			this.position = position;
			this.isPatrolPoint = isPatrolPoint;
			this.isArtPoint = isArtPoint;
		}

		public Vector3 Position {
			get { return position; }
			set { position = value; }
		}

		public bool IsPatrolPoint {
			get { return isPatrolPoint; }
			set { isPatrolPoint = value; }
		}

		public bool IsArtPoint {
			get { return isArtPoint; }
			set { isArtPoint = value; }
		}

        /// <summary>
        /// True for patrol or art points, the ones a drawn path has to keep.
        /// </summary>
        public bool MustBeOnFinalPath()
        {
			return isPatrolPoint || isArtPoint;
        }
	}

	[HideInInspector]
	public GlobalThreatLevel globalThreatLevel = GlobalThreatLevel.ELEVATED;

    // True means it goes back and forth
    public bool pingPong = false;
	[SerializeField]
	[HideInInspector]
    private List<PatrolPoint> patrolPoints = new List<PatrolPoint>();

    /// <summary>
    /// On its first call in play mode the getter can shrink the list, so callers see only points
    /// that are not art-only.
    /// </summary>
    public List<PatrolPoint> PatrolPoints {
        get {
			RemoveArtOnlyPointsFromPathIfNotRemoved();
            return patrolPoints;
        }
    }

    [SerializeField]
    private bool sentry = false;

    public bool Sentry {
        get {
            return sentry;
        }
    }

    [SerializeField]
	[HideInInspector]
    private List<RenderPathPoint> pathOnNavMesh = null;

    public List<RenderPathPoint> PathOnNavMesh
	{
		get { return pathOnNavMesh; }
	}

    // Originally, we used to serialize art points to this
    // list. However, that would cause performance skips while
    // playing the game when we would calculate a path. Now
    // we have a step that runs at startup that will remove
    // art only points when asked to.
    void Awake() {
        RemoveArtOnlyPointsFromPathIfNotRemoved();
    }

    /// <summary>
    /// The count is taken before stripping, so it includes art-only points; it stays 0 until
    /// stripping runs in play mode.
    /// </summary>
    private int totalArtOrPatrolPoints = 0;
    private bool hasRemovedArtPoints = false;

    public int TotalArtOrPatrolPoints {
        get { return totalArtOrPatrolPoints; }
    }

    private void RemoveArtOnlyPointsFromPathIfNotRemoved() {
        // Outside play mode nothing is removed, so editor tools keep the art-only points.
        if (Application.isPlaying && !hasRemovedArtPoints) {
            if (patrolPoints != null) {
                totalArtOrPatrolPoints = patrolPoints.Count;
                // Remove all the art only points
                for (int i = patrolPoints.Count - 1; i >= 0; --i) {
                    if (patrolPoints[i].IsArtOnly) {
                        patrolPoints.RemoveAt(i);
                    }
                }
            }
            else {
                totalArtOrPatrolPoints = 0;
            }
            hasRemovedArtPoints = true;
        }
    }

    public int GetClosePatrolPoint(Vector3 position, int defaultIndex) {
        RemoveArtOnlyPointsFromPathIfNotRemoved();

        float distance = float.PositiveInfinity;
        // With an empty list the loop never runs and defaultIndex comes back unchanged; distances
        // are compared squared.
        int index = defaultIndex;
        for (int i = 0; i < patrolPoints.Count; ++i) {
            float tempDist = (position - patrolPoints[i].transform.position).sqrMagnitude;
            if (tempDist < distance) {
                distance = tempDist;
                index = i;
            }
        }
        return index;
    }

    public int GetIndexOfPatrolPoint(PatrolPoint point) {
        RemoveArtOnlyPointsFromPathIfNotRemoved();
        
        for (int i = 0; i < patrolPoints.Count; ++i) {
            if (patrolPoints[i] == point) {
                return i;
            }
        }

        return -1;
    }

    public int CalculateNextPatrolPointIndex(int fromIndex, ref int patrolDirection) {
        RemoveArtOnlyPointsFromPathIfNotRemoved();

        // With four points, going +1 from 3 gives 4. Under pingPong that becomes 2 with direction
        // -1; otherwise it wraps to 0. Going -1 from 0 gives -1, which turns into 1 with direction
        // +1.
        int newIndex = fromIndex + patrolDirection;
        if (newIndex < 0) {
            newIndex = 1;
            patrolDirection = 1;
        }

        if (newIndex >= patrolPoints.Count) {
            if (pingPong) {
                patrolDirection = -1;
                newIndex = patrolPoints.Count - 2;
            }
            else {
                newIndex = 0;
            }
        }

        // The clamp covers short lists: with one point under pingPong, Count minus 2 is -1 and
        // becomes 0, and a bounce to 1 also becomes 0.
        newIndex = Mathf.Clamp(newIndex, 0, patrolPoints.Count - 1);

        return newIndex;
    }

    public bool OnAnyPatrolPoint(Vector3 position) {
        RemoveArtOnlyPointsFromPathIfNotRemoved();

        bool onPatrolPoint = false;
        for (int i = 0; i < patrolPoints.Count; ++i) {
            if (OnPatrolPoint(position, i)) {
                onPatrolPoint = true;
                break;
            }
        }

        return onPatrolPoint;
    }

    public bool TryGetPatrolPointOn(Vector3 position, out int patrolPointIndex) {
        RemoveArtOnlyPointsFromPathIfNotRemoved();

        bool onPatrolPoint = false;
        patrolPointIndex = 0;
        // When no point matches, the out index ends equal to the point count rather than -1.
        for (; patrolPointIndex < patrolPoints.Count; ++patrolPointIndex) {
            if (OnPatrolPoint(position, patrolPointIndex)) {
                onPatrolPoint = true;
                break;
            }
        }

        return onPatrolPoint;
    }

    public bool OnPatrolPoint(Vector3 position, int patrolPointIndex) {
        RemoveArtOnlyPointsFromPathIfNotRemoved();

        bool isOnPatrolPoint;
        // An index at or past the count logs an error and yields false instead of throwing.
        if (patrolPointIndex < patrolPoints.Count) {
            Vector3 patrolPointPosition = patrolPoints[patrolPointIndex].transform.position;
            isOnPatrolPoint = OnPatrolPoint(position, patrolPointPosition);
        }
        else {
            isOnPatrolPoint = false;
            Debug.LogError("[PatrolRoute] Check for being on patrol route passed out of range index.", this);
        }

        return isOnPatrolPoint;
    }

    public static bool OnPatrolPoint(Vector3 position, Vector3 patrolPointPosition) {
        // The tolerance of 1 passed to SpaceManager.ApproxAtPosition decides how close counts as
        // being on the point.
        return SpaceManager.ApproxAtPosition(position, patrolPointPosition, 1f);
    }
}
