/*
 * Serializable tuning for a player-controlled free axis whose speed limit and ramp times scale
 * with the camera rotation speed stored in the cached game options. Every getter reads that option
 * anew and maps it linearly between the serialized min and max bounds. Speed limit, acceleration
 * and deceleration are then derived from those mapped values.
 */
using System;
using UnityEngine;
using PropertyAttribute = UnityEngine.PropertyAttribute;

namespace BioCamSystem
{
	[Serializable] 
	public class PlayerFreeAxisSettings : IFreeAxisSettings
	{
		[SerializeField] private float minMaxSpeed = 60f;
		[SerializeField] private float maxMaxSpeed = 120f;
		[SerializeField] private float minAccelTime = 0.2f;
		[SerializeField] private float maxAccelTime = 0.37f;
		[SerializeField, Range(0,1)] private float decelerationTimeProportion = 0.5714f;
		[SerializeField] private float inputRestMarginOfError = 0.00001f;
		[SerializeField] private float inputSignificanceThreshold = 0.1f;
		
		public PlayerFreeAxisSettings(){}

		public PlayerFreeAxisSettings(float minMaxSpeed, float maxMaxSpeed, float minAccelTime, float maxAccelTime,
			float decelerationTimeProportion,
			float inputRestMarginOfError, float inputSignificanceThreshold, float audibleVelocityMagnitudeThreshold )
		{
			this.minMaxSpeed = minMaxSpeed;
			this.maxMaxSpeed = maxMaxSpeed;
			this.minAccelTime = minAccelTime;
			this.maxAccelTime = maxAccelTime;
			this.decelerationTimeProportion = decelerationTimeProportion;
			this.inputRestMarginOfError = inputRestMarginOfError;
			this.inputSignificanceThreshold = inputSignificanceThreshold;
		}

		public float MinMaxSpeed => minMaxSpeed;
		public float MaxMaxSpeed => maxMaxSpeed;
		public float MinAccelTime => minAccelTime;
		public float MaxAccelTime => maxAccelTime;
		public float DecelerationTimeProportion => decelerationTimeProportion;
		public float InputRestMarginOfError => inputRestMarginOfError;
		public float InputSignificanceThreshold => inputSignificanceThreshold;

		public float SpeedLimit
		{
			get
			{
				var limitProportion = GetLimitProportion();
				return GetMaxSpeed( limitProportion );  
			}
		}

		/// <summary>
		/// Example with defaults and an option value of 0.5: speed 60 + 60 × 0.5 = 90, acceleration
		/// time 0.37 − 0.17 × 0.5 = 0.285, so 90 / 0.285 ≈ 315.8.
		/// </summary>
		public float Acceleration
		{
			get
			{
				var limitProportion = GetLimitProportion();
				var accelerationTime = GetAccelerationTime( limitProportion );
				return GetMaxSpeed( limitProportion ) / accelerationTime;
			}
		}
		
		/// <summary>
		/// Dividing by the proportion makes the stopping time that fraction of the acceleration
		/// time; continuing the example, 315.8 / 0.5714 ≈ 552.7.
		/// </summary>
		public float Deceleration => Acceleration / decelerationTimeProportion;

		private float GetLimitProportion()
		{
		    // Read on every access, so a changed option affects the next getter call without
		    // rebuilding these settings.
		    return GlobalSingletonWrapper<GlobalAppController>.Instance.CachedGameOptionsSaveData.CameraRotationSpeed;
		}

		private float GetMaxSpeed( float normalizedValue )
		{
			// Unclamped linear interpolation: 0 gives minMaxSpeed, 1 gives maxMaxSpeed, and values
			// outside 0..1 extrapolate past the bounds.
			return minMaxSpeed + ( maxMaxSpeed - minMaxSpeed ) * normalizedValue;
		}

		private float GetAccelerationTime( float normalizedValue )
		{
			// Runs opposite to the speed: 0 gives maxAccelTime, 1 gives minAccelTime, so a higher
			// option means both a higher limit and a quicker ramp.
			return maxAccelTime + ( minAccelTime - maxAccelTime ) * normalizedValue;
		}
	}
}
