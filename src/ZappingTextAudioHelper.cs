/// <summary>
/// Plays a looping audio cue while any of the given texts is zapping, and stops it when none are.
/// It keeps at most one cue player, restarts it once it finishes, and releases it with
/// StopAndRelease. After Dispose, Update returns at once.
/// </summary>
public class ZappingTextAudioHelper
{
	private readonly ZappingTextBase[] zappingText;

	private readonly string sheet;

	private readonly string cue;

	private AudioCuePlayer loop;

	private bool disposed;

	public ZappingTextAudioHelper(string sheet, string cue, params ZappingTextBase[] zappingText)
	{
		this.zappingText = zappingText;
		this.sheet = sheet;
		this.cue = cue;
	}

	public void Update()
	{
		if (disposed)
		{
			return;
		}

		int zappingStatus = 0;
		for (int index = 0; index < zappingText.Length; ++index)
		{
			if (zappingText[index] != null && zappingText[index].IsZapping)
			{
				++zappingStatus;
			}
		}

		if (zappingStatus > 0)
		{
			if (loop == null || loop.IsFinishedOrStopped())
			{
				AudioCuePlayer.StopAndRelease(ref loop);
				loop = AudioCuePlayer.PlayAudioCue(sheet, cue, UnityEngine.Vector3.zero);
				AudioCuePlayer.AddRef(loop);
			}
		}
		else
		{
			AudioCuePlayer.StopAndRelease(ref loop);
		}
	}

	public void Disable()
	{
		AudioCuePlayer.StopAndRelease(ref loop);
	}

	public void Dispose()
	{
		disposed = true;
		AudioCuePlayer.StopAndRelease(ref loop);
	}
}
