/*
 * Toasts wait in a queue. The one on screen counts down its DisplayTime in unscaled time, so a
 * paused time scale doesn't stall it. When it runs out, the next toast takes its place, or the
 * label hides.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows toast messages one after another on its label, each for its own time.
/// </summary>
public class UIMenuManager : MonoBehaviour
{
    private static UIMenuManager instance = null;

    [SerializeField]
    private UILabel toastLabel = null;

    private readonly Queue<UIToastMessage> toastQueue = new Queue<UIToastMessage>();
    private UIToastMessage currentToast;
    private float timeLeft;

    public static UIMenuManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // The latest Awake takes Instance; only that object's destroy clears it.
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void LaunchToastMessage(UIToastMessage toast)
    {
        toastQueue.Enqueue(toast);
        // Only an idle manager shows the new toast at once; otherwise it waits its turn.
        if (currentToast == null)
        {
            ShowNextToast();
        }
    }

    void Update()
    {
        if (currentToast == null)
        {
            return;
        }

        timeLeft -= Time.unscaledDeltaTime;
        if (timeLeft <= 0f)
        {
            ShowNextToast();
        }
    }

    private void ShowNextToast()
    {
        // With an empty queue, currentToast becomes null, which stops Update's countdown and hides
        // the label.
        currentToast = toastQueue.Count > 0 ? toastQueue.Dequeue() : null;
        timeLeft = currentToast != null ? currentToast.DisplayTime : 0f;
        if (toastLabel != null)
        {
            toastLabel.text = currentToast != null ? currentToast.Message : string.Empty;
            toastLabel.gameObject.SetActive(currentToast != null);
        }
    }
}
