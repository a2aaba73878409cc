/*
 * Fills a sibling UIPopupConfirmation with localized restart text and wires its two buttons.
 * Restart now passes true to the caller's save callback and then quits the application. Restart
 * later passes false and then hides this popup. A gamepad Cancel press takes the restart-later
 * path. Initialize must run before any button press, because both handlers invoke the stored
 * callback directly.
 */
using UnityEngine;

[RequireComponent(typeof(UIPopupConfirmation))]
public class UIMainMenuPopupSettingsRestartPrompt : MonoBehaviour
{
	UIPopupConfirmation _popupConfirmation;
	System.Action<bool> _saveFunction;
	bool _initialized = false;
	
	//input
	Rewired.Player _input = null;
		
	void Awake()
	{
		_popupConfirmation = this.GetComponent<UIPopupConfirmation>();
		_input = RewiredWrapper.Hope;
	}
	
	public void Initialize(System.Action<bool> saveFunction)
	{
		_saveFunction = saveFunction;
		
		string title = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPopupSettingsRestartPrompt38137276");
		string message1 = string.Empty;
		string message2 = string.Empty;
		
		message1 = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPopupSettingsRestartPrompt35426812");
		message2 = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPopupSettingsRestartPrompt64333172");
		
		string button1Text = HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager1608217");
		
		// Initialize can run before Awake has cached the component, for example while the object
		// is inactive, so the component is fetched here if it is still null.
		if(_popupConfirmation == null)
		{
			_popupConfirmation = this.GetComponent<UIPopupConfirmation>();
		}
		
		_popupConfirmation.SetText(title, message1, message2, button1Text);
		 
		_popupConfirmation.SetButtonCallbacks(HandleRestartNowButton,
		                                      HandleRestartLaterButton);
		
	}
	
	void HandleRestartNowButton()
	{
		_saveFunction(true);
		
		Application.Quit();
	}
	
	void HandleRestartLaterButton()
	{
		_saveFunction(false);
		
		this.gameObject.SetActive(false);
	}
	
	void Update() 
	{
		if( GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls() && _input != null && _input.GetButtonDown("Cancel"))
		{
			HandleRestartLaterButton();
		}
	}
}
