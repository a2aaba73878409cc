/*
 * Shows either the gamepad or the PC/mobile layout, chosen once in Awake from the gamepad option.
 * In gamepad mode a PlaceMine press acts as a click on the sibling UINetworkButtonSlot.
 */
using UnityEngine;

public class UIGamepadSetMine : MonoBehaviour {

	[SerializeField]
	private GameObject pcMobileLayout;

	[SerializeField]
	private GameObject gamepadLayout;

	private UINetworkButtonSlot button;

	void Awake(){
		button = GetComponent<UINetworkButtonSlot>();
		if(InGameOptions.Instance.GamepadMode){
			if(gamepadLayout){
				gamepadLayout.SetActive(true);
			}

			if(pcMobileLayout){
				pcMobileLayout.SetActive(false);
			}
		}else{
			if(gamepadLayout){
				gamepadLayout.SetActive(false);
			}
			
			if(pcMobileLayout){
				pcMobileLayout.SetActive(true);
			}
		}
	}
	
	void Update(){
		if(InGameOptions.Instance.GamepadMode
			&&	RewiredWrapper.Hope.GetButtonDown("PlaceMine")
			&&	button!= null){
			// SendMessage calls OnClick by name, as a real click would.
			button.SendMessage("OnClick");
		}
	}
}
