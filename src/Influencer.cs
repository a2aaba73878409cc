/*
 * Rates how exposed a given waypoint is to this object as a Waypoint.OcclusionStatus, and
 * registers every enabled instance in a static list that the map and Influencee read.
 * SampleInfluence first checks range, then samples from the current waypoint and, while that
 * result is below IsClose, from each active prediction, combining the results with Max. Each
 * sample needs line of sight in the map's table, then applies touch proximity, sight range and
 * field of view. Subclasses change these tests through the virtual methods and fill the
 * predictions in UpdatePrediction.
 */
using UnityEngine;
using System.Collections.Generic;

public class Influencer : MonoBehaviour {

    /// <summary>
    /// Squared distances measured ignoring height: 0.36 is 0.6 units and 9.0 is 3 units.
    /// </summary>
    private const float extremelyCloseSqrDist = 0.36f;
    private const float somewhatCloseSqrDist = 9.0f;

    private static List<Influencer> allInfluencers;

	protected InfluencePrediction influencePrediction;

    protected Waypoint currentWaypoint;
    protected bool agro;
    protected bool dangerToTouch;

    protected Vector3 position;
	protected Vector3 forward;
    
    /// <summary>
    /// These defaults are used as they are; only the setters below apply the 1.2 multipliers.
    /// </summary>
    protected float sightDistance = 15.0f;
    protected float sightDistanceSqr = 15.0f * 15.0f;
	protected float sightInfluenceDistanceMultiplier = 1.2f;
	protected float sightAngle = 30.0f;
	protected float sightInfluenceFOVMultiplier = 1.2f;

    public static List<Influencer> AllInfluencers
    {
        get { return allInfluencers; }
    }

    public Waypoint CurrentWaypoint
    {
        set { currentWaypoint = value; }
        get { return currentWaypoint; }
    }

    public bool Agro
    {
        set { agro = value; }
        get { return agro; }
    }

    public bool DangerToTouch
    {
        get { return dangerToTouch; }
    }

    protected virtual void Awake()
    {
        influencePrediction = new InfluencePrediction ();
    }

	/// <summary>
	/// Registers on enable, creating the list on first use and never adding a duplicate. position
	/// is set here.
	/// </summary>
	void OnEnable() {
        if (allInfluencers == null)
        {
            allInfluencers = new List<Influencer>();
            allInfluencers.Add(this);
        }
        else if(!allInfluencers.Contains(this))
        {
            allInfluencers.Add(this);
        }

        position = transform.position;
    }

    /// <summary>
    /// The registry only lists enabled influencers; OnDestroy sets the list itself to null once it
    /// is empty.
    /// </summary>
    void OnDisable()
    {
        if (allInfluencers != null)
        {
            allInfluencers.Remove(this);
        }
    }

    /// <summary>
    /// Example: distance 10 becomes 12, and 144 is stored for squared comparisons.
    /// </summary>
    public void SetSightDistance(float distance)
    {
        sightDistance = distance * sightInfluenceDistanceMultiplier;
        sightDistanceSqr = sightDistance * sightDistance;
    }

    /// <summary>
    /// Takes the full cone angle: FOV 90 gives a half-angle of 45, stored as 54 after the 1.2
    /// multiplier.
    /// </summary>
    public void SetSightFieldOfView(float FOV)
    {
        SetSightAngle(FOV * .5f);
    }

    public void SetSightAngle(float angle)
    {
		sightAngle = angle * sightInfluenceFOVMultiplier;
    }

    public virtual void UpdatePrediction()
    {
        
    }
    
    public InfluencePrediction GetInfluencePrediction()
    {
        return influencePrediction;
    }

	void OnDestroy() {
        if (allInfluencers != null)
        {
            allInfluencers.Remove(this);
            if (allInfluencers.Count == 0)
                allInfluencers = null;
        }
	}

