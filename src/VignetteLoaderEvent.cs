/*
 * Starts loading a named scene and, if a follow-up function is set, registers for load-finished
 * notices so that function runs once after that scene finishes loading.
 */
using System;
using UnityEngine;

public class VignetteLoaderEvent : DynamicEvent {
    [SerializeField]
    private string vignetteSceneName;
    [SerializeField]
    private DynamicEventFunctionSpecifier toCallOnLoadFinish;

    private bool registeredForEvent = false;

    private void OnDestroy() {
        if (registeredForEvent) {
            if (SceneMaster.Instance != null) {
                SceneMaster.Instance.RemoveSceneLoadFinishedCallback(CallChainEvent);
            }
            registeredForEvent = false;
        }
    }

    public override void StartEvent() {
        if (SceneMaster.Instance != null) {
            SceneMaster.Instance.RequestSceneLoad(vignetteSceneName);
            // The flag keeps repeated StartEvent calls from registering the callback twice while a
            // load is pending.
            if (!registeredForEvent && toCallOnLoadFinish != null && toCallOnLoadFinish.HasSetDynamicEvent()) {
                SceneMaster.Instance.RegisterSceneLoadFinishedCallback(CallChainEvent);
                registeredForEvent = true;
            }
        }
    }

    private void CallChainEvent(string sceneName) {
        // Notices arrive for every scene load; other scene names are ignored and the callback
        // stays registered.
        if (string.Equals(sceneName, vignetteSceneName)) {
            SceneMaster.Instance.RemoveSceneLoadFinishedCallback(CallChainEvent);
            registeredForEvent = false;
            toCallOnLoadFinish.CallSpecifiedFunction();
        }
    }
}
