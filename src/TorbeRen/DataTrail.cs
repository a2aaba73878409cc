/*
 * Moves a trail object endlessly between random points of SpawnPoints. Each leg rotates the
 * position around the local origin from the start direction to the target direction. It blends the
 * radius and lifts it by a parabola that peaks mid-leg. When a leg ends a new target is picked
 * unless BlockMovingToNextDestination is set. A new SpawnPoints array takes effect at the next
 * pick.
 */
using UnityEngine;

namespace TorbeRen
{
	[RequireComponent(typeof(TrailRenderer))]
	public class DataTrail : MonoBehaviour
	{
		Vector3[] vertices;
		bool _blockMovingToNextDestination;
		[SerializeField] float _travelTime = 3f;
		public float TravelTime { get { return _travelTime; } }
		[SerializeField] float _apexOffset = 0.6f;
		public Vector3[] SpawnPoints { get { return vertices; } set { vertices = value; } }
		//目的地に向かうのをやめるかどうか
		public bool BlockMovingToNextDestination { get { return _blockMovingToNextDestination; } set { _blockMovingToNextDestination = value; } }
		Vector3 srcPoint;
		Vector3 dstPoint;

		public void Hide()
		{
			TrailRenderer trail = GetComponent<TrailRenderer> ();
			if (trail != null) {
				trail.enabled = false;
			}
		}

		public void Initialize(Vector3[] vertices){
			this.vertices = vertices;
			_blockMovingToNextDestination = false;
			// vertices must be non-empty; integer Random.Range excludes vertices.Length, so every
			// index is valid.
			int random = Random.Range (0, vertices.Length);
			transform.localPosition = vertices [random];
			RandomMotion ();
		}

		public void RandomMotion( float delay = 0 ){
			srcPoint = transform.localPosition;
			int random = Random.Range (0, vertices.Length);
			dstPoint = vertices [random];
			iTween.ValueTo (gameObject, iTween.Hash ("from",0,
				"to", 1,
				"time", _travelTime,
				"delay", delay,
				"onupdate", "OnUpdateMotion",
				"oncomplete", "OnRandomMotionComplete",
				"easetype", iTween.EaseType.easeInOutCubic));
		}

		/// <summary>
		/// value runs 0 to 1 over _travelTime; the rotation axis is the cross product of the two
		/// directions, and the angle is clamped through Dot so rounding cannot push Acos outside
		/// its range.
		/// </summary>
		void OnUpdateMotion(float value){
			float srcSize = srcPoint.magnitude;
			float dstSize = dstPoint.magnitude;
			Vector3 srcVec = srcPoint / srcSize;
			Vector3 dstVec = dstPoint / dstSize;
			Vector3 axis = Vector3.Cross (srcVec, dstVec);
			float theta = Mathf.Acos (Mathf.Clamp (Vector3.Dot (srcVec, dstVec), -1f, 1f)) * Mathf.Rad2Deg;

			float cTheta = Mathf.Lerp (0f, theta, value);
			transform.localPosition = Quaternion.AngleAxis (cTheta, axis) * srcVec;
			// Example: radii 2 and 3 with apex 0.6 give 2.5 + 0.6 = 3.1 at value 0.5; the parabola
			// is 0 at both ends, so each leg starts and lands exactly on the src and dst radii.
			transform.localPosition *= Mathf.Lerp (srcSize, dstSize, value) + _apexOffset * Parabola (value);
		}

		//放物線
		float Parabola( float input){
			//a = -4
			return -4f * (input - 0.5f) * (input - 0.5f) + 1f;
		}

		/// <summary>
		/// Setting the block flag leaves the trail parked at the destination it just reached.
		/// </summary>
		void OnRandomMotionComplete(){
			if (_blockMovingToNextDestination == false) {
				RandomMotion ();
			}
		}
	}
}
