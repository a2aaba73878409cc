/*
 * Marks one selectable spot on the Phase 3 globe. Show grows its server model out of the surface.
 * A click or a gamepad Confirm then focuses the camera and, after a delay, spawns a
 * LocationUIAnimation panel fed with this spot's orb data. UIManager.isWorkingUI is the shared
 * gate: each entry point returns while it is false and sets it false before starting. It returns
 * to true only when the focus callback ends or CloseUI destroys the panel, and the panel calls
 * CloseUI to tear itself down and send the camera back.
 */
using UnityEngine;
using System.Collections;

namespace TorbeRen
{

    /// <summary>
    /// Location on globe. These live on Phase 3 as locations on the globe. Each represents a location in the world
    /// for which the astronaut photographed a location on Earth.
    /// </summary>
    public class LocationOnGlobe : MonoBehaviour
    {
        [SerializeField] private LocationUIAnimation _uiPrefab;
        [SerializeField] private HaystackSettingsOrbData _orbData;

        [SerializeField] private Transform _serverTransform;
        [SerializeField] private Transform _serverViewpoint;
        [SerializeField] private float _serverScaleTime = 2;

        /// <summary>
        /// Panel currently open for this location; null when none is open, which makes CloseUI do
        /// nothing.
        /// </summary>
        LocationUIAnimation _ui;

        //Rewired
        private Rewired.Player input;

        public HaystackSettingsOrbData OrbData { get { return _orbData; } }

        void Start()
        {
            input = RewiredWrapper.Hope;
        }
        void Update()
        {
            if (InGameOptions.Instance.GamepadMode && input != null)
            {
                // Confirm acts only on the spot belonging to the current satellite, and only while
                // the camera is focused in Phase 3, so just that one location responds.
                if (Singleton<CameraController>.Instance.IsFocusedPhase3 &&
                   Phase3Manager.Instance.CurrentSatellite() != null &&
                    this == Phase3Manager.Instance.CurrentSatellite().Location)
                {
                    if (input.GetButtonDown("Confirm"))
                    {
                        OnClickGamepad();
                    }
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // The inspector-set scale is the end value. With y flattened to 0, the model springs
            // up from the globe over _serverScaleTime seconds, 2 by default.
            Vector3 finalScale = _serverTransform.localScale;
            Vector3 scale = finalScale;
            scale.y = 0;
            _serverTransform.localScale = scale;
            iTween.ScaleTo(_serverTransform.gameObject, iTween.Hash(
                    "scale", finalScale,
                    "time", _serverScaleTime,
                    "easetype", iTween.EaseType.spring)
                );
        }


        /// <summary>
        /// Hide.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes the UI and returns control to the globe.
        /// </summary>
        public void CloseUI()
        {
            if (_ui != null)
            {
                Destroy(_ui.gameObject);
                _ui = null;
                // Reopens the gate that was closed when the panel opened, so the globe accepts
                // input again.
                UIManager.isWorkingUI = true;

                //Return from viewpoint.
                Singleton<CameraController>.Instance.ReturnToDefaultState(Singleton<CameraController>.Instance.Phase3_FocusTime, true);
            }
        }

        public bool Available { get { return _orbData.PickedForLastPhase; } }

        /// <summary>
        /// Falls back to this object's own transform when no viewpoint is assigned.
        /// </summary>
        Transform GetServerViewpoint() { return (_serverViewpoint != null) ? _serverViewpoint : transform; }
        public void GetFocus(bool showUIOnFocus = false)
        {
            if (!UIManager.isWorkingUI) return;
            UIManager.isWorkingUI = false;

            Singleton<CameraController>.Instance.FocusOnLocation(GetServerViewpoint(), Singleton<CameraController>.Instance.Phase3_FocusTime, focusLook: true, atEnd: () =>
            {
                // The gate must be reopened before OnClickGamepad runs, since that method returns
                // at once while the gate is false.
                UIManager.isWorkingUI = true;
                Singleton<CameraController>.Instance.SetFocus(isFocused: true);
                Singleton<CameraController>.Instance.ClearOnFinishCallback();

                if (showUIOnFocus)
                    OnClickGamepad();
            });
        }

        /// <summary>
        /// Raises the click event.
        /// </summary>
        public void OnClickGamepad()
        {
            if (!UIManager.isWorkingUI) return;
            UIManager.isWorkingUI = false;
            // The camera is not moved here, so the panel waits a fixed 1 second instead of the
            // focus time.
            float duration = 1;
            StartCoroutine(OnOpenUICoroutine(duration));
        }


        /// <summary>
        /// Raises the click event.
        /// </summary>
        public void OnClick()
        {
            if (!UIManager.isWorkingUI) return;
            UIManager.isWorkingUI = false;

            // The same time is used for the camera flight and the panel delay, so the panel
            // appears as the camera arrives.
            float duration = Singleton<CameraController>.Instance.Phase3_FocusTime;
            Singleton<CameraController>.Instance.FocusOnLocation(GetServerViewpoint(), duration, focusLook: true, atEnd: null);


            StartCoroutine(OnOpenUICoroutine(duration));
        }

        private IEnumerator OnOpenUICoroutine(float duration)
        {
            AudioCuePlayer.PlayAudioCue("UI_Haystack", "AMB_Flyby", transform.position);
            yield return new WaitForSeconds(duration);
            // The prefab is cloned only after the wait; the gate stays closed until CloseUI.
            _ui = LocationUIAnimation.Instantiate(_uiPrefab, this, _orbData);
        }
    }
}
