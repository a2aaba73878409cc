/*
 * Starts the recording UI's timestamp updater at today's date with a configured time of day, and
 * stops it on stop. Both do nothing when UIRecording or its updater is missing.
 */
using System;
using UnityEngine;

public class UITimeStampEvent : DynamicEvent {
    [Serializable]
    public class SerializableTime {
        /// <summary>
        /// The ranges keep inspector values within a valid clock time.
        /// </summary>
        [Range(0, 23)]
        [SerializeField]
        private int hour;

        [Range(0, 59)]
        [SerializeField]
        private int min;

        [Range(0, 59)]
        [SerializeField]
        private int sec;

        /// <summary>
        /// Keeps the date part and replaces the time. For example, a date at 14:37:12 with hour 9,
        /// min 5 and sec 0 gives the same day at 09:05:00.
        /// </summary>
        public DateTime ApplyTimeToDate(DateTime date) {
            return date.Date + new TimeSpan(hour, min, sec);
        }
    }

    [SerializeField]
    private SerializableTime startTime;

    public override void StartEvent() {
        UITimeStampUpdater timeStampUpdater = GetTimeStampUpdater();

        if( timeStampUpdater != null ) {
            DateTime customStartTime = startTime.ApplyTimeToDate( DateTime.Now );
            timeStampUpdater.BeginUpdatingTimeStamp( customStartTime );
        }
    }

    public override void StopEvent() {
        UITimeStampUpdater timeStampUpdater = GetTimeStampUpdater();

        if (timeStampUpdater != null) {
            timeStampUpdater.StopUpdatingTimeStamp();
        }
    }

    private UITimeStampUpdater GetTimeStampUpdater() {
        return (UIRecording.Instance != null && UIRecording.Instance.TimeStampUpdater != null) ? UIRecording.Instance.TimeStampUpdater : null;
    }
}
