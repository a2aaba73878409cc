/*
 * A map cell takes its material from its geo color and can be marked, through one static slot, as
 * the cell the player is in. Marking a cell also records its floor as the last visited one.
 */
using UnityEngine;

namespace MapMode
{
    public class WorldMapCell : WorldMapObject
    {
        private static WorldMapCell currentCell;
    
        public static WorldMapCell CurrentCell {
            get { return currentCell; }
        }
    
        protected override Material DetermineDesiredMaterial()
        {
            return WorldMapManager.Instance.RetrieveColorByType(geoColor);
        }

        protected override void OnDestroyCustom()
        {
            // Clears the static slot only if it still points at this cell.
            if(this == currentCell) {
                currentCell = null;
            }
        }

        public static void SetCurrentCell(WorldMapCell newCurrent)
        {
            currentCell = newCurrent;
            if(newCurrent != null) {
                // InformOfPlayer stores that floor's index in a static shared by all floors.
                newCurrent.floor.InformOfPlayer();
            }
        }

        protected override BaseWorldMapGeo CreateOrGetGeoControlComponent(GameObject target)
        {
            BaseWorldMapGeo geo = target.GetComponent<BaseWorldMapGeo>();
            if(geo == null) {
                // Cells fall back to a WorldMapCollapser when the target has no geo control.
                geo = target.AddComponent<WorldMapCollapser>();
            }
            return geo;
        }
    }
}
