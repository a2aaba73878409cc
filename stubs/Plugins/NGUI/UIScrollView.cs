// Stand-in for NGUI's UIScrollView: moves a clipped panel's content within its clip region.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Vertical;

	// Pixels moved per unit of Scroll's delta.
	public float scrollWheelFactor = 100f;

	UIPanel mPanel;

	UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	// A positive delta brings the content's top (or left) into view.
	public void Scroll(float delta)
	{
		float d = delta * scrollWheelFactor;
		MoveRelative(movement == Movement.Vertical ? new Vector3(0f, -d, 0f) : new Vector3(d, 0f, 0f));
		RestrictWithinBounds();
	}

	// Shows the start of the content: its top for vertical movement, its left for horizontal.
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null || !p.hasClipping)
			return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Rect clip = p.localRect;
		if (movement == Movement.Vertical)
			MoveRelative(new Vector3(0f, clip.yMax - b.max.y, 0f));
		else
			MoveRelative(new Vector3(clip.xMin - b.min.x, 0f, 0f));
	}

	// Moves the content by this much while the clip region stays where it is on screen.
	void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
			p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	// Content larger than the clip region keeps it covered; smaller content stays at the start.
	void RestrictWithinBounds()
	{
		UIPanel p = panel;
		if (p == null || !p.hasClipping)
			return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Rect clip = p.localRect;
		if (movement == Movement.Vertical)
			MoveRelative(new Vector3(0f, Constrain(b.min.y, b.max.y, clip.yMin, clip.yMax, true), 0f));
		else
			MoveRelative(new Vector3(Constrain(b.min.x, b.max.x, clip.xMin, clip.xMax, false), 0f, 0f));
	}

	static float Constrain(float min, float max, float clipMin, float clipMax, bool startAtMax)
	{
		if (max - min <= clipMax - clipMin)
			return startAtMax ? clipMax - max : clipMin - min;
		if (min > clipMin)
			return clipMin - min;
		if (max < clipMax)
			return clipMax - max;
		return 0f;
	}
}
