// Stands in for Unity Serializer's Radical helpers: SetParent puts one GameObject under another.
using UnityEngine;

public static class Radical
{
	public static void SetParent(GameObject child, GameObject parent)
	{
		child.transform.parent = parent != null ? parent.transform : null;
	}
}
