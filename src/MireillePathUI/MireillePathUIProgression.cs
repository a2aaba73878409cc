/*
 * Unlocks manager input fields whose progression events have fired. On wake it records whether
 * this is the first login and marks the login event, so later visits count as returning. It then
 * grants the satisfied fields without fading. After that it listens for further events and
 * regrants with a fade each time one fires, setting already unlocked fields again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MireillePathUI {
    public class MireillePathUIProgression : MonoBehaviour {

        [SerializeField]
        Manager _manager;

        [SerializeField]
        List<ScanRequirements> _scanRequirements;

        [SerializeField]
        string _firstLoginEventID;

        void Awake() {
            if (GlobalSingletonWrapper<ProgressionMgr>.Instance == null) {
                GlobalSingletonWrapper<ProgressionMgr>.CreateInstance();
            }
            // The flag is read before the event is set, so only the first visit sees true.
            bool isFirstLogin = !GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(_firstLoginEventID);
            if (isFirstLogin) {
                GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(_firstLoginEventID);
            }
            if (_manager != null) {
                _manager.IsFirstLogin = isFirstLogin;
            }
            GrantDataForSatisfiedRequirements(false);
            GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied += HandleOnEventIDSet;
        }

        void OnDestroy() {
            if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null) {
                GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied -= HandleOnEventIDSet;
            }
        }

        void GrantDataForSatisfiedRequirements(bool fade) {
            if (_manager != null && _scanRequirements != null) {
                for (int i = 0; i < _scanRequirements.Count; i++) {
                    _scanRequirements[i].GrantDataIfSatisfied(_manager, fade);
                }
            }
        }

        void HandleOnEventIDSet(string eventID) {
            // The event id is ignored; every requirement is rechecked.
            GrantDataForSatisfiedRequirements(true);
        }

        [System.Serializable]
        private class ScanRequirements {

            [SerializeField]
            int _index;

            [SerializeField]
            string _eventID;

            /// <summary>
            /// Only ever sets field _index to scanned when its event has fired; nothing here locks
            /// a field again.
            /// </summary>
            public void GrantDataIfSatisfied(Manager manager, bool fade) {
                if (GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(_eventID)) {
                    manager.SetInputFieldScanState(_index, true, fade);
                }
            }
        }

    }

}
