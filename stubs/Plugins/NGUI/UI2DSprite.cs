// Stand-in for NGUI's UI2DSprite: a widget showing a Unity Sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}

	protected override Vector2 imageSize
	{
		get { return mSprite != null ? new Vector2(mSprite.rect.width, mSprite.rect.height) : Vector2.zero; }
	}
}
