/*
 * Reveals a label's text a few characters per frame with a looping typing cue, then runs a
 * callback. The whole text is read from the label once, so StartTextDisplay replays that text from
 * empty each time it is called.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Types its label's text out as on a terminal, with a looping typing sound, a sound at each line
/// break and one at the end, then calls back.
/// </summary>
public class UIConsoleTextScroller : MonoBehaviour
{
    public class AudioCueData
    {
        public string audioCueSheet;
        public string startTextAudioCue;
        public string loopingTextAudioCue;
        public string lineBreakTextAudioCue;
        public string finishTextAudioCue;
    }

    [SerializeField]
    private UILabel label;
    [SerializeField]
    private float charactersPerSecond = 60f;

    private string fullText;
    private AudioCuePlayer loopPlayer;

    private void Awake()
    {
        // The text must already be in the label at Awake; later changes to the label are not
        // picked up.
        fullText = label.text;
    }

    private void OnDisable()
    {
        AudioCuePlayer.StopAndRelease(ref loopPlayer);
    }

    public void StartTextDisplay(Action onFinished, AudioCueData audioCues)
    {
        // Stops a display already running, and its loop sound, so a restart does not type twice.
        StopAllCoroutines();
        AudioCuePlayer.StopAndRelease(ref loopPlayer);
        StartCoroutine(DisplayText(onFinished, audioCues));
    }

    private IEnumerator DisplayText(Action onFinished, AudioCueData audioCues)
    {
        label.text = string.Empty;
        loopPlayer = AudioCuePlayer.PlayAudioCue(audioCues.audioCueSheet, audioCues.loopingTextAudioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        float shown = 0f;
        int count = 0;
        while (count < fullText.Length)
        {
            // Fractions carry over between frames, and unscaled time keeps typing while time is
            // scaled. At 60 per second and 0.02 s frames, shown goes 1.2, 2.4, 3.6, revealing one
            // character each frame.
            shown += charactersPerSecond * Time.unscaledDeltaTime;
            int target = Mathf.Min(fullText.Length, Mathf.FloorToInt(shown));
            for (; count < target; count++)
            {
                // Each line break revealed plays its cue, even when several are revealed in one
                // frame.
                if (fullText[count] == '\n')
                {
                    AudioCuePlayer.PlayAudioCue(audioCues.audioCueSheet, audioCues.lineBreakTextAudioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
                }
            }
            label.text = fullText.Substring(0, count);
            yield return null;
        }
        AudioCuePlayer.StopAndRelease(ref loopPlayer);
        AudioCuePlayer.PlayAudioCue(audioCues.audioCueSheet, audioCues.finishTextAudioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
