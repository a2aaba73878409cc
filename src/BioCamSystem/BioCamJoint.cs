/*
 * Drives a two-axis camera joint by storing a pivot angle (x for yaw about the parent's up axis, y
 * for pitch) and converting between that angle, world directions and the pivot's local rotation.
 * The constructor turns a Vector4 into horizontal and vertical ranges, then records the offset
 * between the parent's forward and a reference transform's forward, then reads and clamps the
 * pivot's starting angle. That order must stay, because GetPivotAngle and GetLocalRotation both
 * apply the offsets. Every change goes through SetPivotAngle, which wraps the angle, writes
 * pivot.localRotation and updates currentPivotAngle, so the stored angle and the transform stay in
 * step.
 */
using UnityEngine;

namespace BioCamSystem {
	public class BioCamJoint {

		/// <summary>
		/// Tolerance on the dot product in GetForwardIsApprox: a dot within 0.01 of 1 counts as
		/// facing the same way, which is about eight degrees.
		/// </summary>
		private const float EpsilonTargetRotate = 0.01f;
		/// <summary>
		/// Indices into rotationLimits, freedomRotation and the pivot-angle vectors: component x is
		/// yaw, y is pitch.
		/// </summary>
		public const int X_INDEX = 0, Y_INDEX = 1;

		// --- START OF REFERENCES ---
		private Transform pivot;
		/// <summary>
		/// Captured once in the constructor; all angles are measured in this frame, so reparenting
		/// the pivot afterwards is not picked up.
		/// </summary>
		private Transform parent;
		// ---  END OF REFERENCES  ---

		// --- START OF ROTATION RECORDING ---
		private readonly Range[] rotationLimits = new Range[2];
		/// <summary>
		/// Set in the constructor: yaw is free only when its fixed range spans 360 degrees, and
		/// pitch never is; a free axis is wrapped instead of clamped.
		/// </summary>
		private bool[] freedomRotation = new bool[2]; // horizontal rotation may be unlimited, if FoV > 360
		/// <summary>
		/// Angle in degrees as last written by SetupPivot or SetPivotAngle, wrapped by
		/// ConvertAngleTo180Range and measured from the limit reference rather than from the
		/// parent's forward.
		/// </summary>
		private Vector2 currentPivotAngle;
		/// <summary>
		/// Angle left after the setup clamp; ResetAngle returns to it.
		/// </summary>
		private Vector2 initialPivotAngle;

		/// <summary>
		/// Signed angles from the parent's forward to the limit reference's forward, so a pivot
		/// angle of zero points along the reference; GetPivotAngle subtracts them and
		/// GetLocalRotation adds them back.
		/// </summary>
		private float pivotVerticalAngleOffset;
		private float pivotHorizontalAngleOffset;
		// ---  END OF ROTATION RECORDING  ---



		public BioCamJoint (Transform pivot, Transform limitRef, Vector4 limits) {
			this.pivot = pivot;
			this.parent = pivot.parent;

			// limits.x and .y are yaw min and max, .z and .w pitch min and max; pitch is capped at
			// 89 so the joint stops short of looking straight up or down.
			this.horizontalLimits = FixRange(limits.x, limits.y, 180.0f);
			this.verticalLimits = FixRange(limits.z, limits.w, 89.0f);

			// FixRange caps each side at 180, so only a full (-180, 180) yaw range counts as free.
			freedomRotation[X_INDEX] = MathAux.Approx(horizontalLimits.Difference, 360.0f);
			freedomRotation[Y_INDEX] = false;

			// Must run after the limits are set, as it clamps the starting angle against them.
			SetupPivot (limitRef);
		}


		// === PROPERTIES === //

		public Transform Pivot { get { return pivot; } }


		/// <summary>
		/// Named views onto rotationLimits, so code can address a range either by index or by axis.
		/// </summary>
		private Range horizontalLimits { get { return rotationLimits [X_INDEX]; } set { rotationLimits [X_INDEX] = value; } }
		public Range HorizontalLimits { get { return horizontalLimits; } }

		private Range verticalLimits { get { return rotationLimits [Y_INDEX]; } set { rotationLimits [Y_INDEX] = value; } }
		public Range VerticalLimits { get { return verticalLimits; } }

		public bool[] FreedomRotation { get { return freedomRotation; } }


		public Vector2 CurrentPivotAngle { get { return currentPivotAngle; } }

		

