/*
 * Switches a display background between a sample sprite and a noise sprite.
 */
using UnityEngine;

public class UINetworkDisplay : MonoBehaviour {

	[SerializeField] private UISprite background;

	void Start() {

	}

	public void ShowDisplay(string abilityName) {
		background.spriteName = "display_sample";
	}

	public void HideDisplay() {
		background.spriteName = "display_noise";
	}
}
