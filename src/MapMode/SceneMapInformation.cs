/*
 * Holds the inspector list that pairs scene names with map IDs, and one MapState in which the map
 * objects register themselves. The last SceneMapInformation to wake becomes the static Instance,
 * and only that same object clears it when destroyed. While there is no instance,
 * IsThereMapForCurrentMasterScene answers that there is no map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MapMode
{
    /// <summary>
    /// Which map goes with which master scene, and the objects shown on the current map. Scenes
    /// without an entry have no map.
    /// </summary>
    public class SceneMapInformation : MonoBehaviour
    {
        [Serializable]
        public class SceneMap
        {
            /// <summary>
            /// Compared exactly with the name of the active scene.
            /// </summary>
            public string sceneName;
            public string mapID;
        }

        /// <summary>
        /// The objects registered for the map; the player's is also kept as the one to follow.
        /// </summary>
        public class MapState
        {
            private readonly List<ExternalMapObject> allExternalMapObjects = new List<ExternalMapObject>();
            private ExternalMapObjectDynamic playerTrackable;

            public List<ExternalMapObject> AllExternalMapObjects
            {
                get { return allExternalMapObjects; }
            }

            public ExternalMapObjectDynamic PlayerTrackable
            {
                get { return playerTrackable; }
            }

            public void RegisterExternalMapObject(ExternalMapObject mapObject)
            {
                // Registering the same object twice keeps one entry, but the player check below
                // runs every time.
                if (!allExternalMapObjects.Contains(mapObject))
                {
                    allExternalMapObjects.Add(mapObject);
                }
                if (mapObject.Type == ExternalMapObject.MapObjectType.Player)
                {
                    // A Player-typed object that is not an ExternalMapObjectDynamic sets the
                    // followed player to null through this cast.
                    playerTrackable = mapObject as ExternalMapObjectDynamic;
                }
            }

            public void UnregisterExternalMapObject(ExternalMapObject mapObject)
            {
                allExternalMapObjects.Remove(mapObject);
                // The followed player is cleared only when this exact object leaves, so
                // unregistering any other object keeps it.
                if (mapObject == playerTrackable)
                {
                    playerTrackable = null;
                }
            }
        }

        private static SceneMapInformation instance = null;

        [SerializeField]
        private SceneMap[] sceneMaps = new SceneMap[0];

        private readonly MapState sceneMapState = new MapState();

        public static SceneMapInformation Instance
        {
            get { return instance; }
        }

        public MapState SceneMapState
        {
            get { return sceneMapState; }
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public static bool IsThereMapForCurrentMasterScene()
        {
            // An entry whose mapID is empty counts as no map, just like a scene with no entry.
            return instance != null && !string.IsNullOrEmpty(instance.GetMapIDForCurrentMasterScene());
        }

        /// <summary>
        /// Null when the master scene has no map.
        /// </summary>
        public string GetMapIDForCurrentMasterScene()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            // When two entries name the same scene, the first one wins.
            for (int i = 0; i < sceneMaps.Length; ++i)
            {
                if (sceneMaps[i].sceneName == sceneName)
                {
                    return sceneMaps[i].mapID;
                }
            }
            return null;
        }
    }
}
