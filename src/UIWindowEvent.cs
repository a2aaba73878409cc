/*
 * Launches a subwindow from the network bar's item-and-event launcher with a texture, cue name and
 * cue sheet. The launch is skipped while isWindowDisplaying is set, and OnWindowClose clears that
 * flag.
 */
using UnityEngine;

public class UIWindowEvent : DynamicEvent {
    [SerializeField]
    private string cueName;

    [SerializeField]
    private string cueSheet;

    [SerializeField]
    private string texturePath;

    private bool isWindowDisplaying;

    private void Awake() {
        isWindowDisplaying = false;
    }

    public override void StartEvent() {
        if( isWindowDisplaying == false && UINetworkBar.Instance != null ) {
            UISubwindowLauncher subwindowLauncher = UINetworkBar.Instance.ItemAndEventSubwindowLauncher;

            if(subwindowLauncher != null) {
                subwindowLauncher.LaunchSubwindow( texturePath, cueName, cueSheet, OnWindowClose );
            }
        }
    }

    /// <summary>
    /// Stopping does not close a window that is already open.
    /// </summary>
    public override void StopEvent() {
    }

    private void OnWindowClose() {
        isWindowDisplaying = false;
    }
}
