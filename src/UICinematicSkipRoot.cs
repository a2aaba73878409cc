using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skip button of cinematics. The latest sequence subscribed is the one skipped: the button
/// shows while it can be shown and, for a sequence whose button times out, only for a while after
/// appearing or after any input. A click skips when the sequence allows it.
/// </summary>
public class UICinematicSkipRoot : MonoBehaviour
{
    private static UICinematicSkipRoot instance = null;

    [SerializeField]
    private UIGenericClickButton skipButton = null;
    [SerializeField]
    private float displayTime = 3f;

    private readonly List<ISkipButtonClient> clients = new List<ISkipButtonClient>();
    private float timeLeft;

    public static UICinematicSkipRoot Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        if (skipButton != null)
        {
            skipButton.clickedEvent += HandleSkipClicked;
        }
    }

    void OnDestroy()
    {
        if (skipButton != null)
        {
            skipButton.clickedEvent -= HandleSkipClicked;
        }
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Subscribe(ISkipButtonClient client)
    {
        if (client != null && !clients.Contains(client))
        {
            clients.Add(client);
            timeLeft = displayTime;
        }
    }

    public void Unsubscribe(ISkipButtonClient client)
    {
        clients.Remove(client);
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            timeLeft = displayTime;
        }
        timeLeft -= Time.unscaledDeltaTime;

        ISkipButtonClient client = CurrentClient();
        bool show = client != null && client.CanDisplay() && (!client.SkipButtonTimesOut() || timeLeft > 0f);
        if (skipButton != null && skipButton.gameObject.activeSelf != show)
        {
            skipButton.gameObject.SetActive(show);
        }
    }

    private ISkipButtonClient CurrentClient()
    {
        return clients.Count > 0 ? clients[clients.Count - 1] : null;
    }

    private void HandleSkipClicked()
    {
        ISkipButtonClient client = CurrentClient();
        if (client != null && client.CanSkip())
        {
            client.PerformSkip();
        }
    }
}
