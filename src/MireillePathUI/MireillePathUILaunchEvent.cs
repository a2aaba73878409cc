/*
 * Opens the path interface through the assigned launcher when the event starts; without a launcher
 * it does nothing.
 */
using UnityEngine;

namespace MireillePathUI {
    public class MireillePathUILaunchEvent : DynamicEvent {

        [SerializeField]
        MireillePathUILauncher _launcher;

        public override void StartEvent() {
            if (_launcher != null) {
                _launcher.LaunchUI();
            }
        }

    }

}
