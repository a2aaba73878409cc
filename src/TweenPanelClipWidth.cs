/*
 * An NGUI tweener that animates the width of a UIPanel's clip region, stored in baseClipRegion.z,
 * between from and to. The anchor setting decides which edge stays fixed while the width changes.
 */
using UnityEngine;

[RequireComponent (typeof(UIPanel))]
public class TweenPanelClipWidth : UITweener
{
	public enum AnchorSide
	{
		Left,
		Center,
		Right
	}

	private UIPanel _panel;
	public float from = 10f;
	public float to = 100f;
	public AnchorSide anchor = AnchorSide.Center;

	public UIPanel cachedPanel
	{
		get
		{
			if (_panel == null)
			{
				_panel = GetComponent<UIPanel> ();
			}

			return _panel;
		}
	}

	public float value
	{
		get
		{
			return cachedPanel.baseClipRegion.z;
		}
		set
		{
			Vector4 region = cachedPanel.baseClipRegion;
			region.z = value;
			cachedPanel.baseClipRegion = region;
		}
	}

	/// <summary>
	/// Left moves the clip centre by half the growth so the left edge stays put. From 10 to 100 at
	/// factor 0.5 the width is 55 and offset.x is 22.5, so the left edge stays at -5. Right mirrors
	/// this, and Center leaves the offset alone.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;

		if (anchor == AnchorSide.Left)
		{
			Vector2 offset = cachedPanel.clipOffset;
			offset.x = factor * 0.5f * (to - from);
			cachedPanel.clipOffset = offset;
		}
		else if (anchor == AnchorSide.Right)
		{
			Vector2 offset = cachedPanel.clipOffset;
			offset.x = -(factor * 0.5f * (to - from));
			cachedPanel.clipOffset = offset;
		}
	}

	/// <summary>
	/// Starts a tween from the panel's current width. A zero or negative duration jumps straight to
	/// the end width and disables the tweener.
	/// </summary>
	static public TweenPanelClipWidth Begin (UIPanel panel, float duration, float width)
	{
		TweenPanelClipWidth comp = UITweener.Begin<TweenPanelClipWidth> (panel.gameObject, duration);
		comp.from = panel.baseClipRegion.z;
		comp.to = width;

		if (duration <= 0f)
		{
			comp.Sample (1f, true);
			comp.enabled = false;
		}

		return comp;
	}



	[ContextMenu ("Set 'From' to current value")]
	public override void SetStartToCurrentValue ()
	{
		from = value;
	}



	[ContextMenu ("Set 'To' to current value")]
	public override void SetEndToCurrentValue ()
	{
		to = value;
	}



	[ContextMenu ("Assume value of 'From'")]
	private void SetCurrentValueToStart ()
	{
		value = from;
	}



	[ContextMenu ("Assume value of 'To'")]
	private void SetCurrentValueToEnd ()
	{
		value = to;
	}
}
