/*
 * Main-menu social page. Awake shows at most one platform-services icon, picked by build platform.
 * While the page is shown, the social buttons open external pages and the services button opens
 * the platform's sign-in or overlay. Show stops any running fade, makes the panel opaque and
 * subscribes the click handlers. Hide removes the handlers and starts a fade that deactivates the
 * object once the alpha reaches zero. The podcast button is wired once in Awake and asks for
 * confirmation before opening its feed.
 */
using UnityEngine;
using System.Collections;
using PlatformVersioningSystem;

public class UIMainMenuSocialRoot : UIMainMenuContentManager
{
	
	private const string MainMenuAudioCueSheet = "UI_MAIN_MENU";	
	public const string AudioCue_Checkmark = "UI_MAINMENU_CHECKMARK";
	
		
	[SerializeField] public UIGenericClickButton twitterButton;
	[SerializeField] public UIGenericClickButton facebookButton;
	[SerializeField] public UIGenericClickButton instagramButton;
	
	[SerializeField] public UIGenericClickButton gameCenterButton;
	[SerializeField] private GenericUIClickButtonCallback podcastButton;
	private UIPanel uiPanel;

	[SerializeField] private UI2DSprite gameCenterButtonSprite;
	[SerializeField] private UI2DSprite amazonGameCircleSprite;
	[SerializeField] private UI2DSprite googlePlayGamesSprite;
	[SerializeField] private UI2DSprite steamCommunitySprite; // PC / Mac
	
	private BuildPlatform buildPlatform;

	/// <summary>
	/// Holds the last state applied by SetGameCenterButtonState. It starts false, so a first call
	/// with false changes nothing.
	/// </summary>
	private bool cachedGameCenterButtonState;
	/// <summary>
	/// Handle of the running fade-out, kept so that Show can stop it.
	/// </summary>
	private Coroutine fadeCoroutine;

	
	// Use this for initialization
	void Awake()
	{
		uiPanel = GetComponent<UIPanel> ();
		// All four service icons are hidden first and then at most one is enabled. Desktop builds
		// pass the outer check but enable none, so PC and Mac show no icon.
		googlePlayGamesSprite.enabled = false;
		amazonGameCircleSprite.enabled = false;
		gameCenterButtonSprite.enabled = false;
		steamCommunitySprite.enabled = false;

		buildPlatform = BuildPlatformUtil.GetPlatform();

		if(buildPlatform == BuildPlatform.ANDROID || buildPlatform == BuildPlatform.AMAZON || BuildPlatformUtil.IsDesktopPlatform())
		{
			if(buildPlatform == BuildPlatform.ANDROID)
				googlePlayGamesSprite.enabled = true;
			if(buildPlatform == BuildPlatform.AMAZON)
				amazonGameCircleSprite.enabled = true;
		}
		else if(buildPlatform == BuildPlatform.IOS)
		     gameCenterButtonSprite.enabled = true;
		
		podcastButton.RegisterCallback(handlePodcastButtonClick);
	}
	
	private void Show()
	{
		// Without this step, a fade left running by Hide would keep lowering the alpha and then
		// deactivate the page that was just shown.
		if(fadeCoroutine != null)
		{
			StopCoroutine(fadeCoroutine);
			fadeCoroutine = null;
		}
		uiPanel.alpha = 1.0f;
		// Show and Hide must alternate, since each call to Show adds all four handlers again.
		twitterButton.clickedEvent += handleTwitterClicked;
		facebookButton.clickedEvent += handleFacebookClicked;
		instagramButton.clickedEvent += handleInstagramClicked;
		gameCenterButton.clickedEvent += handleGameCenterClicked;
	}
	
	private void Hide()
	{		
		twitterButton.clickedEvent -= handleTwitterClicked;
		facebookButton.clickedEvent -= handleFacebookClicked;
		instagramButton.clickedEvent -= handleInstagramClicked;
		gameCenterButton.clickedEvent -= handleGameCenterClicked;
		
		// The handlers are removed before the fade starts, so the buttons ignore clicks while the
		// panel fades out.
		fadeCoroutine = StartCoroutine(fadeOut());
	}
	

	
	private void OnDestroy()
	{		
		// The null checks skip buttons that were already destroyed. Removing a handler that was
		// never added has no effect on a C# event.
		if(twitterButton != null) 		twitterButton.clickedEvent -= handleTwitterClicked;
		if(facebookButton != null) 		facebookButton.clickedEvent -= handleFacebookClicked; 
		if(instagramButton != null) 	instagramButton.clickedEvent -= handleInstagramClicked; 
		if(gameCenterButton != null) 	gameCenterButton.clickedEvent -= handleGameCenterClicked; 
	} // OnDestroy

