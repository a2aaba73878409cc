using System;
using UnityEngine;
/*
//used on UW envData inspection screens
//To implement hook an event to OnCloseButtonTap in code.
//Also, attach a box collider on the same object as this script, and put the UISprite close button into the NGUI. 
*/
public class UIEnvDataCloseButton : MonoBehaviour //wraps an OnClick listener on the attached game object
{	
	public event Action OnCloseButtonTap;

	void Start(){
		// In controller mode the sprite is hidden and Cancel closes the screen.
		if(InGameOptions.Instance.GamepadMode)
		{
			var sprite =  GetComponent<UISprite>();
			if(sprite){
				sprite.enabled = false;
			}

		}
	}

	void OnEnable(){
		if(InGameOptions.Instance.GamepadMode)
		{
			// In controller mode gameplay maps are off while the screen is shown, and only a
			// Cancel press turns them back on.
			RewiredWrapper.DisableMap("Gameplay");
			RewiredWrapper.DisableMap("OMNI");
			RewiredWrapper.DisableMap("GameplayBio");
		}
	}

	void Update(){
		if(InGameOptions.Instance.GamepadMode && RewiredWrapper.Hope != null
		   && RewiredWrapper.Hope.GetButtonDown("Cancel"))
		{
			// Maps come back only once Cancel is released, so the same press can't also act as
			// gameplay input once the screen closes.
			RewiredWrapper.EnableMapOnButtonRelease("OMNI", "Cancel");
			RewiredWrapper.EnableMapOnButtonRelease("Gameplay","Cancel");
			RewiredWrapper.EnableMapOnButtonRelease("GameplayBio","Cancel");
			OnClick();
		}
	}
	void OnClick()
	{
		if(OnCloseButtonTap != null)
		{
			OnCloseButtonTap();
		}
	}
}
