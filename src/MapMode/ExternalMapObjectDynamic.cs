using UnityEngine;

namespace MapMode
{
    /// <summary>
    /// Something that moves through the level and is shown on the map where it is: on the floor
    /// below it, over the cell it stands in. The player's marks the cells it enters as discovered.
    /// </summary>
    public class ExternalMapObjectDynamic : ExternalMapObject
    {
        [SerializeField]
        private MapObjectType mapObjectType = MapObjectType.Generic;

        private int floorIndex = -1;
        private string currentCell;
        private bool inHiddenCell;

        /// <summary>
        /// The ID of the cell it stands in; null when it stands in none.
        /// </summary>
        public string CurrentCell
        {
            get { return currentCell; }
        }

        public bool IsInHiddenCell()
        {
            return inHiddenCell;
        }

        protected override void HandleAwake()
        {
            type = mapObjectType;
        }

        void Update()
        {
            if (!SceneMapInformation.IsThereMapForCurrentMasterScene())
            {
                return;
            }

            string mapID = SceneMapInformation.Instance.GetMapIDForCurrentMasterScene();
            WorldMapLevel level = WorldMapLevel.FetchWorldMapLevel(mapID);
            if (level == null)
            {
                return;
            }

            Locate(level.AllFloors);
            if (type == MapObjectType.Player && currentCell != null)
            {
                ProgressionData.SetBooleanValue(mapID, currentCell, PropertyKey.Discovered, true);
            }
        }

        public override int GetFloorIndex()
        {
            return floorIndex;
        }

        public override void UpdateVisualRepresentation(WorldMapFloor[] allFloors)
        {
            Locate(allFloors);
            if (floorIndex >= 0)
            {
                WorldMapFloor floor = allFloors[floorIndex];
                UpdateVisualRepresentation(floor.DynamicObjectsParent != null ? floor.DynamicObjectsParent.transform : floor.transform, floor.GetFloorHeight(), currentCell != null);
            }
            else
            {
                HideVisualRepresentation();
            }
        }

        /// <summary>
        /// The floor is the highest one at or below it; the cell, the one of that floor under it.
        /// </summary>
        private void Locate(WorldMapFloor[] allFloors)
        {
            Vector3 position = transform.position;
            floorIndex = -1;
            currentCell = null;

            for (int i = 0; i < allFloors.Length; ++i)
            {
                if (allFloors[i] != null && allFloors[i].GetFloorHeight() <= position.y
                    && (floorIndex < 0 || allFloors[i].GetFloorHeight() > allFloors[floorIndex].GetFloorHeight()))
                {
                    floorIndex = i;
                }
            }

            if (floorIndex >= 0)
            {
                WorldMapCell[] cells = allFloors[floorIndex].AllCells;
                for (int i = 0; i < cells.Length; ++i)
                {
                    if (cells[i] != null && cells[i].ContainsPointFromAbove(position))
                    {
                        currentCell = cells[i].ObjectID;
                        break;
                    }
                }
            }

            inHiddenCell = floorIndex >= 0 && currentCell == null;
        }
    }
}
