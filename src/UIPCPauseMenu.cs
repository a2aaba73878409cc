/*
 * Pause menu that, while enabled, holds a shared pause request and registers with the menu
 * manager. It offers resume, a controls panel, an options panel, exit to main menu, quit and input
 * swap. Awake wires the button callbacks, picks the PC or PS4 controls layout, follows gamepad
 * mode and hides the object, and SetActive shows or hides it with sounds. In gamepad mode Start
 * builds the button list that Update walks with a wrapping selection index. Update also sends
 * Cancel, Confirm and Pause to whichever panel or confirmation popup is open.
 */
using System;
using System.Collections;
using UnityEngine;
using Rewired;
using PlatformVersioningSystem;

public class UIPCPauseMenu : MonoBehaviour, IAbstractMenu
{
	[SerializeField] private GenericUIClickButtonCallback _buttonControlsOpen;
	[SerializeField] private GenericUIClickButtonCallback _buttonControlsClose;
	[SerializeField] private GenericUIClickButtonCallback _buttonOptionsOpen;
	[SerializeField] private GenericUIClickButtonCallback _buttonOptionsClose;
	[SerializeField] private GenericUIClickButtonCallback _buttonResumeGame;
	[SerializeField] private GenericUIClickButtonCallback _buttonExitToMainMenu;
	[SerializeField] private GenericUIClickButtonCallback _buttonQuitToDesktop;
	[SerializeField] private GenericUIClickButtonCallback _buttonSwapInput;
	[SerializeField] private GameObject _panelControls;
	[SerializeField] private GameObject _panelOptions;
	[SerializeField] private ZappingText _titleTextLabel;
	[SerializeField] private UILabel _resumeConnectionLabel;
	[SerializeField] private UILabel _viewControlsLabel;
	[SerializeField] private UILabel _optionsLabel;
	[SerializeField] private UILabel _exitToMainMenuLabel;
	[SerializeField] private UILabel _quitToDesktopLabel;
	[SerializeField] private GameObject _quitConfirmationPrefab;
	[SerializeField] private GameObject _pcControls;
	[SerializeField] private GameObject _ps4Controls;

	private AudioCuePlayer _openMenuSFX;
	private CueSheetRequester _sheetRequester;
	private UIPopupConfirmation _currentConfirmation;

	// forces world entities (e.g. Swarmers) to be paused, in conjunction with the global time scale
	private static RequestCounter _superPause = new RequestCounter();
	/// <summary>
	/// True while any request is held on the shared static counter, including the one this menu
	/// holds while enabled.
	/// </summary>
	public static bool Paused { get { return _superPause.HasRequests(); } }

	void Awake()
	{
		_openMenuSFX = null;
		_sheetRequester = new AudioCueSheetRequester("UI_NETWORK");
		// OnEnable requests and OnDisable releases through this requester, so the pause lasts
		// exactly as long as the menu is enabled.
		_requestSuperPause = new SafeRequester(_superPause);

		// The second argument is the value the handler receives, so one method serves both open
		// (true) and close (false).
		_buttonControlsOpen.RegisterCallback<bool>(HandleControlsButton, true);
		_buttonControlsClose.RegisterCallback<bool>(HandleControlsButton, false);
		_buttonOptionsOpen.RegisterCallback<bool>(HandleOptionsButton, true);
		_buttonOptionsClose.RegisterCallback<bool>(HandleOptionsButton, false);
		_buttonResumeGame.RegisterCallback(HandleResumeGameButton);
		_buttonExitToMainMenu.RegisterCallback(HandleMainMenuButton);
		_buttonQuitToDesktop.RegisterCallback(HandleQuitToDesktopButton);
		_buttonSwapInput.RegisterCallback(HandleSwapInputButton);

		// Disable controls swap if controls are set based on xbox controller
		if (!ActiveControlsManager.Instance.ControlsChangeAllowed)
		{
			_buttonSwapInput.gameObject.SetActive(false);
		}

		_panelControls.SetActive(false);
		_panelOptions.SetActive(false);

		// PS4 builds show the PS4 controls layout; any other platform gets the PC layout.
		if (BuildPlatformUtil.GetPlatform() == BuildPlatform.PS4)
		{
			_pcControls.SetActive(false);
			_ps4Controls.SetActive(true);
		}
		else
		{
			_pcControls.SetActive(true);
			_ps4Controls.SetActive(false);
		}

		InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChange;

		// Applied once here so the close sprites match the current mode before any change event
		// arrives.
		OnGamepadModeChange(InGameOptions.Instance.GamepadMode);

		// The menu stays hidden until SetActive(true) turns it on.
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		AudioCuePlayer.Release(ref _openMenuSFX);
		_sheetRequester.Dispose();
		// Unsubscribing keeps the options singleton from calling into a destroyed menu.
		InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChange;
	}

