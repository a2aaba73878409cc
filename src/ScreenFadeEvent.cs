/*
 * Triggers a ScreenFade and, if a follow-up function is set, subscribes to ScreenColorFade's
 * fade-complete event to call it once. registeredForEvent tracks the subscription so the handler
 * is added at most once and removed after firing or on destroy.
 */
using System;
using UnityEngine;

public class ScreenFadeEvent : DynamicEvent {
    [SerializeField]
    private ScreenFade screenFade;

    [SerializeField]
    private DynamicEventFunctionSpecifier toCallOnFadeComplete;

    bool registeredForEvent;

    private void OnDestroy() {
        if (registeredForEvent == true) {
            // The flag is cleared even when the singleton is missing.
            if (GlobalSingletonWrapper<ScreenColorFade>.Instance != null) {
                GlobalSingletonWrapper<ScreenColorFade>.Instance.OnFadeComplete -= CallChainEvent;
            }

            registeredForEvent = false;
        }
    }

    public override void StartEvent() {
        if (toCallOnFadeComplete != null) {
            if (toCallOnFadeComplete.HasSetDynamicEvent() && registeredForEvent == false) {
                GlobalSingletonWrapper<ScreenColorFade>.Instance.OnFadeComplete += CallChainEvent;
                registeredForEvent = true;
            }
        }

        screenFade.TriggerFade();
    }

    public override void StopEvent() {
        throw new NotSupportedException("Stop event is not supported for ScreenFadeEvent");
    }

    void CallChainEvent() {
        // Unsubscribing first makes the follow-up a one-shot: the next fade-complete does not call
        // it again unless StartEvent runs again.
        GlobalSingletonWrapper<ScreenColorFade>.Instance.OnFadeComplete -= CallChainEvent;
        registeredForEvent = false;
        toCallOnFadeComplete.CallSpecifiedFunction();
    }
}
