using UnityEngine;
using PlatformVersioningSystem;

public class UIMainMenuSocialButtonSpriteManager : MonoBehaviour
{
	UI2DSpriteAnimationButtonController buttonController;
	
	[SerializeField]
	UI2DSpriteAnimationButtonStyle steamButtonStyle;
	
	[SerializeField]
	UI2DSpriteAnimationButtonStyle gameCenterButtonStyle;
	
	[SerializeField]
	UI2DSpriteAnimationButtonStyle googlePlayButtonStyle;
	
	[SerializeField]
	UI2DSpriteAnimationButtonStyle amazonButtonStyle;
	
	
	// currently only mobile social platform code is player for. The platform dependent sprite is index #2
	const int PLATFORM_SPECIFIC_SPRITE_INDEX_ON_BUTTON_CONTROLLER = 2;
	
	/// <summary>
	/// Start relies on this controller being on the same object. It is not null-checked.
	/// </summary>
	void Awake()
	{
		buttonController = GetComponent<UI2DSpriteAnimationButtonController>();
	}
	
	void Start () 
	{
		// I don't know why I have to do this, but it keeps producing an error.
		int index = PLATFORM_SPECIFIC_SPRITE_INDEX_ON_BUTTON_CONTROLLER; 
		
		UI2DSpriteAnimationButtonStyle socialButtonToTestFor;
		
		// Picks the social service style for the build's store. Desktop and unknown platforms get
		// none.
		switch(BuildPlatformUtil.GetPlatform()) {
		case(BuildPlatform.AMAZON):
			socialButtonToTestFor = amazonButtonStyle;
			break;
		case(BuildPlatform.ANDROID):
			socialButtonToTestFor = googlePlayButtonStyle;
			break;
		case(BuildPlatform.PC):
		case(BuildPlatform.MAC):
			socialButtonToTestFor = null;
			break;
		case(BuildPlatform.IOS):
			socialButtonToTestFor = gameCenterButtonStyle;
			break;
		default:
			socialButtonToTestFor = null;
			break;		
		}
		
		// Slot 2 on the controller holds the platform sprite. With no style, the slot is disabled
		// so the serialized sprite does not show.
		if(socialButtonToTestFor != null)
		{
			buttonController.TargetSprites[index].TargetButtonStyle = socialButtonToTestFor;
		}
		else
		{
			// else turn off the sprite
			buttonController.DisableTargetSprite(index);
		}

	}
}
