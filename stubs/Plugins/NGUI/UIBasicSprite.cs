// Stand-in for NGUI's UIBasicSprite: the common part of the image widgets (draw type and fill amount).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	// The shown part of a Filled image, 0 to 1.
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	// The image's own size in pixels, or zero when there is none.
	protected abstract Vector2 imageSize { get; }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Vector2 size = imageSize;
		if ((mType == Type.Simple || mType == Type.Filled) && size.x > 0f && size.y > 0f)
		{
			mWidth = Mathf.RoundToInt(size.x);
			mHeight = Mathf.RoundToInt(size.y);
		}
	}
}
