/*
 * Drives the phone-call UI: the incoming-call player, the conversation screen and its buttons,
 * with either on-screen buttons or gamepad hints depending on InGameOptions. On-screen button
 * events and gamepad presses are forwarded to the current PhoneCall. The call's Answered and
 * HungUp events are rebroadcast through static events that carry this view. Showing the
 * conversation screen registers this menu with MenuManager and passes the display flag to a lazily
 * created requester built from NetworkMode's UI-disabling method.
 */
using UnityEngine;
using System;


public class UIPhoneCall : MonoBehaviour, IAbstractMenu
{
	[SerializeField] private Transform callPlayer;
	[SerializeField] private UISprite answerSprite;

	[SerializeField] private Transform conversationScreen;
	[SerializeField] private Transform conversationPanel;
	[SerializeField] private UISprite callerSprite;
	[SerializeField] private UILabel callerLabel;
	[SerializeField] private UISprite emoticonDialogSprite;
	[SerializeField] private UILabel dialogTextLabel;

	[SerializeField] private UIConnectCallButton answerCallButton;
	[SerializeField] private UIHangUpConversationButton hangUpConversationButton;
	[SerializeField] private UISkipNextDialogButton skipToNextDialogButton;
	[SerializeField] private UISkipNextDialogButton goToPreviousDialogButton;

	[SerializeField] private UISprite gamepadNextButton = null;
	[SerializeField] private UISprite gamepadCloseButton = null;
	[SerializeField] private UISprite gamepadHangUpButton;
	[SerializeField] private UISprite gamepadAnswerButton;

	[SerializeField] private UILabel gamepadNextLabel = null;
	[SerializeField] private UILabel gamepadCloseLabel = null;
	[SerializeField] private UILabel gamepadHangUpLabel;
	[SerializeField] private UILabel gamepadAnswerLabel;

	[SerializeField] private GameObject gamepadGroup;

	[SerializeField] private UISprite callBackground;

	public UISprite EmoticonDialogSprite { get { return emoticonDialogSprite; } }
	public UILabel DialogTextLabel { get { return dialogTextLabel; } }
	/// <summary>
	/// The setter goes through SetPhoneCall so the event subscriptions always follow the assigned
	/// call.
	/// </summary>
	public PhoneCall CurrentPhoneCall
	{
		get
		{
			return currentPhoneCall;
		}
		set
		{
			SetPhoneCall(value);
		}
	}

	/// <summary>
	/// These are static, so subscribers hear from every instance and tell them apart by the first
	/// argument.
	/// </summary>
	public static event Action<UIPhoneCall, PhoneCall> PhoneAnswered;
	public static event Action<UIPhoneCall, PhoneCall> PhoneHungUp;

	/// <summary>
	/// Created on the first DisplayConversationScreen call and released in OnDestroy if it exists.
	/// </summary>
	private SafeRequester disableOmniUI;
	private PhoneCall currentPhoneCall;
	/// <summary>
	/// Only created in gamepad mode when an answer button exists. Otherwise it stays null and the
	/// camera-fade steps in OpenCallPlayer and CloseCallPlayer are skipped.
	/// </summary>
	private SafeRequester cameraFadeRequester;
    /// <summary>
    /// Set when a call is answered in gamepad mode so that the next Update skips its input handling
    /// once.
    /// </summary>
    private bool callJustAnswered = false;

