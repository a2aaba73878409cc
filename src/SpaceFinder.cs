using UnityEngine;

public class SpaceFinder {
    /// <summary>
    /// Check if given ray hits something, and then try a point "distanceBack" units behind the hit, and see if you can hit navmesh
    /// </summary>
    public static bool TryMoveToFit(Vector3 startPosition, Vector3 direction, float distanceForward, float distanceBack, out Vector3 clearPosition) {
        if (RepubliqueNavmesh.OnNavmesh(startPosition)) {
            NavMeshHit hit;
            var possiblyClearPosition = startPosition + direction * distanceForward;
            var raycastResult = NavMesh.Raycast(startPosition, possiblyClearPosition, out hit, RepubliqueNavmesh.AllNavigableLayers);
            // No navmesh edge was crossed on the way forward, so the start itself is returned
            // unchanged, not the forward point, if distanceBack behind it is clear too.
            if (!raycastResult) {
                var backClear = !NavMesh.Raycast(startPosition, startPosition + direction * -distanceBack, out hit, RepubliqueNavmesh.AllNavigableLayers);
                clearPosition = backClear ? startPosition : Vector3.zero;
                return backClear;
            } else {
                var hitPosition = hit.position;
                var fullDistance = distanceForward + distanceBack;
                var hitPositionPushedBack = hitPosition + direction * -fullDistance;
                // The back cast runs from the hit point toward and past the start, covering
                // distanceForward + distanceBack, e.g. 2 + 1 = 3 units; it must be clear for the
                // whole length before a pulled-back point is returned.
                var hitThroughResult = NavMesh.Raycast(hitPosition, hitPositionPushedBack, out hit, RepubliqueNavmesh.AllNavigableLayers);
                if (!hitThroughResult) {
                    // The returned point is distanceForward behind the hit, not distanceBack;
                    // distanceBack only lengthens the check above.
                    clearPosition = hitPosition + direction * -distanceForward;
                    return true;
                }
            }
        }
        // Vector3.zero is only a placeholder for the out value when false is returned.
        clearPosition = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Attempt to find a clear direction to track the camera using the given direction
    /// Handles the case where the camera may be too close to an arbitrary obstric
    /// </summary>
    /// <param name="position">Camera position</param>
    /// <param name="originalForward">Direction of camera look vector</param>
    /// <param name="radius">With of space to scan</param>
    /// <param name="minDistance">Minimun distance to work with</param>
    /// <returns>Found direction to use</returns>
    public static Vector3 AttemptToFindClearForward(Vector3 position, Vector3 originalForward, float radius, float minDistance) {
        var layerMask = RepubliqueCollision.NavigationCollisionLayers;
        // Shrinks the cast sphere to 95% of the given radius, e.g. 0.5 becomes 0.475.
        radius *= 0.95f;
        Vector3? foundPosition = null;
        RaycastHit hit;
        if (!Physics.SphereCast(position, radius, originalForward, out hit, minDistance, layerMask)) {
            foundPosition = originalForward;
        }
        var fowardRight = originalForward;
        var fowardLeft = originalForward;
        //Sweep out the area around the camera looking for a less obstricted position 
        for (int i = 0; i < 3 && !foundPosition.HasValue; i++) {
            //Turn each directon by 45 degrees
            fowardLeft = Quaternion.AngleAxis(45, Vector3.up) * fowardLeft;
            fowardRight = Quaternion.AngleAxis(-45, Vector3.up) * fowardRight;

            //Get hit distance by using spherecast and then changing direction if cast does not hit anything
            var forwardLeftHit = Physics.SphereCast(position, radius, fowardLeft, out hit, minDistance * 5, layerMask) ? hit.distance : minDistance * 5;
            var forwardRightHit = Physics.SphereCast(position, radius, fowardRight, out hit, minDistance * 5, layerMask) ? hit.distance : minDistance * 5;

            // Either side counts as clear once it reaches past minDistance; the side with the
            // longer hit distance is chosen, and a tie goes to the left.
            if (forwardRightHit > minDistance || forwardLeftHit > minDistance) {
                foundPosition = forwardRightHit > forwardLeftHit ? fowardRight : fowardLeft;
            }
        }
        if (!foundPosition.HasValue) {
            //Attempt a last ditch forward it the player completely blocked on forward and back
            if (!Physics.SphereCast(position, radius, -originalForward, out hit, minDistance, layerMask)) {
                foundPosition = -originalForward;
            }
        }

        // If every cast is blocked, the original look direction is returned unchanged.
        return foundPosition.HasValue ? foundPosition.Value : originalForward;
    }
}
