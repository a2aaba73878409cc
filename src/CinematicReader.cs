/*
 * Steps through serialized CineBlocks in order, while one static field holds the single reader
 * that is playing. Start calls Play, which stops any other reader, announces cinematic mode and
 * then advances to block 0. Timed blocks advance in Update, and skippable ones advance on the
 * static skip call. Passing the last block calls Stop, which clears the static field and announces
 * the end of cinematic mode.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays a scripted cinematic as a row of timed blocks. While one plays the game is in cinematic
/// mode: cameras stay put, only the block's own objects can be hacked, and the skip button moves to
/// the next block.
/// </summary>
public class CinematicReader : MonoBehaviour
{
	public delegate void SkipCineBlockHandler();

	[Serializable]
	public class CineBlock
	{
		[Tooltip("Seconds before the next block starts. Zero waits for a skip.")]
		public float duration;
		public bool skippable = true;
		public bool unblocksLevelLoadHackCameras;
		[Tooltip("Objects that may be interacted with during this block.")]
		public Transform[] interactables;
	}

	[SerializeField]
	private CineBlock[] cineBlocks;

	private static CinematicReader playing;
	private static SkipCineBlockHandler skipHandlers;

	public static event Action<bool> OnCinematicModeChange;

	public event Action OnLevelLoadHackCamerasUnblock;

	/// <summary>
	/// -1 means before the first block; NextBlock increments before reading, so Play lands on block
	/// 0.
	/// </summary>
	private int blockIndex = -1;
	private float blockTime;

	private CineBlock CurrentBlock
	{
		get { return (blockIndex >= 0 && blockIndex < cineBlocks.Length) ? cineBlocks[blockIndex] : null; }
	}

	public static bool IsOnCinematicMode()
	{
		return playing != null;
	}

	public static bool CanSkip()
	{
		return playing != null && playing.CurrentBlock != null && playing.CurrentBlock.skippable;
	}

	public static void HandleRequestToSkipToNextCineBlock()
	{
		if (CanSkip())
		{
			// Handlers run before the block advances, while CurrentBlock is still the block being
			// skipped.
			if (skipHandlers != null)
			{
				skipHandlers();
			}
			playing.NextBlock();
		}
	}

	public static void RegisterCinematicSkipHandler(SkipCineBlockHandler handler)
	{
		skipHandlers += handler;
	}

	public static void UnregisterCinematicSkipHandler(SkipCineBlockHandler handler)
	{
		skipHandlers -= handler;
	}

	/// <summary>
	/// Outside cinematic mode everything is allowed; inside, only the current block's objects and
	/// their children.
	/// </summary>
	public static bool IsAllowedToBeInteracted(Transform target)
	{
		if (playing == null)
		{
			return true;
		}
		CineBlock block = playing.CurrentBlock;
		if (block != null && block.interactables != null && target != null)
		{
			for (int i = 0; i < block.interactables.Length; i++)
			{
				// IsChildOf is also true for the target itself, so a listed object counts as well
				// as its children.
				if (block.interactables[i] != null && target.IsChildOf(block.interactables[i]))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void Start()
	{
		Play();
	}

	private void Play()
	{
		if (cineBlocks == null || cineBlocks.Length == 0)
		{
			return;
		}
		if (playing != null && playing != this)
		{
			playing.Stop();
		}
		// After the Stop above, this is false only when this reader was already playing, so a
		// restart does not raise the event twice.
		bool changed = playing == null;
		playing = this;
		blockIndex = -1;
		if (changed && OnCinematicModeChange != null)
		{
			OnCinematicModeChange(true);
		}
		NextBlock();
	}

	private void Update()
	{
		// A block with zero duration never advances here; it waits for a skip.
		if (playing == this && CurrentBlock != null && CurrentBlock.duration > 0f)
		{
			blockTime += Time.deltaTime;
			if (blockTime >= CurrentBlock.duration)
			{
				NextBlock();
			}
		}
	}

	private void NextBlock()
	{
		blockIndex++;
		blockTime = 0f;
		if (CurrentBlock == null)
		{
			Stop();
		}
		else if (CurrentBlock.unblocksLevelLoadHackCameras && OnLevelLoadHackCamerasUnblock != null)
		{
			OnLevelLoadHackCamerasUnblock();
		}
	}

	public void Stop()
	{
		// Only the playing reader clears the static field; stopping any other reader does nothing.
		if (playing == this)
		{
			playing = null;
			blockIndex = -1;
			if (OnCinematicModeChange != null)
			{
				OnCinematicModeChange(false);
			}
		}
	}

	private void OnDestroy()
	{
		Stop();
	}
}