	void OnGamepadModeChange(bool gamepadMode)
	{
		// Close buttons get hidden in gamepad mode
		UISprite sprite = null;

		// The Unity bool test is false for unassigned or destroyed objects, so a missing button or
		// sprite is skipped.
		if (_buttonOptionsClose)
		{
			sprite = _buttonOptionsClose.GetComponent<UISprite>();
			if (sprite)
			{
				sprite.enabled = !gamepadMode;
			}
		}

		if (_buttonControlsClose)
		{
			sprite = _buttonControlsClose.GetComponent<UISprite>();
			if (sprite)
			{
				sprite.enabled = !gamepadMode;
			}
		}
	}

	void Start()
	{
		// construct popup dialog from parameters.
		_titleTextLabel.MainText = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu71570328");
		_titleTextLabel.Show();

		// construct buttons text
		_resumeConnectionLabel.text = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu27688924");
		_viewControlsLabel.text = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu34638776");
		_exitToMainMenuLabel.text = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu64195772");
		_quitToDesktopLabel.text = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu31841746");

		// hopeInput and allButtons are only set when gamepad mode is on here; Update and
		// SetSelection check them before use.
		if (InGameOptions.Instance.GamepadMode)
		{
			hopeInput = RewiredWrapper.Hope;

			// This order must match the case numbers in Update's Confirm switch, from 0 for resume
			// to 5 for swap input.
			allButtons = new GenericUIClickButtonCallback[]
			{
				_buttonResumeGame,
				_buttonControlsOpen,
				_buttonOptionsOpen,
				_buttonExitToMainMenu,
				_buttonQuitToDesktop,
				_buttonSwapInput
			};

			StartCoroutine(DelayedSet());
		}
	}

	private IEnumerator DelayedSet()
	{
		// Hover is sent once the frame has finished, after every component's Start and Update for
		// that frame.
		yield return new WaitForEndOfFrame();
		SetSelection(selection);
	}

	private void SetSelection(int s)
	{
		if (allButtons != null)
		{
			for (int d = 0; d < allButtons.Length; ++d)
			{
				// The selected index gets OnHover true and every other button false; buttons
				// without a handler are ignored.
				allButtons[d].SendMessage("OnHover", (s == d), SendMessageOptions.DontRequireReceiver);
			}
		}

		selection = s;
	}

	void OnEnable()
	{
		MenuManager.Instance.RegisterAsActive(this);
		_titleTextLabel.Show();
		
		// Paired with the Release in OnDisable.
		_sheetRequester.Request();

		// Disable all the Gameplay inputs since we're paused
		if (InGameOptions.Instance.GamepadMode && hopeInput != null)
		{
			// Both gameplay maps are turned off so pause-menu presses do not also drive play.
			RewiredWrapper.DisableMap("Gameplay");
			RewiredWrapper.DisableMap("GameplayBio");
		}

		// Released in OnDisable; while held, Paused reports true.
		_requestSuperPause.Request();
	}

	void OnDisable()
	{
		_requestSuperPause.Release();
		MenuManager.Instance.UnregisterAsActive(this);

		// Sub-panels are shut on disable so the menu reopens on its main list.
		if (_panelControls != null)
		{
			_panelControls.SetActive(false);
		}

		if (_panelOptions != null)
		{
			_panelOptions.SetActive(false);
		}

		AudioCuePlayer.Release(ref _openMenuSFX);
		_sheetRequester.Release();

		// Re-enable the Gameplay inputs now that we're resuming
		if (InGameOptions.Instance.GamepadMode && hopeInput != null && RewiredWrapper.Instance != null)
		{
			RewiredWrapper.EnableMap("Gameplay");

			// Gameplay and GameplayBio maps contain some common buttons. Disable Gameplay and re-enable GameplayBio where they were pressed.
			// An example is Jump, which ends the Pause Screen to Resume Game and then immediately leaves the bio seat.
			if (hopeInput.GetButton("Confirm"))
			{
				RewiredWrapper.EnableMapOnButtonRelease("GameplayBio", "Confirm");
			}
			else if (hopeInput.GetButton("Cancel"))
			{
				RewiredWrapper.EnableMapOnButtonRelease("GameplayBio", "Cancel");
			}
			else if (hopeInput.GetButton("Pause"))
			{
				RewiredWrapper.EnableMapOnButtonRelease("GameplayBio", "Pause");
			}
			else
			{
				// No shared button is held, so GameplayBio can come back at once.
				RewiredWrapper.EnableMap("GameplayBio");
			}
		}
	}

