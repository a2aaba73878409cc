/*
 * Shows an autosave warning. After a start delay the label and saving circle fade in, and after a
 * minimum time a button prompt fades in. Confirm or Close then fades both out, deactivates this
 * object and starts the intro logos on the main menu. States advance partly in Update on unscaled
 * time and partly in iTween completion callbacks called by name. LaunchAutoSaveWarning starts the
 * sequence only from CLOSED.
 */
using UnityEngine;

public class UIPS4AutoSaveWarning : MonoBehaviour {

	/// <summary>
	/// Update has no case for FADE_WARNING_IN or the FADE_OUT states. Those only end through tween
	/// callbacks.
	/// </summary>
	private enum MenuState {
		CLOSED,
		START,

		FADE_WARNING_IN,
		SHOW_WARNING_ONLY,

		FADE_BUTTON_IN,
		SHOW_WARNING_WITH_PROMPT,

		/// <summary>
		/// The fade-out runs two tweens that each report completion, so the first report moves to
		/// FADE_OUT_2 and the second to FADE_OUT_COMPLETE.
		/// </summary>
		FADE_OUT_1,
		FADE_OUT_2,

		FADE_OUT_COMPLETE
	};

	[SerializeField]
	private UILabel warningLabel;

	[SerializeField]
	private UISprite promptSprite;

	[SerializeField]
	private SavingCircle savingCircle;
	/// <summary>
	/// Fetched in OnEnable and faded together with the warning label.
	/// </summary>
	private UIPanel savingCirclePanel;

	/// <summary>
	/// Used as the duration of every fade, fade-outs included.
	/// </summary>
	public float labelFadeInDuration; 
	public float startUpDelay;
	public float minScreenTime;
	public float maxScreenTime;

	private MenuState state;
	/// <summary>
	/// Reset when START ends and not counted during the fade-in, so with a 1 s delay, a 0.8 s fade
	/// and a minScreenTime of 2 the prompt starts at about 3.8 s.
	/// </summary>
	private float time;

    /// <summary>
    /// Hides the label and prompt first so they can fade in from zero. Calls outside CLOSED change
    /// nothing.
    /// </summary>
    public void LaunchAutoSaveWarning()
    {
        if (state == MenuState.CLOSED)
        {
            if (warningLabel != null)
            {
                warningLabel.alpha = 0;
            }
            if (promptSprite != null)
            {
                promptSprite.alpha = 0;
            }

            state = MenuState.START;
        }
    }

	/// <summary>
	/// Sets the localized warning text and logs any reference left unassigned.
	/// </summary>
	void OnEnable()
	{
		if(warningLabel != null)
		{
			warningLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIPS4AutoSaveWarning49442656");
		}
		else
		{
			Debug.LogError("[UIPS4AutoSaveWarning] Waring Label is not assigned.");
		}

		if(promptSprite == null)
		{
			Debug.LogError("[UIPS4AutoSaveWarning] Button prompt is not assigned.");
		}
		
		if(savingCircle != null)
		{
			savingCirclePanel = savingCircle.GetComponent<UIPanel>();			
			savingCircle.SetCircleType(SavingCircle.CircleType.Saving);
		}
		else
		{
			Debug.LogError("[UIPS4AutoSaveWarning] Saving circle is not assigned.");
		}
	}

	/// <summary>
	/// Runs every frame in every state, so savingCircle must be assigned.
	/// </summary>
	void Update()
	{		
		savingCircle.Show();

		switch(state)
		{ 
			case MenuState.START:
				// NGUI's RealTime is not affected by the time scale, which keeps the delay working
				// while the game is paused.
				time += RealTime.deltaTime;
				
				if(time > startUpDelay)
				{
					time = 0.0f;
					FadeWarningIn();
					state = MenuState.FADE_WARNING_IN;
				}
				break;
				
			case MenuState.SHOW_WARNING_ONLY:
				time += RealTime.deltaTime;
				
				if(time > minScreenTime)
				{
					FadeButtonIn();
					state = MenuState.FADE_BUTTON_IN;
				}
				break;

            // Confirm is accepted while the prompt is still fading in, not only once it is fully
            // shown.
            case MenuState.FADE_BUTTON_IN:                
            case MenuState.SHOW_WARNING_WITH_PROMPT:
                time += RealTime.deltaTime;

                if(RewiredWrapper.Hope != null && RewiredWrapper.Hope.GetButtonDown("Confirm"))
                {
                    Close();
                }
                break;
			
			// Deactivating the object stops Update, so the main menu call runs once.
			case MenuState.FADE_OUT_COMPLETE:
				gameObject.SetActive(false);
				UIMainMenu.Instance.LaunchUI_IntroSplashLogos();
				break;
		}		
	}

	/// <summary>
	/// Only acts once the prompt is fading in or shown. Moving to FADE_OUT_1 makes later calls do
	/// nothing.
	/// </summary>
	public void Close()
	{
		if(state == MenuState.FADE_BUTTON_IN || state == MenuState.SHOW_WARNING_WITH_PROMPT)
		{
			UIMainMenu.Instance.PlaySoundEffect("UI_MAINMENU_CHECKMARK");
			FadeOut();
			state = MenuState.FADE_OUT_1;
		}
	}
	
	private void FadeWarningIn()
	{
		if(warningLabel != null)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", warningLabel.alpha,
				"to", 1f,
				"time", labelFadeInDuration,
				"delay", 0f,
				"onupdate", "ChangingLabelAlpha",
				"oncomplete", "OnLabelShowComplete",
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuad
			));
		}
	}
	
	private void FadeButtonIn()
	{
		if(promptSprite != null)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", promptSprite.alpha,
				"to", 1f,
				"time", labelFadeInDuration,
				"delay", 0f,
				"onupdate", "ChangingButtonAlpha",
				"oncomplete", "OnButtonShowComplete",
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuad
			));
		}		
	}
	
	private void FadeOut()
	{
		// Stops any prompt fade-in still running, so its OnButtonShowComplete cannot overwrite the
		// fade-out state.
		iTween.Stop(gameObject);

		if(warningLabel != null)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", warningLabel.alpha,
				"to", 0f,
				"time", labelFadeInDuration,
				"delay", 0f,
				"onupdate", "ChangingLabelAlpha",
				"oncomplete", "OnFadeOutComplete",
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuad
			));
		}		
		
		// Finishing needs both tweens to reach OnFadeOutComplete, so the label and the prompt must
		// both be assigned.
		if(promptSprite != null)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", promptSprite.alpha,
				"to", 0f,
				"time", labelFadeInDuration,
				"delay", 0f,
				"onupdate", "ChangingButtonAlpha",
				"oncomplete", "OnFadeOutComplete",
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuad
			));
		}
	}
	
	/// <summary>
	/// The saving circle fades in step with the label.
	/// </summary>
	private void ChangingLabelAlpha(float alpha)
	{
		warningLabel.alpha = alpha;
		savingCirclePanel.alpha = alpha;
	}
	
	private void OnLabelShowComplete()
	{
		state = MenuState.SHOW_WARNING_ONLY;
	}
	
	private void ChangingButtonAlpha(float alpha)
	{
		promptSprite.alpha = alpha;
	}
	
	private void OnButtonShowComplete()
	{
		state = MenuState.SHOW_WARNING_WITH_PROMPT;
	}

	private void OnFadeOutComplete()
	{		
		if(state == MenuState.FADE_OUT_1)
		{
			state = MenuState.FADE_OUT_2;
		}
		else if(state == MenuState.FADE_OUT_2)
		{
			state = MenuState.FADE_OUT_COMPLETE;
		}		
	}
}
