/*
 * Asset holding read-only playback settings for a sprite-animation button: a legacy clip, a frame
 * rate, a frame order and a looping flag, all set in the inspector and exposed through getters.
 */
using UnityEngine;

public class UI2DSpriteAnimationButtonAnimationData : ScriptableObject
{

	[SerializeField] AnimationClip _legacyAnimation;

	[SerializeField] int _spriteAnimationFrameRate;
	[SerializeField] int[] _spriteAimationFrameOrder;
	[SerializeField] bool _looping;

	public UI2DSpriteAnimationButtonAnimationData () { }

	public AnimationClip LegacyAnimation { get { return _legacyAnimation; }}

	public int SpriteAnimationFrameRate { get { return _spriteAnimationFrameRate; } }

	public int [] SpriteAimationFrameOrder { get { return _spriteAimationFrameOrder; } }

	public bool Looping { get { return _looping; } }
	
}
