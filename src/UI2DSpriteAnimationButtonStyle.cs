/*
 * Asset grouping a button's sprite data, hover and click animation data, and idle and hover
 * colours. UI2DSpriteAnimationButtonController reads it for frames, framerates, looping, clips and
 * the hover colour.
 */
using UnityEngine;

public class UI2DSpriteAnimationButtonStyle : ScriptableObject
{
	[SerializeField]
	UI2DSpriteAnimationButtonSpriteData _spriteData;
	[SerializeField]
	UI2DSpriteAnimationButtonAnimationData _hoverAnimationData;
	[SerializeField]
	UI2DSpriteAnimationButtonAnimationData _clickAnimationData;
	[SerializeField]
	ColorSO _idleColor;
	[SerializeField]
	ColorSO _hoverColor;

	public UI2DSpriteAnimationButtonSpriteData SpriteData
	{
		get
		{
			return _spriteData;
		}
	}
	public UI2DSpriteAnimationButtonAnimationData HoverAnimationData
	{
		get
		{
			return _hoverAnimationData;
		}
	}
	public UI2DSpriteAnimationButtonAnimationData ClickAnimationData
	{
		get
		{
			return _clickAnimationData;
		}
	}

	public ColorSO IdleColor
	{
		get
		{
			return _idleColor;
		}
	}
	public ColorSO HoverColor
	{
		get
		{
			return _hoverColor;
		}
	}

}
