using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies the set, then unset, then toggle lists to ProgressionMgr. An ID in both the set and
/// unset lists ends up unset.
/// </summary>
public class ProgressionModifier : MonoBehaviour
{
    [SerializeField]
    private List<string> _onSatisfiedSetTheseEventIDs;	// event IDs that need to be triggered on level completion
    [SerializeField]
    private List<string> _onSatisfiedUnsetTheseEventIDs;	// event IDs that need to be untriggered on level completion
    [SerializeField]
    private List<string> _onSatisfiedToggleTheseEventIDs;	// event IDs that need to be toggled on level completion

	public List<string> EventIDsSetOfSatisfied
	{ get { return _onSatisfiedSetTheseEventIDs; } }

	public List<string> EventIDsUnsetOnSatisfied
	{ get { return _onSatisfiedUnsetTheseEventIDs; } }

	public List<string> EventIDsToggledOnSatisfied
	{ get { return _onSatisfiedToggleTheseEventIDs; } }

	/// <summary>
	/// Null lists are skipped. IDs the database rejects change nothing.
	/// </summary>
	public void Modify()
	{
		if (_onSatisfiedSetTheseEventIDs != null)
		{
			for (int i = 0; i < _onSatisfiedSetTheseEventIDs.Count; i++)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(_onSatisfiedSetTheseEventIDs[i]);
			}
		}

		if (_onSatisfiedUnsetTheseEventIDs != null)
		{
			for (int i = 0; i < _onSatisfiedUnsetTheseEventIDs.Count; i++)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.UnsetEventIDFromTriggered(_onSatisfiedUnsetTheseEventIDs[i]);
			}
		}

		if (_onSatisfiedToggleTheseEventIDs != null)
		{
			for (int i = 0; i < _onSatisfiedToggleTheseEventIDs.Count; i++)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.ToggleEventID(_onSatisfiedToggleTheseEventIDs[i]);
			}
		}
	}

}
