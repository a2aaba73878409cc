/*
 * Asset holding the sprites a button style builds its frames from; frame orders index into it, and
 * index 0 is shown when idle.
 */
using UnityEngine;

public class UI2DSpriteAnimationButtonSpriteData : ScriptableObject
{
	[SerializeField]
	Sprite[] _sourceSprites;

	public Sprite[] SourceSprites
	{
		get
		{
			return _sourceSprites;
		}
	}

}
