/*
 * Confirms quitting: it swaps the home and current panels, plays the confirm sound, switches
 * NetworkMode back to Gameplay and then launches the main menu.
 */
using UnityEngine;


public class UINetworkConfirmQuitButton : MonoBehaviour {
	[SerializeField] private Transform home;
	[SerializeField] private Transform current;

	void OnClick() {
		if ( home != null ) {
			home.gameObject.SetActive(true);
		}
		
		if( current != null ) {
			current.gameObject.SetActive(false);
		}

		if ( UINetwork.Instance != null ) {
			UINetwork.Instance.PlaySoundEffect("UI_Network_Confirm");
		}

		Confirmed();
	}

	void Confirmed() {

		// The mode is switched before the main menu is launched.
		NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);

		GlobalAppController.LaunchMainMenu();
	}
}
