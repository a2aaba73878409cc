/*
 * Marks this listener for the PhoneView control state, assigned before calling base Start.
 */
using UnityEngine;

public class PhoneViewModeEnterListener : ControlStateEnterListener
{
	// Use this for initialization
	protected override void Start ()
	{
        controlState = NetworkMode.UserControlState.PhoneView;
        base.Start();
	}
}
