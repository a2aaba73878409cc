// Stand-in for the FingerGestures input library: a subclass reports each finger's phase and position, this turns them into finger events.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class FingerGestures : MonoBehaviour
{
	private static readonly List<Finger> s_Touches = new List<Finger>();

	private Finger[] m_Fingers = new Finger[0];

	public static event Action<int, Vector2> OnFingerDown;
	public static event Action<int, Vector2> OnFingerMove;
	public static event Action<int, Vector2, float> OnFingerUp;
	public static event Action<Vector2> OnTap;

	// The fingers that are down, in the order they went down.
	public static IList<Finger> Touches
	{
		get { return s_Touches.AsReadOnly(); }
	}

	public abstract int MaxFingers { get; }

	protected abstract FingerPhase GetPhase(Finger finger);

	protected abstract Vector2 GetPosition(Finger finger);

	protected virtual void Start()
	{
		m_Fingers = new Finger[MaxFingers];
		for (int i = 0; i < m_Fingers.Length; i++)
		{
			m_Fingers[i] = new Finger(i);
		}
	}

	protected virtual void Update()
	{
		foreach (Finger finger in m_Fingers)
		{
			switch (GetPhase(finger))
			{
				case FingerPhase.Began:
					Press(finger);
					break;
				case FingerPhase.Moved:
					if (finger.IsDown)
					{
						finger.Position = GetPosition(finger);
						finger.HasMoved = true;
						if (OnFingerMove != null)
						{
							OnFingerMove(finger.Index, finger.Position);
						}
					}
					break;
				case FingerPhase.Ended:
					if (finger.IsDown)
					{
						Release(finger);
					}
					break;
			}
		}
	}

	private void OnDisable()
	{
		foreach (Finger finger in m_Fingers)
		{
			finger.IsDown = false;
			s_Touches.Remove(finger);
		}
	}

	private void Press(Finger finger)
	{
		finger.Position = finger.StartPosition = GetPosition(finger);
		finger.StartTime = Time.time;
		finger.HasMoved = false;
		if (!finger.IsDown)
		{
			finger.IsDown = true;
			s_Touches.Add(finger);
		}
		if (OnFingerDown != null)
		{
			OnFingerDown(finger.Index, finger.Position);
		}
	}

	// A finger that goes up where it went down, without moving, is a tap.
	private void Release(Finger finger)
	{
		finger.Position = GetPosition(finger);
		finger.IsDown = false;
		s_Touches.Remove(finger);
		if (OnFingerUp != null)
		{
			OnFingerUp(finger.Index, finger.Position, Time.time - finger.StartTime);
		}
		if (!finger.HasMoved && OnTap != null)
		{
			OnTap(finger.Position);
		}
	}
}
