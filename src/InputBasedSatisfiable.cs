/*
 * Satisfied when the active input kind, gamepad or not as InGameOptions reports it, has its bit
 * set in modes.
 */
using UnityEngine;

public class InputBasedSatisfiable : MonoBehaviour, ISatisfiable
{
    [System.FlagsAttribute]public enum InputModeMask
    {
        PointAndClick   = (1 << 0),
        Controller      = (1 << 1)
    }

    [EnumFlags]
    [SerializeField]
    InputModeMask modes = (InputModeMask)(-1);

    #region ISatisfiable implementation

    public bool IsSatisfied()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            return (modes & InputModeMask.Controller) == InputModeMask.Controller;
        }
        else
        {
            return (modes & InputModeMask.PointAndClick) == InputModeMask.PointAndClick;
        }
    }

    #endregion
}
