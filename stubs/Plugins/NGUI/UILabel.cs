// Stand-in for NGUI's UILabel: a text widget that keeps its text, font and layout settings and draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] UIFont mFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mSpacingX;
	[SerializeField] int mSpacingY;

	// Whether the localized font manager may swap this label's font, and scale it for Asian fonts.
	public bool AllowFontOverride = true;
	public bool AllowAutoFontSizeChangeForAsianFont = true;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set
		{
			mTrueTypeFont = value;
			if (value != null)
				mFont = null;
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			mFont = value;
			if (value != null)
				mTrueTypeFont = null;
		}
	}

	// The font whichever kind it is: a UIFont or a Unity Font.
	public Object ambigiousFont
	{
		get { return mFont != null ? (Object)mFont : mTrueTypeFont; }
		set
		{
			UIFont bitmap = value as UIFont;
			if (bitmap != null)
				bitmapFont = bitmap;
			else
				trueTypeFont = value as Font;
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Max(0, value); }
	}

	public FontStyle fontStyle
	{
		get { return mFontStyle; }
		set { mFontStyle = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; }
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set { mSpacingX = value; }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { mSpacingY = value; }
	}
}
