/*
 * A puzzle piece's text, sprite name and audio cue name, all read-only.
 */
using UnityEngine;

namespace EP4Puzzle
{
	public interface IPuzzlePiece
	{
		string Text { get; }
		string SpriteName { get; }
		string AudioCue { get; } 
	}
}
