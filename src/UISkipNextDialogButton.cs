/*
 * Turns an OnClick message into the SkipToNextPhoneCallDialog event. UIPhoneCall uses it for both
 * its next and previous buttons and also sends it OnClick from gamepad input.
 */
using UnityEngine;

public class UISkipNextDialogButton : MonoBehaviour
{
	public delegate void ClickEventHandler();
	public event ClickEventHandler SkipToNextPhoneCallDialog;

	private void OnClick()
	{
		if (SkipToNextPhoneCallDialog != null)
		{
			SkipToNextPhoneCallDialog();
		}
		else
		{
			// With no subscriber, a click only logs an error and nothing advances.
			Debug.LogError("[UISkipNextDialogButton] SkipToNextPhoneCallDialog delegate not assigned.", this);
		}
	}
}
