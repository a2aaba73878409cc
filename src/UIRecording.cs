using System;
using UnityEngine;

/// <summary>
/// The recording overlay (the camera UI with its time stamp). The latest one is the instance; its
/// UI camera is told to those that render through it.
/// </summary>
public class UIRecording : MonoBehaviour
{
    private static UIRecording instance = null;

    public static event Action<UIRecording> OnNewInstanceSet;

    [SerializeField]
    private Camera uiCamera = null;
    [SerializeField]
    private UITimeStampUpdater timeStampUpdater = null;

    public static UIRecording Instance
    {
        get { return instance; }
    }

    public Camera Camera
    {
        get { return uiCamera; }
    }

    public UITimeStampUpdater TimeStampUpdater
    {
        get { return timeStampUpdater; }
    }

    void Awake()
    {
        SetInstance(this);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            SetInstance(null);
        }
    }

    private static void SetInstance(UIRecording recording)
    {
        instance = recording;
        if (OnNewInstanceSet != null)
        {
            OnNewInstanceSet(recording);
        }
    }
}
