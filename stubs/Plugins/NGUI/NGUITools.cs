// Stand-in for NGUI's NGUITools: helpers that create UI children and widgets and order them by depth.
using UnityEngine;

public static class NGUITools
{
	// A new empty child of parent, on the parent's layer, at its origin.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	// An instance of the prefab as a child of parent, on the parent's layer, at its origin.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// A new child of go holding a widget of this kind, drawn above the widgets already there.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		GameObject child = AddChild(go);
		child.name = typeof(T).Name;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	// One more than the highest widget depth under go.
	public static int CalculateNextDepth(GameObject go)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		int depth = -1;
		for (int i = 0; i < widgets.Length; ++i)
			depth = Mathf.Max(depth, widgets[i].depth);
		return depth + 1;
	}

	// Makes every widget under t pixel-perfect; other objects get whole-pixel positions.
	public static void MakePixelPerfect(Transform t)
	{
		UIWidget widget = t.GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.MakePixelPerfect();
		}
		else
		{
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		}
		for (int i = 0; i < t.childCount; ++i)
			MakePixelPerfect(t.GetChild(i));
	}

	// Raises go's panels (or, without panels, its widgets) above all the others under the same root.
	public static void BringForward(GameObject go)
	{
		Transform root = go.transform.root;
		UIPanel[] ownPanels = go.GetComponentsInChildren<UIPanel>(true);
		if (ownPanels.Length > 0)
		{
			int top = int.MinValue;
			foreach (UIPanel p in root.GetComponentsInChildren<UIPanel>(true))
			{
				if (!p.transform.IsChildOf(go.transform))
					top = Mathf.Max(top, p.depth);
			}
			int low = int.MaxValue;
			foreach (UIPanel p in ownPanels)
				low = Mathf.Min(low, p.depth);
			if (top != int.MinValue && low <= top)
			{
				foreach (UIPanel p in ownPanels)
					p.depth += top + 1 - low;
			}
			return;
		}
		UIWidget[] own = go.GetComponentsInChildren<UIWidget>(true);
		if (own.Length == 0)
			return;
		int topWidget = int.MinValue;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>(true))
		{
			if (!w.transform.IsChildOf(go.transform))
				topWidget = Mathf.Max(topWidget, w.depth);
		}
		int lowWidget = int.MaxValue;
		foreach (UIWidget w in own)
			lowWidget = Mathf.Min(lowWidget, w.depth);
		if (topWidget != int.MinValue && lowWidget <= topWidget)
		{
			foreach (UIWidget w in own)
				w.depth += topWidget + 1 - lowWidget;
		}
	}

	// The first component of this kind on t or the objects above it.
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}
}
