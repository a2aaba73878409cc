// Stand-in for UnityEngine.Input: there is no input device, so nothing is ever pressed or touched.
using System;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly Touch[] s_NoTouches = new Touch[0];

		public static bool simulateMouseWithTouches { get; set; } = true;

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static bool anyKeyDown
		{
			get { return false; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return s_NoTouches; }
		}

		public static Touch GetTouch(int index)
		{
			// This always throws, since touchCount is 0 here, while Unity throws only for an index
			// outside its current touches.
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool GetButton(string buttonName)
		{
			return false;
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static bool GetKey(KeyCode key)
		{
			return false;
		}
	}
}
