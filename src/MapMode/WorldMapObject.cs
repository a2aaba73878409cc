/*
 * The base of the map's pieces. Initialize links a piece to its floor, sets up its geometry
 * control at that floor's height and refreshes its renderers; UpdateProgression then reads the
 * discovered flag from ProgressionData and applies visibility again. Geometry renderers show only
 * once the piece is discovered; icon renderers also need Render3DIcons on and the subclass's
 * iconRenderersEnabled. Subclasses choose the material and hook in through the Custom methods.
 */
using UnityEngine;

namespace MapMode
{
    /// <summary>
    /// A piece of a floor of the map (a cell, a door). It shows once discovered, in the colour its
    /// state asks for, collapses with its floor, and can carry 3D icons.
    /// </summary>
    public abstract class WorldMapObject : MonoBehaviour
    {
        /// <summary>
        /// Handed to the geometry control together with the floor's height.
        /// </summary>
        private const float FLOOR_THICKNESS = 0.1f;

        [SerializeField]
        protected MapGeoColor geoColor;
        [SerializeField]
        protected string objectID;
        [SerializeField]
        private Renderer[] geoRenderers = new Renderer[0];
        [SerializeField]
        private Renderer[] iconRenderers = new Renderer[0];

        protected WorldMapFloor floor;
        protected bool iconRenderersEnabled;
        /// <summary>
        /// Stays false until UpdateProgression runs, so the renderers stay hidden until then.
        /// </summary>
        private bool discovered;
        private bool iconsShown;
        private BaseWorldMapGeo geoControl;

        public string ObjectID
        {
            get { return objectID; }
        }

        public bool Discovered
        {
            get { return discovered; }
        }

        public void Initialize(WorldMapFloor floor)
        {
            this.floor = floor;
            geoControl = CreateOrGetGeoControlComponent(gameObject);
            if (geoControl != null)
            {
                geoControl.Init(floor.GetFloorHeight(), FLOOR_THICKNESS);
            }
            RefreshRenderers();
        }

        /// <summary>
        /// Reads this object's state in the level's progression; true when it is discovered.
        /// </summary>
        public bool UpdateProgression(string levelID)
        {
            // A property that was never set leaves discovered false, so unknown objects stay
            // hidden.
            ProgressionData.GetBooleanValue(levelID, objectID, PropertyKey.Discovered, out discovered);
            // Runs before RefreshRenderers, so what a subclass reads here can change the material
            // and the icons.
            UpdateProgressionCustom(levelID);
            RefreshRenderers();
            return discovered;
        }

        public void Render3DIcons(bool shouldRender)
        {
            iconsShown = shouldRender;
            RefreshIcons();
        }

        public void SetCollapse(float collapseProgress)
        {
            if (geoControl != null)
            {
                geoControl.SetCollapse(collapseProgress);
            }
        }

        /// <summary>
        /// Whether a point of the level lies over this object, seen from above.
        /// </summary>
        public bool ContainsPointFromAbove(Vector3 point)
        {
            // Only x and z are tested against each renderer's world bounds; height is ignored, so
            // the caller has to choose the floor first.
            for (int i = 0; i < geoRenderers.Length; ++i)
            {
                Bounds bounds = geoRenderers[i].bounds;
                if (point.x >= bounds.min.x && point.x <= bounds.max.x && point.z >= bounds.min.z && point.z <= bounds.max.z)
                {
                    return true;
                }
            }
            return false;
        }

        void OnDestroy()
        {
            OnDestroyCustom();
        }

        private void RefreshRenderers()
        {
            // The custom step runs first, so a subclass can set iconRenderersEnabled or the state
            // DetermineDesiredMaterial reads.
            RefreshRenderersCustom();

            // The material is asked for only when the piece is discovered; hidden renderers keep
            // the material they had.
            Material material = discovered ? DetermineDesiredMaterial() : null;
            for (int i = 0; i < geoRenderers.Length; ++i)
            {
                geoRenderers[i].enabled = discovered;
                // A null material from the subclass leaves the current one in place.
                if (material != null)
                {
                    geoRenderers[i].sharedMaterial = material;
                }
            }
            RefreshIcons();
        }

        private void RefreshIcons()
        {
            for (int i = 0; i < iconRenderers.Length; ++i)
            {
                iconRenderers[i].enabled = iconsShown && discovered && iconRenderersEnabled;
            }
        }

        protected abstract Material DetermineDesiredMaterial();

        protected virtual void OnDestroyCustom()
        {
        }

        protected virtual BaseWorldMapGeo CreateOrGetGeoControlComponent(GameObject target)
        {
            // Without a BaseWorldMapGeo on the object, the height setup and collapse are skipped.
            return target.GetComponent<BaseWorldMapGeo>();
        }

        protected virtual void UpdateProgressionCustom(string levelID)
        {
        }

        protected virtual void RefreshRenderersCustom()
        {
        }
    }
}