	/// <summary>
	/// Subscribes to the button events, which OnDestroy undoes, and lays out the UI for gamepad or
	/// pointer mode. The mode is read only here, so changing it afterwards does not re-lay the UI.
	/// The gamepad group is hidden only when an answer button is assigned.
	/// </summary>
	private void Awake()
	{
		if (answerCallButton != null)
		{
			answerCallButton.ConnectCall += ConnectPhoneCall;

			if (InGameOptions.Instance.GamepadMode)
			{
				cameraFadeRequester = new SafeRequester(UINetworkBar.Instance.CameraNameLabel.RequestFade);
			}
			else
			{
				gamepadGroup.SetActive(false);
			}
		}

		UISprite gamepadButtonSprite = null;
		if (hangUpConversationButton != null)
		{
			hangUpConversationButton.HangUpConversation += HangUpCurrentPhoneConversation;
			if (InGameOptions.Instance.GamepadMode)
			{
				// The sprite is hidden but the component stays, so Update can still send it
				// OnClick from the gamepad.
				if( (gamepadButtonSprite = hangUpConversationButton.GetComponent<UISprite>()) )
				{
					gamepadButtonSprite.enabled = false;
				}
			}
		}

		if (skipToNextDialogButton != null)
		{
			skipToNextDialogButton.SkipToNextPhoneCallDialog += SkipToNextPhoneCallDialog;
			if (InGameOptions.Instance.GamepadMode)
			{
				if( (gamepadButtonSprite = skipToNextDialogButton.GetComponent<UISprite>()) )
				{
					gamepadButtonSprite.enabled = false;
				}
			}
		}

		if (goToPreviousDialogButton != null)
		{
			goToPreviousDialogButton.SkipToNextPhoneCallDialog += GoToPreviousPhoneCallDialog;
			if (InGameOptions.Instance.GamepadMode)
			{
				if( (gamepadButtonSprite = goToPreviousDialogButton.GetComponent<UISprite>()) )
				{
					gamepadButtonSprite.enabled = false;
				}
			}
		}

		if (!InGameOptions.Instance.GamepadMode)
		{
			if(gamepadCloseButton)
				gamepadCloseButton.gameObject.SetActive(false);
			if(gamepadNextButton)
				gamepadNextButton.gameObject.SetActive(false);
			if(gamepadHangUpButton)
				gamepadHangUpButton.gameObject.SetActive(false);
			if (gamepadHangUpLabel)
				gamepadHangUpLabel.gameObject.SetActive(false);
			if (gamepadAnswerButton)
				gamepadAnswerButton.gameObject.SetActive(false);

			// Without the gamepad hint row the background is 80 high; with it, the background is
			// 135 high.
			if(callBackground)
				callBackground.height = 80;
		}
		else
		{
			if (gamepadCloseLabel)
				gamepadCloseLabel.text = HardcodedLocalizedTextManager.getLocalizedString("PrinterPuzzleSelectBlueprint70295112");
			if (gamepadNextLabel)
				gamepadNextLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu93931696");
			if (gamepadHangUpLabel)
				gamepadHangUpLabel.text = HardcodedLocalizedTextManager.getLocalizedString("NGUILocalizer44724208");
			if (gamepadAnswerLabel)
				gamepadAnswerLabel.text = HardcodedLocalizedTextManager.getLocalizedString("NGUILocalizer70447448");

			if (callBackground)
				callBackground.height = 135;
		}
	}

	private void OnDestroy()
	{
		if (answerCallButton != null)
		{
			answerCallButton.ConnectCall -= ConnectPhoneCall;
		}

		if (hangUpConversationButton != null)
		{
			hangUpConversationButton.HangUpConversation -= HangUpCurrentPhoneConversation;
		}

		if (skipToNextDialogButton != null)
		{
			skipToNextDialogButton.SkipToNextPhoneCallDialog -= SkipToNextPhoneCallDialog;
		}

		if (goToPreviousDialogButton != null)
		{
			goToPreviousDialogButton.SkipToNextPhoneCallDialog -= GoToPreviousPhoneCallDialog;
		}

		MenuManager.Instance.UnregisterAsActive(this);

		if (disableOmniUI != null)
		{
			disableOmniUI.Release();
		}
	}

	/// <summary>
	/// Every enable starts with both the call player and the conversation screen hidden; callers
	/// must open them explicitly.
	/// </summary>
	private void OnEnable()
	{
		callPlayer.gameObject.SetActive(false);

		conversationScreen.gameObject.SetActive(false);
	}

