using UnityEngine;

namespace MapMode
{
    public partial class WorldMapLevel
    {
        /// <summary>
        /// Where the player shows on this map, when it is the current scene's and the player's
        /// marker is shown on one of its floors.
        /// </summary>
        private bool TryGetPointToFocusOnPlayer(out Vector3 focus)
        {
            focus = Vector3.zero;
            if (!IsMapForCurrentScene())
            {
                return false;
            }

            ExternalMapObjectDynamic player = SceneMapInformation.Instance.SceneMapState.PlayerTrackable;
            if (player == null || !player.IsDiscovered() || player.GetFloorIndex() < 0)
            {
                return false;
            }

            GameObject visual = player.GetMapVisualInstance();
            focus = visual != null ? visual.transform.position : player.transform.position;
            return true;
        }
    }
}
