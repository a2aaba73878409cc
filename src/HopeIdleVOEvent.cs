using System;
using UnityEngine;

/// <summary>
/// Gives Hope a special line to speak when the player leaves her idle, in place of her usual
/// idle line, until the event stops.
/// </summary>
public class HopeIdleVOEvent : DynamicEvent
{
    /// <summary>
    /// The line and how long Hope waits before each repeat of it; the last wait repeats.
    /// </summary>
    [Serializable]
    public class HopeIdleVO
    {
        [SerializeField] private string cueSheet;
        [SerializeField] private string cueName;
        [SerializeField] private float[] timesToPlay = new float[] { 30f };

        private int timesPlayed;

        public string CueSheet
        {
            get { return cueSheet; }
        }

        public string CueName
        {
            get { return cueName; }
        }

        public float GetNextTimeToPlay()
        {
            float time = timesToPlay[Mathf.Min(timesPlayed, timesToPlay.Length - 1)];
            timesPlayed++;
            return time;
        }

        public void ResetTimeToPlayCounter()
        {
            timesPlayed = 0;
        }
    }

    [SerializeField] private HopeIdleVO idleVO = new HopeIdleVO();

    public override void StartEvent()
    {
        Actor player = Actor.GetPlayer();
        if (player != null)
        {
            player.SetHopeIdleVO(idleVO);
        }
    }

    public override void StopEvent()
    {
        Actor player = Actor.GetPlayer();
        if (player != null)
        {
            player.SetHopeIdleVO(null);
        }
    }
}
