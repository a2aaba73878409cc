/*
 * Shows or hides a contact-us email icon and, when it is clicked, runs a two-step alert flow that
 * ends in a customer-service email. Start hides the icon for unsupported platforms and sets its
 * first visibility. Update then re-checks email readiness every few seconds and toggles the sprite
 * and collider. OnClick opens the first alert, whose positive answer opens a second alert that
 * chooses between an email with save data (HandleYes) and one without (HandleNo).
 */
using UnityEngine;
using System;


public class UINetworkContactUsButton : MonoBehaviour
{
	const float POLL_FREQUENCY = 3f;	// Polling every 3 seconds seems like a reasonable amount of check activity for this functionality.

	/// <summary>
	/// Passed to every CompileCustomerServiceEmail call.
	/// </summary>
	private bool _usePurchasedEmail = false;

	[SerializeField]
	private UISprite sprite;
	/// <summary>
	/// Last visibility shown; OnClick ignores clicks while it is false.
	/// </summary>
	private bool isDisplaying;
	private float lastPollTime;
	/// <summary>
	/// Guards OnClick so a second click cannot open another alert while one is pending.
	/// </summary>
	private bool waiting;

	void Start()
	{
		// SupportedOnPlatform returns false, so this deactivates the sprite and this object and
		// Start returns without setting visibility.
		if (DisableBasedOnPlatform())
		{
			return;
		}

		isDisplaying = ShouldShowContactUsButton();
		if (sprite != null)
		{
			if (isDisplaying && GetComponent<Collider>() != null)
			{
				sprite.gameObject.SetActive(true);
				GetComponent<Collider>().enabled = true;
			}
			else
			{
				sprite.gameObject.SetActive(false);
				GetComponent<Collider>().enabled = false;
			}
		}
		else
		{
			Debug.LogError("[UINetworkContactUsButton] No sprite found, email us icon will not toggle visability");
		}
	}

	void Update()
	{
		// Uses unscaled real time, so polling continues while the game's timeScale is zero; with a
		// 3 second period, a change in email readiness shows up within about 3 seconds.
		if (Time.realtimeSinceStartup - lastPollTime > POLL_FREQUENCY)
		{
			lastPollTime = Time.realtimeSinceStartup;
			bool newDisplayState = ShouldShowContactUsButton();
			if (isDisplaying != newDisplayState)
			{
				if (sprite != null && GetComponent<Collider>() != null)
				{
					if (newDisplayState)
					{
						sprite.gameObject.SetActive(true);
						GetComponent<Collider>().enabled = sprite.enabled;
					}
					else
					{
						sprite.gameObject.SetActive(false);
						GetComponent<Collider>().enabled = sprite.enabled;
					}
				}
				else
				{
					Debug.LogError("[UINetworkContactUsButton] No sprite found, email us icon will not toggle visability");
				}
			}
			// Stored even when sprite or collider is missing, so the error is logged only once per
			// change.
			isDisplaying = newDisplayState;
		}
	}

	bool ShouldShowContactUsButton()
	{
		return (EtceteraBridge.isEmailReady);
    }

	bool DisableBasedOnPlatform()
	{
		// Deactivating this object also stops Update, so no polling happens afterwards.
		if(SupportedOnPlatform() == false)
		{
			sprite.gameObject.SetActive(false);
			gameObject.SetActive(false);
			return true;
		}

		return false;
	}
	
	bool SupportedOnPlatform()
	{
		return false;
	}

	void OnClick()
	{
		if(isDisplaying == false)
		{
			Debug.LogError("[UINetworkContactUsButton] Email button being clicked dispite being displayed.  Weird.");
			return;
		}

		if (waiting == true)
		return;

		waiting  = true;
		DWAlertWrapper.ShowAlert((obj) =>
		{
			if (obj == DWAlertWrapper.ReturnValue.Positive)
			{
				// waiting is cleared just after the second alert is shown, and its own callback
				// clears it again.
				SendHelpDeskEmail(string.Empty);
			}
			
			waiting = false;
		}, HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton79149880"), HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton129473"), HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton80530752"), HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton46385832"), 4);
	}
	
	private void SendHelpDeskEmail(string buttonString)
	{
		DWAlertWrapper.ShowAlert((obj) =>
		{
			if (obj == DWAlertWrapper.ReturnValue.Positive)
			{
				HandleYes(string.Empty);
			}
			else if (obj == DWAlertWrapper.ReturnValue.Negative)
			{
				HandleNo(string.Empty);
			}
			
			waiting = false;
		}, HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton8752883"), HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton95573960"), HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton51310044"), HardcodedLocalizedTextManager.getLocalizedString("UINetworkContactUsButton17895808"), 4);
	}
	
	private void HandleYes(string buttonString)
	{
		// The reader is disposed when the block ends; the three debug strings read from it become
		// the email's data.
		using (ES2Reader reader = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveReader())
		{
			EtceteraEmailWrapper.CompileCustomerServiceEmail(new string[] { StatTracker.Load_RawDataString_Debug(reader), PlayerSaveData.Load_RawDataString_Debug(reader), WorldStateSaveData.Load_RawDataString_Debug(reader) }, _usePurchasedEmail);
		}
	}
	
	private void HandleNo(string buttonString)
	{
		// Sends the email with no save data attached.
		EtceteraEmailWrapper.CompileCustomerServiceEmail(null, _usePurchasedEmail);
	}

	private bool ChooseCustomerServiceEmail()
	{
		bool hasPurchasedGame = false;
		var enumerator = Enum.GetValues(typeof(Products)).GetEnumerator();
		while (enumerator.MoveNext())
		{
			if (PlatformIndependentStoreManager.GetIsProductPurchased((Products)enumerator.Current))
			{
				hasPurchasedGame = true;
				break;
			}
		}
		return hasPurchasedGame;
	}
}
