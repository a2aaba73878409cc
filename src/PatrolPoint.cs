/*
 * Holds per-point patrol settings edited in the Inspector: wait ranges, an ordered list of facings
 * with wait times and turn direction, a dialog cue, a report-in flag, an art-only flag and a point
 * of interest to use afterwards. A helper turns a facing choice into a world direction taken from
 * the point's transform.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PatrolPoint : MonoBehaviour {

    public const float TIME_TO_START_ANIM = 0.5f;
    public const float TIME_TO_START_DIALOG = 2.5f;
    public const float TIME_REQUIRED_FOR_REPORT = 3f;

    [System.Serializable]
    public class WaitDirection {
        [SerializeField]
        private PatrolFacingDirection facing;
        [SerializeField]
        private float waitTime;
        [SerializeField]
        private Actor.RotationDirection rotationDirection;

        public PatrolFacingDirection Facing { get { return facing; } }
        public float WaitTime { get { return waitTime; } }
        public Actor.RotationDirection RotationDirection { get { return rotationDirection; } }
    }

    public enum PatrolFacingDirection {
        Forward,
        Right,
        Back,
        Left
    }

    /// <summary>
    /// Kept as a float under an older serialized name so existing saved values still load; ReportIn
    /// reads it as a flag.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    [UnityEngine.Serialization.FormerlySerializedAs("probabilityToPlayListedAnim")]
    private float reportIn;

    [SerializeField]
    private string dialogCue;

    [HideInInspector]
    public float minWaitTime = 2f;
    [HideInInspector]
    public float maxWaitTime = 4f;

    [SerializeField]
    [HideInInspector]
    private bool isArtOnly;

    [SerializeField]
    private List<WaitDirection> waitDirections;

    [SerializeField]
    private PointOfInterest poiToUseAfter = null;

    public string DialogCue {
        get {
            return dialogCue;
        }
    }

    public bool ReportIn
    {
        get
        {
            // Any stored value above 0.1 counts as true, so an old value of 0.05 reads false and
            // 0.5 reads true; the setter only ever writes 1 or 0.
            return reportIn > .1f;
        }
        set
        {
            reportIn = value ? 1 : 0;
        }
    }

    public bool IsArtOnly {
        get {
            return isArtOnly;
        }
    }

    public List<WaitDirection> WaitDirections { get { return waitDirections; } }

    public PointOfInterest POIToUseAfter { get { return poiToUseAfter; } }

    public Vector3 GetRelativeVector(PatrolFacingDirection facingDirection) {
        if (facingDirection == PatrolFacingDirection.Forward) {
            return transform.forward;
        } else if (facingDirection == PatrolFacingDirection.Right) {
            return transform.right;
        } else if (facingDirection == PatrolFacingDirection.Back) {
            return -transform.forward;
        } else if (facingDirection == PatrolFacingDirection.Left) {
            return -transform.right;
        }

        // Reached only by a value outside the four named members, which falls back to forward.
        return transform.forward;
    }
}