    /// <summary>
    /// Waypoints beyond the squared sight distance from this influencer's position are CantBeSeen
    /// without any sampling, predictions included. Each prediction is capped at IsClose, so
    /// predictions can raise the result to at most IsClose.
    /// </summary>
    public Waypoint.OcclusionStatus SampleInfluence(Waypoint waypoint)
    {
        if(!InRangeToCareAbout(waypoint, position))
        {
            return Waypoint.OcclusionStatus.CantBeSeen;
        }

        Waypoint.OcclusionStatus retStatus = Waypoint.OcclusionStatus.CantBeSeen;

		// Current influence.
		if(currentWaypoint != null)
        {
            retStatus = SampleInfluence(waypoint, currentWaypoint, position, forward);
		}

		if(retStatus < Waypoint.OcclusionStatus.IsClose)
        {
			InfluencePrediction prediction = influencePrediction;
			for(int i = 0; i < prediction.Length; i++) {

				if(prediction.Active[i]) {

					Waypoint.OcclusionStatus status = SampleInfluence(waypoint, prediction.FutureWaypoints[i], prediction.FutureWaypointPositions[i], prediction.FutureForwards[i]);
					retStatus = Waypoint.Max(retStatus, Waypoint.Min(status, Waypoint.OcclusionStatus.IsClose));
				}
			}
		}

		return retStatus;
    }

	/// <summary>
	/// No line of sight in the table means CantBeSeen regardless of distance. On a different
	/// waypoint, proximity can give IsTouching or IsClose; below IsClose, being in sight range
	/// gives IsSeen inside the field of view or the out-of-FOV rating outside it. On the same
	/// waypoint the result is IsTouching only for dangerToTouch influencers, otherwise CantBeSeen.
	/// </summary>
	Waypoint.OcclusionStatus SampleInfluence(Waypoint to, Waypoint from, Vector3 fromPosition, Vector3 forward)
    {
		if (!SampleInfluence_Clear(to, from))
		{
			return Waypoint.OcclusionStatus.CantBeSeen;
		}

        Waypoint.OcclusionStatus danger = Waypoint.OcclusionStatus.CantBeSeen;

        if (from != to)
        {
			if (dangerToTouch)
            {
                danger = Waypoint.Max(danger, GetDangerFromProximity(to.Position, fromPosition));
			}
			
			if (danger < Waypoint.OcclusionStatus.IsClose && InSightRange(to.Position, fromPosition))
            {
				if (CheckFieldOfView(to.Position, fromPosition, forward))
                {
                    danger = Waypoint.OcclusionStatus.IsSeen;
                }
                else
                {
                    danger = GetDangerForOutOfFOV(to);
                }
            }
        }
        else if (dangerToTouch)
        {
            danger = Waypoint.OcclusionStatus.IsTouching;
        }

        return danger;
    }
	
	protected virtual bool SampleInfluence_Clear(Waypoint to, Waypoint from)
    {
		return InfluenceMap.GetInstance().ThereIsLineOfSight(from, to);
	}

    /// <summary>
    /// Agro influencers count as seeing outside their cone (IsSeen); others give only MightBeSeen.
    /// </summary>
    protected virtual Waypoint.OcclusionStatus GetDangerForOutOfFOV(Waypoint waypoint)
    {
        return (agro) ? Waypoint.OcclusionStatus.IsSeen : Waypoint.OcclusionStatus.MightBeSeen;
    }

    /// <summary>
    /// Only applies when MathAux.OnSimilarYPlane accepts the two points with tolerance 1.0. IsClose
    /// additionally needs agro, and with neither condition met the result stays CantBeSeen.
    /// </summary>
    private Waypoint.OcclusionStatus GetDangerFromProximity(Vector3 toPosition, Vector3 fromPosition)
    {
        Waypoint.OcclusionStatus danger = Waypoint.OcclusionStatus.CantBeSeen;

        if (MathAux.OnSimilarYPlane(fromPosition, toPosition, 1.0f))
        {
            float sqrDist = MathAux.SqrMagnitudeIgnoreY(fromPosition, toPosition);
            if (dangerToTouch && sqrDist < extremelyCloseSqrDist)
            {
                danger = Waypoint.OcclusionStatus.IsTouching;
            }
            else if (dangerToTouch & agro && sqrDist < somewhatCloseSqrDist)
            {
                danger = Waypoint.OcclusionStatus.IsClose;
            }
        }

        return danger;
    }

    protected virtual bool CheckFieldOfView(Vector3 to, Vector3 from, Vector3 forward)
    {
		bool inFOV = Sensors.IsFacingTargetPosition(to, from, forward, sightAngle);
		return inFOV;
    }

    protected virtual bool InRangeToCareAbout(Waypoint toPoint, Vector3 from)
    {
        return (toPoint.Position - from).sqrMagnitude <= sightDistanceSqr;
    }


    protected virtual bool InSightRange(Vector3 to, Vector3 from)
    {
        return (to - from).sqrMagnitude <= sightDistanceSqr;
    }
}