	// Update is called once per frame
	void Update()
	{
		
	} // Update
	
	public AudioCuePlayer PlaySoundEffect(string audioCue)
	{
		// Cues always come from the main-menu cue sheet and play at the world origin.
		return AudioCuePlayer.PlayAudioCue(MainMenuAudioCueSheet, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}
	
	private void SetGameCenterButtonState(bool newState)
	{
		if(cachedGameCenterButtonState != newState)
		{
			// The disabled state dims the button to 0.15 opacity and turns off its collider so it
			// cannot be pressed. The cached state skips the work when nothing changes.
			float alpha = newState ? 1.0f : .15f;
			gameCenterButton.GetComponent<UIWidget>().alpha = alpha;
			gameCenterButton.GetComponent<BoxCollider>().enabled = newState;
			cachedGameCenterButtonState = newState;
		}
	}
	
	private IEnumerator fadeOut()
	{
		while(uiPanel.alpha > 0.0f)
		{
			// The alpha drops by one unit per second of frame time, so a fully opaque panel fades
			// in about one second. At 60 frames per second each frame takes off about 0.017.
			uiPanel.alpha -= Time.deltaTime * 1.0f;
			yield return null;
		}
		// This line runs only after the loop finishes, so a fade stopped by Show leaves the object
		// active.
		this.gameObject.SetActive(false);
	}
	
	private void OnSignIn(bool success)
	{
		if(success)
		{
			// Only a successful sign-in opens the submenu and sets the stored option that asks for
			// automatic sign-in, which is then saved.
			Singleton<UIMainMenu>.Instance.ChangeContent(UIMainMenu.Content.GooglePlaySubMenu);
			GlobalSingletonWrapper<GlobalAppController>.Instance.LoadGameOptions().ShouldLogUserIn = true;
			GlobalSingletonWrapper<GlobalAppController>.Instance.SaveGameOptions(false);
		} // if user has signed in
	} // onSignIn

	#region Button Handlers

	private void handleGameCenterClicked()
	{
		// Amazon, PC, Mac and any other platform do nothing. Android opens the submenu if the
		// player is already signed in, and otherwise asks them to sign in, with OnSignIn handling
		// the result. iOS opens the platform overlay.
		switch (buildPlatform) {
		case BuildPlatform.AMAZON:
			break;
		case BuildPlatform.ANDROID:
			if(GooglePlayGamesBridge.isAuthenticated())
				Singleton<UIMainMenu>.Instance.ChangeContent(UIMainMenu.Content.GooglePlaySubMenu);
			else
				GooglePlayGamesBridge.AskToAuthenticatePlayer(OnSignIn);
			break;
		case BuildPlatform.IOS:
			GameCenterManagerBridge.DisplayGameCenterViewController();
			break;
		case BuildPlatform.PC:
		case BuildPlatform.MAC:
			break;
		default:
			break;
		}
	}
	
	private void handleInstagramClicked()
	{
		PlaySoundEffect(AudioCue_Checkmark);
		Application.OpenURL("http://instagram.com/examplestudio");
	}
	
	private void handleFacebookClicked()
	{
		PlaySoundEffect(AudioCue_Checkmark);
		Application.OpenURL("https://www.facebook.com/ExampleStudio");
	}
	
	private void handleTwitterClicked()
	{
		PlaySoundEffect(AudioCue_Checkmark);
		Application.OpenURL("https://twitter.com/ExampleStudio");
	}
	
	private void handlePodcastButtonClick()
	{
		PlaySoundEffect(AudioCue_Checkmark);
		
		string title = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuSocialRoot18210722");
		string noText = HardcodedLocalizedTextManager.getLocalizedString("iCloudPlayerPrefs83731496");
		string yesText = HardcodedLocalizedTextManager.getLocalizedString("DLCLevelManager1608217"); 
		string openURLText = string.Empty;
		
		openURLText = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuSocialRoot95243928");
		
		// Only a positive answer opens the feed address. The title and message shown in the alert
		// come from localized keys.
		DWAlertWrapper.ShowAlert(
			obj=> { if(obj == DWAlertWrapper.ReturnValue.Positive) Application.OpenURL("http://studio-radio.example/rss"); },
			title,
			openURLText,
			noText,yesText,
			DWAlertWrapper.ALERT_BEHAVIOR.YES_NO);
	}

	#endregion
}