	private void Update()
	{
		if (InGameOptions.Instance.GamepadMode && hopeInput != null)
		{
			// None of the popups are showing
			if (!_panelControls.activeInHierarchy && !_panelOptions.activeInHierarchy && _currentConfirmation == null)
			{
				// Positive SelectY steps to lower indices, skipping inactive buttons. Example with
				// six buttons, selection 0 and button 5 inactive: s goes to -1, wraps to 5, which
				// is inactive, steps to 4 and selects it.
				if (hopeInput.RepeatingButtonPressEx("SelectY"))
				{
					int s = selection;
					bool looped = false;

					do
					{
						s--;

						// The looped flag ends the search after a second wrap, so a list with no
						// active button cannot spin forever.
						if (s < 0)
						{
							s += allButtons.Length;
							if (!looped)
							{
								looped = true;
							}
							else
							{
								// We already looped, so stick at the beginning.
								break;
							}
						}
					} while (!allButtons[s].gameObject.activeInHierarchy);

					SetSelection(s);
				}

				// Mirror of the search above: negative SelectY steps to higher indices and wraps
				// past the last button to 0.
				if (hopeInput.RepeatingNegativeButtonPressEx("SelectY"))
				{
					int s = selection;
					bool looped = false;

					do
					{
						s++;

						if (s >= allButtons.Length)
						{
							s -= allButtons.Length;
							if (!looped)
							{
								looped = true;
							}
							else
							{
								// We already looped, so stick at the end.
								break;
							}
						}
					} while (!allButtons[s].gameObject.activeInHierarchy);


					SetSelection(s);
				}

				if (hopeInput.GetButtonDown("Confirm"))
				{
					// A selection outside 0 to 5 matches no case, so Confirm does nothing.
					switch (selection)
					{
						case 0:
							// Resume Game
							HandleResumeGameButton();
							break;
						case 1:
							// View Controls
							HandleControlsButton(true);
							break;
						case 2:
							// Options
							HandleOptionsButton(true);
							break;
						case 3:
							// Exit to Main Menu
							HandleMainMenuButton();
							break;
						case 4:
							// Quit to Desktop
							HandleQuitToDesktopButton();
							break;
						case 5:
							// Swap Input
							HandleSwapInputButton();
							break;
					}
				}

				if (hopeInput.GetButtonDown("Cancel"))
				{
					Close();
				}

				// Pause closes the menu the same way as Cancel.
				if (hopeInput.GetButtonDown("Pause"))
				{
					Close();
				}
			}
			else if (_panelControls.activeInHierarchy)
			{
				if (hopeInput.GetButtonDown("Cancel") || hopeInput.GetButtonDown("Confirm"))
				{
					// View Controls
					HandleControlsButton(false);
				}

				if (hopeInput.GetButtonDown("Pause"))
				{
					// View Controls
					HandleControlsButton(false);

					Close();
				}
			}
			else if (_panelOptions.activeInHierarchy)
			{
				// Options are applied through HandleOptionsChanges after the panel hides, whether
				// leaving by Cancel or by Pause.
				if (hopeInput.GetButtonDown("Cancel"))
				{
					HandleOptionsButton(false);
					_panelOptions.GetComponent<UIInGameOptionsMenu>().HandleOptionsChanges();
				}

				if (hopeInput.GetButtonDown("Pause"))
				{
					HandleOptionsButton(false);
					_panelOptions.GetComponent<UIInGameOptionsMenu>().HandleOptionsChanges();

					Close();
				}
			}
			else if (_currentConfirmation)
			{
				if (hopeInput.GetButtonDown("Cancel"))
				{
					HandleCancelQuittingButtonInput();
				}

				if (hopeInput.GetButtonDown("Pause"))
				{
					HandleCancelQuittingButtonInput();

					Close();
				}
			}
		}
	}

