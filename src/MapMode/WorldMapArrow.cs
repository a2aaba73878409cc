/*
 * Keeps an NGUI arrow sprite on the UI layer that follows this object's world position, clamped
 * into the view and rotated by CameraUtils.Viewport. The sprite is built once on enable and parked
 * inactive under the WorldMapManager transform. It moves under the UINetworkBar panel and shows
 * only while this GameObject is active in the hierarchy. While shown, LateUpdate reprojects the
 * world point into the UI camera every frame.
 */
using UnityEngine;

namespace MapMode
{
    public class WorldMapArrow : MonoBehaviour
    {
        [SerializeField]
        private string _spriteName          = "position_csl_bottom";
        [SerializeField]
        private Color  _spriteColor         = Color.gray;
        /// <summary>
        /// Angle in degrees handed unchanged to PointAwayFromCenter when the arrow's rotation is
        /// computed.
        /// </summary>
        [SerializeField]
        private float _spriteRotationOffset = 90f;

        private Transform                 _cachedTransform;
        private UISprite                  _uiSprite;
        private bool                      _rendering;

        void Awake()
        {
            _cachedTransform = transform;
        }

        private void CreateUI()
        {
            // Builds the sprite only once; later enables reuse it. It is added under the
            // UINetworkBar object, moved to the panel, sized pixel-perfect, then parked inactive
            // under the proxy parent.
            if(_uiSprite == null) {
                _uiSprite = NGUITools.AddSprite (UINetworkBar.Instance.gameObject, UINetworkBar.Instance.uiAtlas, _spriteName);
                _uiSprite.transform.parent = UINetworkBar.Instance.uiPanel.transform;
                NGUITools.MakePixelPerfect(_uiSprite.transform);
                _uiSprite.color = _spriteColor;
                _uiSprite.name = "ARROW_" + _uiSprite.spriteName + "_" + this.name;
                _uiSprite.cachedGameObject.SetActive (false);
                _uiSprite.cachedTransform.parent = GetLabelProxyParent();
            }
        }

        /// <summary>
        /// Null when no WorldMapManager exists, which sends the parked sprite to the scene root.
        /// </summary>
        private Transform GetLabelProxyParent() {
            return WorldMapManager.Instance != null ? WorldMapManager.Instance.transform : null;
        }

        void OnDestroy()
        {
            // The sprite lives under another parent, so destroying this object does not take it
            // along; it has to be removed explicitly.
            if(_uiSprite != null) {
                UnityEngine.GameObject.Destroy (_uiSprite.gameObject);
            }
            _uiSprite = null;
        }

        void OnEnable()
        {
            CreateUI();
            UpdateLabelRendering();
        }

        void OnDisable()
        {
            UpdateLabelRendering();
        }

        void UpdateLabelRendering() {

            // Inside OnDisable this already reads false, so the same method shows the sprite on
            // enable and hides it on disable.
            _rendering = gameObject.activeInHierarchy;

            if (_uiSprite != null) {

                if(_rendering) {
                    // The sprite is reparented to the panel before activation so it draws on the
                    // UI, and positioned at once so it never shows a frame at a stale spot.
                    _uiSprite.cachedTransform.parent = UINetworkBar.Instance.uiPanel.cachedTransform;
                    _uiSprite.cachedGameObject.SetActive(true);
                    AutoPositionInViewport();
                } else {
                    _uiSprite.cachedTransform.parent = GetLabelProxyParent();
                    _uiSprite.cachedGameObject.SetActive(false);
                }
            }
        }

        void LateUpdate()
        {
            if (_rendering && _uiSprite != null) {
                AutoPositionInViewport();
            }
        }

        void AutoPositionInViewport()
        {
            if(Camera.main != null && UINetworkBar.Instance != null && UINetworkBar.Instance.uiCamera != null) {

                Vector3 worldPoint   = _cachedTransform.position;
                Camera  worldCamera  = BioCamManager.Instance.MainCamera;
                Camera  screenCamera = UINetworkBar.Instance.uiCamera;

                // The dot product of the unit direction to the target with the camera's forward is
                // positive in front of the camera and negative behind it; ClampToScreen receives
                // it along with the widget size.
                Vector3 normalized    = (worldPoint - worldCamera.transform.position).normalized;
                float dotViewRelative = Vector3.Dot(normalized, worldCamera.transform.forward);

                Vector3 viewportPoint  = worldCamera.WorldToViewportPoint(worldPoint);
                Vector2 labelSize      = CameraUtils.Viewport.CalculateWidgetSize(screenCamera, _uiSprite.cachedTransform);
                // ClampToScreen may move viewportPoint through ref, and its result decides whether
                // the arrow shows this frame.
                bool    canDisplayArrow = CameraUtils.Viewport.ClampToScreen(ref viewportPoint, labelSize, dotViewRelative, true);

                if(canDisplayArrow) {
                    _uiSprite.transform.rotation = CameraUtils.Viewport.PointAwayFromCenter(viewportPoint, _spriteRotationOffset);

                    Vector3 screenRelative = screenCamera.ViewportToWorldPoint(viewportPoint);
                    // Depth is fixed at 1 in front of the UI camera instead of using the projected
                    // value.
                    screenRelative.z = 1f;
                    _uiSprite.transform.position = screenRelative;
                }

                // do not allow auto positioning to enable our texture
                if(_uiSprite.enabled != canDisplayArrow) {
                    // Written only on change, because MarkAsChanged makes NGUI rebuild the widget.
                    _uiSprite.enabled = canDisplayArrow;
                    _uiSprite.MarkAsChanged();
                }
            }
        }
    }
}
