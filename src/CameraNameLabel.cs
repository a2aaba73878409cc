/*
 * Fades a camera name label out and back in through a RequestCounter: the first outstanding
 * request fades it out, and releasing the last one fades it back in. Playing the label's
 * TweenAlpha forward fades the label out, and playing it in reverse fades it in. Without a
 * TweenAlpha on the label, the fades do nothing. Dispose detaches the two handlers the constructor
 * attaches.
 */
using UnityEngine;


public class CameraNameLabel
{
	private const float FADE_IN_DELAY = 0.6f;
	private const float FADE_IN_TIME = 1.0f;
	private const float FADE_OUT_DELAY = 0f;
	private const float FADE_OUT_TIME = 0.3f;

	private readonly UILabel label;
	private readonly TweenAlpha tween;

	RequestCounter requestCounter;

	public CameraNameLabel(UILabel label)
	{
		this.label = label;
		label.text = string.Empty;

		tween = label.GetComponent<TweenAlpha>();
		if (tween != null)
		{
			tween.enabled = false;
		}
		requestCounter = new RequestCounter();

		requestCounter.OnReceiveFirstRequest += FadeOut;
		requestCounter.OnReleaseLastRequest += FadeIn;
	}
	public RequestCounter RequestFade
	{
		get { return requestCounter; }
	}

	public void Dispose()
	{
		requestCounter.OnReceiveFirstRequest -= FadeOut;
		requestCounter.OnReleaseLastRequest -= FadeIn;
	}

	public void SetActive(bool active)
	{
		label.gameObject.SetActive(active);


		if (active)
		{
			// Fades in only when no request is holding the label hidden; otherwise the counter's
			// last release fades it in later.
			if (!requestCounter.HasRequests())
			{
				FadeIn();
			}
		}
		else if (tween != null)
		{
			tween.enabled = true;
			tween.duration = FADE_OUT_DELAY;
			tween.delay = FADE_OUT_DELAY;
			tween.PlayForward();
		}
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	private void FadeOut()
	{
		if (tween != null)
		{
			tween.enabled = true;
			tween.duration = FADE_OUT_TIME;
			tween.delay = FADE_OUT_DELAY;
			tween.PlayForward();
		}
	}

	private void FadeIn()
	{
		if (tween != null)
		{
			tween.enabled = true;
			tween.duration = FADE_IN_TIME;
			tween.delay = FADE_IN_DELAY;
			tween.PlayReverse();
		}
	}
}
