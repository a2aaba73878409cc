using System;
using UnityEngine;

/// <summary>
/// Starts the level's video call, one at a time, and ends it; it tells when a call ends.
/// </summary>
public class VideoCallManager : MonoBehaviour
{
    private static VideoCallManager instance = null;

    public event Action OnEnd;

    [SerializeField]
    private VideoCall videoCallPrefab = null;
    [SerializeField]
    private Transform callPosition = null;

    private VideoCall currentCall;
    private Light callLight;

    public static VideoCallManager Instance
    {
        get { return instance; }
    }

    public static bool CallActive
    {
        get { return instance != null && instance.currentCall != null; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// False when a call is already on or there is none to make.
    /// </summary>
    public bool TryLaunchVideoCall()
    {
        if (currentCall != null || videoCallPrefab == null)
        {
            return false;
        }

        Transform at = callPosition != null ? callPosition : transform;
        currentCall = (VideoCall)Instantiate(videoCallPrefab, at.position, at.rotation);
        currentCall.OnEndCallback += HandleCallEnded;
        return true;
    }

    /// <summary>
    /// Ends the call; one not set up yet is dropped, and with none launched the end is told at once.
    /// </summary>
    public void EndCall()
    {
        if (currentCall != null && currentCall.End())
        {
            return;
        }

        if (currentCall != null)
        {
            Destroy(currentCall.gameObject);
        }
        HandleCallEnded();
    }

    /// <summary>
    /// The light that lights the caller from the phone, made the first time it is asked for.
    /// </summary>
    public Light GetOrCreateLight()
    {
        if (callLight == null)
        {
            callLight = new GameObject("VideoCallLight").AddComponent<Light>();
            callLight.gameObject.SetActive(false);
        }
        return callLight;
    }

    private void HandleCallEnded()
    {
        currentCall = null;
        if (OnEnd != null)
        {
            OnEnd();
        }
    }
}
