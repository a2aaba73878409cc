/*
 * Chooses, each frame, the data point in DroneDataPoint.Faces nearest the centre of the main
 * camera's view. It uses hysteresis from three nested viewport rects and two distances.
 * ValidateSelection drops the current choice if it is gone, off-centre or too far, and it flags
 * the choice as weak once it leaves the middle rect. TryMakeNewSelection runs only when there is
 * no selection or it is weak. OnNewFaceSelected fires whenever the selection changes, including to
 * null.
 */
using UnityEngine;
using System;


namespace Drone {
	public class DroneDataPointSelector : MonoBehaviour {
		public event System.Action<IDroneDataPoint> OnNewFaceSelected;
		private IDroneDataPoint selectedFace;
		private bool selectedFaceInWeakRegion;

		[SerializeField, Tooltip("Specifies which layers to test for occlusion.")]
		private LayerMask layerMask;
		[SerializeField, Tooltip("Data points can only be selected once they enter this region.")]
		private Rect enterRect = new Rect(0.48f, 0.48f, 0.04f, 0.04f);
		[SerializeField, Tooltip("When the selected data point leaves this region, the selection " +
				"is able to select other data points that are within the stricter enter region.")]
		private Rect middleRect = new Rect(0.475f, 0.475f, 0.05f, 0.05f);
		[SerializeField, Tooltip("The selected data point will clear if it leaves this region.")]
		private Rect exitRect = new Rect(0.45f, 0.45f, 0.1f, 0.1f);

		[Tooltip("Data points must be within this distance to be eligable for selection.")]
		[SerializeField]
		private float enterDistance = 16.0f;
		[SerializeField, Tooltip("The selected data point will be cleared if it gets farther away than this distance.")]
		private float exitDistance = 18.0f;

		public IDroneDataPoint SelectedFace {
			get { return this.selectedFace; }
		}

		public void Update() {
			var prevSelectedFace = this.selectedFace;
			this.ValidateSelection();
			// A weak selection stays selected unless a better-centred candidate is found.
			if (this.selectedFace == null || this.selectedFaceInWeakRegion) {
				TryMakeNewSelection();
			}
			if (this.selectedFace != prevSelectedFace && this.OnNewFaceSelected != null) {
				this.OnNewFaceSelected(selectedFace);
			}
		}

		private void ValidateSelection() {
			// try to fix the currently selected face
			if (this.selectedFace != null) {
				if (!DroneDataPoint.Faces.Contains(this.selectedFace)) {
					this.selectedFace = null;
				} else if (!IsCentered(this.selectedFace, this.exitRect)) {
					this.selectedFace = null;
				} else if (!InRange(this.selectedFace, this.exitDistance)) {
					this.selectedFace = null;
				} else {
					this.selectedFaceInWeakRegion = !IsCentered(this.selectedFace, this.middleRect);
				}
			}
		}

		private void TryMakeNewSelection() {
			float minDist = float.PositiveInfinity;
			IDroneDataPoint resultFace = null;
			for (int i = 0; i < DroneDataPoint.Faces.Count; ++i) {
				var evalFace = DroneDataPoint.Faces[i];
				Rect facRect;
				if (this.InRange(evalFace, this.enterDistance)) {
					if (CameraUtils.Viewport.EncapsulateWorldBounds(MainCamera.Instance.Camera, evalFace.Bounds, out facRect)) {
						if (facRect.Overlaps(this.enterRect)) {
							// Candidates are ranked by the squared distance from their projected
							// rect centre to the enter rect centre, and the smallest wins.
							float dist = (facRect.center - this.enterRect.center).sqrMagnitude;
							if (dist < minDist) {
								// The occlusion linecast is run only for candidates closer than
								// the current best.
								if (!IsOccluded(evalFace)) {
									minDist = dist;
									resultFace = DroneDataPoint.Faces[i];
								}
							}
						}
					}
				}
			}
			
			// If nothing qualifies, a weak selection is kept as it is.
			if (resultFace != null) {
				this.selectedFace = resultFace;
				this.selectedFaceInWeakRegion = false;
			}
		}

		private bool InRange(IDroneDataPoint face, float distance) {
			// Comparing squared lengths avoids a square root. The exit distance (18) is larger
			// than the enter distance (16), so a point near 16 does not flicker in and out of
			// selection.
			return (face.Transform.position - MainCamera.Instance.Camera.transform.position).sqrMagnitude <= distance * distance;
		}

		private bool IsOccluded(IDroneDataPoint face) {
			RaycastHit hit;
			// A hit on the data point's own transform does not count as occlusion. Only layers in
			// layerMask are tested.
			bool hitOccluder = Physics.Linecast(MainCamera.Instance.Camera.transform.position, face.Transform.position, out hit, this.layerMask) && hit.collider.transform != face.Transform;
			return hitOccluder;
		}

		private bool IsCentered(IDroneDataPoint face, Rect viewRect) {
			Rect facRect;
			Camera cam = MainCamera.Instance.Camera;
			return CameraUtils.Viewport.EncapsulateWorldBounds(cam, face.Bounds, out facRect) && facRect.Overlaps(viewRect);
		}
	}
}
