/*
 * Assigns the Network control state before running the base Start.
 */
using UnityEngine;

public class NetworkModeEnterListener : ControlStateEnterListener
{
    protected override void Start()
    {
        controlState = NetworkMode.UserControlState.Network;


        base.Start();
    }
}
