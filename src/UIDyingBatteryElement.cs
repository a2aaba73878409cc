/*
 * Wraps one widget of the battery overlay, exposing its enabled state, alpha, colour, width and
 * label text. It tweens alpha with iTween, which calls OnChangeAlpha by message name on each
 * update.
 */
using UnityEngine;


public class UIDyingBatteryElement : MonoBehaviour
{
	[SerializeField]
	private UIWidget _widget;

	public void ChangeAlpha(float from, float to, float duration)
	{
		_widget.alpha = from;

		iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", duration, "onUpdate", "OnChangeAlpha", "easetype", iTween.EaseType.easeInOutQuad));
	}

	void OnChangeAlpha(float alpha)
	{
		_widget.alpha = alpha;
	}

	public bool Enabled
	{
		get { return _widget.enabled; }
		set { _widget.enabled = value; }
	}

	/// <summary>
	/// Reads null and ignores writes unless the widget is a UILabel.
	/// </summary>
	public string Text
	{
		get
		{
			if (_widget is UILabel)
			{
				return (_widget as UILabel).text;
			}

			return null;
		}
		set
		{
			if (_widget is UILabel)
			{
				(_widget as UILabel).text = value;
			}
		}
	}

	public float Alpha
	{
		get { return _widget.alpha; }
		set { _widget.alpha = value; }
	}

	public Color Color
	{
		get { return _widget.color; }
		set { _widget.color = value; }
	}

	public int Width
	{
		get { return _widget.width; }
		set { _widget.width = value; }
	}
}
