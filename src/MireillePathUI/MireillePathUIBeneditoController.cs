/*
 * Scripts the first login on the search screen: while the manager reports a first login, searching
 * and leaving the search screen start out blocked. Scanning a field allows search, and entering
 * the screen marks a progression event once the narrator finishes. The first search result,
 * successful or not, allows exit after speech ends.
 */
using UnityEngine;

namespace MireillePathUI {
    public class MireillePathUIBeneditoController : MonoBehaviour {

        [SerializeField]
        Manager _manager;

        [SerializeField]
        MireillePathUIAudioPlayer _dialogPlayer;

        [SerializeField]
        string _eventIDToGrantOnEnterSearch;

        bool _hasReceivedSearchEvent;

        /// <summary>
        /// Makes sure the progression singleton exists before the enter-screen callback uses it.
        /// </summary>
        void Awake() {
            if (GlobalSingletonWrapper<ProgressionMgr>.Instance == null) {
                GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
            }
        }

        void Start() {
            if (_manager != null && _manager.IsFirstLogin) {
                _manager.OnEnterSearchScreen += HandleOnEnterSearchScreen;
                _manager.OnClickedSearch += HandleOnClickedSearch;
                _manager.OnPlayerScannedField += HandleOnPlayerScannedField;
                _manager.AllowSearch = false;
                _manager.AllowExitSearchScreen = false;
            }
        }

        void OnDestroy() {
            if (_manager != null && _manager.IsFirstLogin) {
                _manager.OnEnterSearchScreen -= HandleOnEnterSearchScreen;
                _manager.OnClickedSearch -= HandleOnClickedSearch;
                _manager.OnPlayerScannedField -= HandleOnPlayerScannedField;
            }
        }

        private void HandleOnEnterSearchScreen() {
            _dialogPlayer.CallWhenDoneTalking(() => GlobalSingletonWrapper<ProgressionMgr>.Instance.
                    SetEventIDToTriggered(_eventIDToGrantOnEnterSearch));
        }

        private void HandleOnPlayerScannedField() {
            _manager.AllowSearch = true;
        }

        private void HandleOnClickedSearch(bool success) {
            // Only the first search result counts; later results are ignored.
            if (!_hasReceivedSearchEvent) {
                _dialogPlayer.CallWhenDoneTalking(() => { _manager.AllowExitSearchScreen = true; });
                _hasReceivedSearchEvent = true;
            }
        }

    }

}