	public void OpenCallPlayer(string callerSpriteName, string callerTextName)
	{
		callPlayer.gameObject.SetActive(true);
		callerSprite.spriteName = callerSpriteName;
		callerLabel.text = callerTextName;

		// In gamepad mode this also hides the hacker level. CloseCallPlayer undoes both, so open
		// and close calls should be paired.
		if (cameraFadeRequester != null)
		{
			cameraFadeRequester.Request();
			UINetwork.Instance.ShowHackerLevel(false);
		}
	}

	public void CloseCallPlayer()
	{
		callPlayer.gameObject.SetActive(false);

		if (cameraFadeRequester != null)
		{
			cameraFadeRequester.Release();
			UINetwork.Instance.ShowHackerLevel(true);
		}
	}

	public void UseBrightAnswerButton()
	{
		if (answerSprite != null)
		{
			Color brightColor = new Color(1, 1, 1);
			answerSprite.color = brightColor;
		}
	}

	public void UseDimAnswerButton()
	{
		if (answerSprite != null)
		{
			Color dimColor = new Color(0.3f, 0.3f, 0.3f);
			answerSprite.color = dimColor;
		}
	}

	public void DisplayConversationScreen(bool display)
	{
		conversationScreen.gameObject.SetActive(display);
		if (display)
		{
			MenuManager.Instance.RegisterAsActive(this);
		}
		else
		{
			MenuManager.Instance.UnregisterAsActive(this);
		}

		if (disableOmniUI == null)
		{
			// The target method is captured once at creation, or null if no NetworkMode instance
			// exists then.
			disableOmniUI = new SafeRequester(NetworkMode.Instance != null ? NetworkMode.Instance.DisableNetworkModeUI : null);
		}
			
		disableOmniUI.Request(display);
	}

	public void DisplayConversationPanel(bool display)
	{
		conversationPanel.gameObject.SetActive(display);
	}

	public void DisplayHangUpButton(bool display)
	{
		// In gamepad mode only the gamepad hint is toggled; the on-screen button keeps whatever
		// state Awake left it in.
		if (InGameOptions.Instance.GamepadMode)
		{
			gamepadHangUpButton.gameObject.SetActive(display);
			gamepadHangUpLabel.gameObject.SetActive(display);
		}
		else
		{
			hangUpConversationButton.gameObject.SetActive(display);
		}
	}

	public void DisplayNextButton(bool display)
	{
		if (InGameOptions.Instance.GamepadMode)
		{
			gamepadNextButton.gameObject.SetActive(display);
			gamepadCloseButton.gameObject.SetActive(display);
		}
		else
		{
			skipToNextDialogButton.gameObject.SetActive(display);
		}
	}

	public void DisplayPreviousButton(bool display)
	{
		// The previous button has no gamepad counterpart, so this does nothing in gamepad mode.
		if (!InGameOptions.Instance.GamepadMode)
		{
			goToPreviousDialogButton.gameObject.SetActive(display);
		}
	}

	public void UpdateSprite(string spriteName)
	{
		this.UpdateSprite(spriteName, 1f);
	}

	public void UpdateSprite(string spriteName, float scaleMultiplier)
	{
		// An unknown name or an invalid sprite both end with the sprite hidden and its name
		// cleared, so no stale emoticon stays visible.
		if (emoticonDialogSprite.HasSprite(spriteName))
		{
			emoticonDialogSprite.spriteName = spriteName;
			if (emoticonDialogSprite.isValid )
			{
				emoticonDialogSprite.enabled = true;
				emoticonDialogSprite.MakePixelPerfect();
				emoticonDialogSprite.transform.localScale *= scaleMultiplier;
			}
			else
			{
				emoticonDialogSprite.enabled = false;
				emoticonDialogSprite.spriteName = string.Empty;
			}
		}
		else
		{
			emoticonDialogSprite.enabled = false;
			emoticonDialogSprite.spriteName = string.Empty;
		}
	}

