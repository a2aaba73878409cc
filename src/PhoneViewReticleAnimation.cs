/*
 * Loops a reticle animation on unscaled time, so it keeps running while the game is paused or
 * time-scaled. Each frame a phase in [0,1) advances by one loop per `duration` seconds. The arrows
 * fade in with alpha equal to the phase while their offset shrinks from `maxOffset` to zero, then
 * the phase wraps and they jump back out. Arrows are moved by deltas, so `currentPixelOffset` must
 * always match the offset already applied.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class PhoneViewReticleAnimation : MonoBehaviour
{
	[Range(0.1f, 3f), SerializeField, Tooltip("Loop duration in seconds.")] private float duration = 0.8f;
	[Range(1, 30), SerializeField, Tooltip("Max offset from start position in pixels.")] private int maxOffset = 16;
	[SerializeField, Tooltip("0=left, 1=right, 2=bottom, 3=top")] private UISprite[] _arrows = null;

	private float animVal;
	/// <summary>
	/// Offset already applied to every arrow, in pixels; each call moves them only by the
	/// difference from this.
	/// </summary>
	private int currentPixelOffset;

	private float Speed
	{
		get { return 1f / duration; }
	}

	private void OnEnable()
	{
		animVal = 0f;
		UpdateColorAndPosition();
	}

	private void Update()
	{
		animVal += Time.unscaledDeltaTime * Speed;
		// Keeps the phase in [0,1). For example, 0.95 + 0.1 = 1.05 becomes 0.05, even when a long
		// frame spans more than one loop.
		animVal = animVal - Mathf.Floor(animVal);
		UpdateColorAndPosition();
	}

	private void UpdateColorAndPosition()
	{
		float transition = 1f - animVal;
		int newPixelOffset = Mathf.RoundToInt(transition * maxOffset);
		// At the wrap the offset jumps from about 0 back to 16, so the delta of +16 pushes the
		// arrows out again.
		int deltaPixelOffset = newPixelOffset - currentPixelOffset;
		currentPixelOffset = newPixelOffset;

		for (int i = 0; i < _arrows.Length; i++)
		{
			_arrows[i].color = new Color(1f, 1f, 1f, animVal);

			// Index bit 0 gives the sign (0 → -1, 1 → +1) and bit 1 picks the axis. For example,
			// i=3 moves vertically by +delta, and i=0 moves horizontally by -delta.
			int directionX = ((i & 1) << 1) - 1;
			int isVertical = (i & 2) >> 1;
			int isHorizontal = 1 - isVertical;

			NGUIMath.MoveWidget(_arrows[i], isHorizontal * directionX * deltaPixelOffset, isVertical * directionX * deltaPixelOffset);
		}
	}
}
