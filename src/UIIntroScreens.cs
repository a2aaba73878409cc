/*
 * Plays the startup logo cards. Each card's panel fades in, holds for a set time, and fades out
 * before the next card, and after the last card the main menu is set up. The state moves
 * LogoCards, FadingOut (HidePanel), OnPanelHideComplete, ShowTitleCard, FadingIn,
 * OnPanelShowComplete and back to LogoCards, driven by iTween callbacks found by method name.
 * Awake drops cards per platform, and LaunchLogoScreens resets the counters and builds the
 * headphone texts before the sequence starts. While the headphone card shows, a label cycles
 * through two localized lines, fading each one out and the next one in.
 */
using UnityEngine;
using PlatformVersioningSystem;
using System.Collections.Generic;


public class UIIntroScreens : MonoBehaviour {

	#region Constants

	/// <summary>
	/// The card timer starts at _timeBetweenLogoCards minus this, so with 4 s the first card is
	/// triggered after 0.5 s.
	/// </summary>
	private const float delayToStartLogoCards = 0.5f;

	private const float panelFadeInDuration = 1.2f;
	private const float panelFadeOutDuration = 1.2f;

	private const float labelFadeInDuration = 0.8f;
	private const float labelFadeOutDuration = 0.65f;

	private const float _timeBetweenHeadphoneTexts = 2.6f;

	/// <summary>
	/// Card indices are 0 or more, and LaunchLogoScreens starts at -1, so -2 never matches any card
	/// index.
	/// </summary>
	private const int INVALIDATE_HEADPHONE_INDEX = -2;

	#endregion

	#region Enum

	/// <summary>
	/// LogoCards is the holding state in which Update counts time. FadingIn and FadingOut cover the
	/// panel tweens.
	/// </summary>
	private enum IntroState {

		LogoCards,
		FadingIn,
		FadingOut,
		RepubliqueScreen = 2
	}

	#endregion

	[SerializeField]
	private UIPanel _logoCardsPanel;

	[SerializeField]
	private UILabel _logoLabel;

	[SerializeField]
	private List<UISprite> _logoCardImages = null;

	/// <summary>
	/// Hold time per card, counted from the end of its fade-in, because OnPanelShowComplete resets
	/// the timer.
	/// </summary>
	[SerializeField]
	private float _timeBetweenLogoCards = 4f;

	/// <summary>
	/// List index of the headphone card, or -2 once that card has been removed.
	/// </summary>
	private int _headphoneIndex = 0;
	[SerializeField]
	private float _headphoneDisplayTime = 0f;

	private int _currentLogoCardIndex = 0;
	private float _currentLogoCardTime = 0;
	private float _currentLabelTime = 0;

	/// <summary>
	/// Text waiting to be applied once the label has faded out.
	/// </summary>
	private string _textToBeSetOnLabel;
	/// <summary>
	/// True while a label tween runs. It pauses the headphone text timer and blocks new label
	/// fades.
	/// </summary>
	private bool _isLabelFading;

	private string[] _headphoneTexts;
	private int _currentHeadphoneTextIndex = 0;

	IntroState _currentState = IntroState.LogoCards;

	private AudioCuePlayer staticNoiseSoundEffect;

	private void Awake() {

		// Looked up before any card is removed. FindTargetSpriteIndex gives 0 when no card has
		// that name.
		_headphoneIndex = FindTargetSpriteIndex("Headphones");

		// iOS keeps the headphone card, the other listed platforms drop it, and platforms not
		// listed keep every card.
		switch(BuildPlatformUtil.GetPlatform())
		{
		case BuildPlatform.PC:
		case BuildPlatform.MAC:
			RemoveHeadphonesLogo();
			RemoveNISLogo();
			break;
		case BuildPlatform.PS4:
			RemoveHeadphonesLogo();
			RemoveNISLogo();
			break;
		case BuildPlatform.ANDROID:
		case BuildPlatform.AMAZON:
			RemoveHeadphonesLogo();
			RemoveNISLogo();
			break;
		case BuildPlatform.IOS:
			RemoveNISLogo();
			break;
		}
	}

	public void RemoveDarkwindLogo() {

		RemoveLogo("Logo_Darkwind");
	}

	public void RemoveHeadphonesLogo() {
		
		RemoveLogo("Headphones");

		// Invalidate index so no failed intro text events are triggered.
		_headphoneIndex = INVALIDATE_HEADPHONE_INDEX;
	}
	
	public void RemoveNISLogo() {
		
		RemoveLogo("Logo_NISAmerica");
	}

	/// <summary>
	/// A name that is not found gives index 0, so the named card must be in the list or the first
	/// card is hidden and removed instead.
	/// </summary>
	public void RemoveLogo(string logoName) {

		int logoIndex = FindTargetSpriteIndex(logoName);
		_logoCardImages[logoIndex].gameObject.SetActive(false);
		_logoCardImages.RemoveAt(logoIndex);
	}
		
