// Stand-in for FingerGestures' Finger: one finger (a touch or a mouse button) and where it is.
using UnityEngine;

public class Finger
{
	private readonly int m_Index;

	internal Finger(int index)
	{
		m_Index = index;
	}

	public int Index
	{
		get { return m_Index; }
	}

	public Vector2 Position { get; internal set; }

	public Vector2 StartPosition { get; internal set; }

	internal bool IsDown { get; set; }

	internal bool HasMoved { get; set; }

	internal float StartTime { get; set; }
}
