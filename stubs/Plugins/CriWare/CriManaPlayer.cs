// Stand-in for CRI Sofdec's CriManaPlayer: the movie player component; it decodes and shows nothing, and a played movie ends at once.
using UnityEngine;

public class CriManaPlayer : MonoBehaviour
{
	public string moviePath;

	private Status m_Status = Status.Stop;

	public enum Status
	{
		Stop,
		Playing,
		PlayEnd
	}

	public Status status
	{
		get { return m_Status; }
	}

	public void Play()
	{
		m_Status = Status.PlayEnd;
	}

	public void Stop()
	{
		m_Status = Status.Stop;
	}

	public void DestroyTexture()
	{
	}
}
