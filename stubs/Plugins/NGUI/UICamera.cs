// Stand-in for NGUI's UICamera: the UI event camera's settings and the current touch; no input arrives.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public delegate void OnScreenResize();

	static readonly List<UICamera> s_List = new List<UICamera>();
	static int s_ScreenWidth;
	static int s_ScreenHeight;

	// The touch being handled, or null outside event handling.
	public static MouseOrTouch currentTouch;

	// Raised when the screen size changes.
	public static OnScreenResize onScreenResize;

	public bool useController = true;

	// The camera of the first enabled UI camera.
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < s_List.Count; ++i)
			{
				if (s_List[i] != null && s_List[i].enabled)
					return s_List[i].GetComponent<Camera>();
			}
			return null;
		}
	}

	void OnEnable()
	{
		if (s_List.Count == 0)
		{
			s_ScreenWidth = Screen.width;
			s_ScreenHeight = Screen.height;
		}
		s_List.Add(this);
	}

	void OnDisable()
	{
		s_List.Remove(this);
	}

	void Update()
	{
		if (s_List.Count == 0 || s_List[0] != this)
			return;
		if (Screen.width != s_ScreenWidth || Screen.height != s_ScreenHeight)
		{
			s_ScreenWidth = Screen.width;
			s_ScreenHeight = Screen.height;
			if (onScreenResize != null)
				onScreenResize();
		}
	}
}
