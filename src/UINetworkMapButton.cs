using System;
using UnityEngine;

/// <summary>
/// The network menu's map button; a click asks for the map.
/// </summary>
public class UINetworkMapButton : MonoBehaviour
{
    public event Action OpenMap;

    void OnClick()
    {
        if (OpenMap != null)
        {
            OpenMap();
        }
    }
}
