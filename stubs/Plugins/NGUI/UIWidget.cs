// Stand-in for NGUI's UIWidget: a sized, coloured, depth-sorted rectangle that keeps its state and draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Material mMat;

	// Where the transform sits inside the rectangle, from (0, 0) bottom-left to (1, 1) top-right.
	[SerializeField] protected Vector2 mPivot = new Vector2(0.5f, 0.5f);

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public override float finalAlpha
	{
		get
		{
			UIPanel p = panel;
			return p != null ? alpha * p.finalAlpha : alpha;
		}
	}

	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(transform); }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	// Corners relative to the transform: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			float x0 = -mPivot.x * mWidth;
			float y0 = -mPivot.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < 4; ++i)
				corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
	}

	// Fits a box collider on the same object to the rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null)
			return;
		Vector3[] c = localCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f;
		center.z = box.center.z;
		box.center = center;
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}

	// Puts the rectangle on whole pixels; the sprite kinds also take their image's size.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}

	protected override Transform anchorSpace
	{
		get { return transform.parent; }
	}

	protected override void GetEdges(out float left, out float bottom, out float right, out float top)
	{
		Vector3 pos = transform.localPosition;
		left = pos.x - mPivot.x * mWidth;
		bottom = pos.y - mPivot.y * mHeight;
		right = left + mWidth;
		top = bottom + mHeight;
	}

	protected override void SetEdges(float left, float bottom, float right, float top)
	{
		mWidth = Mathf.RoundToInt(right - left);
		mHeight = Mathf.RoundToInt(top - bottom);
		Vector3 pos = transform.localPosition;
		pos.x = left + mPivot.x * (right - left);
		pos.y = bottom + mPivot.y * (top - bottom);
		transform.localPosition = pos;
	}
}
