using UnityEngine;

namespace MapMode
{
    /// <summary>
    /// Keeps its shape when its floor collapses and moves down with it, to sit on the collapsed
    /// floor. SetCollapse blends between the original position and that one.
    /// </summary>
    public class WorldMapTranslatable : BaseWorldMapGeo
    {
        private Vector3 basePosition;
        private Vector3 collapsedPosition;

        void Awake()
        {
            basePosition = transform.position;
            collapsedPosition = basePosition;
        }

        public override void Init(float floorHeight, float floorThickness)
        {
            collapsedPosition = new Vector3(basePosition.x, floorHeight + floorThickness * 0.5f, basePosition.z);
        }

        public override void SetCollapse(float progress)
        {
            transform.position = Vector3.Lerp(basePosition, collapsedPosition, progress);
        }
    }
}
