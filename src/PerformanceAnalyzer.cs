using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This system analyzes the fps the player is experiencing.
/// </summary>

    public class PerformanceAnalyzer : MonoBehaviour
    {
        [SerializeField]
        private int _averagingIntervalSize = 5;

        public int AveragingIntervalSize
        {
            get
            {
                return _averagingIntervalSize;
            }
            set
            {
                _averagingIntervalSize = value;
            }
        }

        private List<float> _frameTimeHistory = new List<float>();
		
		
		
        private void Update()
        {
			// Newest frame goes at index 0, so the oldest frames sit at the end of the list and
			// are trimmed from there.
			_frameTimeHistory.Insert(0, Time.unscaledDeltaTime); // Append latest frame time
			if (_frameTimeHistory.Count > _averagingIntervalSize) // If we're over our size then
			{
				// Keeps only the newest AveragingIntervalSize entries, e.g. size 5 with 7 entries
				// removes indices 5 and 6.
				_frameTimeHistory.RemoveRange(_averagingIntervalSize, _frameTimeHistory.Count - _averagingIntervalSize); // "Pop" some old frames off
			}
        }
		
		
		public float GetFrameTimeMovingAverage()
		{
			var moving_average = 0f;
			for (int i = 0; i < _frameTimeHistory.Count; ++i)
			{
				moving_average += _frameTimeHistory[i]; // Add up dem frames
			}
			// Divides by zero before the first Update, giving NaN.
			moving_average /= _frameTimeHistory.Count; // Then divide by the amount of frames
			return moving_average;
		}
		
		public float GetFrameRateMovingAverage()
		{
			var moving_average_time = this.GetFrameTimeMovingAverage();
			// Example: an average frame time of 0.02 seconds gives 50 frames per second.
			return (1f / moving_average_time);
		}
    }