		/// <summary>
		/// Gets a unit vector representing the vertical axis (as of looking up and down) relative to the rotation pivot, based on the rotation axis.
		/// </summary>
		/// <value>The vertical axis.</value>
		private Vector3 VerticalAxis { get { return -pivot.right; } }
		/// <summary>
		/// Gets a unit vector representing the horizontal axis (as of looking left and right) relative to the rotation pivot.
		/// </summary>
		/// <value>The horizontal axis.</value>
		private Vector3 HorizontalAxis { get { return parent.up; } }



		// === INTERNAL SETUP === //

		private Range FixRange (float min, float max, float largestAbs) {
			// Orders the two values, then forces min into [-largestAbs, 0] and max into [0,
			// largestAbs], so every range contains zero. Example: (30, -200, 180) gives (-180,
			// 30); (10, 40, 89) gives (0, 40). The radial clamp scales targets toward zero and
			// relies on zero being inside.
			float minFixed = Mathf.Min(min, max);
			max = Mathf.Max(max, min);
			min = minFixed;

			Range limit = new Range(
				Mathf.Clamp(min, -largestAbs, 0.0f), 
				Mathf.Clamp(max, 0.0f, largestAbs)
			);

			return limit;
		}

		private void SetupPivot(Transform limitRef) {
			// Offsets come first because GetPivotAngle below subtracts them.
			this.pivotVerticalAngleOffset = MathAux.AngleSignedInDegrees (parent.forward, limitRef.forward, VerticalAxis);
			this.pivotHorizontalAngleOffset = MathAux.AngleSignedInDegrees (parent.forward, limitRef.forward, HorizontalAxis);

			// Reads the starting angle, then clamps each axis; ConstrainPivot writes the transform
			// only when an axis is out of range.
			this.currentPivotAngle = GetPivotAngle (pivot.forward);
			ConstrainPivot (HorizontalAxis, X_INDEX);
			ConstrainPivot (VerticalAxis, Y_INDEX);

			this.initialPivotAngle = currentPivotAngle;
		}

		private void ConstrainPivot(Vector3 axis, int index) {
			// Moves only the offending component to the bound it crossed and keeps the other; e.g.
			// yaw 70 with range (-60, 60) becomes 60.
			if (currentPivotAngle [index] < rotationLimits[index].min) {
                Vector2 temp = currentPivotAngle;
                temp[index] = rotationLimits[index].min;
                SetPivotAngle(temp);
			} else if (currentPivotAngle [index] > rotationLimits[index].max) {
                Vector2 temp = currentPivotAngle;
                temp[index] = rotationLimits[index].max;
                SetPivotAngle(temp);
			}
		}



		// === SOLVE ROTATION LIMITS === //

		public float ConvertAndClampYaw (float horizontalAngle) {
			return ConvertAndClampDelta (horizontalAngle, X_INDEX);
		}

		public float ConvertAndClampPitch (float verticalAngle) {
			return ConvertAndClampDelta (verticalAngle, Y_INDEX);
		}

		private float ConvertAndClampDelta(float angleDelta, int index) {
			// A free axis has no bounds, so the delta is only wrapped; otherwise it is shortened
			// so current plus delta stops at the bound.
			if (freedomRotation [index]) {
				angleDelta = ConvertAngleTo180Range(angleDelta);
			} else {
				angleDelta = ClampDelta (angleDelta, currentPivotAngle[index], rotationLimits[index]);
			}
			return angleDelta;
		}

		private float ClampDelta(float angleDelta, float angleCurrent, Range angleRange) {
			// Example: current 20, range (-45, 45) and delta 40 give 60, which is above max, so
			// the returned delta is 25; a delta that stays inside is returned unchanged.
			float angleFinal = angleDelta + angleCurrent;
			if (angleFinal < angleRange.min) {
				angleDelta = angleRange.min - angleCurrent;
			} else if (angleFinal > angleRange.max) {
				angleDelta = angleRange.max - angleCurrent;
			}
			return angleDelta;
		}



		// === ROTATE JOINT === //

		public bool LookAtPosition(Vector3 worldPosition) {
			// An infinite step lets MoveTowards reach the clamped target in one call.
			return RotateTowardsPosition (worldPosition, float.PositiveInfinity);
		}

		public bool RotateTowardsRotation(Quaternion lookRotation, float time, float speed) {
			// The largest angle step for this call is time multiplied by speed.
			return RotateTowardsRotation (lookRotation, time * speed);
		}

