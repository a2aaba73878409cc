/*
 * Per-target holder of source sprites plus the UI2DSpriteAnimation on the same object, which is
 * cached in Awake. Frame orders index into SourceSprites, and index 0 is the idle frame.
 */
using UnityEngine;

[RequireComponent(typeof(UI2DSpriteAnimation))]
public class UIMainMenuSpriteAnimationData : MonoBehaviour
{
	[SerializeField]
	Sprite[] _sourceSprites;

	UI2DSpriteAnimation _spriteAnimationComponent;

	public Sprite[] SourceSprites
	{
		get
		{
			return _sourceSprites;
		}
	}

	public UI2DSpriteAnimation SpriteAnimationComponent
	{
		get
		{
			return _spriteAnimationComponent;
		}
	}

	void Awake()
	{
		_spriteAnimationComponent = GetComponent<UI2DSpriteAnimation>();
	}
}
