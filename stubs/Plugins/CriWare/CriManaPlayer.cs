// Stand-in for CRI Sofdec's CriManaPlayer: the movie player component; it decodes and shows nothing.
using UnityEngine;

public class CriManaPlayer : MonoBehaviour
{
	public string moviePath;

	public void Play()
	{
	}

	public void Stop()
	{
	}

	public void DestroyTexture()
	{
	}
}
