/*
 * Keeps every enabled character's upright capsule in a shared list and works out its world-space
 * bottom, sphere centres and inner segment from the collider's centre, height and radius along
 * transform.up. The collider is a CharacterController or else a CapsuleCollider, found on first
 * use. Move sends a delta through the CharacterController, or straight to the transform, and then
 * may push aside each listed character the capsule now overlaps. Overlap is tested by finding the
 * closest points of the two inner segments and comparing their distance with the summed radii.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Character
{
	/// <summary>
	/// A character's hull: the upright capsule (a CharacterController or a CapsuleCollider) on its
	/// GameObject, the moves made through it and its velocity. A moving character that may shove
	/// pushes the characters that may be shoved out of its way.
	/// </summary>
	public class ColliderData : MonoBehaviour
	{
		// How far below a point the floor is looked for.
		private const float floorSearchDistance = 2.0f;

		/// <summary>
		/// OnEnable adds and OnDisable removes, so Shove only ever considers components that are
		/// currently enabled.
		/// </summary>
		private static readonly List<ColliderData> allColliderData = new List<ColliderData>();

		[SerializeField]
		private Collider hull;

		private readonly VelocityCalculator velocityCalculator = new VelocityCalculator();

		public bool EnableShoving { get; set; }

		public bool EnableBeingShoved { get; set; }

		public VelocityCalculator VelocityCalculator
		{
			get { return velocityCalculator; }
		}

		public bool Enabled
		{
			get { return GetCollider().enabled; }
			set { GetCollider().enabled = value; }
		}

		public static ColliderData GetFrom(GameObject gameObject)
		{
			return gameObject != null ? gameObject.GetComponent<ColliderData>() : null;
		}

		public static ColliderData GetFrom(Collider collider)
		{
			return collider != null ? collider.GetComponent<ColliderData>() : null;
		}

		/// <summary>
		/// Whether the two capsules come within extraDistance of each other.
		/// </summary>
		public static bool Intersects(ColliderData a, ColliderData b, float extraDistance)
		{
			Vector3 onA;
			Vector3 onB;
			// Each capsule is its inner segment grown by its radius, so they touch when the
			// segments come closer than the two radii together. For radii 0.5 and 0.5 with
			// segments 0.8 apart, reach is 1.0 and 0.64 < 1.0, so they intersect; comparing
			// squares avoids a square root.
			ClosestPointsOnSegments(a.GetBottomSphereCenterWorld(), a.GetTopSphereCenterWorld(), b.GetBottomSphereCenterWorld(), b.GetTopSphereCenterWorld(), out onA, out onB);
			float reach = a.GetRadius() + b.GetRadius() + extraDistance;
			return (onA - onB).sqrMagnitude < reach * reach;
		}

		private void OnEnable()
		{
			allColliderData.Add(this);
		}

		private void OnDisable()
		{
			allColliderData.Remove(this);
		}

		public Collider GetCollider()
		{
			// The lookup runs once and is then cached; a CharacterController wins over a
			// CapsuleCollider. The radius, height and centre members cast the cached field, so
			// they call this first.
			if (hull == null)
			{
				hull = GetComponent<CharacterController>();
				if (hull == null)
				{
					hull = GetComponent<CapsuleCollider>();
				}
			}
			return hull;
		}

		public float GetRadius()
		{
			CharacterController controller = GetCollider() as CharacterController;
			return controller != null ? controller.radius : ((CapsuleCollider)hull).radius;
		}

		public void SetRadius(float radius)
		{
			CharacterController controller = GetCollider() as CharacterController;
			if (controller != null)
			{
				controller.radius = radius;
			}
			else
			{
				((CapsuleCollider)hull).radius = radius;
			}
		}

		public float GetHeight()
		{
			CharacterController controller = GetCollider() as CharacterController;
			return controller != null ? controller.height : ((CapsuleCollider)hull).height;
		}

		/// <summary>
		/// The bottom of the capsule stays where it is.
		/// </summary>
		public void SetHeight(float height)
		{
			// The centre and old height are read before anything is written. Height 2 to 1.2 with
			// centre y 1 gives 1 + (1.2 - 2) * 0.5 = 0.6, so the bottom stays at 0.6 - 0.6 = 0.
			Vector3 center = GetCenterPositionRelative();
			center.y += (height - GetHeight()) * 0.5f;
			CharacterController controller = GetCollider() as CharacterController;
			if (controller != null)
			{
				controller.height = height;
				controller.center = center;
			}
			else
			{
				((CapsuleCollider)hull).height = height;
				((CapsuleCollider)hull).center = center;
			}
		}

		public Vector3 GetCenterPositionRelative()
		{
			CharacterController controller = GetCollider() as CharacterController;
			return controller != null ? controller.center : ((CapsuleCollider)hull).center;
		}

		public Vector3 GetAxis()
		{
			return transform.up;
		}

		public Vector3 GetRootPositionWorld()
		{
			return transform.position;
		}

		public Vector3 GetBottomPositionWorld()
		{
			return transform.TransformPoint(GetCenterPositionRelative()) - GetAxis() * (GetHeight() * 0.5f);
		}

		public Vector3 GetTopSphereCenterWorld()
		{
			// The top sphere centre sits one radius below the top, but never below mid-height.
			// Height 2 and radius 0.5 give 1.5 above the bottom; height 0.6 and radius 0.5 give
			// max(0.1, 0.3) = 0.3.
			return GetBottomPositionWorld() + GetAxis() * Mathf.Max(GetHeight() - GetRadius(), GetHeight() * 0.5f);
		}

		/// <summary>
		/// The point of the capsule's inner segment nearest to position.
		/// </summary>
		public Vector3 ClosestPointOnPole(Vector3 position)
		{
			Vector3 bottom = GetBottomSphereCenterWorld();
			Vector3 pole = GetTopSphereCenterWorld() - bottom;
			float length = pole.sqrMagnitude;
			// t is the projection of position onto the segment, clamped to its ends; a zero-length
			// segment returns the bottom.
			float t = length > 0f ? Mathf.Clamp01(Vector3.Dot(position - bottom, pole) / length) : 0f;
			return bottom + pole * t;
		}

		public bool GetPositionOnFloor(Vector3 position, out Vector3 positionOnFloor)
		{
			RaycastHit hit;
			// The ray starts one radius above the point, so a floor slightly above it is still
			// found, and it reaches floorSearchDistance minus the radius below the point.
			if (Physics.Raycast(position + GetAxis() * GetRadius(), -GetAxis(), out hit, floorSearchDistance, RepubliqueCollision.NavigationCollisionLayers))
			{
				positionOnFloor = hit.point;
				return true;
			}
			positionOnFloor = position;
			return false;
		}

		/// <summary>
		/// Puts the character at position, on the floor below it when there is one.
		/// </summary>
		public void AlignToFloor(Vector3 position)
		{
			Vector3 positionOnFloor;
			// A miss leaves positionOnFloor equal to position, so the character is simply placed
			// there.
			GetPositionOnFloor(position, out positionOnFloor);
			transform.position = positionOnFloor;
		}

		public void Move(Vector3 delta, float deltaTime)
		{
			CharacterController controller = GetCollider() as CharacterController;
			if (controller != null)
			{
				controller.Move(delta);
			}
			else
			{
				transform.position += delta;
			}
			// Shoving only follows a real move of an enabled collider by a character allowed to
			// shove.
			if (EnableShoving && Enabled && delta.sqrMagnitude > 0f)
			{
				Shove();
			}
		}

		/// <summary>
		/// Moves towards position as a move, not a teleport, so it shoves like any other move.
		/// </summary>
		public void SafeMoveTo(Vector3 position, float deltaTime)
		{
			Move(position - transform.position, deltaTime);
		}

		/// <summary>
		/// Pushes the characters that may be shoved horizontally out of this one.
		/// </summary>
		private void Shove()
		{
			for (int i = 0; i < allColliderData.Count; i++)
			{
				ColliderData other = allColliderData[i];
				if (other != this && other.EnableBeingShoved && other.Enabled && Intersects(this, other, 0f))
				{
					Vector3 away = MathAux.DifferenceIgnoreY(other.transform.position, transform.position);
					// The push is horizontal and makes the two centres exactly one summed radius
					// apart. Radii 0.4 and 0.4 at 0.5 apart push the other 0.3 further away.
					float overlap = GetRadius() + other.GetRadius() - away.magnitude;
					// When the centres match horizontally there is no away direction, so this
					// character's forward is used.
					Vector3 direction = away.sqrMagnitude > 0f ? away.normalized : transform.forward;
					other.transform.position += direction * overlap;
				}
			}
		}

		private Vector3 GetBottomSphereCenterWorld()
		{
			// The bottom sphere centre sits one radius above the bottom, capped at mid-height so
			// it never passes the top centre.
			return GetBottomPositionWorld() + GetAxis() * Mathf.Min(GetRadius(), GetHeight() * 0.5f);
		}

		private static void ClosestPointsOnSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1;
			Vector3 d2 = q2 - p2;
			Vector3 r = p1 - p2;
			float a = Vector3.Dot(d1, d1);
			float e = Vector3.Dot(d2, d2);
			float f = Vector3.Dot(d2, r);
			float s;
			float t;
			// When both segments are points, both ends are used; when only one is, the other
			// segment is projected onto it.
			if (a <= Mathf.Epsilon && e <= Mathf.Epsilon)
			{
				s = t = 0f;
			}
			else if (a <= Mathf.Epsilon)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= Mathf.Epsilon)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denominator = a * e - b * b;
					// A zero denominator means the segments are parallel, so s is set to 0 and t
					// follows from it.
					s = denominator != 0f ? Mathf.Clamp01((b * f - c * e) / denominator) : 0f;
					t = (b * s + f) / e;
					// If t falls off the second segment, its nearest end is used and s is
					// projected again from that end.
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}
	}
}
