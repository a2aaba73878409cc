using System;
using UnityEngine;

namespace Pellelor
{
    /// <summary>
    /// Loads sceneToLoad once when the player gets in. It uses a RepubliqueTrigger on the same
    /// object if there is one, and otherwise Unity's own trigger callback.
    /// </summary>
    public class LevelLoader : MonoBehaviour
    {
        [SerializeField]
        string sceneToLoad;
        bool loading;

        RepubliqueTrigger trigger;

        void Start()
        {
            loading = false;

            trigger = this.GetComponent<RepubliqueTrigger>();
            if (trigger != null)
            {
                // With a RepubliqueTrigger attached, its event is the only path that starts
                // loading, because OnTriggerEnter below then ignores every contact.
                trigger.OnTriggerEnterEvent += TriggerEntered;
            }

            MarkWaypointsInside();
        }

        /// <summary>
        /// Trigger areas that are waypoint have a special function: they indicate available
        /// areas for some AI motions. It's useful to provide exact region, including the transition
        /// managers, to help mark such waypoint area. This function mark all waypoint contained inside the trigger not usable
        /// during escape.
        /// </summary>
        void MarkWaypointsInside()
        {
            Collider cl = this.GetComponent<Collider>();
            if (cl != null)
            {
                InfluenceMap im = InfluenceMap.GetInstance();
                if (im != null)
                {
                    Bounds b = cl.bounds;
                    // The query radius reaches the farthest corner of the box. Contains then keeps only
                    // waypoints inside the full box, height included.
                    float radius = b.extents.magnitude;
                    System.Collections.Generic.List<Waypoint> wps = im.GetLocalWaypoints(b.center, radius);
                    for (int i = 0; i < wps.Count; ++i)
                    {
                        if (b.Contains(wps[i].Position))
                        {
                            wps[i].UsableDuringEscape = false;
                        }
                    }
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // Acting only when no RepubliqueTrigger exists keeps the two entry paths from both
            // starting a load.
            if (trigger == null && !loading)
            {
                // This one is invoked directly by the OnTriggerEnter in the Unity pipeline
                Actor actor = other.GetComponent<Actor>();
                if (actor != null && actor.IsPlayer() && !actor.IsInEscortProcess() && !actor.IsInCaptureStruggle() && !actor.IsIncapacitated())
                {
                    StartLoading();
                }
            }
        }

        void TriggerEntered(Collider other)
        {
            if (!loading)
            {
                // This one is called via the Repulbique Trigger system
                StartLoading();
            }
        }

        void StartLoading()
        {
            if (!string.IsNullOrEmpty(sceneToLoad))
            {
                WorldStateSaveData.LoadRoomWithStandardFadeAndSave(sceneToLoad);
                // loading is set only after a load was requested. An empty sceneToLoad leaves it
                // false, so later entries try again and still do nothing.
                loading = true;
            }
        }
    }
}
