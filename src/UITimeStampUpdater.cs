using System;
using UnityEngine;

/// <summary>
/// The recording's time stamp: once started at a time, it shows that time running on with the
/// game's time until stopped.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UITimeStampUpdater : MonoBehaviour
{
    [SerializeField]
    private string format = "HH:mm:ss";

    private DateTime currentTime;
    private bool updating;

    public void BeginUpdatingTimeStamp(DateTime startTime)
    {
        currentTime = startTime;
        updating = true;
        Refresh();
    }

    public void StopUpdatingTimeStamp()
    {
        updating = false;
    }

    void Update()
    {
        if (updating)
        {
            currentTime = currentTime.AddSeconds(Time.deltaTime);
            Refresh();
        }
    }

    private void Refresh()
    {
        GetComponent<UILabel>().text = currentTime.ToString(format);
    }
}
