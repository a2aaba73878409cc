using UnityEngine;

public class ScriptEnableDisableEvent : DynamicEvent {
    [SerializeField]
    private Behaviour[] scripts;

    [SerializeField]
    private Collider[] colliders;

    /// <summary>
    /// Clears the references on destroy; the arrays themselves remain.
    /// </summary>
    private void OnDestroy() {
        if (scripts != null) {
            // Unity seems to hang on to a collection or something if we don't clean up
            for (int i = 0; i < scripts.Length; ++i) {
                scripts[i] = null;
            }
        }

        if (colliders != null) {
            // Unity seems to hang on to a collection or something if we don't clean up
            for (int i = 0; i < colliders.Length; ++i) {
                colliders[i] = null;
            }
        }
    }

    /// <summary>
    /// StartEvent enables and StopEvent disables every entry, whatever state each had before.
    /// </summary>
    public override void StartEvent() {
        SetEnableStatusOfScripts(enable: true);
    }

    public override void StopEvent() {
        SetEnableStatusOfScripts(enable: false);
    }

    /// <summary>
    /// Behaviours and colliders are switched together; null slots are skipped. A disabled Collider
    /// no longer takes part in physics contacts or triggers.
    /// </summary>
    private void SetEnableStatusOfScripts(bool enable) {
        if (scripts != null) {
            for (int i = 0; i < scripts.Length; ++i) {
                if (scripts[i] != null) {
                    scripts[i].enabled = enable;
                }
            }
        }

        if (colliders != null) {
            for (int i = 0; i < colliders.Length; ++i) {
                if (colliders[i] != null) {
                    colliders[i].enabled = enable;
                }
            }
        }
    }
}
