// Stand-in for Prime31 Etcetera's Android event hub: no system dialog is ever shown, so no button event is raised.
using System;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;
}
