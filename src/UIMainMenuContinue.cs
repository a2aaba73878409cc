/*
 * Switches between a buy window and a thanks window when this menu content is shown, hidden or
 * thanked.
 */
using UnityEngine;

public class UIMainMenuContinue : UIMainMenuContentManager 
{
	public UIPanel windowBuy;
	public UIPanel windowThanks;

	protected override void OnShow() {
		windowBuy.gameObject.SetActive(true);
		windowThanks.gameObject.SetActive(false);
	}

	/// <summary>
	/// Swaps the buy window out for the thanks window; OnShow brings the buy window back.
	/// </summary>
	public void Thanks(){
		windowBuy.gameObject.SetActive(false);
		windowThanks.gameObject.SetActive(true);
	}

	protected override void OnHide() {
		windowBuy.gameObject.SetActive(false);
		windowThanks.gameObject.SetActive(false);
	}
}
