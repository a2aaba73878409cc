/*
 * A map door whose lock and restriction flags come from progression data. The flags choose its
 * material and whether its icons show.
 */
using UnityEngine;

namespace MapMode
{
    public class WorldMapDoor : WorldMapObject
    {
        public enum DoorType
        {
            Single,
            Double,
        }

        [SerializeField]
        private DoorType doorType;

        private bool locked;
        private bool restricted;

        protected override void UpdateProgressionCustom(string levelID)
        {
            // Both flags are reread from ProgressionData for this level and object ID.
            ProgressionData.GetBooleanValue(levelID, objectID, "Lck", out locked);
            ProgressionData.GetBooleanValue(levelID, objectID, "Rst", out restricted);
        }

        protected override void RefreshRenderersCustom()
        {
            // Icons show only when the door is both locked and restricted.
            iconRenderersEnabled = locked & restricted;
        }
    
        protected override Material DetermineDesiredMaterial()
        {
            MapGeoColor color;
            if(doorType == DoorType.Double) {
                // The door type picks the color pair, and the lock flag picks the color within it.
                color = locked ? MapGeoColor.DOUBLEDOOR_LOCKED : MapGeoColor.DOUBLEDOOR_UNLOCKED;
            } else {
                color = locked ? MapGeoColor.SINGLEDOOR_LOCKED : MapGeoColor.SINGLEDOOR_UNLOCKED;
            }
            return WorldMapManager.Instance.RetrieveColorByType(color);
        }

        protected override BaseWorldMapGeo CreateOrGetGeoControlComponent(GameObject target)
        {
            // Doors fall back to a WorldMapTranslatable when the target has no geo control.
            return target.GetComponent<BaseWorldMapGeo>() ?? target.AddComponent<WorldMapTranslatable>();
        }
    }
}
