/*
 * Holds fixed, inspector-serialized tuning for a free-moving axis. It stores a speed limit plus
 * the time to reach it and the time to stop from it, and the getters divide the limit by those
 * times to get acceleration and deceleration rates.
 */
using System;
using UnityEngine;
using PropertyAttribute = UnityEngine.PropertyAttribute;

namespace BioCamSystem
{
	[Serializable] 
	public class FreeAxisSettings : IFreeAxisSettings
	{
		[SerializeField] private float speedLimit = 80f;
		[SerializeField] private float accelerationTime = 0.3f;
		[SerializeField] private float decelerationTime = 0.15f;
		[SerializeField] private float inputRestMarginOfError = 0.00001f;
		[SerializeField] private float inputSignificanceThreshold = 0.1f;
		
		public FreeAxisSettings(){}

		public FreeAxisSettings( float speedLimit, float accelerationTime, float decelerationTime, float inputRestMarginOfError, 
			float inputSignificanceThreshold )
		{
			this.speedLimit = speedLimit;
			this.accelerationTime = accelerationTime;
			this.decelerationTime = decelerationTime;
			this.inputRestMarginOfError = inputRestMarginOfError;
			this.inputSignificanceThreshold = inputSignificanceThreshold;
		}

		public float SpeedLimit => speedLimit;
		/// <summary>
		/// Rate is the limit divided by the ramp time: with defaults 80 / 0.3 ≈ 266.7 per second; a
		/// zero time gives float infinity, not an exception.
		/// </summary>
		public float Acceleration => speedLimit / accelerationTime;
		/// <summary>
		/// With defaults 80 / 0.15 ≈ 533.3, so stopping takes half as long as starting.
		/// </summary>
		public float Deceleration => speedLimit / decelerationTime;
		public float InputRestMarginOfError => inputRestMarginOfError;
		public float InputSignificanceThreshold => inputSignificanceThreshold;
	}
}