	public void SetActive(bool active)
	{
		// Closing stops the open sound if it is still playing, plays the close sound and shuts
		// both sub-panels before deactivating.
		if(!active)
		{
			// if turning off, always make sure to cut off the open SFX
			if(_openMenuSFX != null)
			{
				_openMenuSFX.Stop();
			}

			PlayMenuCloseSFX();
			SetViewControlsActive(false);
			SetOptionsActive(false);

		}

		gameObject.SetActive(active);
		
		if(active)
		{
			// Any earlier handle is released first; the new one gets an extra reference so a later
			// close can still Stop it.
			AudioCuePlayer.Release(ref _openMenuSFX);
			_openMenuSFX = PlaySFX("UI_PCMenuESC");
			AudioCuePlayer.AddRef( _openMenuSFX );

			if (InGameOptions.Instance.GamepadMode)
			{
				SetSelection(selection);
			}

			// Rechecked on every open, so swap input shows only when changes are allowed and
			// gamepad mode is usable.
			_buttonSwapInput.gameObject.SetActive(ActiveControlsManager.Instance.ControlsChangeAllowed &&
				ActiveControlsManager.Instance.CanUseControlsMode(ActiveControlsManager.ControlsMode.Gamepad));
		}
	}

	public void Close()
	{
		NetworkMode.Instance.DisplayPCPauseMenuUI(false);

		if (AbcController.Instance != null)
		{
			AbcController.Instance.StopClick = true;
		}
	}

	#region Event Handlers

	private void HandleResumeGameButton()
	{
		Close();
	}

	private void HandleControlsButton(bool open)
	{
		SetViewControlsActive(open);	
	}

	private void HandleOptionsButton(bool open)
	{
		if(open)
		{
			// The options panel is reset before it is shown.
			_panelOptions.GetComponent<UIInGameOptionsMenu>().Reset();
		}
		
		SetOptionsActive(open);	
	}
	
	private void HandleMainMenuButton()
	{
		PlayButtonSelectSFX();

		LaunchConfirmationWindow(false, HandleConfirmReturnToMainMenu, HandleCancelQuittingButtonInput);
	}

	private void HandleQuitToDesktopButton()
	{
		PlayButtonSelectSFX();

		LaunchConfirmationWindow(true, HandleConfirmQuitButtonInput, HandleCancelQuittingButtonInput);
	}

	private void HandleSwapInputButton()
	{
		PlayButtonSelectSFX();

		// Uses the same prefab as the quit confirmations, parented to this menu and stored so
		// Update can send Cancel and Pause to it.
		GameObject popup = NGUITools.AddChild(gameObject, _quitConfirmationPrefab);
		
		UIPopupConfirmation dialog = popup.GetComponent<UIPopupConfirmation>();
		dialog.invertDefaultHighlight = true;
		
		// Construct popup dialog from parameters.
		string titleText   = HardcodedLocalizedTextManager.getLocalizedString(
				"UIMainMenuPopupQuitConfirmation75179160");
		string messageText = "Switching Input will cause the game to reload to the last checkpoint. \n\n Are you sure you wish to change? (Debug text, someone should come up with a proper message instead)";
		string leftButtonLabel  = "Switch";
		string rightButtonLabel = HardcodedLocalizedTextManager.getLocalizedString(
				"UIMainMenuPopupQuitConfirmation35566060");
		
		dialog.SetButtonCallbacks(HandleConfirmControlsSwitch, HandleCancelQuittingButtonInput);
		dialog.SetText(titleText, messageText, leftButtonLabel, rightButtonLabel);

		NGUITools.BringForward(dialog.gameObject);
		
		_currentConfirmation = dialog;
	}

