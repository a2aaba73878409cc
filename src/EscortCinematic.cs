using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A staged lock-up at one confinement cell that can stand in for walking the captive the rest of
/// the way, when the escort starts close enough to that cell.
/// </summary>
public class EscortCinematic : MonoBehaviour
{
    private static List<EscortCinematic> allCinematics = new List<EscortCinematic>();

    [SerializeField] private ConfinementCell cell = null;

    void OnEnable()
    {
        allCinematics.Add(this);
    }

    void OnDisable()
    {
        allCinematics.Remove(this);
    }

    /// <summary>
    /// True when an enabled cinematic belongs to the cell and the captor holds a captive.
    /// </summary>
    public static bool CanStartAny(Actor captor, ConfinementCell confinementCell)
    {
        if (captor == null || captor.Captive == null)
        {
            return false;
        }

        for (int i = 0; i < allCinematics.Count; ++i)
        {
            if (allCinematics[i].cell == confinementCell)
            {
                return true;
            }
        }

        return false;
    }
}