		public bool RotateTowardsRotation(Quaternion lookRotation, float deltaAngle) {
			// Only the rotation's forward direction is used, so its roll is discarded.
			Vector3 lookPoint = lookRotation * Vector3.forward;
			return RotateTowardsPivotAngle (GetPivotAngle (lookPoint), deltaAngle);
		}

		public bool RotateTowardsPosition(Vector3 worldPosition, float time, float speed) {
			return RotateTowardsPosition (worldPosition, time * speed);
		}

		public bool RotateTowardsPosition(Vector3 worldPosition, float deltaAngle) {
			// Direction from the pivot itself rather than the parent; a target at the pivot's
			// position gives a zero vector.
			Vector3 lookDirection = (worldPosition - pivot.position).normalized;
			return RotateTowardsDirection (lookDirection, deltaAngle);
		}

		public bool RotateTowardsDirection(Vector3 direction, float time, float speed) {
			return RotateTowardsDirection (direction, time * speed);
		}

		public bool RotateTowardsDirection(Vector3 direction, float deltaAngle) {
			Vector2 pivotAngle = GetPivotAngle(direction);
			return RotateTowardsPivotAngle (pivotAngle, deltaAngle);
		}

        private bool RotateTowardsPivotAngle(Vector2 pivotAngle, float deltaAngle) {
            // The target is clamped first, so MoveTowards heads for a reachable point and the
            // returned flag compares against that clamped target; it therefore turns true when the
            // joint stops at a limit.
            pivotAngle = ConvertToRepresentationWithShortestDeltaAndClamped(pivotAngle);

            // MoveTowards caps the straight-line step in (yaw, pitch) space, so a diagonal move
            // splits deltaAngle between both axes instead of giving each axis the full step.
            Vector2 newCurrentPivotAngle = Vector2.MoveTowards(currentPivotAngle, pivotAngle, deltaAngle);

			SetPivotAngle (newCurrentPivotAngle);

            // True once the stored angle is within 0.0001 of the target, meaning further calls
            // would not move the joint.
            return MathAux.Approx(
                currentPivotAngle, 
                pivotAngle, 
                0.0001f
            );
        }

		public Vector3 CalculateAngleWhenRotatedTowardsDirection(Vector3 direction, float deltaAngle) {
			// Repeats the steps of RotateTowardsPivotAngle without calling SetPivotAngle, so
			// neither the transform nor currentPivotAngle changes; the result is the world-space
			// forward the pivot would have.
			Vector2 pivotAngle = GetPivotAngle(direction);
			pivotAngle = ConvertToRepresentationWithShortestDeltaAndClamped(pivotAngle);
			pivotAngle = Vector2.MoveTowards(currentPivotAngle, pivotAngle, deltaAngle);

			pivotAngle = ConvertAngleTo180Range(pivotAngle);
			Quaternion localRot = GetLocalRotation(pivotAngle);
			// Parent rotation times local rotation gives the world rotation, matching how
			// pivot.localRotation is applied under its parent.
			Vector3 returnDir = parent.rotation * localRot * Vector3.forward;

			return returnDir;
		}



		// adjusts, if necessary, a vector to match current angle's direction, while fitting within limits
		// will do its best to be as close to the limit as it's going in the correct direction, favouring neither axis
		private Vector2 ConvertToRepresentationWithShortestDeltaAndClamped(Vector2 pivotAngle) {
			// Both axes are checked before any clamping, since the radial branch must know whether
			// either one is out of range.
			bool withinRangeH = CheckInRangeAndFlipIfNecessary(ref pivotAngle, X_INDEX);
			bool withinRangeV = CheckInRangeAndFlipIfNecessary(ref pivotAngle, Y_INDEX);


			// Radial clamping is used only when both axes are limited; with free yaw, each axis is
			// clamped on its own.
			if(ShouldUseRadialClamping()) {
				if(!withinRangeH || !withinRangeV) {
					// Scales the whole target toward zero by one factor, keeping its direction,
					// until both parts fit the limit on their own side. Example: yaw (-60, 60),
					// pitch (-30, 30), target (90, 20): scale = min(60/90, 1) ≈ 0.667, giving (60,
					// 13.3) rather than (60, 20) from per-axis clamping.
					Vector2 deltaRaw = pivotAngle - Vector2.zero;
					Vector2 dir = deltaRaw.normalized;
					float max_h = dir.x > 0.0f ? horizontalLimits.max : horizontalLimits.min;
					float max_v = dir.y > 0.0f ? verticalLimits.max : verticalLimits.min;
					max_h = Mathf.Abs(max_h);
					max_v = Mathf.Abs(max_v);
					float scale = Mathf.Min(
						Mathf.Abs(deltaRaw.x) > max_h ? max_h / Mathf.Abs(deltaRaw.x) : 1.0f,
						Mathf.Abs(deltaRaw.y) > max_v ? max_v / Mathf.Abs(deltaRaw.y) : 1.0f);
					pivotAngle = deltaRaw * scale;

					// Keeps the result inside the limits even if scaling leaves a component
					// marginally outside.
					pivotAngle.x = Mathf.Clamp(pivotAngle.x, horizontalLimits.min, horizontalLimits.max);
					pivotAngle.y = Mathf.Clamp(pivotAngle.y, verticalLimits.min, verticalLimits.max);
				}
			} else {
				// Independent clamping: each out-of-range component is pinned to its own bound.
				if(!withinRangeH) {
					pivotAngle.x = Mathf.Clamp(pivotAngle.x, horizontalLimits.min, horizontalLimits.max);
				}
				if(!withinRangeV) {
					pivotAngle.y = Mathf.Clamp(pivotAngle.y, verticalLimits.min, verticalLimits.max);
				}
			}

			
			return pivotAngle;
		}

