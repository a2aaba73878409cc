/*
 * Shows a localized story-mode caption with a button sprite and pulses both on click. On a click
 * the button dims to 0.1 alpha while the label rises to full; both then fade back, the button to
 * 0.75 and the label to 0. A flag blocks new clicks until the fade-out timer ends. Start disables
 * the component when no label is assigned.
 */
using UnityEngine;
using System.Collections;

public class UIMainMenuProfileSelectStoryModeButton : MonoBehaviour 
{
	#region Prepub-Variables
	
	private const float TEXT_FADE_IN_TIME = 0.35f;
	private const float TEXT_ACTIVE_TIME = 1f;
	private const float TEXT_FADE_OUT_TIME = 0.35f;
	
	[SerializeField]
	private UILabel _storyModeLabelText;

	#endregion
	
	#region Non-Prepub Variables
	
	private bool _fadeAnimationInProgress;
	
	#endregion
	
	public UILabel StoryModeLabelText
	{
		get
		{
			return _storyModeLabelText;	
		}
	}
	
	#region MonoBehaviour Functions
	
	void Start()
	{
		if(_storyModeLabelText == null)
		{
			Debug.LogError("[UIMainMenuProfileSelectStoryModeButton] Start() - Reference not set for story mode icon's text in profile select screen. Turning off the button.");
			this.enabled = false;
			return;
		}
		
		_storyModeLabelText.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuDifficultySelectWindow8398331");
		
		StartFadeOut(this.gameObject);
	}
	
	void OnEnable()
	{
		// Each enable starts the sprite fully transparent and tweens it to full alpha over one
		// second, and hides the label until a click fades it in.
		this.gameObject.GetComponent<UISprite>().alpha = 0;
		TweenAlpha.Begin(this.gameObject, 1f, 1f);
		
		_storyModeLabelText.alpha = 0;
	}
	
	#endregion
	
	void OnClick()
	{
		if(!_fadeAnimationInProgress)
		{
			StartCoroutine(FadeInCoRoutine(this.gameObject));
			StartCoroutine(FadeInCoRoutine(_storyModeLabelText.gameObject));
		}
	}
	
	#region Coroutines
	
	IEnumerator FadeInCoRoutine(GameObject target)
	{
		StartFadeIn(target);
		
		// Both coroutines started by OnClick set this flag and clear it at the end; they run
		// identical real-time waits, so the flag is cleared as the pair finishes.
		_fadeAnimationInProgress = true;
		
		RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
		timer.StartTimer(TEXT_ACTIVE_TIME);
		// The wait starts as the 0.35-second fade-in begins, so the target holds its faded-in
		// alpha for about 0.65 seconds before the fade-out starts.
		while(timer.Iterate())
		{
			yield return null;
		}
		
		StartFadeOut(target);
		
		timer.StartTimer(TEXT_FADE_OUT_TIME);
		while(timer.Iterate())
		{
			yield return null;
		}
		
		_fadeAnimationInProgress = false;
	}
	
	#endregion
	
	private void StartFadeIn(GameObject target)
	{
		float targetAlpha = (target == this.gameObject) ? 0.1f : 1f;
		
		TweenAlpha.Begin(target, TEXT_FADE_IN_TIME, targetAlpha);
	}
	
	private void StartFadeOut(GameObject target)
	{
		float targetAlpha = (target == this.gameObject) ? 0.75f : 0f;
		
		TweenAlpha.Begin(target, TEXT_FADE_OUT_TIME, targetAlpha);
	}
}
