using System;
using UnityEngine;

/// <summary>
/// Options screen driven by gamepad. allOptions and allLabels are indexed together by selection, so
/// allLabels needs at least as many entries as allOptions.
/// </summary>
public class UIInGameOptionsMenu : MonoBehaviour
{
	private const float UI_ANIM_SPEED = 0.3f;

	[SerializeField] private UIFont gamepadLabelFont = null;
	/// <summary>
	/// Keeps the font the labels had before the gamepad font replaced it.
	/// </summary>
	private UnityEngine.Object nonGamepadLabelFont = null;

	[SerializeField] private UILabel[] allLabels = null;
	[SerializeField] private UISprite[] allOptions = null;
	
	private GameOptionsSaveData gameOptions;

	private Rewired.Player hopeInput;

	private int selection = 0;
	
	void Start()
	{ 
		// The input player is only fetched in gamepad mode; Update keeps retrying while it is
		// null.
		if ( InGameOptions.Instance.GamepadMode )
		{
			hopeInput = RewiredWrapper.Hope;
		}

		if ( gamepadLabelFont && InGameOptions.Instance.GamepadMode )
		{
			for ( int i=0; i<allLabels.Length; i++ )
			{
				// Only the first label's font is kept, so this assumes all labels start with the
				// same font.
				if ( nonGamepadLabelFont == null )
					nonGamepadLabelFont = allLabels[i].ambigiousFont;

				allLabels[i].ambigiousFont = gamepadLabelFont;
			}
		}

		// With no GlobalAppController, gameOptions stays null, the elements are never initialized,
		// and every setter below does nothing.
		if ( GlobalSingletonWrapper<GlobalAppController>.Instance != null )
		{
			gameOptions = GlobalSingletonWrapper<GlobalAppController>.Instance.LoadGameOptions();
		}

		if ( gameOptions != null )
		{
			//Subtitles - bool
			allOptions[0].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptions29220942" ) );
			allOptions[0].GetComponent<UIMainMenuOptionsToggleElement>().InitializeValue( gameOptions.IsSubtitlesOn, SetSubtitlesEnableState );

			//Objective Marker - bool
			allOptions[1].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptionPC94720112" ) );
			allOptions[1].GetComponent<UIMainMenuOptionsToggleElement>().InitializeValue( gameOptions.IsDestinationMarkerOn, SetShowObjectiveMarkerState );			

			//Camera Speed Zoom - float
			allOptions[2].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptionPC45165796" ) );
			allOptions[2].GetComponent<UIMainMenuOptionsSliderElement>().InitializeValue( gameOptions.CameraZoomSensitivity, SetCameraZoomSpeed );

			//Camera Speed Panning - float
			allOptions[3].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptionPC60458272" ) );
			allOptions[3].GetComponent<UIMainMenuOptionsSliderElement>().InitializeValue( gameOptions.CameraRotationSpeed, SetCameraPanSpeed );

			//Camera Invert X - bool
			allOptions[4].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptions34562124" ) );
			allOptions[4].GetComponent<UIMainMenuOptionsToggleElement>().InitializeValue( gameOptions.IsXAxisInvertOn, SetCameraXAxisInvertState );

			//Camera Invert Y - bool
			allOptions[5].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptions38819616" ) );
			allOptions[5].GetComponent<UIMainMenuOptionsToggleElement>().InitializeValue( gameOptions.IsYAxisInvertOn, SetCameraYAxisInvertState );

			//Music Volume - float
			allOptions[6].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptions49901800" ) );
			allOptions[6].GetComponent<UIMainMenuOptionsSliderElement>().InitializeValue( gameOptions.MusicVolume, SetMusicVolume );

			//Sound Volume  - float
			allOptions[7].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptions78735520" ) );
			allOptions[7].GetComponent<UIMainMenuOptionsSliderElement>().InitializeValue( gameOptions.SfxVolume, SetSoundVolume );

			//Gamma - float
			allOptions[8].GetComponent<UIMainMenuOptionsElement>().InitializeText( HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuOptionPC52627392" ) );
			// The gamma slider works on the normalized value, matching SetGamma, and not on the
			// raw gamma.
			allOptions[8].GetComponent<UIMainMenuOptionsSliderElement>().InitializeValue( gameOptions.Gamma.NormalizedValue, SetGamma );
		}		
	}

	//returns the highlight to the first option
	public void Reset()
	{
		selection = 0;
		// A duration of 0 applies the colour at once, with no fade.
		TweenColor.Begin( allLabels[0].gameObject, 0.0f, NetworkMode.COLOR_SELECTED );		

		for ( int i = 1; i < allLabels.Length; i++ )
		{
			TweenColor.Begin( allLabels[i].gameObject, 0.0f, NetworkMode.COLOR_DESELECTED );			
		}
	}
	
	/// change the selected option.
	void Update()
	{
		if ( InGameOptions.Instance.GamepadMode )
		{
			if ( hopeInput != null )
			{
				// The branches are exclusive, so a diagonal input changes the value and leaves the
				// selection alone. Only the horizontal axis gets the 0.2s repeat timing; vertical
				// uses the defaults.
				if ( hopeInput.RepeatingButtonPressEx ( "SelectX", 0.2f, 0.2f ) )
					AlterControlRight();
				else if ( hopeInput.RepeatingNegativeButtonPressEx ( "SelectX", 0.2f, 0.2f ) )
					AlterControlLeft();
				else if ( hopeInput.RepeatingButtonPressEx ( "SelectY" ) )
					PreviousSelection();
				else if ( hopeInput.RepeatingNegativeButtonPressEx ( "SelectY" ) )
					NextSelection();
			}
			else
			{
				// Covers a player that was not ready at Start or gamepad mode being turned on
				// later; this retries every frame until one exists.
				hopeInput = RewiredWrapper.Hope;
			}
		}
	}
	
	void NextSelection()
	{
		int prevSelection = selection;
		selection++;		
		
		// Wraps past the last option back to the first.
		if ( selection == allOptions.Length )
		{
			selection = 0;			
		}
	
		// The old label fades out and the new one fades in over 0.3s.
		TweenColor.Begin( allLabels[prevSelection].gameObject, UI_ANIM_SPEED, NetworkMode.COLOR_DESELECTED );		
		TweenColor.Begin( allLabels[selection].gameObject, UI_ANIM_SPEED, NetworkMode.COLOR_SELECTED );		
	}
	
	void PreviousSelection()
	{		
		int prevSelection = selection;
		selection--;
	
		//loop selection
		if ( selection < 0 )
		{
			selection = allOptions.Length - 1;			
		}
		
		TweenColor.Begin( allLabels[prevSelection].gameObject, UI_ANIM_SPEED, NetworkMode.COLOR_DESELECTED );		
		TweenColor.Begin( allLabels[selection].gameObject, UI_ANIM_SPEED, NetworkMode.COLOR_SELECTED );		
	}
	
	void AlterControlLeft()
	{        				
		// An option is expected to carry either a toggle or a slider. The toggle is checked first.
		UIMainMenuToggle toggleScript = allOptions[selection].GetComponent<UIMainMenuToggle>();
		UISlider sliderScript = allOptions[selection].GetComponent<UISlider>();
		
		//this has a toggle script
		if ( toggleScript != null )
		{
			// Left only ever turns a toggle off; an already-off toggle is left as it is and does
			// not animate.
			if ( toggleScript.isChecked == true )
			{
				toggleScript.isChecked = false;	
				toggleScript.StartAnimationRealtime( false );	
			}
		}
		
		//has a slider script
		else if ( sliderScript != null )
		{
			// Each step is 0.04 of the slider range, so going from 0 to 1 takes 25 presses.
			sliderScript.value -= 0.04f;		
		}
		
	}
	
	void AlterControlRight()
	{		
		UIMainMenuToggle toggleScript = allOptions[selection].GetComponent<UIMainMenuToggle>();
		UISlider sliderScript = allOptions[selection].GetComponent<UISlider>();
		
		//this has a toggle script
		if ( toggleScript != null )
		{
			if ( toggleScript.isChecked == false )
			{
				toggleScript.isChecked = true;	
				toggleScript.StartAnimationRealtime( false );
			}			
		}
		
		//has a slider script
		else if ( sliderScript != null )
		{
			sliderScript.value += 0.04f;
		}
	}

	/// <summary>
	/// Copies every widget's current state into gameOptions, using the same index order as Start,
	/// and then saves.
	/// </summary>
	public void HandleOptionsChanges()
	{
		SetSubtitlesEnableState( allOptions[0].GetComponent<UIMainMenuToggle>().isChecked );
		SetShowObjectiveMarkerState( allOptions[1].GetComponent<UIMainMenuToggle>().isChecked );
		SetCameraZoomSpeed( allOptions[2].GetComponent<UISlider>().value );
		SetCameraPanSpeed( allOptions[3].GetComponent<UISlider>().value );
		SetCameraXAxisInvertState( allOptions[4].GetComponent<UIMainMenuToggle>().isChecked );
		SetCameraYAxisInvertState( allOptions[5].GetComponent<UIMainMenuToggle>().isChecked );
		SetMusicVolume( allOptions[6].GetComponent<UISlider>().value );
		SetSoundVolume( allOptions[7].GetComponent<UISlider>().value );
		SetGamma( allOptions[8].GetComponent<UISlider>().value );

		GlobalSingletonWrapper<GlobalAppController>.Instance.SaveGameOptions( false );
	}

	public void SetSubtitlesEnableState( bool isOn )
	{
		// These setters do nothing before options are loaded or when none could be loaded.
		if ( gameOptions != null )
		{
			gameOptions.IsSubtitlesOn = isOn;	
		}
	}

	private void SetShowObjectiveMarkerState( bool isOn )
	{
		if ( gameOptions != null )
		{
			gameOptions.IsDestinationMarkerOn = isOn;
		}
	}

	/// <summary>
	/// Public interface method to accessing the Zoom Sensitivity setting
	/// </summary>
	/// <param name="normalizedSpeedValue">The normalized zoom speed value</param>
	public void SetCameraZoomSpeed(float normalizedSpeedValue)
	{
		if ( gameOptions != null )
		{
			gameOptions.CameraZoomSensitivity = normalizedSpeedValue;
		}
	}

	/// <summary>
	/// Public interface method to accessing the Camera Sensitivity setting
	/// </summary>
	/// <param name="normalizedSpeedValue">The normalized rotation speed value</param>
	public void SetCameraPanSpeed(float normalizedSpeedValue)
	{
		if ( gameOptions != null )
		{
			gameOptions.CameraRotationSpeed = normalizedSpeedValue;
		}
	}

	/// <summary>
	/// Public interface method for inverting the the X axis, for the camera only
	/// </summary>
	public void SetCameraXAxisInvertState(bool isOn)
	{
		if ( gameOptions != null )
		{
			gameOptions.IsXAxisInvertOn = isOn;
		}
	}

	/// <summary>
	/// Public interface method for inverting the the Y axis, for the camera only
	/// </summary>
	public void SetCameraYAxisInvertState(bool isOn)
	{
		if ( gameOptions != null )
		{
			gameOptions.IsYAxisInvertOn = isOn;
		}
	}

	/// <summary>
	/// Given a normalized value between 0.0 (min volume) and 1.0 (max volume), sets it into the options table
	/// </summary> 
	/// <param name="normalizedVolumeValue">A normalized value from 0 (mute) to 1 (maximum) </param>
	public void SetMusicVolume(float normalizedVolumeValue)
	{
		if ( gameOptions != null )
		{
			gameOptions.MusicVolume = normalizedVolumeValue;
		}
	}

	/// <summary>
	/// Given a normalized value between 0.0 (min volume) and 1.0 (max volume), sets it into the options table
	/// for both sound effects and voice
	/// </summary>
	/// <param name="normalizedSoundValue">A normalized value from 0 (mute) to 1 (maximum) </param>
	public void SetSoundVolume(float normalizedSoundValue)
	{
		if ( gameOptions != null )
		{
			gameOptions.SfxVolume = normalizedSoundValue;
			// A single slider drives both effects and voice, so this always writes the same value
			// to both.
			gameOptions.VoiceVolume = normalizedSoundValue;
		}
	}

	public void SetGamma(float normalizedGammaValue)
	{
		if ( gameOptions != null )
		{
			gameOptions.Gamma.NormalizedValue = normalizedGammaValue;
		}
	}
}
