/*
 * Turns a pair of eye bones toward a target point in each LateUpdate, after animation has posed
 * them. Each frame the controller decides whether the eyes should follow the target and asks each
 * Eye to recompute its clamped target rotation. It then has each Eye step a limited number of
 * degrees from its last look toward either that target or its animated pose. Because each Eye
 * remembers the local rotation it produced, eye motion carries over between frames instead of
 * restarting from the animated pose. SetEyes can assign or swap bones, and Start copies the clamp
 * angles into both eyes, so both must exist by then.
 */
using System;
using UnityEngine;

public class EyeTrackingController : MonoBehaviour
{

	[Serializable]
	private class Eye
	{

		[SerializeField]
		private Transform _transform;

		/// <summary>
		/// Local rotation this eye ended on last frame; Rotate starts from it, re-expressed through
		/// the parent's current rotation, so the eye follows head movement but ignores whatever the
		/// animation wrote to the eye this frame.
		/// </summary>
		private Quaternion _lastLookLocalRotation;


		public Eye(Transform bone)
		{
			_transform = bone;


			// Seeds the remembered look with the bone's current pose so the first Rotate does not
			// jump.
			_lastLookLocalRotation = _transform.localRotation;
		}


		public float ClampFromPreLookAngle { get; set; }

		public float ClampFromForwardAngle { get; set; }


		public Quaternion TargetRotation { get; private set; }

		public Quaternion ClampedTargetRotation { get; private set; }

		public float TargetRotationAngleFromForward { get; private set; }

		public float TargetRotationAngleFromPreLook { get; private set; }

		public float PreLookAngleFromForward { get; private set; }


		public Transform Transform
		{
			get
			{
				return _transform;
			}
			set
			{
				if (_transform != value)
				{
					_transform = value;
					// Only a changed bone resets the remembered look, so the next Rotate starts
					// from the new bone's own pose.
					UpdateLastLocalRotation();
				}
			}
		}


		public void Rotate(bool towardsTarget, float angle)
		{
			// When not tracking, the goal is the bone's animated world rotation, so the eye eases
			// back toward the animation.
			var targetRotation = towardsTarget ? ClampedTargetRotation : Transform.rotation;


			_transform.rotation = Quaternion.RotateTowards(_transform.parent.rotation * _lastLookLocalRotation, targetRotation, angle);


			UpdateLastLocalRotation();
		}


		public void UpdateTarget(Vector3 targetPosition)
		{
			var currentRotation = _transform.rotation;
			var parentRotation = _transform.parent.rotation;
			var toTargetDirection = Vector3.Normalize(targetPosition - _transform.position);


			// Using the parent's up keeps the look rotation upright relative to the head.
			TargetRotation = Quaternion.LookRotation(toTargetDirection, _transform.parent.up);
			TargetRotationAngleFromForward = Quaternion.Angle(parentRotation, TargetRotation);
			TargetRotationAngleFromPreLook = Quaternion.Angle(currentRotation, TargetRotation);
			PreLookAngleFromForward = Quaternion.Angle(Transform.rotation, parentRotation);


			// First keeps the target within ClampFromPreLookAngle of the current pose, then limits
			// it around the parent rotation by the larger of ClampFromForwardAngle and the
			// target's own angle from the parent.
			ClampedTargetRotation = ClampRotation(TargetRotation, currentRotation, ClampFromPreLookAngle);
			ClampedTargetRotation = ClampRotation(ClampedTargetRotation, parentRotation, Mathf.Max(ClampFromForwardAngle, TargetRotationAngleFromForward));
		}


		/// <summary>
		/// Clamps angle of "to" quaternion around "from" quaternion.
		/// </summary>
		/// <param name="toClamp">Quaternion to clamp to.</param>
		/// <param name="clampTo">Quaternion to around which to clamp.</param>
		/// <param name="angle">Angle to apply available to rotations from "from" to "to".</param>
		/// <returns>Clamped quaternion.</returns>
		private static Quaternion ClampRotation(Quaternion toClamp, Quaternion clampTo, float angle)
		{
			// RotateTowards returns toClamp unchanged when it lies within angle degrees of
			// clampTo; otherwise it returns the rotation angle degrees along the way from clampTo.
			return Quaternion.RotateTowards(clampTo, toClamp, angle);
		}

		public void UpdateLastLocalRotation()
		{
			if (_transform != null)
				_lastLookLocalRotation = _transform.localRotation;
		}

	}



	private const float FORCE_LOOKAT_BEGIN_ANGLE = 160f;

	private const float FORCE_LOOKAT_END_ANGLE = 170f;

	private const float EYE_ROTATION_SPEED = 300f;



	[SerializeField]
	private Eye _leftEye;

