/*
 * Controls one map level: its floors, which one is shown, and the floor swap and collapse
 * animations. Each instance registers in a static table by level ID in Awake, so
 * FetchWorldMapLevel can find it, and leaves that table in OnDestroy. Initialize runs once, from
 * Start or from the first UpdateProgression, and hides every floor. When the level is the map for
 * the current master scene, UpdateProgression also sets the player's current cell and places
 * external objects such as the player and objective. DisplayInitialFloor, SwapFloors and
 * ChangeFloor then choose the single floor to render.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MapMode
{
    public partial class WorldMapLevel : MonoBehaviour
    {
        public enum SwapDirection
        {
            /// <summary>
            /// Each value is the step added to the floor index.
            /// </summary>
            Down = -1,
            Up = 1,
        }

        [SerializeField]
        private WorldMapFloor[] allFloors;
        [SerializeField]
        private Rect boundaries;
        [SerializeField]
        private string levelID;
        [SerializeField]
        private Transform defaultCameraFocus;

        /// <summary>
        /// -1 means no floor is displayed.
        /// </summary>
        private int floorToDisplayIndex;
        private bool initialized;

        /// <summary>
        /// Raised by ChangeFloor only when the displayed index actually changes; cleared in
        /// OnDestroy.
        /// </summary>
        public event System.Action OnFloorChange;

        public WorldMapFloor[] AllFloors
        {
            get { return allFloors; }
        }

        public Rect Boundaries
        {
            get { return boundaries; }
        }

        public int FloorToDisplayIndex
        {
            get { return floorToDisplayIndex; }
        }

        /// <summary>
        /// Shared by all instances and set back to null once the last level is removed.
        /// </summary>
        private static Dictionary<string, WorldMapLevel> loadedWorldMapLevels;
        
        void Awake()
        {
            if(loadedWorldMapLevels == null) {
                loadedWorldMapLevels = new Dictionary<string, WorldMapLevel>();
            }

            // The first level with a given ID keeps the slot; a later duplicate is not registered.
            if(!loadedWorldMapLevels.ContainsKey(levelID)) {
                loadedWorldMapLevels.Add(levelID, this);
            }

            // A zero-sized serialized rect means no bounds were set, so they are computed from the
            // child renderers.
            if(boundaries.width < Mathf.Epsilon || boundaries.height < Mathf.Epsilon) {
                CalculateBoundaries();
            }
        }

        // managed

        void Start()
        {
            if(!initialized) {
                Initialize();
            }
        }

        void Initialize()
        {
            for (int floorIndex = 0; floorIndex < allFloors.Length; floorIndex++) {
                WorldMapFloor floor = allFloors[floorIndex];
                if(floor != null) {
                    floor.Initialize(floorIndex);
                    floor.Render(false);
                }
            }

            initialized = true;
        }

        public void UpdateProgression()
        {
            if(!initialized) {
                Initialize();
            }

            // only cache current cell if we are the current level
            if(IsMapForCurrentScene()) {
                // Sets the static current cell before the floors update, which also records that
                // cell's floor as last visited.
                LocateCurrentCell();
            }
            // update towards what is new
            for (int floorIndex = 0; floorIndex < allFloors.Length; floorIndex++) {
                WorldMapFloor floor = allFloors[floorIndex];
                // Each floor is updated and then hidden; DisplayInitialFloor or ChangeFloor decide
                // what shows.
                floor.UpdateProgression(levelID, floorIndex);
                // do not render floor as it is the default
                floor.Render(false);
            }
            if(IsMapForCurrentScene()) {
                RefreshExternalObjects();
            }
        }

        private void RefreshExternalObjects() {
            var externalList = SceneMapInformation.Instance.SceneMapState.AllExternalMapObjects;

            // update the floor in which we live
            if(IsMapForCurrentScene()) {

                // These stay -1 when no discovered object of that type exists, so no floor index
                // matches them below.
                int selfFloor = -1;
                int objectiveFloor = -1;

                for (int i = 0; i < externalList.Count; i++) {
                    ExternalMapObject ext = externalList[i];

                    // Update external objects in all floors
                    ext.UpdateVisualRepresentation(allFloors);

                    // only keep track of visible ones
                    if(ext.IsDiscovered()) {
                        // With several discovered objects of one type, the last one in the list
                        // sets the floor.
                        if(ext.Type == ExternalMapObject.MapObjectType.Objective) {
                            objectiveFloor = ext.GetFloorIndex();
                        } else if(ext.Type == ExternalMapObject.MapObjectType.Player) {
                            selfFloor = ext.GetFloorIndex();
                        }
                    }
                }

                // Share interesting facts about unexplored floors with them
                for (int i = 0; i < allFloors.Length; i++) {
                    WorldMapFloor floor = allFloors[i];
                    // Example: with the player on floor 1 and the objective on floor 2, floor 1
                    // gets hasPlayer and floor 2 gets hasObjectiveMarker. Every other floor gets
                    // false for both.
                    floor.StoreInterestInformation(i == selfFloor, i == objectiveFloor);
                }
            } else {

                // ensure external objects aren't showing
                for (int i = 0; i < externalList.Count; i++) {
                    externalList[i].HideVisualRepresentation();
                }
            }
        }

        public void RenderDetails(bool shouldRender)
        {
            for (int floorIndex = 0; floorIndex < allFloors.Length; floorIndex++) {
                WorldMapFloor floor = allFloors[floorIndex];
                floor.RenderDetails(shouldRender);
            }
        }

        public bool IsMapForCurrentScene()
        {
            // False when no map is registered for the current master scene, or when its map ID
            // differs from this level's ID.
            return SceneMapInformation.IsThereMapForCurrentMasterScene() && 
                SceneMapInformation.Instance.GetMapIDForCurrentMasterScene () == levelID;
        }
        
        /// <summary>
        /// isBasedOnPlayerPosition is true only when a player point was found. Otherwise the focus
        /// is defaultCameraFocus or, without one, this level's own position.
        /// </summary>
        public Vector3 GetInitialFocusPoint(out bool isBasedOnPlayerPosition)
        {
            Vector3 focus;
            // prefer the current position of the player in the map to center on
            if (!(isBasedOnPlayerPosition = TryGetPointToFocusOnPlayer(out focus))) {
                // else, try to center on the one specified in the level, or otherwise, a default on of no interests
                focus = defaultCameraFocus != null ? defaultCameraFocus.transform.position : transform.position;
            }
            return focus;
        }

        private void LocateCurrentCell()
        {
            // A player cell ID that no floor knows leaves the current cell unchanged; only a
            // hidden cell clears it.
            ExternalMapObjectDynamic pTrackable = SceneMapInformation.Instance.SceneMapState.PlayerTrackable;
            if(pTrackable != null) {
                if(pTrackable.CurrentCell != null) {
                    // GetCell searches the floors in order and returns the first match.
                    WorldMapCell currentCell = GetCell(pTrackable.CurrentCell);
                    if(currentCell != null) {
                        WorldMapCell.SetCurrentCell(currentCell);
                    }
                } else if(pTrackable.IsInHiddenCell()) {
                    WorldMapCell.SetCurrentCell(null);
                }
            }
        }

        public void HideAll() 
        {
            for (int floorIndex = 0; floorIndex < allFloors.Length; floorIndex++) {
                WorldMapFloor floor = allFloors[floorIndex];
                if(floor != null) {
                    floor.Render(false);
                }
            }
        }

        public void DisplayInitialFloor()
        {
            // load from progression
            floorToDisplayIndex = IsMapForCurrentScene() ? WorldMapFloor.LastVisitedFloorIndex : -1;
            // if there was a floor in progression, display it
            if(floorToDisplayIndex > -1 && floorToDisplayIndex < allFloors.Length) {
                for(int i = 0; i < allFloors.Length; i++) {
                    allFloors[i].Render(i == floorToDisplayIndex);
                }
                
            } else {
                floorToDisplayIndex = -1;
                // else, use the first floor out there
                for (int i = 0; i < allFloors.Length; i++) {
                    WorldMapFloor floor = allFloors[i];
                    // Since Revealed is true for every floor, this picks floor 0 whenever the
                    // array is non-empty.
                    if (floorToDisplayIndex < 0 && floor.Revealed) {
                        floorToDisplayIndex = i;
                        floor.Render(true);
                    } else {
                        floor.Render(false);
                    }
                }
            }
        }

        public bool SwapFloors(SwapDirection swapDir, bool wrap)
        {
            int dir = (int)swapDir;
            int swapFloorIndex = NextDiscoveredFloor(floorToDisplayIndex, dir, wrap);
            // Computed before ChangeFloor so the caller learns whether the index moved;
            // ChangeFloor still renders the same floor again when it didn't.
            bool didSwap = swapFloorIndex != floorToDisplayIndex;
            ChangeFloor(swapFloorIndex);
            return didSwap;
        }

        public void ChangeFloor(int targetIndex)
        {
            // Out-of-range targets, including -1, are ignored.
            if(targetIndex >= 0 && targetIndex < allFloors.Length) {
                // On a new index the old floor is hidden, and the new one is collapsed with time 0
                // and rendered before OnFloorChange fires. With time 0 the tween skips its loop
                // and applies SetCollapse(1) inside StartCoroutine. The same index is only
                // rendered again.
                if(targetIndex != floorToDisplayIndex) {
                    // hide previous floor
                    if(floorToDisplayIndex >= 0) {
                        RenderFloor(floorToDisplayIndex, false);
                    }
                    // set new floor
                    floorToDisplayIndex = targetIndex;
                    // do the floor animation
                    CollapseFloor(floorToDisplayIndex, 0);
                    // render current
                    RenderFloor(floorToDisplayIndex, true);

                    // fire an event if available
                    if(OnFloorChange != null) {
                        OnFloorChange();
                    }

                } else {
                    RenderFloor(floorToDisplayIndex, true);
                }
            }
        }

        private int NextDiscoveredFloor(int start, int direction, bool wrap)
        {
            // Any positive direction becomes 1 and any negative one becomes -1; 0 throws below.
            direction = Mathf.Clamp(direction, -1, 1);
            
            if (direction != 0) 
            {
                int length = allFloors.Length;
                int originalStart = start;

                // A start of -1 (nothing shown) is clamped to 0, so the search begins next to the
                // first floor.
                start = Mathf.Clamp(start, 0, length-1);
                int stopIndex;
                // With wrap, the search goes round until it returns to start. Without wrap, it
                // stops on reaching index 0 when going up or the last index when going down.
                // Example without wrap: four floors, start 1, going up checks 2 and 3, then
                // reaching 0 stops.
                if(wrap) {
                    stopIndex = start;
                } else {
                    stopIndex = direction > 0 ? 0 : length - 1;
                }
            
                int index = MathAux.Mod(start + direction, length);
                while (index != stopIndex) {
                    WorldMapFloor nextFloor = allFloors[index];
                    if(nextFloor != null && nextFloor.Revealed) {
                        originalStart = index;
                        break;
                    }
                    index = MathAux.Mod(index + direction, length);
                }
                // If no revealed floor is found, the original unclamped start comes back, which
                // SwapFloors reports as no swap.
                return originalStart;
            } else {
                throw new ArgumentException("Direction must be a nonzero value.", "direction");
            }
        }

        public float GetDisplayedFloorHeight() {
            // Returns 0 when no floor is displayed.
            if(floorToDisplayIndex > -1 && floorToDisplayIndex < allFloors.Length) {
                return allFloors[floorToDisplayIndex].GetFloorHeight();
            } else {
                return 0f;
            }
        }

        private void RenderFloor(int index, bool render) 
        {
            allFloors[index].Render(render);
        }
        
        public void RenderBorder(bool render)
        {
            for (int floorIndex = 0; floorIndex < allFloors.Length; floorIndex++) {
                allFloors[floorIndex].RenderBorder(render);
            }
        }

        public void CollapseFloor(int index, float time)
        {
            // The coroutine runs on this level, so the level's GameObject must be active to start
            // it.
            StartCoroutine (IE_CollapseTween (index, time));
        }

        private IEnumerator IE_CollapseTween(int index, float collapseExpandTime)
        {
            // Counts down from the given time by TimeManager.RealtimeDeltaTime, so the progress 1
            // - value/time rises from 0 toward 1. Example: with 0.5 s the first frame applies 0
            // and about a quarter second later 0.5. The end snaps to exactly 1.
            float collapseValue = collapseExpandTime;
            float collapseTarget = 0;

            while(collapseValue > collapseTarget) {   
                allFloors[index].SetCollapse(1 - Mathf.Clamp01(collapseValue / collapseExpandTime));
                yield return null;
                collapseValue -= TimeManager.RealtimeDeltaTime;
            }
            allFloors[index].SetCollapse(1);
        }

        public void ExpandFloor(int index, float time)
        {
            StartCoroutine (IE_ExpandTween (index, time));
        }

        private IEnumerator IE_ExpandTween(int index, float collapseExpandTime)
        {
            // The collapse tween in reverse: progress falls from 1 toward 0 and ends exactly at 0.
            // A time of 0 skips the loop.
            float expandValue = 0;
            float expandTarget = collapseExpandTime;

            while(expandValue < expandTarget) {
                allFloors[index].SetCollapse(1 - Mathf.Clamp01(expandValue / collapseExpandTime));
                yield return null;
                expandValue += TimeManager.RealtimeDeltaTime;
            }
            allFloors[index].SetCollapse(0);
        }

        public static WorldMapLevel FetchWorldMapLevel(string levelID)
        {
			// Returns null when no level is registered at all, or none under this ID.
			if(  loadedWorldMapLevels != null )
			{
				WorldMapLevel level;
	            loadedWorldMapLevels.TryGetValue(levelID, out level);
	            return level as WorldMapLevel;
			}
			else
				return null;
        }

        public WorldMapCell GetCell(string cellID)
        {
            WorldMapCell cell = null;
            
            for (int i = 0; i < allFloors.Length; i++) {
                WorldMapFloor floor = allFloors[i];
                cell = floor.LookupCell(cellID);
                if(cell != null) {
                    break;
                }
            }

            return cell;
        }

        void OnDestroy()
        {
            if(loadedWorldMapLevels != null) {
                // Removes the entry only if it is this instance, so a duplicate that never
                // registered cannot evict the registered level.
                if(loadedWorldMapLevels.ContainsKey(levelID) && object.ReferenceEquals(loadedWorldMapLevels[levelID], this)) {
                    loadedWorldMapLevels.Remove(levelID);
                }
                if(loadedWorldMapLevels.Keys.Count <= 0) {
                    loadedWorldMapLevels = null;
                }
            }
            OnFloorChange = null;
        }

        /// <summary>
        /// ContextMenu lets this run from the Inspector in the editor.
        /// </summary>
        [ContextMenu("Calculate bounds")]
        public void CalculateBoundaries()
        {

            Renderer[] renderers = GetComponentsInChildren<Renderer>();

            // Without any child renderer, the rect becomes unbounded, with infinite origin and
            // size.
            if(renderers.Length > 0) {
                Bounds lvlBounds = renderers[0].bounds;
                for(int i = 1; i < renderers.Length; i++) {
                    lvlBounds.Encapsulate(renderers[i].bounds);
                }

                const float BOUNDARY_PADDING = 5f;
                // Builds an XZ rect padded by 5 on every side. Example: bounds min x -10 with x
                // extent 10 give x -15 and width (10 + 5) * 2 = 30.
                boundaries.Set(lvlBounds.min.x - BOUNDARY_PADDING, lvlBounds.min.z - BOUNDARY_PADDING,
                    (lvlBounds.extents.x + BOUNDARY_PADDING) * 2, (lvlBounds.extents.z + BOUNDARY_PADDING) * 2);
            } else {
                // show an empty space
                boundaries.Set(float.NegativeInfinity, float.NegativeInfinity,
                    float.PositiveInfinity, float.PositiveInfinity);
            }
        }
    }
}
