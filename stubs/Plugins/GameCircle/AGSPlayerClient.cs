// Stand-in for Amazon GameCircle's player client: no player signs in, so the signed-in state never changes.
using System;

public static class AGSPlayerClient
{
	public static event Action<bool> OnSignedInStateChangedEvent;

	public static void RequestLocalPlayer(int userData)
	{
	}
}
