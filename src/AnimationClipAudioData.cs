/*
 * Holds a serialized Unity asset that ties an animation clip name and a cue sheet name to a list
 * of dialog cues, each marked with a frame number. Callers can ask each cue whether its frame lies
 * in the frames playback just passed.
 */
using System;
using UnityEngine;

public class AnimationClipAudioData : ScriptableObject
{
    public string AnimationClipName
    {
        get
        {
            return this._animationClipName;
        }
    }

    public string DialogCueSheet
    {
        get
        {
            return this._dialogCueSheet;
        }
    }

    public AnimationClipAudioData.Cue[] DialogCues
    {
        get
        {
            return this._dialogCues;
        }
    }

    [SerializeField]
    private string _animationClipName;

    [SerializeField]
    private string _dialogCueSheet;

    [SerializeField]
    private Cue[] _dialogCues;

    [Serializable]
    public class Cue
    {
        public int FrameNumber
        {
            get
            {
                return this._frameNumber;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        /// <summary>
        /// True when FrameNumber is in the half-open range (previousFrame, currentFrame]. With
        /// FrameNumber 10, a step from 9 to 12 is true, but a step from 10 to 12 is false, so a cue
        /// is not reported again on the next step.
        /// </summary>
        public bool InTimeFrame(int previousFrame, int currentFrame)
        {
            return currentFrame >= this.FrameNumber && this.FrameNumber > previousFrame;
        }

        [SerializeField]
        private int _frameNumber;

        [SerializeField]
        private string _name;
    }
}
