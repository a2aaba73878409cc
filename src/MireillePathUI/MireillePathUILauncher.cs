/*
 * Spawns the path interface from a resources prefab, puts the game into a menu state while it is
 * open, and tears it down when its manager reports exit. The exit result decides which pair of
 * events is started and stopped, so a finished or abandoned visit can chain into other events. A
 * static flag shared by all launchers stops a second interface from spawning while one is open.
 */
using UnityEngine;

namespace MireillePathUI {
    public class MireillePathUILauncher : MonoBehaviour {

        [SerializeField]
        string _prefabPath;

        [SerializeField]
        DynamicEvent _activateEventOnComplete;

        [SerializeField]
        DynamicEvent _deactivateEventOnComplete;

        [SerializeField]
        DynamicEvent _activateEventOnExitIncomplete;

        [SerializeField]
        DynamicEvent _deactivateEventOnExitIncomplete;

        GameObject _uiInstance;
        Manager _manager;

        /// <summary>
        /// There could be multiple MireillePathUILaunchers associated with an instance of the MireillePathUI
        /// when the UI exit/enter process is chained using Events that trigger/bypass the UI. 
        /// This static reference ensures that only one UI is instantiated.
        /// </summary>
        static bool _spawnedUI = false;

        /// <summary>
        /// Does nothing while any launcher's interface is open, when no path is set, when the
        /// prefab fails to load, or when the prefab has no Manager. In the last case the new copy
        /// is destroyed again.
        /// </summary>
        public void LaunchUI() {
            if (!_spawnedUI && !string.IsNullOrEmpty(_prefabPath)) {
                GameObject prefab = Resources.Load(_prefabPath) as GameObject;
                if (prefab != null) {
                    _uiInstance = (GameObject)Instantiate(prefab);
                    _manager = _uiInstance.GetComponentInChildren<Manager>();
                    // Check to see if instance has necessary Manager component.
                    if (_manager != null) {
                        // Set only after a Manager is found, so a broken prefab doesn't block
                        // later launches.
                        _spawnedUI = true;
                        InitUI();
                        SetGameStateForUI();
                        _manager.OnExit += HandleExitUI;                        
                        // The Canvas is looked up on the Manager's own object, not on the prefab
                        // root.
                        Canvas canvas = _manager.GetComponent<Canvas>();
                        if (canvas != null) {
                            // Explicitly render with the UI camera.
                            canvas.worldCamera = UINetworkBar.Instance.uiCamera;
                        }
                    } else {
                        Destroy(_uiInstance);
                        _uiInstance = null;
                    }
                }
            }
        }

        void InitUI() {
        }

        /// <summary>
        /// Switches control to menu, hides the network bar and turns off the UI colour correction
        /// while the interface is shown.
        /// </summary>
        void SetGameStateForUI() {
            if (NetworkMode.Instance != null) {
                NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Menu);
                NetworkMode.Instance.Transition(NetworkMode.State.MENU);
            }

            if (UINetworkBar.Instance != null) {
                UINetworkBar.Instance.SetNetworkBarPanelActive(false);
            }

            if (GlobalSingletonWrapper<ImageCorrectionManager>.Instance != null &&
                    GlobalSingletonWrapper<ImageCorrectionManager>.Instance.UIColorSpaceCorrector != null) {
                GlobalSingletonWrapper<ImageCorrectionManager>.Instance.UIColorSpaceCorrector.SetEnableState(false);
            }
        }

        void RestoreGameState() {
            // Control returns to network only if it is still in menu mode, so a state changed by
            // something else in the meantime is kept. The bar reappears only in that case.
            if (NetworkMode.Instance != null && NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Menu) {
                NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
                if (UINetworkBar.Instance != null) {
                    UINetworkBar.Instance.SetNetworkBarPanelActive(true);
                }
            }

            if (GlobalSingletonWrapper<ImageCorrectionManager>.Instance != null &&
                    GlobalSingletonWrapper<ImageCorrectionManager>.Instance.UIColorSpaceCorrector != null) {
                GlobalSingletonWrapper<ImageCorrectionManager>.Instance.UIColorSpaceCorrector.SetEnableState(true);
            }
        }

        /// <summary>
        /// Unsubscribes first, so a repeated OnExit is ignored. The instance is released and the
        /// spawn flag cleared before the events fire, so an event chained to a launch opens the UI
        /// again.
        /// </summary>
        void HandleExitUI(bool completed) {
            _manager.OnExit -= HandleExitUI;
            RestoreGameState();
            Destroy(_uiInstance);
            _uiInstance = null;
            _manager = null;
            _spawnedUI = false;
            if (completed) {
                ActivateCompleteEvents();
            } else {
                ActivateExitIncompleteEvents();
            }
        }

        /// <summary>
        /// Starts one event and stops another, each optional, so a finished visit can both enable
        /// and disable follow-up events.
        /// </summary>
        void ActivateCompleteEvents() {
            if (_activateEventOnComplete != null) {
                _activateEventOnComplete.StartEvent();
            }
            if (_deactivateEventOnComplete != null) {
                _deactivateEventOnComplete.StopEvent();
            }
        }

        void ActivateExitIncompleteEvents() {
            if (_activateEventOnExitIncomplete != null) {
                _activateEventOnExitIncomplete.StartEvent();
            }
            if (_deactivateEventOnExitIncomplete != null) {
                _deactivateEventOnExitIncomplete.StopEvent();
            }
        }

    }

}
