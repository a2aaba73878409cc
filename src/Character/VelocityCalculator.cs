using UnityEngine;

namespace Character
{
	/// <summary>
	/// Velocity of a character from its sampled positions: a smoothed velocity and the average
	/// speed over the last samples.
	/// </summary>
	public class VelocityCalculator
	{
		private const int sampleCount = 10;
		// Share of a new sample in the smoothed velocity.
		private const float smoothing = 0.25f;

		private readonly float[] speeds = new float[sampleCount];
		private int nextSample;
		private int samples;
		private bool hasLastPosition;
		private Vector3 lastPosition;

		public Vector3 SmoothVelocity { get; private set; }

		public float AverageSpeed { get; private set; }

		public void UpdateVelocities(Vector3 position, float deltaTime)
		{
			if (hasLastPosition && deltaTime > 0f)
			{
				Vector3 velocity = (position - lastPosition) / deltaTime;
				SmoothVelocity = Vector3.Lerp(SmoothVelocity, velocity, smoothing);

				speeds[nextSample] = velocity.magnitude;
				nextSample = (nextSample + 1) % sampleCount;
				samples = Mathf.Min(samples + 1, sampleCount);
				float total = 0f;
				for (int i = 0; i < samples; i++)
				{
					total += speeds[i];
				}
				AverageSpeed = total / samples;
			}
			lastPosition = position;
			hasLastPosition = true;
		}
	}
}
