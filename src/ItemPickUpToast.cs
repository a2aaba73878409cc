/*
 * Queues the items the player picks up and shows them one at a time in the popup, each for
 * displayTime seconds of unscaled time. Update does all the work: while any hide request is held
 * it hides the popup, otherwise it counts down the item on show and then shows the next queued
 * item, or hides the popup when the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popup that names each item the player picks up, one after another. While anything holds
/// RequestHide, the popup is hidden and the items wait.
/// </summary>
public class ItemPickUpToast : Singleton<ItemPickUpToast>
{
    [SerializeField]
    private GameObject toastRoot;
    [SerializeField]
    private UILabel itemNameLabel;
    [SerializeField]
    private UISprite itemIcon;
    [SerializeField]
    private float displayTime = 2f;

    private readonly Queue<BaseItem> waiting = new Queue<BaseItem>();
    private readonly RequestCounter hideRequests = new RequestCounter();
    private float timeLeft;

    public IRequestable RequestHide { get { return hideRequests; } }

    private void Awake()
    {
        // Starts hidden with no time left, so the first Update with a queued item shows it at
        // once.
        ShowToast(null);
    }

    public void OnItemPickUp(BaseItem item)
    {
        if (item != null)
        {
            waiting.Enqueue(item);
        }
    }

    public void OnItemsPickUp(IEnumerable<BaseItemInstance> items)
    {
        foreach (BaseItemInstance item in items)
        {
            OnItemPickUp(item.BaseItem);
        }
    }

    private void Update()
    {
        if (hideRequests.HasRequests())
        {
            if (toastRoot != null)
            {
                toastRoot.SetActive(false);
            }
            // The countdown does not advance while hidden, so the item on show keeps the time it
            // had left.
            return;
        }
        if (timeLeft > 0f)
        {
            // Unscaled time keeps the toasts moving while the game's time scale is slowed or zero.
            timeLeft -= Time.unscaledDeltaTime;
            if (timeLeft > 0f)
            {
                return;
            }
        }
        // Reached on every frame after the countdown ends; with an empty queue the popup stays
        // hidden until the next pickup. With displayTime 2 and three items queued, each shows for
        // 2 seconds.
        ShowToast(waiting.Count > 0 ? waiting.Dequeue() : null);
    }

    private void ShowToast(BaseItem item)
    {
        if (toastRoot != null)
        {
            toastRoot.SetActive(item != null);
        }
        if (item != null)
        {
            if (itemNameLabel != null)
            {
                itemNameLabel.text = item.DisplayName;
            }
            if (itemIcon != null)
            {
                itemIcon.spriteName = item.AcquiredIcon;
            }
            timeLeft = displayTime;
        }
    }
}
