// Stand-in for NGUI's UISpriteAnimation: steps its sprite through the atlas sprites whose names start with a prefix.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite mSprite;
	readonly List<string> mNames = new List<string>();
	string mListPrefix;
	UIAtlas mListAtlas;
	int mIndex;
	float mDelta;

	void Update()
	{
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		if (mSprite == null || mSprite.atlas == null)
			return;
		if (mListPrefix != namePrefix || mListAtlas != mSprite.atlas)
			RebuildList();
		if (mNames.Count == 0 || framesPerSecond <= 0)
			return;

		mDelta += RealTime.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mNames.Count)
			{
				if (!loop)
				{
					mIndex = mNames.Count - 1;
					enabled = false;
					break;
				}
				mIndex = 0;
			}
		}
		mSprite.spriteName = mNames[mIndex];
	}

	// The frames in name order; the animation starts over on its first frame.
	void RebuildList()
	{
		mListPrefix = namePrefix;
		mListAtlas = mSprite.atlas;
		mNames.Clear();
		foreach (UISpriteData data in mListAtlas.spriteList)
		{
			if (data != null && data.name != null && (string.IsNullOrEmpty(namePrefix) || data.name.StartsWith(namePrefix, System.StringComparison.Ordinal)))
				mNames.Add(data.name);
		}
		mNames.Sort(System.StringComparer.Ordinal);
		mIndex = 0;
		mDelta = 0f;
		if (mNames.Count > 0)
			mSprite.spriteName = mNames[0];
	}
}
