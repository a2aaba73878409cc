/*
 * Holds one floor of a map level: its objects, cells and labels, a lookup from object ID to
 * object, and an outline border that can flash on. WorldMapLevel calls Initialize once with the
 * floor's index. It then drives the floor through UpdateProgression, Render, RenderDetails,
 * RenderBorder and SetCollapse, which fan out to every object or label. The level also stores
 * player and objective interest flags here. A static index records the last floor the player was
 * reported on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MapMode
{
    public class WorldMapFloor : MonoBehaviour
    {
        /// <summary>
        /// FLASHING while FlashBorderCoroutine runs, SOLID when the outline is steadily shown, OFF
        /// when it is hidden.
        /// </summary>
        private enum BorderRenderState
        {
            OFF,
            SOLID,
            FLASHING,
        }

        public struct InterestInformation
        {
            public bool hasObjectiveMarker;
            public bool hasPlayer;
        }

        public InterestInformation InterestInfo
        {
            get { return interestInformation; }
        }


        private BorderRenderState borderState;

        private InterestInformation interestInformation;

        private Dictionary<string, WorldMapObject> objectLookup;

        [SerializeField]
        private WorldMapObject[] allObjects;
        [SerializeField]
        private WorldMapCell[] allCells;
        [SerializeField]
        private WorldMapLabel[] allLabels;
        [SerializeField]
        private float floorHeight;

        [SerializeField]
        private GameObject floorOutlineGeometry;

        /// <summary>
        /// Created inactive in Initialize, switched by RenderDetails, and handed out through
        /// DynamicObjectsParent.
        /// </summary>
        private GameObject dynamicObjectsParent;

        /// <summary>
        /// Index in the level's floor array, copied into lastVisited when the player is reported on
        /// this floor.
        /// </summary>
        private int assignedIndex;
        private bool initialized;
        private bool revealed;

        /// <summary>
        /// Shared by every floor of every level and starting at 0, so with no report the first
        /// floor counts as last visited.
        /// </summary>
        private static int lastVisited = 0;

        public WorldMapCell[] AllCells
        {
            get { return allCells; }
        }

        public GameObject DynamicObjectsParent
        {
            get { return dynamicObjectsParent; }
        }

        public bool Revealed
        {
            // Returns true for every floor, so level code that skips unrevealed floors treats all
            // floors as revealed.
            get { return true; }
        }

        public static int LastVisitedFloorIndex
        {
            get { return lastVisited; }
        }

        // construction methods
        void Awake()
        {
            // Missing serialized arrays become empty, so the loops below never meet a null array.
            if(allLabels == null) {
                allLabels = new WorldMapLabel[0];
            }
            if(allCells == null) {
                allCells = new WorldMapCell[0];
            }
            if(allObjects == null) {
                allObjects = new WorldMapObject[0];
            }
            if(floorOutlineGeometry != null) {
                // The border state starts from whether the outline is already active in the scene.
                borderState = floorOutlineGeometry.activeSelf ? BorderRenderState.SOLID : BorderRenderState.OFF;
            } else {
                Debug.LogError("Missing outline geometry for world map floor: " + gameObject, this);
            }
        }

        void OnDisable()
        {
            // disable coroutine if neccessary
            if(borderState == BorderRenderState.FLASHING) {
                // Deactivating the GameObject stops its coroutines, so a flash that was cut short
                // is finished here by turning the border fully on.
                InternalRenderBorder(true);
                borderState = BorderRenderState.SOLID;
            }
        }

        public float GetFloorHeight()
        {
            return floorHeight;
        }

        public void Initialize(int floorIndex)
        {
            // Runs once; later calls, even with another index, are ignored.
            if(!initialized) {
                assignedIndex = floorIndex;

                // internal tree and other important structures
                objectLookup = new Dictionary<string, WorldMapObject>(allObjects.Length);
                interestInformation = new InterestInformation();
                dynamicObjectsParent = new GameObject();
                dynamicObjectsParent.transform.parent = transform;
                dynamicObjectsParent.name = "External Objects";
                dynamicObjectsParent.SetActive(false);

                // do individual object initializations (such as LOD and controlling scripts)
                for (int i = 0; i < allObjects.Length; i++) {
                    WorldMapObject obj = allObjects[i];
                    if(obj != null) {
                        obj.Initialize(this);
                        // Dictionary.Add throws on a duplicate ObjectID, so IDs must be unique
                        // within a floor.
                        objectLookup.Add(obj.ObjectID, obj);
                    }
                }

                for (int i = 0; i < allLabels.Length; i++) {
                    allLabels[i].Init();
                    // Labels start hidden until RenderDetails shows them.
                    allLabels[i].Render(false);
                }

                initialized = true;
            }
        }

        public bool UpdateProgression(string levelID, int floorIndex)
        {
            bool floorRevealed = false;
            // allow all objects to update
            for (int i = 0; i < allObjects.Length; i++) {
                WorldMapObject obj = allObjects[i];
                // The floor counts as revealed if any object reports true. Using |= keeps every
                // object updating instead of stopping at the first true.
                floorRevealed |= obj.UpdateProgression(levelID);
            }
            // update floor internally
            revealed = floorRevealed;

            return revealed;
        }

        public void Render(bool shouldRender)
        {
            if(gameObject.activeSelf != shouldRender) {
                gameObject.SetActive(shouldRender);
            }
        }

        public void RenderBorder(bool shouldRender)
        {
            if (floorOutlineGeometry != null) {
                // Stops a running flash and completes it to a solid border, so the checks below
                // start from a settled state.
                StopAllCoroutines();
                if(borderState == BorderRenderState.FLASHING) {
                    InternalRenderBorder(true);
                    borderState = BorderRenderState.SOLID;
                }
                if(shouldRender) {
                    // Only an OFF border is turned on; a SOLID one is left as it is.
                    if (borderState == BorderRenderState.OFF) {
                        // Coroutines cannot start on an inactive GameObject, so a hidden floor
                        // gets the border at once without the flash.
                        if (gameObject.activeInHierarchy) {
                            StartCoroutine(FlashBorderCoroutine(shouldRender));
                        } else {
                            borderState = BorderRenderState.SOLID;
                            InternalRenderBorder(shouldRender);
                        }
                    }
                } else {
                    if(borderState != BorderRenderState.OFF) {
                        borderState = BorderRenderState.OFF;
                        InternalRenderBorder(shouldRender);
                    }
                }
            }
        }

        private void InternalRenderBorder(bool turnOn)
        {
            if(floorOutlineGeometry != null && 
                floorOutlineGeometry.activeSelf != turnOn) {
                floorOutlineGeometry.SetActive(turnOn);
            }
        }

        /// <summary>
        /// Waits 0.3 s, then toggles on, off, on, off, on with gaps of 0.03, 0.07, 0.07 and 0.03 s.
        /// That is 0.5 s in all, ending in the requested state.
        /// </summary>
        private IEnumerator FlashBorderCoroutine(bool turnOn)
        {
            borderState = BorderRenderState.FLASHING;

            RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();

            timer.StartTimer(0.3f);
            while(timer.Iterate()) {
                yield return null;
            }
            InternalRenderBorder(turnOn);

            timer.StartTimer(0.03f);
            while(timer.Iterate()) {
                yield return null;
            }
            InternalRenderBorder(!turnOn);
            
            timer.StartTimer(0.07f);
            while(timer.Iterate()) {
                yield return null;
            }
            InternalRenderBorder(turnOn);

            timer.StartTimer(0.07f);
            while(timer.Iterate()) {
                yield return null;
            }
            InternalRenderBorder(!turnOn);
            
            timer.StartTimer(0.03f);
            while(timer.Iterate()) {
                yield return null;
            }
            InternalRenderBorder(turnOn);

            borderState = BorderRenderState.SOLID;
        }

        public WorldMapObject LookupObject(string objectID)
        {
            WorldMapObject obj;
            // Returns null before Initialize has built the lookup, and for a null or empty ID.
            if(objectLookup != null && !string.IsNullOrEmpty(objectID)) {
                objectLookup.TryGetValue(objectID, out obj);
            } else {
                obj = null;
            }
            return obj;
        }

        public WorldMapCell LookupCell(string objectID)
        {
            // Null when the ID is absent or belongs to an object that is not a cell.
            return LookupObject(objectID) as WorldMapCell;
        }

        public void InformOfPlayer()
        {
            lastVisited = assignedIndex;
        }

        public void RenderDetails(bool shouldRender)
        {
            // Needs Initialize first, because the parent is created there.
            dynamicObjectsParent.SetActive(shouldRender);
            for (int i = 0; i < allObjects.Length; i++) {
                allObjects[i].Render3DIcons(shouldRender);
            }

            for (int i = 0; i < allLabels.Length; i++) {
                allLabels[i].Render(shouldRender);
            }
        }

        public void SetCollapse(float collapseProgress)
        {
            for (int i = 0; i < allObjects.Length; i++) {
                allObjects[i].SetCollapse(collapseProgress);
            }
        }

        public void StoreInterestInformation(bool hasPlayer, bool hasObjective)
        {
            interestInformation.hasPlayer = hasPlayer;
            interestInformation.hasObjectiveMarker = hasObjective;
        }
    }
}
