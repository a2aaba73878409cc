using UnityEngine;

namespace Util
{
	/// <summary>
	/// Repeats loops of LoopDuration while Running. Each loop's length varies at random by up to
	/// Variation (a fraction of LoopDuration) either way.
	/// </summary>
	public struct LoopTimer
	{
		public float LoopDuration { get; set; }
		public float Variation { get; set; }
		public bool Running { get; set; }
		public float CurrentTime { get; set; }

		private float currentLoopLength;

		/// <summary>
		/// Returns how many loops completed during this step.
		/// </summary>
		public int Update(float deltaTime)
		{
			if (!Running || LoopDuration <= 0f)
			{
				return 0;
			}
			if (currentLoopLength <= 0f)
			{
				currentLoopLength = NextLoopLength();
			}
			CurrentTime += deltaTime;
			int loops = 0;
			while (CurrentTime >= currentLoopLength)
			{
				CurrentTime -= currentLoopLength;
				loops++;
				currentLoopLength = NextLoopLength();
			}
			return loops;
		}

		public void Reset()
		{
			CurrentTime = 0f;
			currentLoopLength = 0f;
		}

		private float NextLoopLength()
		{
			float variation = Variation != 0f ? Random.Range(-Variation, Variation) : 0f;
			return Mathf.Max(LoopDuration * (1f + variation), LoopDuration * 0.01f);
		}
	}
}
