/*
 * Turns per-axis input into an angular velocity with acceleration and deceleration, and applies
 * the resulting angle to a BioCamJoint each frame. SetInput stores the latest input. Update
 * integrates velocity per axis, moves the joint by the average of old and new velocity times dt,
 * and reports speed on unblocked axes to the movement loop as a fraction of the speed limit.
 * StopRotation clears input and velocity at once; EndInput clears only input, so velocity winds
 * down through deceleration.
 */
using UnityEngine;

namespace BioCamSystem {
	public class FreeAxisRotater : ManualRotater {

	
		private IFreeAxisSettings settings;
		private Vector2 inputVector = Vector2.zero;
		private Vector2 angularVelocity = Vector2.zero; // to be calculated from the input
		/// <summary>
		/// Kept so that Update can average the start and end velocity of the frame.
		/// </summary>
		private Vector2 previousAngularVelocity = Vector2.zero; // to be stored from the input

		public FreeAxisRotater(BioCamJoint joint, MovementLoop movementLoop, IFreeAxisSettings configObj) : base(joint, movementLoop) {
			settings = configObj;
		}
	
		public override void SetInput(float deltaX, float deltaY) {
			inputVector.x = deltaX;
			inputVector.y = deltaY;
		}
		public override void EndInput() {
			inputVector = Vector2.zero;
		}

		public override void Update (float dt) {
			previousAngularVelocity = angularVelocity;

            angularVelocity.x = CalculateSingleAxisVelocity(angularVelocity.x, inputVector.x, dt);
            angularVelocity.y = CalculateSingleAxisVelocity(angularVelocity.y, inputVector.y, dt);

			// Trapezoid step: averaging old and new velocity gives the angle covered under steady
			// acceleration; going from 0 to 40 over dt 0.1 moves 2 degrees, not 4.
			Vector2 velocityThisFrame = (previousAngularVelocity + angularVelocity) * 0.5f;
			Vector2 travelledAngle = (velocityThisFrame) * dt;

			bool didRotateHorizontal = joint.RotateHorizontal (travelledAngle.x);
			bool didRotateVertical = joint.RotateVertical (travelledAngle.y);

			// An axis whose joint Rotate returned false, stopped by a limit, adds no speed, so
			// pushing against a limit does not drive the loop; t reaches 1 at SpeedLimit.
			if(movementLoop != null) {
                Vector2 finalVelocity = new Vector2();
                finalVelocity.x = didRotateHorizontal ? velocityThisFrame.x : 0;
                finalVelocity.y = didRotateVertical ? velocityThisFrame.y : 0;

				float t = finalVelocity.magnitude / settings.SpeedLimit;
				movementLoop.Update (t, dt);
			}


		}

        private float CalculateSingleAxisVelocity(float currentVelocity, float inputValue, float dt)
        {
            float result;

            if (Mathf.Abs(inputValue) > settings.InputRestMarginOfError)
            {
                // Acceleration applies from rest or when input and velocity share a sign;
                // Deceleration applies while the input opposes the motion, i.e. while reversing.
                float currentAcceleration;
                if (Mathf.Abs(currentVelocity) < settings.InputRestMarginOfError)
                {
                    currentAcceleration = settings.Acceleration;
                }
                else if (Mathf.Sign(inputValue) == Mathf.Sign(currentVelocity))
                {
                    currentAcceleration = settings.Acceleration;
                }
                else
                {
                    currentAcceleration = settings.Deceleration;
                }

                result = currentVelocity + Mathf.Sign(inputValue) * currentAcceleration * dt;

                // Top speed scales with input size: SpeedLimit 90 and input 0.5 cap the axis at
                // 45, and a velocity of 80 drops to 45 in one step, so lowering the input cuts
                // speed at once.
                float inputLimit = Mathf.Abs(inputValue) * settings.SpeedLimit;
                result = Mathf.Clamp(result, -inputLimit, inputLimit);
            }
            else if (Mathf.Abs(currentVelocity) > settings.InputRestMarginOfError)
            { // if the input is very small and the player is rotating the camera, slow down
                result = currentVelocity + (-Mathf.Sign(currentVelocity) * settings.Deceleration * dt);
                // Stops at zero instead of overshooting into the opposite direction.
                if (MathAux.HaveOppositeSigns(result, currentVelocity))
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }

            return result;
        }

		public override void StopRotation () {
			inputVector = Vector2.zero;

			angularVelocity = Vector2.zero;
			previousAngularVelocity = Vector2.zero;

			if (movementLoop != null) {
				movementLoop.Stop (true);
			}
		}

		public override bool IsRotatingSignificantly ()  {
			float thresholdSquared = MathAux.Square(settings.InputSignificanceThreshold);
			// Compares squared lengths to avoid a square root; it measures input, not velocity.
			return inputVector.sqrMagnitude > thresholdSquared;
		}


	}

}
