using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Something a FuseBox switches on and off, such as a light with its detector. Each toggle plays
/// the switching animation and reports when it has finished.
/// </summary>
public class FuseBoxLinkedObject : MonoBehaviour {
    public enum ObjectType {
        LIGHT,
        OTHER
    }

    public ObjectType objectType;

    [SerializeField]
    private bool startActive = true;
    [Tooltip("Set active while this object is on, inactive while it is off.")]
    [SerializeField]
    private GameObject[] switchedObjects;
    [SerializeField]
    private RepubliqueTrigger playerDetectTrigger;
    [SerializeField]
    private Animation switchAnimation;
    [SerializeField]
    private string switchOnClip;
    [SerializeField]
    private string switchOffClip;
    [SerializeField]
    private string audioCueSheet;
    [SerializeField]
    private string switchOnAudioCue;
    [SerializeField]
    private string switchOffAudioCue;

    private bool active;

    /// <summary>
    /// Raised with the new state once a toggle's animation has finished, never during the toggle.
    /// </summary>
    public event Action<bool> OnAnimationFinished;

    public RepubliqueTrigger PlayerDetectTrigger {
        get { return playerDetectTrigger; }
    }

    private void Awake() {
        active = startActive;
        ApplyState();
    }

    public bool IsCurrentlyActive() {
        return active;
    }

    public void Toggle() {
        Toggle(true);
    }

    public void Toggle(bool playSoundEffects) {
        active = !active;
        ApplyState();

        if (playSoundEffects) {
            AudioCuePlayer.PlayAudioCue(audioCueSheet, active ? switchOnAudioCue : switchOffAudioCue, transform.position);
        }

        string clip = active ? switchOnClip : switchOffClip;
        if (switchAnimation != null && !string.IsNullOrEmpty(clip)) {
            switchAnimation.Play(clip);
        }

        if (isActiveAndEnabled) {
            StartCoroutine(WaitForAnimation(active));
        }
    }

    private void ApplyState() {
        if (switchedObjects != null) {
            for (int i = 0; i < switchedObjects.Length; i++) {
                if (switchedObjects[i] != null) {
                    switchedObjects[i].SetActive(active);
                }
            }
        }
        // The detector only trips while the object is on.
        if (playerDetectTrigger != null) {
            playerDetectTrigger.gameObject.SetActive(active);
        }
    }

    private IEnumerator WaitForAnimation(bool toggledTo) {
        yield return null;
        while (switchAnimation != null && switchAnimation.isPlaying) {
            yield return null;
        }
        if (OnAnimationFinished != null) {
            OnAnimationFinished(toggledTo);
        }
    }
}
