/*
 * Animates main menu sprite targets between idle, hover and click states, taking colours, clips
 * and frame orders from fields on this component. Hover and click first reset to idle. They then
 * rebuild each target's frames from its source sprites in the frame order for the new state,
 * looping at 15 fps for hover or playing once at 30 fps for click. Once Clicked, hover is ignored,
 * and only a reset, such as the main menu's ContentChanged, returns the state to idle.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.Animation))]
[RequireComponent(typeof(AnimatedAlpha))]
public class UIMainMenuSpriteAnimation : MonoBehaviour
{
	private const int FRAMERATE_HOVER_ANIMATION = 15;
	private const int FRAMRATE_CLICK_ANIMATION = 30;

	[SerializeField]
	private Color _idleColor;
	[SerializeField]
	private Color _hoverColor;
	[SerializeField]
	private AnimationClip _hoverAnimation;
	[SerializeField]
	private AnimationClip _clickAnimation;
	[SerializeField]
	private int[] _hoverAnimationFrameOrder;
	[SerializeField]
	private int[] _clickAnimationFrameOrder;
	[SerializeField]
	private UIMainMenuSpriteAnimationData[] _targetSprites;

	Animation _animComponent;
	UIWidget _widget;

	private enum InternalAnimationState
	{
		Idle,
		Hovering,
		Clicked
	}

	private InternalAnimationState _currentState;

	void Awake()
	{
		_animComponent = GetComponent<UnityEngine.Animation>();
		_widget = GetComponent<UIWidget>();
	}

	void Start()
	{
		ValidateComponentProperties();
        
		Singleton<UIMainMenu>.Instance.ContentChanged += ResetAndDisableAnimation;
		ResetAndDisableAnimation();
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
		if (_currentState != InternalAnimationState.Clicked)
		{
			if (isHovering)
			{
				ResetAndDisableAnimation();
	
				_currentState = InternalAnimationState.Hovering;
				SetSpriteColors(_hoverColor);
				SetupAndPlayAnimation(_hoverAnimation, FRAMERATE_HOVER_ANIMATION);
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
		SetupAndPlayAnimation(_clickAnimation, FRAMRATE_CLICK_ANIMATION, false);
	}

	/// <summary>
	/// Frames are chosen from _currentState, so callers set the state before calling this.
	/// </summary>
	void SetupAndPlayAnimation(AnimationClip animation, int spriteAnimationFPS, bool looping = true)
	{
		//Setup Components
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_targetSprites[i].SpriteAnimationComponent.frames = GetSpriteFramesArray(_targetSprites[i].SourceSprites, _currentState);
			_targetSprites[i].SpriteAnimationComponent.framesPerSecond = spriteAnimationFPS;
			_targetSprites[i].SpriteAnimationComponent.loop = looping;
		}

		//Setup Animation
		_animComponent.clip = animation;
		_animComponent.Play();

		//Enable components
		SetAnimationEnabledState(true);
	}


	/// <summary>
	/// Clicked uses the click order and any other state the hover order; e.g. sources [A,B] with
	/// order [1,1,0] give [B,B,A].
	/// </summary>
	Sprite[] GetSpriteFramesArray(Sprite[] sourceSprites, InternalAnimationState targetAnimation)
	{
		int[] spriteFrameOrder;

		switch (targetAnimation)
		{
			case InternalAnimationState.Clicked:
				spriteFrameOrder = _clickAnimationFrameOrder;
				break;
			case InternalAnimationState.Hovering:
			case InternalAnimationState.Idle:
			default:
				spriteFrameOrder = _hoverAnimationFrameOrder;
				break;
		}

		Sprite[] spritesArray = new Sprite[spriteFrameOrder.Length];

		for (int i = 0; i < spritesArray.Length; i++)
		{
			int targetSpriteIndex = spriteFrameOrder[i];
			spritesArray[i] = sourceSprites[targetSpriteIndex];
		}

		return spritesArray;
	}

	void SetAnimationEnabledState(bool newState)
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_targetSprites[i].SpriteAnimationComponent.enabled = newState;
		}

		_animComponent.enabled = newState;
	}

	/// <summary>
	/// Back to idle: each target shows its first source sprite, rewound, the widget and its
	/// AnimatedAlpha return to full alpha at unit scale, the idle colour is applied, and all
	/// animation is disabled.
	/// </summary>
	void ResetAndDisableAnimation()
	{
		_currentState = InternalAnimationState.Idle;

		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_targetSprites[i].SpriteAnimationComponent.frames = new Sprite[] { _targetSprites[i].SourceSprites[0] };
			_targetSprites[i].SpriteAnimationComponent.ResetToBeginning();
		}

		_widget.alpha = 1.0f;
		_widget.GetComponent<AnimatedAlpha>().alpha = 1.0f;
		_widget.transform.localScale = Vector3.one;
		SetSpriteColors(_idleColor);
		SetAnimationEnabledState(false);
	}

	void ValidateComponentProperties()
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			_animComponent.playAutomatically = false;
		}
	}

	void SetSpriteColors(Color newColor)
	{
		for (int i = 0; i < _targetSprites.Length; i++)
		{
			// Overwrites the whole colour, alpha included, on each target's own UI2DSprite.
			_targetSprites[i].GetComponent<UI2DSprite>().color = newColor;
		}
	}
}
