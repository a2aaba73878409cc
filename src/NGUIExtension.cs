/*
 * Builds an axis-aligned world-space box around an enabled widget's four world corners, and
 * returns a zero-size box at the origin for a null or disabled widget.
 */
using UnityEngine;

public static class NGUIExtension
{
	public static Bounds CalculateAbsoluteWidgetBounds(UIWidget widget)
	{
		if(widget != null && widget.enabled)
		{
			// The minimum starts at MaxValue and the maximum at MinValue, so the first corner
			// replaces both.
			Vector3 scaleV3 = new Vector3(float.MaxValue,float.MaxValue,float.MaxValue);
			Vector3 scaleV32 = new Vector3(float.MinValue,float.MinValue,float.MinValue);
			var wc = widget.worldCorners;
			for(int i = 0; i < 4; ++i)
			{
				scaleV32 = Vector3.Max(wc[i], scaleV32);
				scaleV3 = Vector3.Min(wc[i], scaleV3);
			}
			
			Bounds b = new Bounds(scaleV3, Vector3.zero);
			b.Encapsulate(scaleV32);
			return b;
		}
		return new Bounds(Vector3.zero, Vector3.zero);
	}
}