	/// <summary>
	/// The index starts at -1 so that the first SkipToNextTitleCard moves it to card 0.
	/// </summary>
	public void LaunchLogoScreens() {
		_currentState = IntroState.LogoCards;
		_currentLogoCardIndex = -1;
		_currentLogoCardTime = _timeBetweenLogoCards - delayToStartLogoCards;
		_currentLabelTime = 0;
		
		_logoCardsPanel.alpha = 0f;
		_logoLabel.alpha = 0f;
		_currentHeadphoneTextIndex = 0;
		
		_headphoneTexts = new string[]{
			HardcodedLocalizedTextManager.getLocalizedString("UIIntroScreens35554008"),
			HardcodedLocalizedTextManager.getLocalizedString("UIIntroScreens95724784")
		};

		if(UIMainMenu.Instance != null)
		{
			staticNoiseSoundEffect = UIMainMenu.Instance.PlaySoundEffect("UI_MAINMENU_INTROSTATIC");
		}
		else
		{
			staticNoiseSoundEffect = null;
		}
	}

	void OnDestroy() {
		
		if(staticNoiseSoundEffect != null)
		{
			staticNoiseSoundEffect.Stop();
		}
	}

	/// <summary>
	/// Card time only grows in LogoCards, so fades do not count toward the hold time.
	/// </summary>
	void Update() {
		if (_currentState == IntroState.LogoCards) {
			_currentLogoCardTime += Time.deltaTime;

			float timeToNextCard = 0;

			if (_currentLogoCardIndex != _headphoneIndex) {
				timeToNextCard = _timeBetweenLogoCards;
			} else {
				timeToNextCard = _headphoneDisplayTime;

				// If headphone card is active, show sequence of text.
				if (!_isLabelFading && _currentHeadphoneTextIndex < _headphoneTexts.Length) {
					// With two texts: text 0 appears with the card, after 2.6 s the index moves to
					// 1 and text 1 fades in, and after another 2.6 s the index reaches 2. The
					// label then fades to empty and the counting stops.
					_currentLabelTime += Time.deltaTime;

					if(_currentLabelTime > _timeBetweenHeadphoneTexts) {
						_currentHeadphoneTextIndex += 1;

						if(_currentHeadphoneTextIndex < _headphoneTexts.Length) {
							DisplayNewTextOnLabel(_headphoneTexts[_currentHeadphoneTextIndex]);
							_currentLabelTime = 0;
						} else {
							DisplayNewTextOnLabel(string.Empty);
						}
					}
				}
			}

			// After the hold time the card is skipped just as a button press would skip it.
			if (_currentLogoCardTime > timeToNextCard) {
				SkipToNextTitleCard();
			}
		}

		// A Confirm press only skips once the panel alpha is above 0.15.
		if(RewiredWrapper.Hope != null && RewiredWrapper.Hope.GetButtonDown("Confirm")  && _logoCardsPanel.alpha > 0.15f)
		{
			SkipToNextTitleCard();
		}
	}

	/// <summary>
	/// Returns the first card whose GameObject name matches, or 0 if none does.
	/// </summary>
	private int FindTargetSpriteIndex(string targetGameObjectName) {

		int targetIndex = 0;

		for(int i = 0; i < _logoCardImages.Count; i++) {
			if(_logoCardImages[i].gameObject.name == targetGameObjectName) {
				targetIndex = i;
				break;
			}
		}

		return targetIndex;
	}

	/// <summary>
	/// An index past the list end changes neither the panel nor the state. The headphone check
	/// below still runs.
	/// </summary>
	private void ShowTitleCard(int logoCardIndex) {

		if (logoCardIndex < _logoCardImages.Count) {
			for (int i = 0; i < _logoCardImages.Count; i++) {
				_logoCardImages[i].gameObject.SetActive(false);
			}	

			//show the next logo
			_logoCardImages[logoCardIndex].gameObject.SetActive(true);
			
			//fade in the logo
			// Drops a running tween so two alpha tweens do not fight over the panel.
			iTween.StopByName(gameObject, "PanelFade");

			// Fades from the current alpha, so a card that is partly visible continues upward
			// rather than jumping.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", _logoCardsPanel.alpha,
				"to", 1,
				"time", panelFadeInDuration,
				"delay", 0,
				"name", "PanelFade",
				"onupdate", "ChangingPanelAlpha",
				"oncomplete", "OnPanelShowComplete",
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuad
			));
			
