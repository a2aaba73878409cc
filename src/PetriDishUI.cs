using System;
using UnityEngine;

/// <summary>
/// The screen that shows a petri dish being decoded. Its close button, or Confirm or Cancel,
/// closes it.
/// </summary>
public class PetriDishUI : MonoBehaviour
{
    public event Action OnClose;

    public void Close()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }

    private void Update()
    {
        if (RewiredWrapper.Hope != null && (RewiredWrapper.Hope.GetButtonDown("Confirm") || RewiredWrapper.Hope.GetButtonDown("Cancel")))
        {
            Close();
        }
    }
}
