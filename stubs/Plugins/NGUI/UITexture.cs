// Stand-in for NGUI's UITexture: a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	protected override Vector2 imageSize
	{
		get { return mTexture != null ? new Vector2(mTexture.width, mTexture.height) : Vector2.zero; }
	}
}
