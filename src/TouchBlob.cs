/*
 * Builds an enlarged copy of an object's colliders on the touch layer, so the object is easier to
 * tap, and rescales that copy as the view changes. Awake either keeps the component or removes
 * both its collider and itself. When kept, it creates a "Clickable Object" child whose capsule,
 * box and sphere colliders mirror those on the owner, and a character controller is mirrored as a
 * capsule. Update only schedules a resize when the active BioCam changes, the main camera moves,
 * or a non-static owner moves past a threshold; FixedUpdate carries it out. On mobile platforms
 * the scale follows on-screen size; elsewhere it stays at the minimum.
 */
using UnityEngine;

public class TouchBlob : MonoBehaviour {
	[SerializeField] Collider[] auxillaryColliders;

	[SerializeField] GameObject overrideTouchedObject;

	GameObject clickableObject;
	CapsuleCollider originalCapsuleCollider;
	CharacterController originalCharacterController;
	SphereCollider originalSphereCollider;
	BoxCollider originalBoxCollider;
	CapsuleCollider clickableCapsuleCollider;
	SphereCollider clickableSphereCollider;
	BoxCollider clickableBoxCollider;

	BioCam previousBioCam;
	Vector3 previousRealCamPosition;
	Vector3 previousPosition;
	/// <summary>
	/// True unless a CharacterController is present; static objects skip the self-movement check in
	/// Update.
	/// </summary>
	bool touchBlobStatic;

	bool updateScheduled;
	bool touchBlobOn; //if touchBlob is off, we neither check to see if we need updating nor update

	const float MOVE_THRESHOLD = 0.15f;
	/// <summary>
	/// Squared so Update can compare SqrMagnitude without a square root: 0.15 squared is 0.0225.
	/// </summary>
	const float MOVE_THRESHOLD_SQUARE = MOVE_THRESHOLD * MOVE_THRESHOLD;
	/// <summary>
	/// Slightly above 1, so the clickable colliders always extend a little past the originals.
	/// </summary>
	const float MIN_SCALE = 1.01f;
	const float MAX_SCALE = 3f;

	public GameObject ClickableObject {
		get { return clickableObject; }
	}

