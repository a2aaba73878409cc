using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Probes the geometry around a character for cover: the objects beside it, their height,
/// crawl cover overhead and the outside corners of walls.
/// </summary>
public class CoverDetector : MonoBehaviour
{
	/// <summary>
	/// Bits added to a path point's corner type, above Waypoint's corner masks.
	/// </summary>
	public static class CornerFlags
	{
		public const int CAN_PEEK_AROUND = 1 << 5;
	}

	/// <summary>
	/// An object found beside the character; csa is null when there is none.
	/// </summary>
	public struct AdjacentObject
	{
		public Collider csa;
		public RaycastHit hit;
	}

	// Horizontal probe directions around the character, as angles from its forward.
	private static readonly float[] probeAngles = { 0f, 45f, 90f, 135f, 180f, 225f, 270f, 315f };
	// Vertical spacing of the samples that measure a cover's height.
	private const float heightStep = 0.1f;

	[SerializeField]
	private float testDistance = 0.8f;

	private readonly List<AdjacentObject> adjacentObjects = new List<AdjacentObject>();

	public void SetTestDistance(float distance)
	{
		testDistance = distance;
	}

	/// <summary>
	/// Probes around the character at half its height for objects within the test distance.
	/// </summary>
	public void DetectAdjacentCoverObjects(float characterHeight, float centerY)
	{
		adjacentObjects.Clear();
		Vector3 origin = transform.position + Vector3.up * (centerY - characterHeight * 0.25f);
		for (int i = 0; i < probeAngles.Length; i++)
		{
			Vector3 direction = Quaternion.AngleAxis(probeAngles[i], Vector3.up) * transform.forward;
			RaycastHit hit;
			if (Physics.Raycast(origin, direction, out hit, testDistance, RepubliqueCollision.NavigationCollisionLayers))
			{
				adjacentObjects.Add(new AdjacentObject { csa = hit.collider, hit = hit });
			}
		}
	}

	public List<AdjacentObject> GetAdjacentObjects()
	{
		return adjacentObjects;
	}

	public AdjacentObject GetClosestAdjacentObject()
	{
		AdjacentObject closest = new AdjacentObject();
		for (int i = 0; i < adjacentObjects.Count; i++)
		{
			if (closest.csa == null || adjacentObjects[i].hit.distance < closest.hit.distance)
			{
				closest = adjacentObjects[i];
			}
		}
		return closest;
	}

	/// <summary>
	/// Height of the object's top above the character's feet, at most maxHeight.
	/// </summary>
	public float GetAdjacentObjectHeight(AdjacentObject adjacentObject, float maxHeight)
	{
		Vector3 above = adjacentObject.hit.point - adjacentObject.hit.normal * 0.05f;
		above.y = transform.position.y + maxHeight;
		RaycastHit top;
		if (Physics.Raycast(above, Vector3.down, out top, maxHeight, RepubliqueCollision.NavigationCollisionLayers))
		{
			return maxHeight - top.distance;
		}
		return maxHeight;
	}

	/// <summary>
	/// Height of the cover behind position (against coverNormal), found by probing upward from
	/// position until nothing is within testDist. Nothing there at all gives maxHeight.
	/// </summary>
	public float GetCoverHeightAtPosition(Vector3 position, Vector3 coverNormal, Vector3 up, float testDist, float maxHeight, float currentHeight)
	{
		Vector3 towardsCover = -coverNormal.normalized;
		float height = 0f;
		bool foundCover = false;
		for (float sample = 0f; sample <= maxHeight; sample += heightStep)
		{
			if (!Physics.Raycast(position + up * sample, towardsCover, testDist, RepubliqueCollision.NavigationCollisionLayers))
			{
				break;
			}
			foundCover = true;
			height = sample;
		}
		return foundCover ? Mathf.Min(height, maxHeight) : maxHeight;
	}

	/// <summary>
	/// Something lower than standing height is over the character.
	/// </summary>
	public bool TestIsUnderCrawlCover(Vector3 position, Vector3 forward, float standingHeight, float probeRadius, int layerMask)
	{
		RaycastHit hit;
		return Physics.SphereCast(position, probeRadius, Vector3.up, out hit, standingHeight, layerMask);
	}

	/// <summary>
	/// Something lower than standing height is just ahead, overhead.
	/// </summary>
	public bool TestIsEnteringCrawlCover(Vector3 position, Vector3 forward, Vector3 up, float standingHeight, float aheadDistance, int layerMask)
	{
		return Physics.Raycast(position + forward * aheadDistance, up, standingHeight, layerMask);
	}

	public static bool GetDistanceToNearestOutsideCorner(Vector3 origin, Vector3 direction, float outDistance, float returnDistance,
	                                                     Vector3 aroundDirection, float aroundDistance, float width, int layerMask,
	                                                     out float distance, out RaycastHit hitInfo, bool ignoreDoors)
	{
		DoorCollider doorCollider;
		return GetDistanceToNearestOutsideCorner(origin, direction, outDistance, returnDistance, aroundDirection, aroundDistance, width, layerMask,
		                                         out distance, out hitInfo, out doorCollider, ignoreDoors);
	}

	/// <summary>
	/// Looks along direction for the outside corner where the wall towards aroundDirection ends;
	/// distance is how far along it the wall ends.
	/// </summary>
	public static bool GetDistanceToNearestOutsideCorner(Vector3 origin, Vector3 direction, float outDistance, float returnDistance,
	                                                     Vector3 aroundDirection, float aroundDistance, float width, int layerMask,
	                                                     out float distance, out RaycastHit hitInfo, out DoorCollider doorCollider, bool ignoreDoors)
	{
		Vector3 along = direction.normalized;
		Vector3 around = aroundDirection.normalized;
		distance = 0f;
		doorCollider = null;
		if (Physics.SphereCast(origin, width * 0.5f, along, out hitInfo, outDistance, layerMask))
		{
			doorCollider = hitInfo.collider != null ? hitInfo.collider.GetComponent<DoorCollider>() : null;
			if (doorCollider == null || !ignoreDoors)
			{
				return false;
			}
		}
		Vector3 outPoint = origin + along * outDistance;
		if (Physics.Raycast(outPoint, around, out hitInfo, aroundDistance, layerMask))
		{
			// The wall goes on past the step.
			return false;
		}
		Vector3 backProbe = outPoint + around * aroundDistance;
		RaycastHit edgeHit;
		if (Physics.Raycast(backProbe, -along, out edgeHit, returnDistance, layerMask))
		{
			hitInfo = edgeHit;
			distance = Mathf.Max(0f, outDistance - edgeHit.distance);
		}
		else
		{
			distance = outDistance;
		}
		return true;
	}
}
