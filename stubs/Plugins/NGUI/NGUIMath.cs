// Stand-in for NGUI's NGUIMath: rectangle arithmetic over widgets and transforms.
using UnityEngine;

public static class NGUIMath
{
	// Moves a widget by whole pixels: its anchored edges through their offsets, otherwise its transform.
	public static void MoveWidget(UIRect w, float x, float y)
	{
		int ix = Mathf.RoundToInt(x);
		int iy = Mathf.RoundToInt(y);
		if (w.isAnchored)
		{
			if (w.leftAnchor.target != null) w.leftAnchor.absolute += ix;
			if (w.rightAnchor.target != null) w.rightAnchor.absolute += ix;
			if (w.bottomAnchor.target != null) w.bottomAnchor.absolute += iy;
			if (w.topAnchor.target != null) w.topAnchor.absolute += iy;
			if (w.leftAnchor.target == null && w.rightAnchor.target == null) MoveTransform(w.transform, ix, 0);
			if (w.bottomAnchor.target == null && w.topAnchor.target == null) MoveTransform(w.transform, 0, iy);
			w.UpdateAnchors();
		}
		else
		{
			MoveTransform(w.transform, ix, iy);
		}
	}

	static void MoveTransform(Transform t, int x, int y)
	{
		t.localPosition += new Vector3(x, y, 0f);
	}

	// The box around the active, enabled widgets under content, in relativeTo's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		for (int i = 0; i < widgets.Length; ++i)
		{
			if (!widgets[i].enabled)
				continue;
			Vector3[] corners = widgets[i].worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corners[j]);
				min = any ? Vector3.Min(min, p) : p;
				max = any ? Vector3.Max(max, p) : p;
				any = true;
			}
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
