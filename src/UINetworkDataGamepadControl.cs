/*
 * Scrolls a UIScrollView from two summed gamepad axes and closes the view through its close button
 * on Cancel. Start turns the component off unless gamepad mode is on.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(UIScrollView), typeof(UIPanel))]
public class UINetworkDataGamepadControl : MonoBehaviour 
{
	float pTime;


	public void Start()
	{
		enabled = InGameOptions.Instance.GamepadMode;

		hopeInput = RewiredWrapper.Hope;
		_scrollView = GetComponent<UIScrollView>();
		pTime = Time.realtimeSinceStartup;
	}

	public void Update()
	{
		if (hopeInput != null)
		{
			if ( _closeButton != null && hopeInput.GetButtonDown("Cancel") )
			{
				_closeButton.Close();
			}

			float scrollDelta = hopeInput.GetAxis("RSScrollY") + hopeInput.GetAxis("Zoom");
			// Clamping keeps the summed push within one axis's range, e.g. 0.8 + 0.6 gives 1.
			scrollDelta = Mathf.Clamp(scrollDelta, -1.0f, 1.0f);

			// With time scale at zero Time.deltaTime is zero, so real time elapsed since pTime
			// drives the scroll instead.
			if (Time.timeScale <= 0f)
			{
			float t = Time.realtimeSinceStartup - pTime;
				_scrollView.Scroll(scrollDelta * scrollSpeed * t);
				pTime = Time.realtimeSinceStartup;
			}
			else
			{
				_scrollView.Scroll(scrollDelta * scrollSpeed * Time.deltaTime);
			}
		}
	}

	[SerializeField] UINetworkCloseButton _closeButton;

	[SerializeField] float scrollSpeed;

	UIScrollView _scrollView;

	Rewired.Player hopeInput;
}