	[SerializeField]
	private Eye _rightEye;

	[SerializeField]
	private Transform _lookAtTarget;

	private Vector3 _lookAtTargetLocalOffset;

	private bool _isLookingAtTarget;

	[SerializeField]
	private bool _useRealTime;

	private bool _holdEyePositions;

	[SerializeField]
	private bool _forceLookAt;

	[SerializeField]
	private bool _enableLookAt = true;



	/// <summary>
	/// Begin and end angles give hysteresis: tracking starts only when the target is under 25
	/// degrees from the current look but continues until it passes 35, so a target at 30 degrees is
	/// ignored if not yet tracked and followed if already tracked.
	/// </summary>
	private float _beginTrackingAngle = 25f;

	private float _clampFromPreLookAngle = 30f;

	private float _endTrackingAngle = 35f;

	private float _clampFromForwardAngle = 60f;



	// Properties.

	public Transform LookAtTarget { get { return _lookAtTarget; } set { _lookAtTarget = value; } }

	public Vector3 LookAtTargetLocalOffset { get { return _lookAtTargetLocalOffset; } set { _lookAtTargetLocalOffset = value; } }

	public bool UseRealTime { get { return _useRealTime; } set { _useRealTime = value; } }

	public bool EnableLookAt { get { return _enableLookAt; } set { _enableLookAt = value; } }

	public bool HoldEyePositions { get { return _holdEyePositions; } set { _holdEyePositions = value; } }

	public bool ForceLookAt { get { return _forceLookAt; } set { _forceLookAt = value; } }


	private float DeltaTime
	{
		get
		{
			return _useRealTime ? TimeManager.RealtimeDeltaTime : Time.deltaTime;
		}
	}



	// Public methods.

	public void SetEyes(Transform leftEyeTransform, Transform rightEyeTransform)
	{
		if (_leftEye == null)
			_leftEye = new Eye(leftEyeTransform);
		else
			_leftEye.Transform = leftEyeTransform;

		if (_rightEye == null)
			_rightEye = new Eye(rightEyeTransform);
		else
			_rightEye.Transform = rightEyeTransform;
	}



	// MonoBehaviour events.

	private void Start()
	{
		_leftEye.ClampFromPreLookAngle = _clampFromPreLookAngle;
		_rightEye.ClampFromPreLookAngle = _clampFromPreLookAngle;
		_leftEye.ClampFromForwardAngle = _clampFromForwardAngle;
		_rightEye.ClampFromForwardAngle = _clampFromForwardAngle;


		_leftEye.UpdateLastLocalRotation();
		_rightEye.UpdateLastLocalRotation();
	}



	private void LateUpdate()
	{
		bool slerpTowards;


		// Determines whether we want to rotate towards the target.
		if (_enableLookAt && (_lookAtTarget != null) && _lookAtTarget.gameObject.activeInHierarchy)
		{
			// While eyes are held, targets are not recomputed and the eyes keep turning toward the
			// last computed target, unless ForceLookAt overrides the hold.
			if (!_holdEyePositions || _forceLookAt)
			{
				var lookAtPosition = _lookAtTarget.TransformPoint(_lookAtTargetLocalOffset);

				
				_leftEye.UpdateTarget(lookAtPosition);
				_rightEye.UpdateTarget(lookAtPosition);


				// Pre-look check.
				var angle = 0f;
				if (!_forceLookAt)
				{
					angle = _isLookingAtTarget ? _endTrackingAngle : _beginTrackingAngle;


					slerpTowards = _forceLookAt || ((_leftEye.TargetRotationAngleFromPreLook < angle) && (_rightEye.TargetRotationAngleFromPreLook < angle));
				}
				else
					slerpTowards = true;
				
				
				// Can look?
				if (slerpTowards)
				{
					// Second gate with the same hysteresis: a target 160 degrees or more from the
					// head's forward (170 once tracking) sends the eyes back to the animated pose.
					angle = _isLookingAtTarget ? FORCE_LOOKAT_END_ANGLE : FORCE_LOOKAT_BEGIN_ANGLE;


					slerpTowards = (_leftEye.TargetRotationAngleFromForward < angle) && (_rightEye.TargetRotationAngleFromForward < angle);
				}
			}
			else
				slerpTowards = true;
		}
		else
			slerpTowards = false;


		// Rotates.
		var step = EYE_ROTATION_SPEED * DeltaTime;


		// At 300 degrees per second and 60 frames per second, each eye turns at most 5 degrees
		// this frame.
		_leftEye.Rotate(slerpTowards, step);
		_rightEye.Rotate(slerpTowards, step);


		// Stored so the next frame picks the end thresholds rather than the begin thresholds.
		_isLookingAtTarget = slerpTowards;
	}

}