	/// <summary>
	/// Abstracted out the code used to instantiate popup dialogs, since
	/// they're shared between the Quit to Main Menu option and the Quit 
	/// to Desktop option.
	/// 
	/// isQuittingToDesktop tells the function whether or not it is
	/// handling a Quit to Desktop or a Quit to Main Menu event.
	/// </summary>
	private void LaunchConfirmationWindow(
			bool isQuittingToDesktop,
			Action leftButtonCallback,
			Action rightButtonCallback)
	{
		GameObject popup = NGUITools.AddChild(gameObject, _quitConfirmationPrefab);

		UIPopupConfirmation dialog = popup.GetComponent<UIPopupConfirmation>();
		dialog.invertDefaultHighlight = true;

		// Construct popup dialog from parameters.
		string titleText = HardcodedLocalizedTextManager.getLocalizedString(
				"UIMainMenuPopupQuitConfirmation75179160");
		string quitToDesktopMsg = HardcodedLocalizedTextManager.getLocalizedString(
				"UIMainMenuPopupQuitConfirmation41547532");
		string returnToMainMenuMsg = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu30055478");
		string warningMessage = HardcodedLocalizedTextManager.getLocalizedString(
				"UIPCPauseMenu13296296");
		
		// Example: quitting to desktop gives the desktop message, a blank line, then the shared
		// warning.
		string messageText = (isQuittingToDesktop ? quitToDesktopMsg : returnToMainMenuMsg);
		messageText += "\n\n" + warningMessage;
		
		string leftButtonLabel = HardcodedLocalizedTextManager.getLocalizedString(
				"UIMainMenuPopupQuitConfirmation90301584");
		string rightButtonLabel = HardcodedLocalizedTextManager.getLocalizedString(
				"UIMainMenuPopupQuitConfirmation35566060");
		
		dialog.SetButtonCallbacks(leftButtonCallback, rightButtonCallback);
		dialog.SetText(titleText, messageText, leftButtonLabel, rightButtonLabel);

		NGUITools.BringForward(dialog.gameObject);
		
		// Storing the dialog lets Update route input to it and lets the cancel handler destroy it.
		_currentConfirmation = dialog;
	}

	private void HandleConfirmReturnToMainMenu()
	{
		PlayButtonSelectSFX();

		GlobalAppController.LaunchMainMenu();
	}

	private void HandleConfirmQuitButtonInput()
	{
		Application.Quit();
	}

	private void HandleCancelQuittingButtonInput()
	{
		PlayButtonSelectSFX();

		// Once destroyed, _currentConfirmation compares equal to null under Unity's ==, so
		// Update's first branch resumes menu navigation.
		Destroy(_currentConfirmation.gameObject);
	}

	private void HandleConfirmControlsSwitch()
	{
		PlayButtonSelectSFX();

		Destroy(_currentConfirmation.gameObject);

		// Toggles gamepad mode after the popup is gone.
		InGameOptions.Instance.SetGamepadMode(!InGameOptions.Instance.GamepadMode, true);
	}
	#endregion

	#region popup launcher functions
	private bool IsViewControlsActive()
	{
		return _panelControls.activeInHierarchy;
	}

	private bool IsViewOptionsActive()
	{
		return _panelOptions.activeInHierarchy;
	}

	private void SetViewControlsActive(bool active)
	{
		// Opening always plays the select sound. Closing plays the close sound only if the panel
		// was open, so SetActive(false) on closed panels stays silent.
		if(active)
		{
			PlayButtonSelectSFX();
		}
		else if(IsViewControlsActive())
		{
			// only want this behavior for open -> closed transitions.
			PlayMenuCloseSFX();
		}

		_panelControls.SetActive(active);
	}

	private void SetOptionsActive(bool active)
	{
		if(active)
		{
			PlayButtonSelectSFX();
		}
		else if(IsViewOptionsActive())
		{
			// only want this behavior for open -> closed transitions.
			PlayMenuCloseSFX();
		}

		_panelOptions.SetActive(active);
	}
	#endregion

	#region UI SFX

	private AudioCuePlayer PlaySFX(string cueName)
	{
		// Every menu sound uses the UI_NETWORK cue sheet requested in OnEnable and released in
		// OnDisable.
		return AudioCuePlayer.PlayAudioCue("UI_NETWORK", cueName, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	private void PlayButtonSelectSFX()
	{
		// The returned player is dropped, so these one-shot sounds are never stopped by the menu.
		PlaySFX("UI_Network_Confirm");
	}

	private void PlayMenuCloseSFX()
	{
		PlaySFX("UI_Network_MenuClose_Small");
	}

	#endregion

	private Rewired.Player hopeInput;
	/// <summary>
	/// Built only in gamepad mode during Start; otherwise null.
	/// </summary>
	private GenericUIClickButtonCallback[] allButtons;
	private SafeRequester _requestSuperPause;
	/// <summary>
	/// Index into allButtons of the highlighted button; starts at 0, the resume button, and is kept
	/// between openings.
	/// </summary>
	private int selection;
}
