using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Custom module to place a progression trigger on dynamic events
/// </summary>
public class ProgressionModifierEvent : DynamicEvent {

    [SerializeField]
    List<string> _EventIDs;

    /// <summary>
    /// IDs already triggered are not set again, so OnEventSatisfied fires only for new ones.
    /// </summary>
    public override void StartEvent()
	{
        // trigger the list of progression-EventIDs
		if (_EventIDs != null && _EventIDs.Count > 0)
		{
			foreach (string eventID in _EventIDs)
            {
                GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(eventID);
            }
        } 
    }

    /// <summary>
    /// Unsets every listed ID, including any that were triggered before StartEvent.
    /// </summary>
    public override void StopEvent()
    {
        // Un-Trigger the list of progression-EventIDs
		if (_EventIDs != null && _EventIDs.Count > 0)
        {
			foreach (string eventID in _EventIDs)
            {
                GlobalSingletonWrapper<ProgressionMgr>.Instance.UnsetEventIDFromTriggered(eventID);
            }
        } 
    }
}
