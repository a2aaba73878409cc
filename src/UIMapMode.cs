/*
 * Runs the map-mode menu, which has one button per floor of the current map. Each button is
 * coloured by whether its floor is displayed, revealed or hidden, and a revealed floor can be
 * shown through WorldMapManager by a click or by the gamepad "floor" axis. OnEnable records the
 * player's floor and sets the buttons up at once or when map data finishes loading. It also
 * subscribes to floor changes and registers this menu as active with MenuManager; OnDisable undoes
 * all of these. Button states are refreshed one frame later by a coroutine. Each button carries a
 * 1-based ID parsed from its object name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMapMode : MonoBehaviour, IAbstractMenu
{
	#region Serialized Inspector Properties
	
	[SerializeField] private GenericUIClickButtonCallback exitButton = null;
	[SerializeField] private GenericUIClickButtonCallback[] floorNavigationButtons = null;
	[SerializeField] private Color colorOfHiddenFloors = Color.white;
	[SerializeField] private Color colorOfDiscoveredFloors = Color.white;

	#endregion
	
	private const string BUTTON_FILLED_NAME = "mapMode_floorButton_full";
	private const string BUTTON_EMPTY_NAME = "mapMode_floorButton_empty";
	
	public const string AudioCue_SwitchFloor_Success = "UI_MAPVIEW_ChangeFloor";
	public const string AudioCue_SwitchFloor_Failure = "UI_MAPVIEW_ChangeFloorFail";
	/// <summary>
	/// Filled again through GetCurrentMapFloorInfo by ref before each use, so it reflects the map
	/// at the time of the call.
	/// </summary>
	private WorldMapManager.FloorInformation[] mapInfo = null;
	private bool initialized = false;
	private bool selectionLocked = true;
	private UISprite connectorLine = null;
	/// <summary>
	/// Records whether OnMapFinishedLoadingData was subscribed, so OnDisable removes only a handler
	/// that was added.
	/// </summary>
	private bool didRegisterForEvent = false;
	
	private Rewired.Player hopeInput;
	/// <summary>
	/// Index into mapInfo that the gamepad stepping moves; each enable sets it to the player's
	/// floor.
	/// </summary>
	private int currentFloor;
	
	
	private void Awake()
	{
		//hide buttons till they get positioned
		ShowNavigationButtons(false);
		didRegisterForEvent = false;
	}
	
	void OnEnable()
	{
		//save current floor so we can unlock it on other floors
		if (WorldMapManager.Instance.GetCurrentMapFloorInfo(ref mapInfo))
		{
			bool foundCurrentFloor = false;
			// The first floor with hasPlayer wins; if none has the player, currentFloor keeps its
			// previous value.
			for (int index = 0; index < mapInfo.Length; index++)
			{
				if (mapInfo[index].hasPlayer)
				{
					currentFloor = index;
					foundCurrentFloor = true;
					break;
				}
			}
		}
		
		if (!initialized)
		{
			//try to initialize if our data is available
			InitializeFloorNavigationButtons();
			
			//register for an event in case map data isn't available yet
			if (!initialized && WorldMapManager.Instance != null && !WorldMapManager.Instance.GetCurrentMapFloorInfo(ref mapInfo))
			{
				// Subscribes only when map data is still unavailable; once the data has loaded,
				// InitializeFloorNavigationButtons sets initialized.
				WorldMapManager.Instance.OnMapFinishedLoadingData += InitializeFloorNavigationButtons;
				didRegisterForEvent = true;
			}
		}
		else
		{
			// Already initialized: only the states are refreshed, because the callbacks are
			// registered once.
			AssignNavigationButtonStates();
		}
		
		if (WorldMapManager.Instance != null)
		{
			// Subscribed on every enable and removed in OnDisable, so the handler never piles up.
			WorldMapManager.Instance.OnFloorChanged += HandleFloorChanged;
		}
		// RegisterAsActive moves this menu to the top of MenuManager's stack, which gives it
		// focus.
		MenuManager.Instance.RegisterAsActive(this);
	}
	
	void OnDisable()
	{
		if (WorldMapManager.Instance != null)
		{
			//if finished loading dynamic stuff
			if (didRegisterForEvent)
			{
				WorldMapManager.Instance.OnMapFinishedLoadingData -= InitializeFloorNavigationButtons;
				didRegisterForEvent = false;
			}
			WorldMapManager.Instance.OnFloorChanged -= HandleFloorChanged;
		}
		
		MenuManager.Instance.UnregisterAsActive(this);
	}
	
	void InitializeFloorNavigationButtons()
	{
		if (WorldMapManager.Instance != null)
		{
			if (WorldMapManager.Instance.GetCurrentMapFloorInfo(ref mapInfo))
			{
				AssignNavigationButtonStates();
				// Callbacks are registered only here, on the first successful initialization, so a
				// button never gets a second callback.
				RegisterCallbacks();
				
				initialized = true;
			}
		}
	}
	
	void RegisterCallbacks()
	{
		if (exitButton != null)
		{
			exitButton.RegisterCallback<string>(ExitClicked, string.Empty);
		}
		for (int index = 0; index < floorNavigationButtons.Length; index++)
		{
			if (floorNavigationButtons != null)
			{
				string gameobjectName = floorNavigationButtons[index].gameObject.name;
				// Takes the first run of digits in the button name, for example "floorButton3"
				// gives ID 3 and index 2; every button name must contain a number for ToInt32 to
				// parse.
				System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(gameobjectName, @"\d+");
				int buttonId = System.Convert.ToInt32(match.Value);
				floorNavigationButtons[index].RegisterCallback<int>(FloorClicked, buttonId);
			}
		}
	}
	
	void ShowNavigationButtons(bool newState)
	{
		if (floorNavigationButtons != null)
		{
			for (int index = 0; index < floorNavigationButtons.Length; index++)
			{
				// Awake hides every button; the coroutine later shows one button for each floor,
				// and any extra buttons stay hidden.
				floorNavigationButtons[index].gameObject.SetActive(newState);
			}
		}
	}
	
	void AssignNavigationButtonStates()
	{
		//delay a frame so the selection logic doesn't break
		StartCoroutine(WaitThenAssignNavigationButtonStates());
	}
	
	IEnumerator WaitThenAssignNavigationButtonStates()
	{
		//first wait a frame
		yield return null;
		
		if ((WorldMapManager.Instance != null) && WorldMapManager.Instance.GetCurrentMapFloorInfo(ref mapInfo))
		{
			// A local loop index that hides the currentFloor field; floorNavigationButtons needs
			// at least mapInfo.Length entries.
			int currentFloor = 0;
			while (currentFloor < mapInfo.Length)
			{
				floorNavigationButtons[currentFloor].gameObject.SetActive(true);
				UISprite thisButtonSprite = floorNavigationButtons[currentFloor].GetComponent<UISprite>();
				UILabel thisButtonLabel = floorNavigationButtons[currentFloor].GetComponentInChildren<UILabel>();
				if ((thisButtonLabel != null) && (thisButtonSprite != null))
				{
					// The displayed floor gets the filled sprite and a black label; other floors
					// get the empty sprite in the discovered or hidden colour.
					if (mapInfo[currentFloor].currentDisplayed)
					{
						thisButtonSprite.spriteName = BUTTON_FILLED_NAME;
						thisButtonSprite.color = colorOfDiscoveredFloors;
						thisButtonLabel.color = Color.black;
					}
					else
					{
						if (mapInfo[currentFloor].revealed)
						{
							thisButtonSprite.spriteName = BUTTON_EMPTY_NAME;
							thisButtonSprite.color = colorOfDiscoveredFloors;
							thisButtonLabel.color = colorOfDiscoveredFloors;
						}
						else
						{
							//floor not revealed
							thisButtonSprite.spriteName = BUTTON_EMPTY_NAME;
							thisButtonSprite.color = colorOfHiddenFloors;
							thisButtonLabel.color = colorOfHiddenFloors;
						}
					}
					
					// For example, a displayNumber of 2 shows as "2F".
					thisButtonLabel.text = mapInfo[currentFloor].displayNumber.ToString() + "F";
				}
				currentFloor++;
			}
		}
	}
	
	void ExitClicked(string id)
	{
		Close();
	}
	
	void FloorClicked(int buttonID)
	{
		if (WorldMapManager.Instance != null && WorldMapManager.Instance.GetCurrentMapFloorInfo(ref mapInfo))
		{
			//WorldMapManager functions expect floor indices, but these buttons are numbered starting at 1,
			//so we correct for that here.  Another solution if we keep using this might be to just number 
			//the buttons starting at 0 (containing their index into the array), but this is more clear
			//inside the UI logic.
			int newFloorSelection = Convert_ButtonID_to_ButtonIndex(buttonID);
			
			// A revealed floor becomes the displayed one; an unrevealed floor reports a failure
			// and shakes its button.
			if (mapInfo[newFloorSelection].revealed)
			{
				WorldMapManager.Instance.ChangeCurrentlyDisplayedFloor(newFloorSelection);
			}
			else
			{
				WorldMapManager.Instance.FailChangeFloor();
				ShakeIndicatorIcon(newFloorSelection);				
			}
		}
	}
	
	void HandleFloorChanged()
	{
		AssignNavigationButtonStates();
	}
	
	void ShakeIndicatorIcon(int buttonToShake)
	{
		if (floorNavigationButtons[buttonToShake] != null)
		{
			// Shakes the button 0.025 along x for half a second, ignoring the time scale so the
			// shake still plays when the game's time scale is changed.
			iTween.ShakePosition(floorNavigationButtons[buttonToShake].gameObject, iTween.Hash("x", 0.025f, "y", 0.0f,"z", 0.0f,"time", 0.5f, "ignoretimescale", true));
		}
	}
	
	int Convert_ButtonID_to_ButtonIndex(int buttonID)
	{
		if (mapInfo != null)
		{
			// Button IDs start at 1, so ID 1 maps to index 0; the -1 case does not come up from
			// FloorClicked, which fills mapInfo first.
			return (buttonID - 1);
		}
		
		return -1;
	}
	
	#region IAbstractMenu implementation
	public void Close()
	{
		if (WorldMapManager.Instance != null)
		{
			// Exiting is left to TryExitMapMode, which decides whether map mode actually closes.
			WorldMapManager.Instance.TryExitMapMode();
		}
	}
	#endregion MenuClosable

	#region Rewired Input
	public void Update()
	{
		if (InGameOptions.Instance.GamepadMode)
		{
			//not using a reference to the player from the start. because we may instantiate the persistanceMGR after this script has started
			if (hopeInput == null)
			{
				// Fetched lazily because the Rewired player may not exist yet when this script
				// starts.
				hopeInput = RewiredWrapper.Hope;
			}
			
			if (hopeInput.RepeatingButtonPressEx("floor"))
			{
				GoingUp();
			}
			else if (hopeInput.RepeatingNegativeButtonPressEx("floor"))
			{
				GoingDown();
			}
        }
    }
    /// <summary>
    /// Steps up with wraparound and skips unrevealed floors by recursing, then passes index + 1
    /// because FloorClicked expects a 1-based ID. Example: with three floors, current 1 and floor 2
    /// hidden, the steps are 2 (hidden), then 0, so FloorClicked(1) is called.
    /// </summary>
    private void GoingUp()
    {
        currentFloor++;
        if (currentFloor >= mapInfo.Length)
        {
            currentFloor = 0;
        }
        if (!mapInfo[currentFloor].revealed)
        {
            GoingUp();
        }
        else
        {
            FloorClicked(currentFloor+1);
        }
    }
    /// <summary>
    /// Mirrors GoingUp: steps down, wraps from -1 to the last floor, skips unrevealed floors and
    /// passes the 1-based ID.
    /// </summary>
    private void GoingDown()
    {
        currentFloor--;
        if (currentFloor < 0)
        {
            currentFloor = mapInfo.Length - 1;
        }
        if (!mapInfo[currentFloor].revealed)
        {
            GoingDown();
        }
        else
        {
            FloorClicked(currentFloor + 1);
        }
    }
	#endregion
}
