/*
 * Runs a one-time establishing shot for the BioCam on the same object. DoEstablishingShot works
 * only while that camera is active. It places a helper transform 10 units back from the look
 * target, facing it, and hands that transform to BioCamManager as an override. Update then holds
 * for holdTime, moves the helper toward the real camera position over slerpTime, and then turns it
 * toward the camera's forward. Once both match, it clears the override and destroys this
 * component.
 */
using UnityEngine;

[RequireComponent(typeof(BioCam))]
public class CameraEstablishingShot : MonoBehaviour {
	private const float startingDistance = 10.0f;
	private const float angleTime = 2.0f;

	[SerializeField]
	private float holdTime = 1.5f;
	[SerializeField]
	private float slerpTime = 3.0f;
	[SerializeField]
	private Vector3 lookAtTarget;
	private Vector3 startingPosition;
	private Vector3 startingForward;
	private bool firedAlready;
	private bool currentlyActive;
	private float currentTime;
	private GameObject overrideTransform;

	public Vector3 LookAtTarget { get { return this.lookAtTarget; } set { this.lookAtTarget = value; } }
	public float SlerpTime { get { return this.slerpTime; } set { this.slerpTime = value; } }
	public bool CurrentlyActive { get { return this.currentlyActive; } }
	public bool FiredAlready { get { return this.firedAlready; } }

	private void Awake() {
		this.firedAlready = false;
		this.currentlyActive = false;
		this.currentTime = 0.0f;
		// The helper GameObject lives as long as this component and is destroyed in OnDestroy.
		this.overrideTransform = new GameObject();
	}

	private void OnDestroy() {
		if (this.overrideTransform != null) {
			Destroy(this.overrideTransform);
		}
	}

	public void DoEstablishingShot() {
		if (!this.firedAlready) {
			BioCam cam = this.GetComponent<BioCam>();
			if (cam != null && BioCamManager.Instance != null && BioCamManager.Instance.ActiveBioCam == cam) {
				Vector3 direction = (this.lookAtTarget - BioCamManager.Instance.ActiveBioCam.pivot.position);
				direction.Normalize();
				// Example: with the pivot at the origin and the target at (0,0,5), direction is
				// (0,0,1), so the shot starts at (0,0,-5).
				this.startingPosition = (this.lookAtTarget + ((-direction) * startingDistance));
				this.overrideTransform.transform.position = this.startingPosition;
				this.overrideTransform.transform.LookAt(this.lookAtTarget);
				BioCamManager.Instance.OverrideTransform = this.overrideTransform.transform;
				this.firedAlready = true;
				this.currentlyActive = true;
				this.currentTime = 0.0f;
			}
		}
	}

	private void Update() {
		if (this.firedAlready && this.currentlyActive) {
			// Rotation starts only once the helper is within 0.001 of the camera position. Until
			// then the position branch keeps running, and Slerp clamps any amount above 1, which
			// finishes the move.
			if (this.currentTime > holdTime + slerpTime + float.Epsilon && MathAux.Approx(BioCamManager.Instance.OverrideTransform.position, BioCamManager.Instance.ActiveBioCam.AssignedCamera.transform.position, 0.001f)) {
				// With the defaults (hold 1.5, slerp 3), position moves from 1.5 s to 4.5 s and
				// rotation from 4.5 s to 7.5 s.
				float slerpAmount = (this.currentTime - (holdTime + slerpTime)) / slerpTime;
				BioCamManager.Instance.OverrideTransform.forward = Vector3.Slerp(this.startingForward, BioCamManager.Instance.ActiveBioCam.AssignedCamera.transform.forward, slerpAmount);
				if (MathAux.Approx(BioCamManager.Instance.OverrideTransform.forward, BioCamManager.Instance.ActiveBioCam.AssignedCamera.transform.forward, 0.001f)) {
					this.currentlyActive = false;
					BioCamManager.Instance.OverrideTransform = null;
					// Only this component is destroyed, and its OnDestroy removes the helper
					// object.
					Destroy(this);
				}
			} else if (this.currentTime > holdTime + float.Epsilon ) {
				float slerpAmount = ((this.currentTime - holdTime) / slerpTime);
				BioCamManager.Instance.OverrideTransform.position = Vector3.Slerp(this.startingPosition, BioCamManager.Instance.ActiveBioCam.AssignedCamera.transform.position, slerpAmount);
				// The facing is recorded on every position frame, so rotation starts from the last
				// orientation, still looking at the target.
				this.startingForward = BioCamManager.Instance.OverrideTransform.forward;
			} else {
				// hold on before we move so we can establish some depth
			}
			// Time advances after the phase checks, so the first frame always falls in the hold
			// phase.
			this.currentTime += Time.deltaTime;
		}
	}
	
}
