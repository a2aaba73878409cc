// Stand-in for NGUI's UISlider: a value from 0 to 1 that fills its foreground and tells its listeners when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v)
				return;
			mValue = v;
			UIBasicSprite fill = foregroundWidget as UIBasicSprite;
			if (fill != null && fill.type == UIBasicSprite.Type.Filled)
				fill.fillAmount = v;
			EventDelegate.Execute(onChange);
		}
	}
}
