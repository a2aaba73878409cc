// Stand-in for NGUI's UI2DSpriteAnimation: plays a list of Sprites as frames on the UI2DSprite of its object.
using UnityEngine;

public class UI2DSpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;
	public Sprite[] frames;

	UI2DSprite mSprite;
	int mIndex;
	float mDelta;
	bool mActive = true;

	// False once a non-looping animation has shown its last frame.
	public bool isPlaying
	{
		get { return enabled && mActive; }
	}

	public void Play()
	{
		mActive = true;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		ShowFrame();
	}

	void Update()
	{
		if (!mActive || frames == null || frames.Length == 0 || framesPerSecond <= 0)
			return;
		mDelta += RealTime.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (mIndex + 1 < frames.Length)
			{
				++mIndex;
			}
			else if (loop)
			{
				mIndex = 0;
			}
			else
			{
				mActive = false;
				break;
			}
		}
		ShowFrame();
	}

	void ShowFrame()
	{
		if (frames == null || frames.Length == 0)
			return;
		if (mSprite == null)
			mSprite = GetComponent<UI2DSprite>();
		if (mSprite != null)
			mSprite.sprite2D = frames[Mathf.Clamp(mIndex, 0, frames.Length - 1)];
	}
}
