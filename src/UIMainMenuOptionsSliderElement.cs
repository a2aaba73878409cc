/*
 * Remembers the value the slider was given so the base class can tell whether it moved. On save,
 * the setter gets the slider's value, and that value becomes the new starting point.
 */
using System;
using UnityEngine;

/// <summary>
/// A row of the options menu with a slider from 0 to 1.
/// </summary>
public class UIMainMenuOptionsSliderElement : UIMainMenuOptionsElement
{
    [SerializeField]
    private UISlider slider = null;

    private float initialValue;
    private Action<float> setter;

    public UISlider Slider
    {
        get
        {
            if (slider == null)
            {
                slider = GetComponentInChildren<UISlider>();
            }
            return slider;
        }
    }

    public void InitializeValue(float value, Action<float> setter)
    {
        initialValue = value;
        this.setter = setter;
        if (Slider != null)
        {
            Slider.value = value;
        }
    }

    protected override bool HasChanges()
    {
        // Mathf.Approximately keeps tiny float differences from counting as a change that needs a
        // restart.
        return Slider != null && !Mathf.Approximately(Slider.value, initialValue);
    }

    public override void SaveOutOptions()
    {
        if (setter != null && Slider != null)
        {
            setter(Slider.value);
            initialValue = Slider.value;
        }
    }
}
