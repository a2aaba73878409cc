/*
 * Holds one snapshot of perceived facts in public fields, with two lost-target queries and a Clear
 * that returns every field to an empty value. Its four lists are created with the object and
 * afterwards only emptied, never replaced, so one Perception can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// What an Actor perceives at one moment. The Actor keeps a current and a previous one and
    /// replans when they differ.
    /// </summary>
    public class Perception
    {
        public GameObject target;
        public GameObject lostTarget;
        /// <summary>
        /// A Vector3 has no null, so the Vector3.zero that Clear sets reads the same as a known
        /// position at the origin.
        /// </summary>
        public Vector3 lastKnownTargetPosition;
        public float timeSinceTargetLost;
        public GameObject investigationTarget;
        public List<Distraction> distractions = new List<Distraction>();
        public List<Distraction> distractionsEngaged = new List<Distraction>();
        public List<PointOfInterest> pois = new List<PointOfInterest>();
        public List<Door> restrictiveDoors = new List<Door>();
        public CombatEffect primaryCombatEffect;
        public bool radioJammed;
        public int radioCallReceived;
        public Actor.PerceivedSafetyLevel perceivedThreatLevel;
        public SuspicionGauge.SuspicionStage suspicionStage;
        public PatrolRoute assignedPatrol;
        public PointOfInterest hidingSpotWithTargetInside;

        public bool HasLostTarget()
        {
            return lostTarget != null;
        }

        /// <summary>
        /// A lost target counts as recent until it is forgotten, which also resets
        /// timeSinceTargetLost.
        /// </summary>
        public bool HasLostTargetRecently()
        {
            return lostTarget != null;
        }

        public void Clear()
        {
            target = null;
            lostTarget = null;
            lastKnownTargetPosition = Vector3.zero;
            timeSinceTargetLost = 0f;
            investigationTarget = null;
            // Emptied in place, so code that kept a reference to one of these lists sees it empty
            // too.
            distractions.Clear();
            distractionsEngaged.Clear();
            pois.Clear();
            restrictiveDoors.Clear();
            primaryCombatEffect = null;
            radioJammed = false;
            radioCallReceived = 0;
            perceivedThreatLevel = default(Actor.PerceivedSafetyLevel);
            // Set by name rather than to default, so the cleared stage does not depend on which
            // enum member is zero.
            suspicionStage = SuspicionGauge.SuspicionStage.NO_SUSPICION;
            assignedPatrol = null;
            hidingSpotWithTargetInside = null;
        }
    }
}