		private bool CheckInRangeAndFlipIfNecessary(ref Vector2 angleToModify, int index) {
			bool inRange;

			// whenever unlimited rotation, call the closest equivalent, to have a linear range of the angle
			if (freedomRotation [index]) {
				// A free axis always reports in range, and its value becomes the equivalent angle
				// nearest the current one so MoveTowards takes the short way: current 170 and
				// target -170 are 20 degrees apart, not 340.
				inRange = true;
				angleToModify [index] = MathAux.GetClosestAngleRepresentation (angleToModify [index], currentPivotAngle [index]);
			} else {
				inRange = rotationLimits[index].InRange (angleToModify[index]);
				if (!inRange) {
					// An out-of-range angle may still fit when written with the other sign, as
					// -200 and 160 name one direction; that form is kept only if it fits.
					float oppositeVersion = MathAux.ConvertAngleToOppositeSign (angleToModify [index]);

					inRange = rotationLimits[index].InRange (oppositeVersion);
					if (inRange) {
						angleToModify [index] = oppositeVersion;
					}
				}
			}

			return inRange;
		}

		private bool ShouldUseRadialClamping() {
			return !freedomRotation [X_INDEX] && !freedomRotation [Y_INDEX];
		}

		private void SetPivotAngle(float x, float y) {
			Vector2 angle = new Vector2 (x, y);
			SetPivotAngle (angle);
		}

		private void SetPivotAngle(Vector2 pivotAngle) {
			// Wrapping here keeps currentPivotAngle in the same form that GetPivotAngle returns,
			// so comparisons and clamps see one representation.
			pivotAngle = ConvertAngleTo180Range (pivotAngle);

			pivot.localRotation = GetLocalRotation (pivotAngle);
			this.currentPivotAngle = pivotAngle;
		}

		public bool GetForwardIsApprox(Vector3 forward) {
			// The dot equals the cosine of the angle between the directions only when forward is
			// unit length.
			return MathAux.Approx (Vector3.Dot(forward, pivot.transform.forward), 1.0f, EpsilonTargetRotate);
		}
		private float ConvertAngleTo180Range (float angle) {
			return MathAux.ConvertAngleTo180Range (angle);
		}
		private Vector2 ConvertAngleTo180Range (Vector2 angle) {
			return new Vector2 (
				MathAux.ConvertAngleTo180Range (angle.x),
				MathAux.ConvertAngleTo180Range (angle.y)
			);
		}
		public Vector2 GetRotationPercentage () {
			// 0.5 is the fallback for a zero-width range, where the fraction would divide by zero.
			// Example: yaw range (-60, 60) with current yaw 30 gives (30 + 60) / 120 = 0.75.
			Vector2 percentage = new Vector2 (0.5f, 0.5f);
			float alphaH = currentPivotAngle.x - horizontalLimits.min;
			float alphaV = currentPivotAngle.y- verticalLimits.min;
			if (horizontalLimits.Difference > 0) {
				percentage.x = alphaH / horizontalLimits.Difference;
			}
			if (verticalLimits.Difference > 0) {
				percentage.y = alphaV / verticalLimits.Difference;
			}
			return percentage;
		}



		// === MANUALLY_ROTATE JOINT === //

		public bool Rotate(Vector2 deltaAngle) {
			// The single | evaluates both sides, so both axes rotate even if the first hits a
			// limit; the result is false only when both axes were stopped.
			return RotateHorizontal (deltaAngle.x) | RotateVertical (deltaAngle.y);
		}

