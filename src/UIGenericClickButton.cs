using System;
using UnityEngine;

/// <summary>
/// An NGUI button that raises clickedEvent when it is clicked.
/// </summary>
public class UIGenericClickButton : MonoBehaviour
{
    public event Action clickedEvent;

    protected virtual void OnClick()
    {
        if (clickedEvent != null)
        {
            clickedEvent();
        }
    }
}
