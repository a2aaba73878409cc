/*
 * Defines a base camera controller whose Enabled setter calls the OnDisable hook on a change from
 * true to false, plus three variants. The first is a do-nothing controller with one shared
 * instance. The second hands a direction and speed to a LookAtRotater and switches itself off once
 * the rotater reports Done. The third forwards finger-drag input to a ManualRotater and exposes it
 * through IBioCamInput. Callers call Update with the frame's delta time while a controller is in
 * use.
 */
using System.Timers;
using UnityEngine;

namespace BioCamSystem {
	/// <summary>
	/// Base for controllers that drive the camera each update.
	/// </summary>
	public abstract class Controller {
		protected bool enabled;
		public bool Enabled {
			get { return enabled; }
			set {
				// Assigning the current value again does nothing, so OnDisable runs once per
				// true-to-false change; turning a controller on has no hook.
				if (enabled != value) {
					enabled = value;
					if (!enabled)
						OnDisable();
				}
			}
		}
		protected virtual void OnDisable() {
		}
		public virtual void Update(float dt) {
		}
	}
	public sealed class DummyController : Controller {
		/// <summary>
		/// One shared instance is kept here, though the public constructor still allows others to
		/// be made.
		/// </summary>
		private static readonly DummyController instance = new DummyController();

		public DummyController() {
		}

		public static DummyController Instance {
			get {
				return instance;
			}
		}
	}
	/// <summary>
	/// Given a direction, rotate the camera over time to look in it.
	/// </summary>
	public class CinematicController : Controller {
		LookAtRotater lookAt;
		public CinematicController(LookAtRotater lookAt) {
			this.lookAt = lookAt;
		}
		public void Enable(Vector3 direction, float speed) {
			lookAt.Speed = speed;
			lookAt.SetLookAtDirection(direction);
			Enabled = true;
		}
		protected override void OnDisable() {
		}
		public override void Update(float dt) {
			lookAt.Update(dt);
			// When the rotation finishes, the controller disables itself; its OnDisable is empty,
			// so the rotater is left as it is.
			if (lookAt.Done)
				Enabled = false;
		}
	}

	public class PlayerController : Controller, IBioCamInput {
		ManualRotater manual;
		public PlayerController(ManualRotater manual) {
			this.manual = manual;
		}
		protected override void OnDisable() {
			// Disabling both halts any current rotation and ends pending finger input on the
			// ManualRotater.
			StopRotation();
			EndRotationInput();
		}
		public override void Update(float dt) {
			manual.Update(dt);
		}
		public void SetRotationInput(float fingerDeltaX, float fingerDeltaY) {
			manual.SetInput(fingerDeltaX, fingerDeltaY);
		}

		public void EndRotationInput() {
			manual.EndInput();
		}

		public void StopRotation() {
			manual.StopRotation();
		}

		public bool IsRotatingSignificantly() {
			var is_rot = manual.IsRotatingSignificantly();
			return is_rot;
		}

		/// <summary>
		/// The explicit interface property goes through the base setter, so setting it to false
		/// still triggers OnDisable.
		/// </summary>
		bool IBioCamInput.Enabled {
			get {
				return Enabled;
			}
			set {
				Enabled = value;
			}
		}
	}
}
