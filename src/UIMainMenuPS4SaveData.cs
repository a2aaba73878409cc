/*
 * A save-data page with load, new-game and delete buttons. Enabling the component subscribes the
 * three click handlers and disabling removes them. Showing the page makes the buttons clickable
 * and restarts their text effect, and hiding it deactivates the whole object.
 */
using UnityEngine;

public class UIMainMenuPS4SaveData : UIMainMenuContentManager 
{
	public UIGenericClickButton loadGameButton;
	public UIGenericClickButton newGameButton;
	public UIGenericClickButton deleteGameButton;
	
	private void OnEnable ()
	{
		// These additions are paired one for one with the removals in OnDisable, so enabling the
		// object again does not stack a second copy of any handler.
		loadGameButton.clickedEvent += loadGameButton_clickedEvent;
		newGameButton.clickedEvent  += newGameButton_clickedEvent;
		deleteGameButton.clickedEvent += deleteGameButton_clickedEvent;
	}
	private void OnDisable ()
	{
		loadGameButton.clickedEvent -= loadGameButton_clickedEvent;
		newGameButton.clickedEvent  -= newGameButton_clickedEvent;
		deleteGameButton.clickedEvent -= deleteGameButton_clickedEvent;
	}
	
	protected override void OnShow ()
	{
		ShowAllButtons (); 
	}
		
	protected override void OnHide ()
	{
		// Deactivating the object also runs OnDisable, so hiding the page drops the button
		// subscriptions as well.
		this.gameObject.SetActive(false);
	}
	
	public void ShowAllButtons()
	{
		// Each button gets its collider back so it takes input, then its localized label and a
		// restarted zapping effect. HideAllButtons reverses only the collider part.
		loadGameButton.GetComponent<Collider>().enabled = true; 
		loadGameButton.GetComponentInChildren<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPS4SaveData23231164"), true); // Load Game
		loadGameButton.GetComponentInChildren<UIMainMenuZappingText>().StartZappingEffect();
		
		newGameButton.GetComponent<Collider>().enabled = true; 
		newGameButton.GetComponentInChildren<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPS4SaveData62157112") , true); // New Game
		newGameButton.GetComponentInChildren<UIMainMenuZappingText>().StartZappingEffect();
				
		deleteGameButton.GetComponent<Collider>().enabled = true; 		
		deleteGameButton.GetComponentInChildren<UIMainMenuZappingText>().SetMainText(HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuPS4SaveData91178504"), true); // Delete Save Data
		deleteGameButton.GetComponentInChildren<UIMainMenuZappingText>().StartZappingEffect();
	}
	
	public void HideAllButtons()
	{
		// Only the colliders are turned off, so the buttons stay on screen with their text but
		// cannot be clicked.
		loadGameButton.GetComponent<Collider>().enabled = false; 
		newGameButton.GetComponent<Collider>().enabled = false; 
		deleteGameButton.GetComponent<Collider>().enabled = false; 
	}
	
	void newGameButton_clickedEvent ()
	{
	}
		
	void loadGameButton_clickedEvent ()
	{
	}
	
	void deleteGameButton_clickedEvent ()
	{
	}
	
	void ClearLoadingScreen()
	{
		Singleton<UIMainMenu>.Instance.LaunchUI_LoadingCard(false);
		Singleton<UIMainMenu>.Instance.ActivateInputBlocker3D( false );
	}
	
	/// <summary>
	/// This does the same as ClearLoadingScreen, closing the loading card and lifting the 3D input
	/// blocker, whatever the value of success.
	/// </summary>
	void PS4GameChosen(bool success)
	{
		Singleton<UIMainMenu>.Instance.LaunchUI_LoadingCard(false);
		Singleton<UIMainMenu>.Instance.ActivateInputBlocker3D( false );
	}
}
