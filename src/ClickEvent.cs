/*
 * Click runs whichever of a progression modifier, a dynamic event and the OnClick delegate are
 * set, in that order, and reports whether any of them ran. The object's collider gates clicking:
 * CanClick reports whether it is enabled, Activate and Deactivate switch it, and Awake turns it
 * off unless autoDisableCollider is cleared.
 */
using UnityEngine;

public class ClickEvent : MonoBehaviour {
    public delegate void OnClickCallback();
    public OnClickCallback OnClick;
    [SerializeField]
    private ProgressionModifier progressionModifier;
    [SerializeField]
    private DynamicEventFunctionSpecifier dynamicEvent;

    private Collider col;

    [SerializeField]
    private bool autoDisableCollider = true;

    public bool CanClick() {
        // The collider is looked up once and cached; an object with no collider is never
        // clickable.
        if (col == null) {
            col = GetComponent<Collider>();
        }

        if (col != null) {
            return col.enabled;
        } else {
            return false;
        }
    }

    private void Awake() {
        if (autoDisableCollider) {
            this.Deactivate();
        }
    }

    public void Activate() {
        Collider coll = GetComponent<Collider>();

        if (coll != null) {
            coll.enabled = true;
        }
    }

    public void Deactivate() {
        Collider coll = GetComponent<Collider>();

        if (coll != null) {
            coll.enabled = false;
        }
    }

    public bool Click() {
        bool result = false;
        if (progressionModifier != null) {
            progressionModifier.Modify();
            result = true;
        }

        // A dynamic event only runs, and only counts, when it has a function set.
        if (dynamicEvent != null && dynamicEvent.HasSetDynamicEvent()) {
            dynamicEvent.CallSpecifiedFunction();
            result = true;
        }

        if (OnClick != null) {
            OnClick();
            result = true;
        }

        return result;
    }
}