	void Awake() {
		if (IsExemptFromAutoDestroy()) {
			updateScheduled = false;
			touchBlobStatic = true;
			previousBioCam = null;
			previousPosition = transform.position;

			clickableObject = new GameObject();

			clickableObject.name = "Clickable Object";
			clickableObject.transform.parent = transform;
			clickableObject.transform.localPosition = Vector3.zero;
			clickableObject.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, MIN_SCALE);
			clickableObject.transform.localRotation = Quaternion.identity;

			originalCapsuleCollider  = GetComponent<CapsuleCollider>();
			originalCharacterController = GetComponent<CharacterController>();
			originalSphereCollider = GetComponent<SphereCollider>();
			originalBoxCollider    = GetComponent<BoxCollider>();

			if(originalCapsuleCollider != null) {
				clickableCapsuleCollider = clickableObject.AddComponent<CapsuleCollider>();

				clickableCapsuleCollider.height = originalCapsuleCollider.height;
				clickableCapsuleCollider.radius = originalCapsuleCollider.radius;
				clickableCapsuleCollider.center = originalCapsuleCollider.center;

				AddKinematicRigidBody(clickableCapsuleCollider);
			}

			// A character controller marks the owner as movable and is mirrored as a capsule with
			// the same height, radius and center.
			if (originalCharacterController != null) {
				touchBlobStatic = false;
				clickableCapsuleCollider = clickableObject.AddComponent<CapsuleCollider>();

				clickableCapsuleCollider.height = originalCharacterController.height;
				clickableCapsuleCollider.radius = originalCharacterController.radius;
				clickableCapsuleCollider.center = originalCharacterController.center;

				AddKinematicRigidBody(clickableCapsuleCollider);
			}

			if (originalBoxCollider != null) {
				clickableBoxCollider = clickableObject.AddComponent<BoxCollider>();
				clickableBoxCollider.size   = originalBoxCollider.size;
				clickableBoxCollider.center = originalBoxCollider.center;

				AddKinematicRigidBody(clickableBoxCollider);
			}

			if(originalSphereCollider != null) {
				clickableSphereCollider = clickableObject.AddComponent<SphereCollider>();
				clickableSphereCollider.radius = GetComponent<SphereCollider>().radius;
				clickableSphereCollider.center = originalSphereCollider.center;

				AddKinematicRigidBody(clickableSphereCollider);
			}

			clickableObject.layer = LayerMask.NameToLayer("TouchArea");

			// Turning the blob on also schedules the first UpdateTouchBlob for the next
			// FixedUpdate.
			ActivateTouchBlob(true);
		}
		else {
			Collider collider = GetComponent<Collider>();

			if(collider != null) {
				DestroyImmediate(collider);
			}

			DestroyImmediate(this);
		}
	}

	void Start() {
		if (!IsExemptFromAutoDestroy()) {
			previousBioCam = BioCamManager.Instance.ActiveBioCam;
			previousRealCamPosition = BioCamManager.Instance.MainCamera.transform.position;
		}
	}

	bool ScalingEnabled() {
		return PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform();
	}

	void Update() {
		if (touchBlobOn && !updateScheduled) {
			// Checks run in order: a camera switch first, then owner movement, then main camera
			// movement. Any one of them schedules a single update, and further checks pause until
			// FixedUpdate clears the flag.
			if (BioCamManager.Instance.ActiveBioCam != previousBioCam) {
				previousBioCam = BioCamManager.Instance.ActiveBioCam;

				updateScheduled = true;
			}
			else {
				if (!touchBlobStatic && Vector3.SqrMagnitude(previousPosition - transform.position) > MOVE_THRESHOLD_SQUARE) {
					updateScheduled = true;
				}
				else {
					if (Vector3.SqrMagnitude(previousRealCamPosition - BioCamManager.Instance.MainCamera.transform.position) > MOVE_THRESHOLD_SQUARE) {
						updateScheduled = true;
					}
				}
			}
		}
	}

	void FixedUpdate() {
		if (updateScheduled) {
			UpdateTouchBlob();

			updateScheduled = false;
		}
	}

	void UpdateTouchBlob() {
		// The reference positions are stored here, so later movement is measured from the last
		// resize rather than from the first one.
		previousRealCamPosition = BioCamManager.Instance.MainCamera.transform.position;
		previousPosition = transform.position;

		float touchScale;

		if (ScalingEnabled()) {
			touchScale = MathAux.ScreenScale(BioCamManager.Instance.MainCamera, clickableObject.transform, 0.6f);
			// Example: a computed scale of 0.5 becomes 1.01, and 4 becomes 3.
			touchScale = Mathf.Clamp(touchScale, MIN_SCALE, MAX_SCALE);
		}
		else {
			touchScale = MIN_SCALE;
		}

		if (clickableSphereCollider != null) {
			clickableSphereCollider.radius = originalSphereCollider.radius * touchScale;
			clickableSphereCollider.center = originalSphereCollider.center;
		}

		if (clickableBoxCollider != null) {
			float multiplier = touchScale;

			clickableBoxCollider.size   = originalBoxCollider.size * multiplier;
			clickableBoxCollider.center = originalBoxCollider.center;
		}

		if (clickableCapsuleCollider != null) {
			// Capsules are widened more than they are lengthened. On mobile, with a touchScale of
			// 1.5, the radius is scaled by 3.0 and the height by 1.5; elsewhere the touchScale is
			// 1.01, so the radius is scaled by 1.414 and the height by 1.01.
			float multiplierUp = ScalingEnabled() ? 2.0f : 1.4f;
			float multiplierXY = touchScale * multiplierUp;
			// touchScale is already at least MIN_SCALE in both branches, so this clamp leaves it
			// unchanged.
			float multiplierH  = Mathf.Clamp(touchScale, MIN_SCALE, float.PositiveInfinity);

			// Character controller dimensions take precedence when both a controller and a capsule
			// exist.
			if (originalCharacterController != null) {
				clickableCapsuleCollider.radius = originalCharacterController.radius * multiplierXY;
				clickableCapsuleCollider.height = originalCharacterController.height * multiplierH;
				clickableCapsuleCollider.center = originalCharacterController.center;
			}
			else if (originalCapsuleCollider != null) {
				clickableCapsuleCollider.radius = originalCapsuleCollider.radius * multiplierXY;
				clickableCapsuleCollider.height = originalCapsuleCollider.height * multiplierH;
				clickableCapsuleCollider.center = originalCapsuleCollider.center;
			}
		}
	}

	void AddKinematicRigidBody(Collider collider) {
		// Looks for a Rigidbody on the owner, not on the clickable child; a kinematic body is
		// added to the child only when the owner has none.
		Rigidbody rigidbody = GetComponent<Rigidbody>();

		if(rigidbody == null) {
			Rigidbody boxBody = collider.gameObject.AddComponent<Rigidbody>();

			if(boxBody != null) {
				boxBody.isKinematic = true;
			}
		}
	}

	public void ActivateTouchBlob(bool activate) {
		if (clickableObject != null) {
			clickableObject.SetActive(activate);
		}

		updateScheduled = activate;
		touchBlobOn = activate;
	}

	/// <summary>
	/// Objects without a BioObject are always kept; those with one are kept only if they also have
	/// a PointOfInterest or ItemContainer.
	/// </summary>
	bool IsExemptFromAutoDestroy() {
		if (GetComponent<BioObject>() == null) {
			return true;
		}
		else {
			return GetComponent<PointOfInterest>() != null || GetComponent<ItemContainer>() != null;
		}
	}

	/// <summary>
	/// Linecasts from the touch point toward the closest point on this object's collider bounds, or
	/// toward its position if it has no collider. It reports a block only when the first hit is a
	/// collider this object does not own.
	/// </summary>
	public bool SomethingBlockingTouchAreaPoint(Vector3 hitPoint, int layerMask) {
		Vector3 closePointOnObject;
		Collider ourCollider = GetComponent<Collider>();
		
		if(ourCollider != null) {
			closePointOnObject = ourCollider.ClosestPointOnBounds(hitPoint);
		}
		else {
			closePointOnObject = transform.position;
		}

		RaycastHit raycastHit;

		return Physics.Linecast(hitPoint, closePointOnObject, out raycastHit, layerMask) && raycastHit.collider != null && !IsOwnedCollider(raycastHit.collider);
	}

	bool IsOwnedCollider(Collider other) {
		// Owned means the object's own collider or any collider listed in the auxiliary array.
		return other == GetComponent<Collider>() || CamoArrayUtil.Contains(auxillaryColliders, other);

	}

	public GameObject GetTouchObject() {
		return overrideTouchedObject != null ? overrideTouchedObject : gameObject;
	}

	public static GameObject GetParentOf(GameObject touchBlobGameObject) {
		// Returns null for a root object.
		return touchBlobGameObject.transform.parent != null ? touchBlobGameObject.transform.parent.gameObject : null;
	}
}
