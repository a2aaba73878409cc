/*
 * Decides each frame whether the player is seen from a camera and accumulates the result in an
 * awareness meter that gates detection. Update first runs the visibility test and then feeds that
 * result to the meter. The test requires the player to pose a threat, be within view distance,
 * have the chest or waist inside the configured frustum, and have a clear line to the chest.
 * GetHighestPriorityTargetInView returns the player only while the latest test succeeded and
 * awareness exceeds the threshold. The meter is created in OnAfterDeserialize, and Update and
 * Reset depend on it.
 */
using UnityEngine;
using System;

namespace BioCamSystem {
	[Serializable]
	public class BioCamThreatDetector : ISerializationCallbackReceiver {

		private const float MAX_AWARENESS_VALUE = 1.0f;
		/// <summary>
		/// Extra distance allowed once seen: with viewDistance 8, a player who was seen stays in
		/// range out to 8.5.
		/// </summary>
		private const float VIEW_DISTANCE_HYSTERESIS = 0.5f;
		/// <summary>
		/// Extra viewport margin applied once seen, so a target on the frame edge does not flicker
		/// in and out.
		/// </summary>
		private readonly Vector2 VIEW_BORDER_HYSTERESIS = new Vector2(0.02f, 0.02f);

		[SerializeField] private Camera viewport = null;

		[Tooltip("As long as awareness is above this value, the target is considered \"seen\". (Max awareness is 1.)"), Range(0, MAX_AWARENESS_VALUE)]
		[SerializeField] private float awarenessThreshold = 0.75f;

		[Tooltip("Time from none to max in seconds. (Changing value at runtime NOT supported.)")]
		[SerializeField] private float timeToMaxAwareness = 2.0f;

		[Tooltip("Time from max to none in seconds. (Changing value at runtime NOT supported.)")]
		[SerializeField] private float timeToNoAwareness = 0.8f;

		private AwarenessMeter playerAlertness;
		private bool currentlySeesPlayer;

		[SerializeField, Range(0.25f, 16), Tooltip("How far the camera can see")] private float viewDistance = 8;
		[SerializeField, Range(1, 179), Tooltip("Vertical fov matches the fov field on Camera.")] private float vertFov = 30;
		[SerializeField, Tooltip("width/height")] private float aspect = 16.0f/9.0f;

		// === PUBLIC PROPERTIES === //

		public Camera Viewport { get { return viewport; } }
		public float ViewDistance { get { return viewDistance; } }
		public float VertFov { get { return vertFov; } }
		public float HorFov { get { return vertFov * aspect; } }
		public float Aspect { get { return aspect; } }



		public void OnAfterDeserialize() {
			// Speeds are fractions of the full range per second: timeToMaxAwareness 2 gives 0.5
			// per second, so the default 0.75 threshold needs more than 1.5 seconds of continuous
			// sight. Built here because serialized fields hold their values only after
			// deserialization.
			playerAlertness = new AwarenessMeter(MAX_AWARENESS_VALUE, 1.0f/timeToMaxAwareness, 1.0f/timeToNoAwareness);
		}

		public void OnBeforeSerialize() {

		}



		public Actor GetHighestPriorityTargetInView() {
			// Both conditions must hold: a high awareness returns nothing unless the latest check
			// also saw the player.
			if (currentlySeesPlayer && playerAlertness.Value > awarenessThreshold) {
				return Actor.GetPlayer ();
			}
			return null;
		}

		public void Reset() {
			playerAlertness.Value = 0.0f;
			currentlySeesPlayer = false;
		}

		public void Update(float dt) {
			// Visibility is refreshed first, so this frame's sight decides which speed the meter
			// applies.
			LookForThreats ();
			playerAlertness.Update (currentlySeesPlayer, dt);
		}



		// === PRIVATE METHODS === //

		private void LookForThreats() {
			Actor player = Actor.GetPlayer ();

			// A player who poses no threat is treated as unseen, which also clears the hysteresis
			// for the next check.
			if ((player != null) && player.PosesAThreatToAnyone()) {
				currentlySeesPlayer = IsVisible(player, currentlySeesPlayer);
			} else {
				currentlySeesPlayer = false;
			}
		}



		private bool IsVisible (Actor actor, bool sawLastTime) {
			

            // The camera temporarily gets the detector's aspect and vertical FOV so the viewport
            // test uses this frustum; both are restored before returning.
            viewport.aspect = aspect;
            float oldFov = viewport.fieldOfView;
            viewport.fieldOfView = vertFov;

            bool returnValue;
            Character.ColliderData colliderData = actor.ColliderData;
            // Sample points at 70% and 30% of the collider height, measured along its axis from
            // the bottom.
            Vector3 chest = colliderData.GetBottomPositionWorld() + colliderData.GetAxis() * colliderData.GetHeight() * 0.7f;
            Vector3 waist = colliderData.GetBottomPositionWorld() + colliderData.GetAxis() * colliderData.GetHeight() * 0.3f;

            float distance = viewDistance;
			// Hysteresis: a player must move farther away to be lost than to be spotted.
			if (sawLastTime) {
				distance += VIEW_DISTANCE_HYSTERESIS;
			}

			// Comparing squared distances avoids a square root; the range test uses only the chest
			// point.
			if (Vector3.SqrMagnitude(chest - viewport.transform.position) <= distance*distance) {

                Vector2 borderHysteresis = Vector2.zero;
                if (sawLastTime) {
                    borderHysteresis += VIEW_BORDER_HYSTERESIS;
                }

                // make sure target is within viewport angle bounds
                if (CameraUtils.Viewport.IsWithinViewport(viewport, chest, borderHysteresis, false) || CameraUtils.Viewport.IsWithinViewport(viewport, waist, borderHysteresis, false)) {

                    // Line of sight is traced only to the chest, even when only the waist was
                    // inside the viewport; any hit on the navigation collision layers blocks
                    // sight.
                    returnValue = !Physics.Linecast (viewport.transform.position, chest, RepubliqueCollision.NavigationCollisionLayers);
                } else {
                    returnValue = false;
                }
                
            } else {
                returnValue = false;
            }

            // restore viewport's old values
            viewport.ResetAspect();
            viewport.fieldOfView = oldFov;

            return returnValue;
		}






		// enemy's perception of how strongly hated is e.g. player
		private class AwarenessMeter {
			/// <summary>
			/// Kept within [0, max] by Update, though the Value setter assigns without clamping.
			/// </summary>
			private float value;
			private float max;
			private float increaseSpeed;
			private float decreaseSpeed;





			public AwarenessMeter(float max, float increaseSpeed, float decreaseSpeed) {
				this.max = max;
				this.increaseSpeed = increaseSpeed;
				this.decreaseSpeed = decreaseSpeed;
				this.value = 0.0f;
			}





			// === PROPERTIES === //

			public float Value { 
				get {
					return value;
				} 
				set {
					this.value = value;
				}
			}



			// === UPDATE === //

			public void Update(bool increase, float t) {
				// Adds t times the speed selected by the flag, then clamps the result to [0, max].
				float dV = t * (increase ? increaseSpeed : decreaseSpeed);
				value = Mathf.Clamp(value + dV, 0, max);
			}


		}
			
	}

}
