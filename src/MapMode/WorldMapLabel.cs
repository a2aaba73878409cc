/*
 * Shows a map name as an NGUI text label on the UI that tracks this object's world position. Init
 * resolves the text once and builds the label parked inactive under the WorldMapManager. The text
 * comes from a GUID component through WorldMapManager, or else from the serialized label. Render
 * toggles this GameObject, and the enable and disable callbacks show the label only if one of its
 * associated cells is discovered. While shown, LateUpdate repositions it every frame.
 */
using UnityEngine;

namespace MapMode
{
    public class WorldMapLabel : MonoBehaviour
    {
        [SerializeField] private WorldMapCell[] _associatedCells;
        [SerializeField] private string _temporaryLabel;

        private string _labelName;

        private Transform _cachedTransform;
        private UILabel   _uiLabel;
        private bool      _rendering;
        private bool      _discovered;

        public string TemporaryLabel {
            get { return _temporaryLabel; }
        }

        void Awake()
        {
            _cachedTransform = transform;
        }

        public void Init()
        {
            LoadName();

            CreateUILabel();
        }

        private void LoadName()
        {
            // Resolves only once; a name already loaded is kept.
            if(string.IsNullOrEmpty(_labelName)) {
                var guid = GetComponent<GUID>();
                if(guid != null) {
                    // The GUID's int array is the key passed to WorldMapManager.GetLabelName.
                    _labelName = WorldMapManager.Instance.GetLabelName(guid.GuidAsIntArray);
                } else {
                    _labelName = _temporaryLabel;
                }

                // just in case
                if (string.IsNullOrEmpty(_labelName)) {
                    _labelName = "error";
                }
            }
        }

        private void CreateUILabel()
        {
            // Built once under the UINetworkBar object, then parked inactive under the proxy
            // parent until shown.
            if(_uiLabel == null) {
                _uiLabel = NGUITools.AddWidget<UILabel>(UINetworkBar.Instance.gameObject);
                _uiLabel.name = "MapLabel_" + this.name;
                _uiLabel.trueTypeFont = WorldMapManager.Instance.DynamicLabelFont;
                _uiLabel.fontStyle = FontStyle.Normal;
                _uiLabel.fontSize = 32;
                _uiLabel.MakePixelPerfect();
                _uiLabel.color = Color.white;
                _uiLabel.text = _labelName;
                // ResizeFreely lets the label grow to fit the name at size 32.
                _uiLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
                _uiLabel.cachedGameObject.SetActive(false);
                _uiLabel.cachedTransform.parent = GetLabelProxyParent();
            }
        }

        private Transform GetLabelProxyParent() {
            return WorldMapManager.Instance != null ? WorldMapManager.Instance.transform : null;
        }

        void OnDestroy()
        {
            if(_uiLabel != null) {
                // The label sits under another parent, so it has to be destroyed explicitly.
                UnityEngine.GameObject.Destroy (_uiLabel.gameObject);
            }
            _uiLabel = null;
        }

        /// <summary>
        /// Activating or deactivating this GameObject fires OnEnable or OnDisable, which decide
        /// whether the label shows.
        /// </summary>
        public void Render(bool show)
        {
            // show according to underlying object activity

            gameObject.SetActive(show);
        }

        // managed

        void OnEnable()
        {
            UpdateLabelRendering();
        }

        void OnDisable()
        {
            UpdateLabelRendering();
        }

        void UpdateLabelRendering() {
                
            // Discovery is rechecked on each enable, so the label appears only if an associated
            // cell is discovered at that moment.
            if(gameObject.activeInHierarchy) {
                UpdateProgression();
                _rendering = _discovered;
            } else {
                _rendering = false;
            }

            if (_uiLabel != null) {

                if(_rendering) {
                    _uiLabel.cachedTransform.parent = UINetworkBar.Instance.uiPanel.cachedTransform;
                    _uiLabel.cachedGameObject.SetActive(true);
                    AutoPositionInViewport();
                } else {
                    _uiLabel.cachedTransform.parent = GetLabelProxyParent();
                    _uiLabel.cachedGameObject.SetActive(false);
                }
            }
        }

        void UpdateProgression()
        {
            // The loop stops at the first discovered cell and skips null cells; an empty array
            // leaves the label undiscovered.
            bool anyDiscovered = false;
            // allow all cells to update
            for (int i = 0; i < _associatedCells.Length; i++) {
                WorldMapCell cell = _associatedCells[i];
                if(cell != null && cell.Discovered) {
                    anyDiscovered = true;
                    break;
                }
            }

            _discovered = anyDiscovered;
        }

        void LateUpdate()
        {
            if (_rendering && _uiLabel != null) {
                AutoPositionInViewport();
            }
        }

        void AutoPositionInViewport()
        {
            // do not position when cameras aren't set (some menus such as the options menu or settings, or workshop are not set
            // in this case just don't do anything, because this object won't be active
            if(Camera.main != null && UINetworkBar.Instance != null && UINetworkBar.Instance.uiCamera != null) {

                // Projected through Camera.main with no clamping, so the label follows the point
                // even when it lies outside the view.
                Vector3 view = Camera.main.WorldToViewportPoint(_cachedTransform.position);
                Vector3 screenRelative = UINetworkBar.Instance.uiCamera.ViewportToWorldPoint(view);

                // Depth is fixed at 1 in front of the UI camera.
                screenRelative.z = 1f;
                _uiLabel.cachedTransform.position = screenRelative;
            }
        }
    }
}