			_currentState = IntroState.FadingIn;
		} 

		// Starts the headphone text sequence from its first line.
		if(logoCardIndex == _headphoneIndex) {
			_currentHeadphoneTextIndex = 0;

			if(_headphoneTexts.Length > 0) {
				DisplayNewTextOnLabel(_headphoneTexts[_currentHeadphoneTextIndex]);							
			}
		}
	}
	
	/// <summary>
	/// Resets the timer so the hold time starts only now.
	/// </summary>
	private void OnPanelShowComplete() {
		
		_currentState = IntroState.LogoCards;
		_currentLogoCardTime = 0;
	}
	
	private void ChangingPanelAlpha(float val) {
		
		_logoCardsPanel.alpha = val;
	}
	
	/// <summary>
	/// Uses speed instead of time, so the fade-out length scales with the current alpha: from 1 it
	/// takes 1.2 s, from 0.5 it takes 0.6 s.
	/// </summary>
	public void HidePanel() {

		iTween.StopByName(gameObject, "PanelFade");

		iTween.ValueTo(gameObject, iTween.Hash(
				"from", _logoCardsPanel.alpha,
    		    "to", 0,
    		    "speed", 1 / panelFadeInDuration,
    		    "delay", 0,
    		    "name", "PanelFade",
    		    "onupdate", "ChangingPanelAlpha",
    		    "oncomplete", "OnPanelHideComplete",
    		    "ignoretimescale", true,
    		    "easetype", iTween.EaseType.easeInQuad
		));

		_currentState = IntroState.FadingOut;
	}

	/// <summary>
	/// Shows the card chosen by SkipToNextTitleCard, or hands over to the main menu once the index
	/// passes the last card.
	/// </summary>
	private void OnPanelHideComplete() {

		if (_currentLogoCardIndex < _logoCardImages.Count) {
			ShowTitleCard(_currentLogoCardIndex);
		} else {
			_currentState = IntroState.FadingOut;
			ActivateRepubliqueScreen();
		}
	}
	
	/// <summary>
	/// Ignored while fading out, so repeated presses or a timer during a fade-out cannot skip more
	/// than one card.
	/// </summary>
	public void SkipToNextTitleCard() {	

		if (_currentState != IntroState.FadingOut) {
			_currentLogoCardIndex++;
			HidePanel();
		}
	}

	/// <summary>
	/// The pending text is stored before the fade check, so if a fade is already running, that fade
	/// applies the newest text. An invisible label gets its text at once.
	/// </summary>
	private void DisplayNewTextOnLabel(string newText) {

		if(_logoLabel != null) {
			_textToBeSetOnLabel = newText;

			if(_logoLabel.alpha < Mathf.Epsilon) {
				OnLabelHideComplete();
			} else if(_isLabelFading == false) {
				iTween.ValueTo(gameObject, iTween.Hash(
		    		"from", _logoLabel.alpha,
		    		"to", 0f,
		    		"time", labelFadeOutDuration,
		    		"delay", 0f,
		    		"onupdate", "ChangingLabelAlpha",
		    		"oncomplete", "OnLabelHideComplete",
		    		"ignoretimescale", true,
		    		"easetype", iTween.EaseType.easeInQuad
				));

				_isLabelFading = true;
			} else {
				Debug.LogWarning("[UIIntroScreens] Trying to fade Label but it's already in fading process.", this);
			}
		}
	}

	private void ChangingLabelAlpha(float val) {

		_logoLabel.alpha = val;
	}

	/// <summary>
	/// Empty text ends the sequence with the label left at its faded-out alpha. Other text fades
	/// the label back in.
	/// </summary>
	private void OnLabelHideComplete() {
		_isLabelFading = false;
		_logoLabel.text = _textToBeSetOnLabel;
		
		if(string.IsNullOrEmpty(_textToBeSetOnLabel) == false) {
			_textToBeSetOnLabel = string.Empty;

			if(_isLabelFading == false) {
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", _logoLabel.alpha,
					"to", 1f,
					"time", labelFadeInDuration,
					"delay", 0f,
					"onupdate", "ChangingLabelAlpha",
					"oncomplete", "OnLabelShowComplete",
					"ignoretimescale", true,
					"easetype", iTween.EaseType.easeInQuad
				));

				_isLabelFading = true;
			} else {
				Debug.LogWarning("[UIIntroScreens] Trying to fade Label but it's already in fading process.", this);
			}
		}
	}

	private void OnLabelShowComplete() {

		_isLabelFading = false;
	}

	/// <summary>
	/// Also stops the static noise that LaunchLogoScreens started.
	/// </summary>
	private void ActivateRepubliqueScreen() {
		if (IntroSpawner.Instance != null) {
			IntroSpawner.Instance.InitializeMainMenu ();
		}

		if(staticNoiseSoundEffect != null) {
			staticNoiseSoundEffect.Stop();
		}
	}
}
