/// <summary>
/// The garden's collection puzzle (EP4): an unordered collection whose steps are the recordings
/// the player gathers. There is one in the level at a time.
/// </summary>
public class AudioCollectionPuzzle : UnorderedCollectionPuzzle
{
	public static AudioCollectionPuzzle Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
