/*
 * Posts the rumble request named by id from the current rumble configuration, and does nothing
 * without a RewiredWrapper instance.
 */
using UnityEngine;

public class RumbleDynamicEvent : DynamicEvent
{
	[SerializeField, Tooltip ("ID which refers to a dynamic rumble event specified in the rumble configuration asset.")]
	private string id;
	
	public override void StartEvent()
	{
		if (RewiredWrapper.Instance != null)
		{
			IRumbleRequest request = RewiredWrapper.Instance.RumbleConfiguration.GetRumbleRequest(id);
			RewiredWrapper.PostRumbleRequest(request);
		}
	}
}
