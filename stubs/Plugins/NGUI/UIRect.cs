// Stand-in for NGUI's UIRect: the base of widgets and panels, with their alpha and four edge anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	// The alpha after the parent panels' alpha is applied.
	public abstract float finalAlpha { get; }

	// Corners in world space: bottom-left, top-left, top-right, bottom-right.
	public abstract Vector3[] worldCorners { get; }

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public virtual void MarkAsChanged()
	{
		UpdateAnchors();
	}

	// The space the rect's edges are measured in.
	protected abstract Transform anchorSpace { get; }

	protected abstract void GetEdges(out float left, out float bottom, out float right, out float top);

	protected abstract void SetEdges(float left, float bottom, float right, float top);

	void Update()
	{
		UpdateAnchors();
	}

	// Each anchored edge goes to its target's edge (lerped by relative) plus absolute pixels; an edge
	// anchored alone keeps the size and moves the rect.
	public void UpdateAnchors()
	{
		if (leftAnchor == null || rightAnchor == null || bottomAnchor == null || topAnchor == null || !isAnchored)
			return;
		float l, b, r, t, v;
		GetEdges(out l, out b, out r, out t);
		float w = r - l;
		float h = t - b;
		bool hasL = AnchorEdge(leftAnchor, true, out v);
		if (hasL) l = v;
		bool hasR = AnchorEdge(rightAnchor, true, out v);
		if (hasR) r = v;
		bool hasB = AnchorEdge(bottomAnchor, false, out v);
		if (hasB) b = v;
		bool hasT = AnchorEdge(topAnchor, false, out v);
		if (hasT) t = v;
		if (hasL && !hasR) r = l + w;
		else if (hasR && !hasL) l = r - w;
		if (hasB && !hasT) t = b + h;
		else if (hasT && !hasB) b = t - h;
		SetEdges(l, b, r, t);
	}

	bool AnchorEdge(AnchorPoint anchor, bool horizontal, out float value)
	{
		value = 0f;
		if (anchor.target == null)
			return false;
		UIRect rect = anchor.target.GetComponent<UIRect>();
		Vector3[] corners = rect != null && rect != this ? rect.worldCorners : new Vector3[] { anchor.target.position };
		Transform space = anchorSpace;
		float min = float.MaxValue;
		float max = float.MinValue;
		for (int i = 0; i < corners.Length; ++i)
		{
			Vector3 p = space != null ? space.InverseTransformPoint(corners[i]) : corners[i];
			float c = horizontal ? p.x : p.y;
			min = Mathf.Min(min, c);
			max = Mathf.Max(max, c);
		}
		value = min + (max - min) * anchor.relative + anchor.absolute;
		return true;
	}
}
