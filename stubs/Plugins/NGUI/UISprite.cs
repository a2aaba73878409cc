// Stand-in for NGUI's UISprite: a widget showing one named sprite of an atlas.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	// True when the atlas holds the current sprite.
	public bool isValid
	{
		get { return mAtlas != null && mAtlas.GetSprite(mSpriteName) != null; }
	}

	public bool HasSprite(string name)
	{
		return mAtlas != null && mAtlas.GetSprite(name) != null;
	}

	protected override Vector2 imageSize
	{
		get
		{
			UISpriteData data = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
			return data != null ? new Vector2(data.width, data.height) : Vector2.zero;
		}
	}
}
