/*
 * Animates a menu button made of several sprite-animation targets, moving between idle, hover and
 * click states on hover and click messages. Hover or click first resets to idle. Each target's
 * frame list is then built from its style's source sprites and frame order, with framerate and
 * looping set, and the matching legacy Animation clip is chosen. Hover is ignored while clicked,
 * and Update returns to idle once the first target's animation stops playing. The main menu's
 * ContentChanged event also resets the button; it is subscribed in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(UnityEngine.Animation))]
[RequireComponent(typeof(AnimatedAlpha))]
public class UI2DSpriteAnimationButtonController : MonoBehaviour
{
	[SerializeField]
	private UISprite _selectionSprite;
	[SerializeField]
	private UI2DSpriteAnimationButtonTarget[] _targetSprites;

	Animation _animComponent;
	UIWidget _widget;
	/// <summary>
	/// Idle colour restored on reset; it is read from the first target's UI2DSprite in Start, or
	/// replaced by SetColor when cacheColor is set.
	/// </summary>
	Color _cachedIdleColor;

	private enum InternalAnimationState
	{
		Idle,
		Hovering,
		Clicked
	}

	private InternalAnimationState _currentState;
	AnimatedAlpha _animatedAlpha;

	public UI2DSpriteAnimationButtonTarget[] TargetSprites
	{
		get
		{
			return _targetSprites;
		}
		set
		{
			_targetSprites = value;
		}
	}

	void Awake()
	{
		_animComponent = GetComponent<UnityEngine.Animation>();
		_widget = GetComponent<UIWidget>();
		_animatedAlpha = GetComponent<AnimatedAlpha>();
	}

	void Start()
	{
		ValidateComponentProperties();

		Singleton<UIMainMenu>.Instance.ContentChanged += ResetAndDisableAnimation;
		// Must run before ResetAndDisableAnimation, which applies this colour; an empty
		// _targetSprites array throws here.
		_cachedIdleColor = _targetSprites[0].TargetAnimationComponent.GetComponent<UI2DSprite>().color;
		ResetAndDisableAnimation();
	}

	void OnDisable()
	{
		if (_selectionSprite != null)
		{
			_selectionSprite.alpha = 0.0f;
		}
	}

	void OnDestroy()
	{
		if (Singleton<UIMainMenu>.Instance != null)
		{
			Singleton<UIMainMenu>.Instance.ContentChanged -= ResetAndDisableAnimation;
		}
	}

	void OnHover(bool isHovering)
	{
		// While Clicked, hover changes are ignored until Update or ContentChanged resets the state
		// to idle.
		if (_currentState != InternalAnimationState.Clicked)
		{
			if (PlatformVersioningSystem.BuildPlatformUtil.IsConsolePlatform() && _selectionSprite != null)
			{
				// On consoles, a faint 0.05 alpha selection highlight shows while hovered.
				_selectionSprite.alpha = isHovering ? 0.05f : 0.0f;
			}

			if (isHovering)
			{
				ResetAndDisableAnimation();

				_currentState = InternalAnimationState.Hovering;
				SetColorBasedOnInternalState();
				SetupAndPlayAnimation();
			}
			else
			{
				ResetAndDisableAnimation();
			}

			SetAnimationEnabledState(isHovering);
		}
	}

	void OnClick()
	{
		ResetAndDisableAnimation();
		
		_currentState = InternalAnimationState.Clicked;
		SetupAndPlayAnimation();
	}

	void Update()
	{
		// Only the first target is checked, so the click state ends only when that target's click
		// animation stops, which requires its click data not to loop.
		if (_currentState == InternalAnimationState.Clicked && (_targetSprites[0].TargetAnimationComponent.isPlaying == false))
		{
			ResetAndDisableAnimation();
		}
	}

	void SetupAndPlayAnimation()
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			//Cache variables to simplify things.
			UI2DSpriteAnimationButtonStyle spriteButtonStyle = _targetSprites[i].TargetButtonStyle;
			UI2DSpriteAnimation spriteAnimComponent = _targetSprites[i].TargetAnimationComponent;

			Sprite[] sourceSprites = spriteButtonStyle.SpriteData.SourceSprites;
			int[] targetFrameOrder;
			int targetFramerate;
			bool targetLooping;

			switch (_currentState)
			{
				case InternalAnimationState.Clicked:
					targetFrameOrder = spriteButtonStyle.ClickAnimationData.SpriteAimationFrameOrder;
					targetFramerate = spriteButtonStyle.ClickAnimationData.SpriteAnimationFrameRate;
					targetLooping = spriteButtonStyle.ClickAnimationData.Looping;
					break;
				case InternalAnimationState.Hovering:
				case InternalAnimationState.Idle:
				default:
					targetFrameOrder = spriteButtonStyle.HoverAnimationData.SpriteAimationFrameOrder;
					targetFramerate = spriteButtonStyle.HoverAnimationData.SpriteAnimationFrameRate;
					targetLooping = spriteButtonStyle.HoverAnimationData.Looping;
					break;
			}

			//Setup Components
			spriteAnimComponent.frames = GetSpriteFramesArray(sourceSprites, targetFrameOrder);
			spriteAnimComponent.framesPerSecond = targetFramerate;
			spriteAnimComponent.loop = targetLooping;
		}
		
		//Only need to grab the first one since they should all be using the same one.
		UI2DSpriteAnimationButtonStyle buttonStyle = _targetSprites[0].TargetButtonStyle;
		// Any state other than Hovering, Idle included, selects the click clip.
		_animComponent.clip = _currentState == InternalAnimationState.Hovering ? buttonStyle.HoverAnimationData.LegacyAnimation : buttonStyle.ClickAnimationData.LegacyAnimation;

		//Enable components
		SetAnimationEnabledState(true);
	}

	/// <summary>
	/// Maps each frame-order index to a source sprite; e.g. sources [A,B,C] with order [0,2,2,1]
	/// give [A,C,C,B]. Every index must lie within sourceSprites.
	/// </summary>
	Sprite[] GetSpriteFramesArray(Sprite[] sourceSprites, int[] spriteFrameOrder)
	{
		Sprite[] spritesArray = new Sprite[spriteFrameOrder.Length];

		for (int i = 0; i < spritesArray.Length; i++)
		{
			int targetSpriteIndex = spriteFrameOrder[i];
			spritesArray[i] = sourceSprites[targetSpriteIndex];
		}

		return spritesArray;
	}

	/// <summary>
	/// Enables or disables every target and the legacy Animation together, calling Play on each
	/// either way; the Animation is fetched again if still null.
	/// </summary>
	void SetAnimationEnabledState(bool newState)
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_targetSprites[i].TargetAnimationComponent.enabled = newState;
			_targetSprites[i].TargetAnimationComponent.Play();
		}

		if (_animComponent == null)
		{
			_animComponent = GetComponent<UnityEngine.Animation>();
		}

		_animComponent.enabled = newState;
		_animComponent.Play();
	}

	/// <summary>
	/// Returns to idle: each target shows only its first source sprite, rewound, the widget and
	/// AnimatedAlpha go to full alpha, the idle colour is applied and all animation is disabled.
	/// Null component references are fetched again, so it does not depend on Awake having run.
	/// </summary>
	public void ResetAndDisableAnimation()
	{
		_currentState = InternalAnimationState.Idle;

		for (int i = 0; i < _targetSprites.Length; i++)
		{
			UI2DSpriteAnimation spriteAnimComponent = _targetSprites[i].TargetAnimationComponent;
			spriteAnimComponent.frames = new Sprite[] { _targetSprites[i].TargetButtonStyle.SpriteData.SourceSprites[0] };
			spriteAnimComponent.ResetToBeginning();
		}

		if (_widget == null || _animatedAlpha == null)
		{
			_widget = GetComponent<UIWidget>();
			_animatedAlpha = GetComponent<AnimatedAlpha>();
		}

		_widget.alpha = 1.0f;
		_animatedAlpha.alpha = 1.0f;

		SetColorBasedOnInternalState();
		SetAnimationEnabledState(false);
	}

	void ValidateComponentProperties()
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_animComponent.playAutomatically = false;
		}
	}

	/// <summary>
	/// Hovering applies the style's HoverColor; Idle and Clicked restore _cachedIdleColor.
	/// </summary>
	void SetColorBasedOnInternalState()
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			Color colorToChangeTo;

			switch (_currentState)
			{
				case InternalAnimationState.Hovering:
					colorToChangeTo = _targetSprites[i].TargetButtonStyle.HoverColor.Data;
					break;
				case InternalAnimationState.Idle:
				case InternalAnimationState.Clicked:
				default:
					colorToChangeTo = _cachedIdleColor;
					break;
			}

			SetColor(colorToChangeTo);
		}
	}

	/// <summary>
	/// Replaces RGB on each target's UI2DSprite and keeps its alpha unless overWriteAlpha is set;
	/// e.g. new (1,0,0,0.2) over alpha 0.8 gives (1,0,0,0.8). With cacheColor, the whole newColor,
	/// alpha included, becomes the idle colour.
	/// </summary>
	public void SetColor(Color newColor, bool overWriteAlpha = false, bool cacheColor = false)
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			Color oldColor = _targetSprites[i].TargetAnimationComponent.GetComponent<UI2DSprite>().color;
			float alphaValueToUse = overWriteAlpha ? newColor.a : oldColor.a;

			Color colorToSet = new Color(newColor.r, newColor.g, newColor.b, alphaValueToUse);

			_targetSprites[i].TargetAnimationComponent.GetComponent<UI2DSprite>().color = colorToSet;

			if (cacheColor)
			{
				_cachedIdleColor = newColor;
			}
		}
	}

	/// <summary>
	/// Nothing is rebuilt here; the new style shows on the next reset or animation setup.
	/// </summary>
	public void SetButtonStyle(UI2DSpriteAnimationButtonStyle newStyle)
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_targetSprites[i].TargetButtonStyle = newStyle;
		}
	}

	/// <summary>
	/// Deactivates the target's object and drops it from the array, so later loops skip it; e.g.
	/// removing index 1 of [A,B,C] leaves [A,C]. Removing index 0 changes which target Update
	/// reads.
	/// </summary>
	public void DisableTargetSprite(int indexOfTargetToRemove)
	{
		//Disable the target gameobject
		_targetSprites[indexOfTargetToRemove].TargetAnimationComponent.gameObject.SetActive(false);

		//Remove the target from the array.
		List<UI2DSpriteAnimationButtonTarget> tempSpriteList = new List<UI2DSpriteAnimationButtonTarget>(_targetSprites);
		tempSpriteList.RemoveAt(indexOfTargetToRemove);
		_targetSprites = tempSpriteList.ToArray();
	}
}
