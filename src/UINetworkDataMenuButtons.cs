/*
 * Acts as one tab button of the network data menu: clicking it asks the assigned UINetwork to show
 * this button's content id, then marks the button as current.
 */
using UnityEngine;

public class UINetworkDataMenuButtons : MonoBehaviour {
	[SerializeField]
	private UINetwork uiNetwork;

	public UISprite sprite;

	public UINetwork.Content id;

	public void SetCurrent() {
		// Uses the object's name plus "c" as the current-state sprite, so the atlas needs both
		// names; the collider is turned off so the current tab can't be clicked again.
		sprite.spriteName = sprite.name + "c";
		GetComponent<Collider>().enabled = false;
	}

	public void Reset() {
		sprite.spriteName = sprite.name;
		GetComponent<Collider>().enabled = true;
	}

	void OnClick() {

		if( uiNetwork != null ) {
			// Clicking the tab that is already shown does nothing.
			if( uiNetwork.CurrentContent != id ) {
				uiNetwork.ChangeContent(id);
				SetCurrent();
				uiNetwork.PlaySoundEffect("UI_InventoryTab");
			}
		}else{
			Debug.LogError("[UINetworkDataMenuButton] No UINetwork assigned on " + name, this);
		}
	}

}
