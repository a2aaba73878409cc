/*
 * Spawns orbs as children of this object, moves them each frame along local -Z, and removes them
 * once they pass local z 0. While enabled it also turns screen taps into picks: a tapped orb is
 * destroyed and the tap counter goes up. TerminusManager polls that counter against
 * OrbsPickedToProceed to change phase. Subclasses change the phase number and the speed through
 * the virtual properties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// Phase 1's orbs: each one spawned flies down the tube towards the camera and is gone once
    /// behind it. A tap on an orb picks the next orb of the settings for this phase.
    /// </summary>
    public class OrbSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject orbPrefab = null;
        [SerializeField]
        protected HaystackSettings settings = null;
        [SerializeField]
        private int orbsPickedToProceed = 3;
        [SerializeField]
        private float orbSpeed = 16f;
        [SerializeField]
        private float tapRadiusInPixels = 64f;

        /// <summary>
        /// Live orbs in spawn order; an entry turns null when its orb is destroyed elsewhere, and
        /// Update prunes it.
        /// </summary>
        private readonly List<Transform> orbs = new List<Transform>();
        private int tappedOrbNumber;

        public int TappedOrbNumer
        {
            get { return tappedOrbNumber; }
        }

        public int OrbsPickedToProceed
        {
            get { return orbsPickedToProceed; }
        }

        public int TotalOrbNumber
        {
            get { return settings != null ? settings.Orbs.Length : 0; }
        }

        protected virtual int Phase
        {
            get { return 1; }
        }

        protected virtual float OrbSpeed
        {
            get { return orbSpeed; }
        }

        /// <summary>
        /// The tap handler is attached only while enabled, so a disabled spawner hears no taps.
        /// </summary>
        protected virtual void OnEnable()
        {
            FingerGestures.OnTap += HandleTap;
        }

        protected virtual void OnDisable()
        {
            FingerGestures.OnTap -= HandleTap;
        }

        public void Spawn(Vector3 localPosition)
        {
            GameObject orb = (GameObject)Instantiate(orbPrefab);
            // The orb is parented before its local position is set, so the position is in this
            // spawner's space.
            orb.transform.parent = transform;
            orb.transform.localPosition = localPosition;
            orbs.Add(orb.transform);
        }

        void Update()
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited.
            for (int i = orbs.Count - 1; i >= 0; --i)
            {
                if (orbs[i] == null)
                {
                    orbs.RemoveAt(i);
                    continue;
                }

                orbs[i].localPosition += Vector3.back * OrbSpeed * Time.deltaTime;
                // Orbs are culled only with a positive speed; at a speed of 0 they stay until
                // tapped.
                if (OrbSpeed > 0f && orbs[i].localPosition.z < 0f)
                {
                    Destroy(orbs[i].gameObject);
                    orbs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The orb nearest the tap on screen, within the tap radius, is picked.
        /// </summary>
        private void HandleTap(Vector2 screenPosition)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }

            int nearest = -1;
            // Starting at the tap radius keeps out orbs beyond it, and with <= a tie goes to the
            // later orb: with a radius of 64 and orbs 40 and 30 pixels away, the one at 30 is
            // taken.
            float nearestDistance = tapRadiusInPixels;
            for (int i = 0; i < orbs.Count; ++i)
            {
                Vector3 orbOnScreen = camera.WorldToScreenPoint(orbs[i].position);
                float distance = Vector2.Distance(orbOnScreen, screenPosition);
                // A z above 0 keeps out orbs behind the camera; the distance uses screen x and y
                // only.
                if (orbOnScreen.z > 0f && distance <= nearestDistance)
                {
                    nearest = i;
                    nearestDistance = distance;
                }
            }

            if (nearest >= 0)
            {
                Destroy(orbs[nearest].gameObject);
                orbs.RemoveAt(nearest);
                PickNextOrb();
            }
        }

        /// <summary>
        /// Settings orbs are picked in tap order, not matched to the orb hit; taps beyond the
        /// settings' orbs only raise the count.
        /// </summary>
        private void PickNextOrb()
        {
            if (settings != null && tappedOrbNumber < settings.Orbs.Length)
            {
                settings.Orbs[tappedOrbNumber].PickInPhase(Phase);
            }
            ++tappedOrbNumber;
        }
    }
}
