using System;
using UnityEngine;

/// <summary>
/// The phone call's answer button; a click asks to connect the call.
/// </summary>
public class UIConnectCallButton : MonoBehaviour
{
    public event Action ConnectCall;

    void OnClick()
    {
        if (ConnectCall != null)
        {
            ConnectCall();
        }
    }
}