		public bool RotateHorizontal(float deltaAngle) {
			return Rotate (X_INDEX, deltaAngle);
		}

		public bool RotateVertical(float deltaAngle) {
			return Rotate (Y_INDEX, deltaAngle);
		}


		private bool Rotate(int index, float deltaAngle) {
			// A zero delta changes nothing and counts as success, so an idle axis does not make
			// Rotate(Vector2) report a limit.
			if (deltaAngle == 0) {
				return true;
			}

			float angle = this.currentPivotAngle [index] + deltaAngle;
			bool inRotationLimit;

			if (freedomRotation [index]) {
				angle = ConvertAngleTo180Range (angle);
				inRotationLimit = false; // then it is not in limit, because it doesn't exist
			} else {
				// Reports the limit when the unclamped target is outside, while the joint still
				// moves up to the bound: current 50, delta 20, range (-60, 60) ends at 60 and
				// returns false.
				inRotationLimit = !rotationLimits [index].InRange (angle);
				angle = Mathf.Clamp (angle, rotationLimits [index].min, rotationLimits [index].max);
			}

			// Only the chosen component changes; the other keeps its current value.
			Vector2 tempCurrent = currentPivotAngle;
			tempCurrent [index] = angle;
			SetPivotAngle (tempCurrent);

			return !inRotationLimit;
		}

		public void ResetAngle() {
			SetPivotAngle (initialPivotAngle);
		}

		private Quaternion GetLocalRotation(Vector2 pivotAngle) {
			// Inverse of GetPivotAngle: pitch is negated because a positive Euler x tilts the
			// forward vector downward in Unity, and the setup offsets are added back.
			return Quaternion.Euler (-pivotAngle.y - pivotVerticalAngleOffset, pivotAngle.x + pivotHorizontalAngleOffset, 0.0f);
		}



		// === CALCULATE OTHER === //

		public Vector2 GetPivotAngle(Vector3 direction) {
			// Works in the parent's frame, so the angle does not depend on the parent's
			// orientation.
			Vector3 localDirection = parent.InverseTransformVector (direction);
			// eulerAngles come back in 0..360, so the result is wrapped: a direction ten degrees
			// above the horizon has Euler x 350, giving pitch -350, which wraps to 10 when the
			// offsets are zero.
			Vector3 angle = Quaternion.LookRotation (localDirection, parent.up).eulerAngles;
			Vector2 pivotAngle = new Vector2 (angle.y - pivotHorizontalAngleOffset, -angle.x - pivotVerticalAngleOffset);
			pivotAngle = ConvertAngleTo180Range (pivotAngle);
			return pivotAngle;
		}

		public Vector2 GetAngleDifference(Vector2 angle) {
			// Plain subtraction with no wrapping, so angles on either side of ±180 give a
			// difference near 360.
			return angle - currentPivotAngle;
		}

		public Vector2 GetAngleDirection(Vector2 angle) {
			return GetAngleDifference (angle).normalized;
		}

		public bool WithinRotationLimit(Vector2 angles) {
			return WithinRotationLimit (angles, 0.0f);
		}
		public bool WithinRotationLimit(Vector2 angles, float buffer) {
			return WithinRotationLimit (angles, new Vector2 (buffer, buffer));
		}
		public bool WithinRotationLimit(Vector2 angles, Vector2 buffer) {
			// Inclusive bounds, widened by the buffer on each side; a negative buffer narrows
			// them.
			return (angles.x >= (horizontalLimits.min - buffer.x))
				&& (angles.x <= (horizontalLimits.max + buffer.x))
				&& (angles.y >= (verticalLimits.min - buffer.y))
				&& (angles.y <= (verticalLimits.max + buffer.y));
		}

		public bool WithinRotationLimit(Vector3 worldPoint) {
			return WithinRotationLimit (worldPoint, 0.0f);
		}
		public bool WithinRotationLimit(Vector3 worldPoint, float buffer) {
			return WithinRotationLimit (worldPoint, new Vector2 (buffer, buffer));
		}
		public bool WithinRotationLimit(Vector3 worldPoint, Vector2 buffer) {
			// Measured from the pivot position, as in RotateTowardsPosition.
			Vector3 direction = (worldPoint - pivot.position).normalized;
			Vector2 pivotAngle = GetPivotAngle (direction);
			return WithinRotationLimit (pivotAngle, buffer);
		}

			
	}

}
