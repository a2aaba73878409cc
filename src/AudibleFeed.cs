/*
 * Double-buffers the loudness heard at the listener. AddSound mixes into the collecting window
 * while the Get methods read the filled one. UpdateWindows swaps the two windows and silences the
 * new collecting one.
 */
using UnityEngine;

/// <summary>
/// Represents the loudness at listener position that audible sounds emits.
/// </summary>
public class AudibleFeed
{
	AudibleSound[] windows;
	int filledWindow;

	public AudibleFeed()
	{
		windows = new AudibleSound[2];
		windows[0] = new AudibleSound();
		windows[1] = new AudibleSound();
	}
	
	int CollectingWindowIndex
	{
		get
		{
			return filledWindow == 0 ? 1 : 0;
		}
	}

    public void AddSound( float intensity, float minDistance, float maxDistance )
    {
		windows[CollectingWindowIndex].MixSound( intensity, minDistance, maxDistance );
    }

    public void UpdateWindows()
    {
		// The window that was just collected becomes readable, and the other one, which still
		// holds the previous round, is cleared for new sounds.
		filledWindow = CollectingWindowIndex;
        windows[CollectingWindowIndex].Silence();
    }
	
	public float GetCurrentIntensity()
	{
		return windows[filledWindow].Intensity;
	}
	
	public float GetCurrentMinDistance()
	{
		return windows[filledWindow].MinDistance;
	}
	
	public float GetCurrentMaxDistance()
	{
		return windows[filledWindow].MaxDistance;
	}
}
