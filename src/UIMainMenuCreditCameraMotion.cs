/*
 * Scrolls the credits camera in real time from a start height toward the final logo over the XML's
 * total duration, enabling only labels near the view. Reset returns it to the start, cancels
 * tweens and pending fades, and hides shown labels. Start applies a safe-area viewport, resets,
 * and starts scrolling only if the label list exists. Once the final logo reaches the camera
 * height it waits finalWaitTimeBeforeFadeOut seconds, fades the panel alpha from 1 to 0 over 2
 * seconds, then raises OnCompleteFadeOutAction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMainMenuCreditCameraMotion : MonoBehaviour 
{
	private enum Direction
	{
		Left = 1,
		Right,
		Top,
		Bottom
	}

	/// <summary>
	/// Used with Invoke and CancelInvoke; CreditRoot sends the same name through SendMessage, so it
	/// must match the PanelFadeOut method.
	/// </summary>
	private const string PANEL_FADE_FUNC_NAME = "PanelFadeOut";

	[SerializeField] private UIMainMenuLoadingCreditXML creditXML;
	[SerializeField] private UIRoot uiRoot;
	[SerializeField] private UIPanel uiPanel;
	[SerializeField] private UIMainMenuLoadingCreditXML loadingCreditXMLObject;
	[SerializeField] private float finalWaitTimeBeforeFadeOut = 7f;

	private Vector3 startLocalPosition;
	private float startTime;
	/// <summary>
	/// Together with visibleSegmentLength, marks the contiguous run of shown labels, indices first
	/// up to but excluding first plus length.
	/// </summary>
	private int firstVisibleIndex = 0;
	private int visibleSegmentLength = 0;
	private bool isScroll;

	public Action OnCompleteFadeOutAction;

	private Rect SafeAreaViewport
	{
		get
		{
			// Centres a shrunken viewport: with a safe-area ratio of 0.9, t is 0.1 and the rect is
			// (0.1, 0.1, 0.8, 0.8).
			float t = 1f - SafeArea;
			return new Rect(t, t, 1f - (t * 2f), 1f - (t * 2f));
		}
	}

	private float SafeArea
	{
		get
		{
			CameraUtils.Viewport.InitializeSafeArea();
			return CameraUtils.Viewport.SafeAreaRatio;
		}
	}

	void Start()
	{
		Camera camera = GetComponent<Camera>();
		if (camera != null)
		{
			camera.rect = SafeAreaViewport;
		}

		Reset();
		BeginScroll();
	}

	public void Reset()
	{
		CancelInvoke(PANEL_FADE_FUNC_NAME);
		iTween.Stop(this.gameObject);
		HideVisibleLabels();

		// Starts the camera 0.52 of the UI root's active height up; with an active height of 720
		// that is y = 374.4.
		transform.localPosition = new Vector3(0f, uiRoot.activeHeight * 0.52f, 0f);
		startLocalPosition = transform.localPosition;
		// Real time is used so the scroll ignores Time.timeScale.
		startTime = Time.realtimeSinceStartup;
		uiPanel.alpha = 1;
		isScroll = false;
	}

	void HideVisibleLabels()
	{
		if (loadingCreditXMLObject != null)
		{
			List<UIMainMenuCreditLabel> labels = loadingCreditXMLObject.CreditLabels;
			if (labels != null)
			{
				int lastVisibleIndex = firstVisibleIndex + visibleSegmentLength;
				for (int i = firstVisibleIndex; i < lastVisibleIndex; ++i)
				{
					labels[i].OnHideLabel();
				}
			}
		}

		firstVisibleIndex = visibleSegmentLength = 0;
	}

	void BeginScroll()
	{
		if (loadingCreditXMLObject != null)
		{
			if (loadingCreditXMLObject.CreditLabels != null)
			{
				isScroll = true;
			}
			else
			{
				Debug.LogError("[UIMainMenuCreditCameraMotion] CreditLabels on UIMainMenuLoadingCreditXML is null.", this);
				isScroll = false;
			}
		}
		else
		{
			Debug.LogError("[UIMainMenuCreditCameraMotion] loadingCreditXMLObject is null!", this);
			isScroll = false;
		}
	}

	void Update () 
	{
		if (isScroll) 
		{
			float elapsedTime = Time.realtimeSinceStartup - startTime;
			// Mathf.Lerp clamps t to 0..1, so with a TotalDuration of 100 the camera is a quarter
			// of the way at 25 seconds and rests at the logo height after 100.
			float t = elapsedTime / creditXML.TotalDuration;
			float targetLocalPosY = Mathf.Lerp (startLocalPosition.y, loadingCreditXMLObject.FinalLogo.localPosition.y, t);

			transform.localPosition = new Vector3(transform.localPosition.x, targetLocalPosY, transform.localPosition.z);

			UpdateLabels();
		}
	}

	#region Internal Logic

	/// <summary>
	/// Hides labels from the front of the window and shows them at its back, a sliding window that
	/// works only if the labels are ordered top to bottom.
	/// </summary>
	void UpdateLabels()
	{
		var labels = loadingCreditXMLObject.CreditLabels;
		int lastVisibleIndex = firstVisibleIndex + visibleSegmentLength;

		// Hide labels that are above camera view
		while (firstVisibleIndex < lastVisibleIndex)
		{
			var labelObject = labels[firstVisibleIndex];
			// Hidden once more than 0.6 active heights above the camera, 432 units when the active
			// height is 720.
			if (labelObject.transform.localPosition.y - transform.localPosition.y > uiRoot.activeHeight * 0.6f)
			{
				labelObject.OnHideLabel();
			}
			else
			{
				break;
			}

			++firstVisibleIndex;
		}

		// Show labels entering the view
		for (; lastVisibleIndex < labels.Count; ++lastVisibleIndex)
		{
			var labelObject = labels[lastVisibleIndex];
			// Shown once less than 0.6 active heights below the camera; the loop stops at the
			// first label still further down.
			if (labelObject.transform.localPosition.y - transform.localPosition.y > uiRoot.activeHeight * -0.6f)
			{
				labelObject.OnShowLabel();
			}
			else
			{
				break;
			}
		}

		visibleSegmentLength = lastVisibleIndex - firstVisibleIndex;

		if (creditXML.FinalLogo != null)
		{
			if (creditXML.FinalLogo.localPosition.y - transform.localPosition.y >= 0f)
			{
				// Clearing isScroll stops Update from calling this again, so the fade is scheduled
				// only once.
				isScroll = false;
				Invoke (PANEL_FADE_FUNC_NAME, finalWaitTimeBeforeFadeOut);
			}
		}
	}
	
	void PanelFadeOut()
	{
		// iTween calls OnUpdateFade and OnCompleteFadeOut on this GameObject by name.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 2, "delay", 0, "onupdate", "OnUpdateFade", "oncomplete", "OnCompleteFadeOut", "easetype", iTween.EaseType.linear));
	}

	void OnUpdateFade(float val)
	{
		uiPanel.alpha = val;
	}

	void OnCompleteFadeOut()
	{
		if (OnCompleteFadeOutAction != null)
		{
			OnCompleteFadeOutAction();
		}
	}
	
	#endregion
}
