/*
 * Routes find-hope button clicks to BioCamManager, and Requests or Releases AbcController's
 * DisableFindHopeButton when the button becomes disabled or enabled.
 */
using UnityEngine;

public class UINetworkFindHope : UIButtonMessageHandler {
	
	protected override void HandleOnClick()
	{
		BioCamManager.Instance.FindHope();
	}
	
	protected override void HandleOnClickDisabled()
	{
		// Both hooks skip the call when no AbcController instance exists.
		if ( AbcController.Instance != null )
		{
			AbcController.Instance.DisableFindHopeButton.Request();
		}
	}
	
	protected override void HandleOnClickEnabled()
	{
		if ( AbcController.Instance != null )
		{
			AbcController.Instance.DisableFindHopeButton.Release();
		}
	}
}
