/*
 * Extends the name-hashed id asset with serialized playback data for that animation.
 */
using UnityEngine;

public class InteractAnimSO : InteractAnimIdSO
{
    [SerializeField]
    private AnimationPlaybackData playbackData;

    public IAnimationPlaybackData PlaybackData => playbackData;
}
