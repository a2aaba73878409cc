/*
 * Runs a guided unlock of input fields, with search and leaving the search screen blocked at the
 * start. Entering the screen unlocks the first listed field once the narrator finishes. Each
 * scanned field plays the next intro line and, after it, unlocks the next listed field. When the
 * list is used up, the next step allows search instead.
 */
using UnityEngine;

namespace MireillePathUI {
    public class MireillePathUIMirandaController : MonoBehaviour {

        [SerializeField]
        Manager _manager;

        [SerializeField]
        MireillePathUIAudioPlayer _dialogPlayer;

        [SerializeField]
        [Tooltip("Indices in Manager's input fields array.")]
        int[] _indicesToUnlock;

        int _currentIndex;

        void Awake() {
            if (GlobalSingletonWrapper<ProgressionMgr>.Instance == null) {
                GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
            }
        }

        void Start() {
            if (_manager != null) {
                _manager.OnEnterSearchScreen += HandleOnEnterSearchScreen;
                _manager.OnPlayerScannedField += HandleOnPlayerScannedField;
                _manager.AllowSearch = false;
                _manager.AllowExitSearchScreen = false;
            }
        }

        void OnDestroy() {
            if (_manager != null) {
                _manager.OnEnterSearchScreen -= HandleOnEnterSearchScreen;
                _manager.OnPlayerScannedField -= HandleOnPlayerScannedField;
            }
        }

        private void HandleOnEnterSearchScreen() {
            _dialogPlayer.CallWhenDoneTalking(AdvanceProgression);
        }

        private void HandleOnPlayerScannedField() {
            TalkAndAdvanceProgression();
        }

        private void TalkAndAdvanceProgression() {
            string cueSuffix = GetCurrentDialogCueSuffix();
            _dialogPlayer.PlayDialog(cueSuffix);
            _dialogPlayer.CallWhenDoneTalking(AdvanceProgression);
        }

        private void AdvanceProgression() {
            // With two listed indices, entering unlocks the first, the first scan unlocks the
            // second, and the second scan allows search.
            if (_currentIndex < _indicesToUnlock.Length) {
                _manager.SetInputFieldScanState(_indicesToUnlock[_currentIndex], true, true);
                _currentIndex++;
            }  else {
                _manager.AllowSearch = true;
            }
        }

        string GetCurrentDialogCueSuffix() {
            // An index of 0 gives "_Intro", and an index of 2 gives "_Intro03", because the count
            // is shifted up by one and padded to two digits.
            return Dialog.CueSuffix.ENTER_FIRST + (_currentIndex == 0 ? string.Empty : (_currentIndex + 1).ToString("D2"));
        }

    }

}
