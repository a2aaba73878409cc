/*
 * Draws a closed polyline through the given transforms once, at Start, repeating the first point
 * as the last vertex to close the loop; later movement of the points is not followed.
 */
using UnityEngine;

namespace TorbeRen
{
    [RequireComponent(typeof(LineRenderer))]
    public class LineDrawer : MonoBehaviour
    {
        [SerializeField]
        Transform[] points;

        private LineRenderer line;

        // Use this for initialization
        void Start()
        {
            line = GetComponent<LineRenderer>();

            // Needs at least one point, since points[0] closes the loop.
            line.SetVertexCount(points.Length + 1);

            for (int i = 0; i < points.Length; i++)
            {
                line.SetPosition(i, points[i].position);
            }
            line.SetPosition(points.Length, points[0].position);

        }

    }
}
