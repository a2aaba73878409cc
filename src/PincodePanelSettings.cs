/*
 * Holds inspector-tuned timing values for one platform's pincode panel, exposed read-only;
 * PincodePanel passes them unchanged to UIPincodePanel.OpenPanel.
 */
using UnityEngine;

[System.Serializable]
public class PincodePanelSettings
{
    [Range(0.0f, 200.0f)] [SerializeField] float _timer = 15.0f;
    [Range(0.0f, 200.0f)] [SerializeField] float _keyboardShuffleDelay = 2.0f;
    /// <summary>
    /// A count of shuffles, clamped in the inspector to 0–20.
    /// </summary>
    [Range(0, 20)] [SerializeField] int _maxShufflesWithoutTargetDigit = 2;

    public float Timer
    {
        get
        {
            return _timer;
        }
    }

    public float KeyboardShuffleDelay
    {
        get
        {
            return _keyboardShuffleDelay;
        }
    }

    public int MaxShuffleWithoutTargetDigit
    {
        get
        {
            return _maxShufflesWithoutTargetDigit;
        }
    }
}
