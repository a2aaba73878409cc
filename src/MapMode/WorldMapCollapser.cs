/*
 * Flattens a renderer's geometry into a thin slab at the floor height and back. Init computes a
 * collapsed scale and position once, and SetCollapse interpolates between those and the transform
 * captured in Awake.
 */
using UnityEngine;

namespace MapMode
{
    [RequireComponent(typeof(Renderer))]
    public class WorldMapCollapser : BaseWorldMapGeo
    {
        [SerializeField]
        [HideInInspector]
        private float minYLocal;
        [SerializeField]
        [HideInInspector]
        private float maxYLocal;

        private Vector3 baseScale;
        private Vector3 basePosition;
        private Vector3 collapsedScale;
        private Vector3 collapsedPosition;

        private Transform cachedTransform;

        public float Height {
            get { return maxYLocal - minYLocal; }
        }

        void Awake()
        {
            baseScale = transform.localScale;
            basePosition = transform.position;

            cachedTransform = transform;
        }

        public override void Init(float floorHeight, float floorThickness)
        {
            float height = Height;
            // A zero span would divide by zero below, so it is widened to 0.05 and maxYLocal is
            // stored widened.
            if (height < Mathf.Epsilon) {
                height = 0.05f;
                maxYLocal = minYLocal + 0.05f;
            }

            float minY = cachedTransform.TransformPoint(Vector3.up * minYLocal).y;
            float maxY = cachedTransform.TransformPoint(Vector3.up * maxYLocal).y;

            // Example: thickness 0.2, base y scale 1 and height 2 give yScale 0.1, shrinking the
            // 2-unit span to 0.2.
            float yScale = floorThickness * (baseScale.y / height);
            collapsedScale = new Vector3(baseScale.x, yScale, baseScale.z);

            float collapseHeightOffset = floorHeight - floorThickness * 0.5f;

            // Example: base y 5 with the span's world midpoint at 5 gives centerLocal.y 0, so the
            // collapsed y is floorHeight minus half the thickness.
            Vector3 centerLocal = basePosition - Vector3.up * Mathf.Lerp(minY, maxY, 0.5f);
            float yLocal = centerLocal.y * collapsedScale.y;
            collapsedPosition = new Vector3 (basePosition.x, yLocal + collapseHeightOffset, basePosition.z);
        }

        public override void SetCollapse(float collapsedValue)
        {
            // A value of 0 gives the Awake transform and 1 the collapsed one. Init must have run
            // first.
            cachedTransform.localScale = Vector3.Lerp (baseScale, collapsedScale, collapsedValue);
            cachedTransform.position = Vector3.Lerp (basePosition, collapsedPosition, collapsedValue);
        }
    }
}
