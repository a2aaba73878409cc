// Stand-in for NGUI's UIPanel: the group of widgets below it, with a shared alpha, a depth and a clip region.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// The panel's alpha times the alpha of the panels above it.
	public override float finalAlpha
	{
		get
		{
			UIPanel parentPanel = transform.parent != null ? NGUITools.FindInParents<UIPanel>(transform.parent) : null;
			return parentPanel != null ? mAlpha * parentPanel.finalAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	// Clip rectangle in the panel's space: centre (x, y) and size (z, w); a zero size clips nothing.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	internal bool hasClipping
	{
		get { return mClipRange.z > 0f && mClipRange.w > 0f; }
	}

	// The clip rectangle, or without clipping the UI root's virtual screen, in the panel's space.
	internal Rect localRect
	{
		get
		{
			if (hasClipping)
			{
				float cx = mClipRange.x + mClipOffset.x;
				float cy = mClipRange.y + mClipOffset.y;
				return new Rect(cx - mClipRange.z * 0.5f, cy - mClipRange.w * 0.5f, mClipRange.z, mClipRange.w);
			}
			UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
			float h = root != null ? root.activeHeight : Screen.height;
			float w = Screen.height > 0 ? h * Screen.width / Screen.height : h;
			return new Rect(-w * 0.5f, -h * 0.5f, w, h);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Rect r = localRect;
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)),
				transform.TransformPoint(new Vector3(r.xMin, r.yMax, 0f)),
				transform.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)),
				transform.TransformPoint(new Vector3(r.xMax, r.yMin, 0f)),
			};
		}
	}

	protected override Transform anchorSpace
	{
		get { return transform; }
	}

	protected override void GetEdges(out float left, out float bottom, out float right, out float top)
	{
		Rect r = localRect;
		left = r.xMin;
		bottom = r.yMin;
		right = r.xMax;
		top = r.yMax;
	}

	protected override void SetEdges(float left, float bottom, float right, float top)
	{
		if (!hasClipping)
			return;
		mClipRange = new Vector4((left + right) * 0.5f - mClipOffset.x, (bottom + top) * 0.5f - mClipOffset.y, right - left, top - bottom);
	}
}