	public void Close()
	{
		// Closing only hangs up when the dialog is on its last entry; on any earlier entry it does
		// nothing.
		if (currentPhoneCall != null && currentPhoneCall.IsOnLastCallData())
		{
			currentPhoneCall.HangUp();
		}
	}

	private void SetPhoneCall(PhoneCall phoneCall)
	{
		if(currentPhoneCall != null)
		{
			currentPhoneCall.Answered -= OnPhoneAnswered;
			currentPhoneCall.HungUp -= OnPhoneHungUp;
		}

		currentPhoneCall = phoneCall;

		if(currentPhoneCall != null)
		{
			currentPhoneCall.Answered += OnPhoneAnswered;
			currentPhoneCall.HungUp += OnPhoneHungUp;
		}
		else
		{
			OnPhoneHungUp(null);//If the currentPhoneCall is set to null, triger the event, to notify that the call was hung up.
		}
	}

	private void OnPhoneAnswered(PhoneCall phoneCall)
	{
		// Gameplay input maps are switched off for the call. Update re-enables them when the call
		// is hung up from the gamepad.
		if (InGameOptions.Instance.GamepadMode)
		{
            callJustAnswered = true;
			RewiredWrapper.DisableMap("GameplayBio");
			RewiredWrapper.DisableMap("Gameplay");
			RewiredWrapper.DisableMap("OMNI");
		}
		if (PhoneAnswered != null)
		{
			PhoneAnswered(this, phoneCall);
		}
	}

	private void OnPhoneHungUp(PhoneCall phoneCall)
	{
		if (PhoneHungUp != null)
		{
			PhoneHungUp(this, phoneCall);
		}
	}

	private void Update()
	{
		if (InGameOptions.Instance.GamepadMode)
		{
			// Confirm hangs up on the last dialog entry and otherwise clicks Next. Cancel clicks
			// the hang-up button when it is enabled and active. Maps are re-enabled only on button
			// release, so the press that ends the call does not also reach gameplay.
			if (!callJustAnswered) {
				if (RewiredWrapper.Hope.GetButtonDown("Confirm")) {
					if (currentPhoneCall != null && currentPhoneCall.IsOnLastCallData ()) {
						currentPhoneCall.HangUp ();
						RewiredWrapper.EnableMapOnButtonRelease ("OMNI", "Confirm");
						RewiredWrapper.EnableMapOnButtonRelease ("Gameplay", "Confirm");
						RewiredWrapper.EnableMapOnButtonRelease ("GameplayBio", "Confirm");
					} else if (skipToNextDialogButton != null && skipToNextDialogButton.enabled) {
						skipToNextDialogButton.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
					}
				} else if (RewiredWrapper.Hope.GetButtonDown ("Cancel") && hangUpConversationButton != null && hangUpConversationButton.enabled
					&& hangUpConversationButton.gameObject.activeSelf) {
					hangUpConversationButton.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
					RewiredWrapper.EnableMapOnButtonRelease ("OMNI", "Cancel");
					RewiredWrapper.EnableMapOnButtonRelease ("Gameplay", "Cancel");
					RewiredWrapper.EnableMapOnButtonRelease ("GameplayBio", "Cancel");
				}
			}
			else {
				// Consumes the flag, so exactly one Update is skipped after answering.
				callJustAnswered = false;
			}
		}
	}

	private void ConnectPhoneCall()
	{
		// Each forwarding handler ignores button events that arrive while no call is assigned.
		if(currentPhoneCall != null)
		{
			currentPhoneCall.Answer();
		}
	}

	private void HangUpCurrentPhoneConversation()
	{
		if (currentPhoneCall != null)
		{
			currentPhoneCall.HangUp();
		}
	}

	private void SkipToNextPhoneCallDialog()
	{
		if (currentPhoneCall != null)
		{
			currentPhoneCall.NextButtonPressed();
		}
	}

	private void GoToPreviousPhoneCallDialog()
	{
		if (currentPhoneCall != null)
		{
			currentPhoneCall.GoToPreviousDialog();
		}
	}
}
