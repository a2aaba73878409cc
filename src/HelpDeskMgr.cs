/*
 * Holds the one map marker the help desk can activate. It decides from ProgressionMgr event IDs,
 * game-plus state and that marker whether the help desk is available.
 */
using UnityEngine;

using Util;


public class HelpDeskMgr
{
    static UIWorldMapIcon _currentObjectiveMarker = null;

    public static void SetCurrentObjectiveMarker(UIWorldMapIcon objectiveMarker)
    {
        _currentObjectiveMarker = objectiveMarker;
    }

    public static void RemoveCurrentObjectiveMarker(UIWorldMapIcon objectiveMarker)
    {
        // This clears only when the caller's marker is still the current one, so removing an older
        // marker does not drop a newer one.
        if (_currentObjectiveMarker == objectiveMarker)
        {
            _currentObjectiveMarker = null;
        }
    }

    public static void ActivateHelpDesk()
    {
        if (IsHelpDeskAvailable())
        {
            _currentObjectiveMarker.ActivateViaHelpDesk();
        }
    }

    public static bool HasHelpDeskBeenIntroduced()
    {
        return GlobalSingletonWrapper<ProgressionMgr>.Instance != null
            && GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("HelpDesk_VO_CH2_Cooper08");
    }

    public static bool IsHelpDeskAvailable()
    {
        // Requires a ProgressionMgr and either Cooper08 without Cooper_AFK or CH4_STARTED. It also
        // needs no game plus and a current marker, and that marker check is what lets
        // ActivateHelpDesk dereference it.
        return GlobalSingletonWrapper<ProgressionMgr>.Instance != null
            && ((GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("HelpDesk_VO_CH2_Cooper08")
                && !GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("Cooper_AFK"))
            || GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("CH4_STARTED"))
            && !GlobalSingletonWrapper<ProgressionMgr>.Instance.IsInGamePlus()
            && _currentObjectiveMarker != null;
    }
}
