/*
 * Plays dialog lines as the animator's current state passes given frames. Each update turns the
 * state's playback time into a frame at 30 frames per second and checks the cues of audio data
 * whose clip name hashes to that state's short name.
 */
using UnityEngine;

/// <summary>
/// Plays the video call character's lines as its animation reaches their frames: each clip with
/// audio data says which dialog cue starts at which frame.
/// </summary>
public class VideoCallEventsReceiver : MonoBehaviour
{
    private const float FRAMES_PER_SECOND = 30f;
    private const int ANIMATOR_LAYER = 0;

    public Voice Voice;
    public EyeTrackingController EyeController;
    public Animator Animator;

    private AnimationClipAudioData[] audioData = new AnimationClipAudioData[0];
    private int currentStateHash;
    private int previousFrame = -1;

    public void SetAudioData(AnimationClipAudioData[] audioData)
    {
        this.audioData = audioData ?? new AnimationClipAudioData[0];
    }

    void Update()
    {
        if (Animator == null || Voice == null)
        {
            return;
        }

        AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(ANIMATOR_LAYER);
        if (state.shortNameHash != currentStateHash)
        {
            currentStateHash = state.shortNameHash;
            // A new state starts its frame window over.
            previousFrame = -1;
        }

        // For example, normalizedTime 0.5 on a 2-second state gives floor(0.5 × 2 × 30) = frame
        // 30.
        int currentFrame = Mathf.FloorToInt(state.normalizedTime * state.length * FRAMES_PER_SECOND);
        for (int i = 0; i < audioData.Length; ++i)
        {
            if (audioData[i] == null || Animator.StringToHash(audioData[i].AnimationClipName) != currentStateHash)
            {
                continue;
            }

            AnimationClipAudioData.Cue[] cues = audioData[i].DialogCues;
            for (int c = 0; c < cues.Length; ++c)
            {
                if (cues[c].InTimeFrame(previousFrame, currentFrame))
                {
                    // Passed as important, so this cue cuts off any line still playing.
                    Voice.PlayDialog(audioData[i].DialogCueSheet, cues[c].Name, true);
                }
            }
        }
        // The next update checks cues from this frame on.
        previousFrame = currentFrame;
    }
}
