using UnityEngine;

public class VideoCallSpaceFinder
{
	/// <summary>
	/// Given a world position, to simulate a player position and direction,
	///  and a distance by which to stand away from the player, and space to 
	///  check forward and behind for free space, because the character needs
	///  a buffer front and back, this method returns the position to put the 
	///  character so that they are a minimum distane away, and the surrouding
	///  space in front and behind is clear for the entire requested space
	///  or it fails.
	/// </summary>
	public static bool TryMoveToFit(Vector3 startPosition, Vector3 direction,
									float distanceForward, float distanceBack,
									out Vector3 clearPosition)
	{
		// Off the navmesh it fails at once.
		if (RepubliqueNavmesh.OnNavmesh(startPosition))
		{
			NavMeshHit hitInfo = new NavMeshHit();

			Vector3 raycastEnd = startPosition + direction * distanceForward;
			bool hit = NavMesh.Raycast(startPosition, raycastEnd, out hitInfo, RepubliqueNavmesh.AllNavigableLayers);

			// Nothing blocks distanceForward, so the start position fits if distanceBack is clear too.
			if (!hit)
			{
				Vector3 backEnd = startPosition + direction * -distanceBack;
				bool backHit = NavMesh.Raycast(startPosition, backEnd, out hitInfo, RepubliqueNavmesh.AllNavigableLayers);
				clearPosition = backHit ? Vector3.zero : startPosition;
				return !backHit;
			}

			// Example: forward 2, back 1, wall 1.5 ahead. Checks 3 m back from the wall; if clear,
			// the result is 2 m before the wall.
			Vector3 testCenter = hitInfo.position;
			float testDistance = distanceForward + distanceBack;
			Vector3 testEnd = testCenter + direction * -testDistance;
			bool testHit = NavMesh.Raycast(testCenter, testEnd, out hitInfo, RepubliqueNavmesh.AllNavigableLayers);
			if (!testHit)
			{
				clearPosition = testCenter + direction * -distanceForward;
				return true;
			}
		}

		// Zero only means failure; callers must check the return value.
		clearPosition = Vector3.zero;
		return false;
	}
}
