// Stand-in for NGUI's AnimatedAlpha: an animatable alpha that is copied to the widget and panel of its object every frame.
using UnityEngine;

public class AnimatedAlpha : MonoBehaviour
{
	[Range(0f, 1f)]
	public float alpha = 1f;

	UIWidget mWidget;
	UIPanel mPanel;

	void OnEnable()
	{
		mWidget = GetComponent<UIWidget>();
		mPanel = GetComponent<UIPanel>();
		LateUpdate();
	}

	void LateUpdate()
	{
		if (mWidget != null)
			mWidget.alpha = alpha;
		if (mPanel != null)
			mPanel.alpha = alpha;
	}
}
