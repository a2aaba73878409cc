/*
 * Builds a five-vertex rectangle mesh in world space each frame from a drag on screen. The first
 * touch's start and current position span the rectangle, with a center vertex at the drag midpoint
 * and four corners. The corners are pulled toward the center by a progress value taken from Timer.
 * Draw is meant to be called once per frame with the camera: it ramps Timer up while the portal is
 * live, and once MarkedForRemoval is set it counts Timer down until Destroy is flagged.
 * CheckForNetworkModeEnter reads the drag length measured by the last Draw, and
 * GetSelectionExtents returns that Draw's corners.
 */
using UnityEngine;

public class NetPortal
{
    /// <summary>
    /// Points are placed this far beyond the near clip plane so the converted world positions stay
    /// in front of it.
    /// </summary>
    private const float clipPlaneOffset = 0.01f;

    public bool MarkedForInteraction = false;
    public bool MarkedForRemoval = false;
    public float TimeOffset = 0.0f;
    public Mesh mesh;

    public float Timer = 0f;
    public float StartTime = 0f;

    private float pullLength;

    private Vector3[] selectionExtents;
   
    private Vector3 pointA;
    private Vector3 pointAscreen;
    private Vector3 pointB;
    private Vector3 pointBscreen;

    public Vector3 startPosition = new Vector3();

    public bool Destroy = false;

    // Handles removal countdown
    public float RemovalCountdown()
    {
        // Counts down at one unit per second of scaled time, so a Timer of 1 reaches 0 in about
        // one second.
        Timer -= Time.deltaTime * 1f; // just need a timer long enough for the line to disappear after the network effects have already disappered.
        if (Timer <= 0f)
        {
            // Only sets a flag; this class removes nothing itself.
            Destroy = true;
        }
        return Timer;
    }

    public Mesh Draw(Camera camera)
    {
        Mesh drawnMesh = DrawBox(camera);


        return drawnMesh;
    }
    
    /// <summary>
    /// Returns the array built by the last Draw, or null before the first Draw.
    /// </summary>
    public Vector3[] GetSelectionExtents()
    {
        if (selectionExtents != null)
        {
            return selectionExtents;
        } 
        return null;
    }

    private Mesh DrawBox(Camera camera)
    {
        // Timing stuff
        float featherOutProgress = clipPlaneOffset;
        if (MarkedForRemoval)
        {
            RemovalCountdown();
        }
        else
        {
            // Ramps Timer toward 1 while the portal is live; the last step can overshoot 1
            // slightly.
            if (Timer < 1.0f)
            {
                Timer += Time.deltaTime;
            }
        }

        // Full size at Timer 0.5: a Timer of 0.25 gives 0.5. During removal, a Timer near 1 keeps
        // the size full until Timer drops below 0.5, and then the shape shrinks to nothing.
        featherOutProgress = Mathf.Clamp01(Timer / 0.5f);

        // Find Screen space points
        float clipPlane = camera.nearClipPlane+clipPlaneOffset;
        // Screen points follow the touch only while the portal is neither marked for interaction
        // nor for removal. Once it is marked, or when there is no touch, the last stored points
        // are reused, which freezes the shape.
        if (!MarkedForInteraction && !MarkedForRemoval && FingerGestures.Touches.Count > 0)
        {
            pointAscreen = new Vector3(FingerGestures.Touches[0].StartPosition.x, FingerGestures.Touches[0].StartPosition.y, clipPlane);
            pointBscreen = new Vector3(FingerGestures.Touches[0].Position.x, FingerGestures.Touches[0].Position.y, clipPlane);
        }

        // In viewport units, screen x and y map to 0..1. Both points share the same z, so the drag
        // lies in the screen plane.
        pointA = camera.ScreenToViewportPoint(pointAscreen);
        pointB = camera.ScreenToViewportPoint(pointBscreen);

        // Find Direction
        Vector3 drag = pointB - pointA;
        // A zero-length drag gives a zero direction, which matches none of the dot tests and falls
        // into the last branch.
        Vector3 dir = drag.normalized;
        pullLength = drag.magnitude;

        // These diagonals have length √2, so a dot product of at least 1 means the drag is within
        // 45° of the diagonal. The four branches cover the down-left, up-left and up-right
        // quadrants, and then everything else.
        Vector3 left = new Vector3(-1, -1, 0);
        Vector3 up = new Vector3(-1, 1, 0);
        Vector3 right = new Vector3(1, 1, 0);

        // Generate new viewport points
        Vector3[] newPoints = new Vector3[5];

        Vector3 p0 = pointA;
        Vector3 p1 = Vector3.zero;
        Vector3 p2 = Vector3.zero;
        Vector3 p3 = Vector3.zero;
        Vector3 p4 = Vector3.zero;

        Vector3 DF = new Vector3(Mathf.Abs(drag.x), Mathf.Abs(drag.y), 0f);
        float M = 1.0f;

        // Every branch orders the corners of the rectangle spanned by pointA and pointB the same
        // way: p1 bottom-left, p2 top-left, p3 top-right, p4 bottom-right. For example, in a
        // down-left drag p1 is pointB and p3 is pointA.
        if (Vector3.Dot(dir, left) >= 1)
        {
            p1 = pointA+Vector3.Scale(DF, new Vector3(-M, -M, 0));
            p2 = pointA+Vector3.Scale(DF, new Vector3(-M,  0, 0));
            p3 = pointA;
            p4 = pointA+Vector3.Scale(DF, new Vector3( 0, -M, 0));
        }
        else if (Vector3.Dot(dir, up) >= 1)
        {
            p1 = pointA+Vector3.Scale(DF, new Vector3(-M,  0, 0));
            p2 = pointA+Vector3.Scale(DF, new Vector3(-M,  M, 0));
            p3 = pointA+Vector3.Scale(DF, new Vector3( 0,  M, 0));
            p4 = pointA;
        }
        else if (Vector3.Dot(dir, right) >= 1)
        {
            p1 = pointA;
            p2 = pointA+Vector3.Scale(DF, new Vector3( 0,  M, 0));
            p3 = pointA+Vector3.Scale(DF, new Vector3(M,  M,  0));
            p4 = pointA+Vector3.Scale(DF, new Vector3(M,   0, 0));
        }
        else
        {
            p1 = pointA+Vector3.Scale(DF, new Vector3(0, -M,  0));
            p2 = pointA;
            p3 = pointA+Vector3.Scale(DF, new Vector3(M,   0, 0));
            p4 = pointA+Vector3.Scale(DF, new Vector3(M,  -M, 0));
        }

        // The midpoint of A and B, which is the rectangle's center.
        newPoints[0] = p0+drag*0.5f;
        newPoints[1] = p1;
        newPoints[2] = p2;
        newPoints[3] = p3;
        newPoints[4] = p4;
        
        // Bottom-left and top-right corners in viewport space, taken before the shrink below, so
        // they always span the full rectangle.
        selectionExtents = new Vector3[]{newPoints [1], newPoints[3]};

        // Feather out vertices
        for(int i = 0; i < newPoints.Length; ++i)
        {
            // The center vertex is never scaled; each corner moves toward it by
            // featherOutProgress. At 0.5, a corner at (0.2,0.2) around a center of (0.5,0.5) moves
            // to (0.35,0.35).
            if (i > 0)
            {
                // Apply Offset
                newPoints [i] = (p0+drag*0.5f) + Vector3.Scale(newPoints [i] - (p0+drag*0.5f), Vector3.one*featherOutProgress);
            }

            // Convert to worldspace
            newPoints[i] = camera.ViewportToWorldPoint(newPoints[i]);
        }

        // UVS
        Vector2[] _UVS = new Vector2[newPoints.Length];
        // Only the center vertex gets a nonzero U, equal to half the drag length: a drag of 1
        // gives 0.5.
        _UVS[0] = new Vector2(1.0f * pullLength * 0.5f, 0f);
        _UVS[1] = new Vector2(0, 0);
        _UVS[2] = new Vector2(0, 0);
        _UVS[3] = new Vector2(0, 0);
        _UVS[4] = new Vector2(0, 0);

        // Triangles
        int[] triangles = new int[12];
        // Four triangles fan around the center vertex, (0,1,2), (0,2,3), (0,3,4) and (0,4,1), and
        // together they fill the rectangle.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 0;
        triangles[4] = 2;
        triangles[5] = 3;
        triangles[6] = 0;
        triangles[7] = 3;
        triangles[8] = 4;
        triangles[9] = 0;
        triangles[10] = 4;
        triangles[11] = 1;

        // Colors
        Color[] colors = new Color[newPoints.Length];
        colors[0] = new Color(1f, 1f, 1f, 1f);
        colors[1] = new Color(1f, 1f, 1f, 1f);
        colors[2] = new Color(1f, 1f, 1f, 1f);
        colors[3] = new Color(1f, 1f, 1f, 1f);
        colors[4] = new Color(1f, 1f, 1f, 1f);

        // Create Mesh
        Mesh areaMesh = new Mesh();
        // A new mesh is built on every call and returned to the caller.
        areaMesh.vertices = newPoints;
        areaMesh.triangles = triangles;
        areaMesh.colors = colors;
        areaMesh.uv = _UVS;

        // Draw
        Graphics.DrawMesh(areaMesh, Matrix4x4.identity, WorldProperties.Instance.mat_PortalMode, 30);

        return areaMesh;
    }

    /// <summary>
    /// The threshold is in viewport units, where the screen diagonal is about 1.41. A drag from
    /// (0.05,0.05) to (0.95,0.95) measures about 1.27 and passes. Passing also sets
    /// MarkedForRemoval, which freezes the points and starts the countdown. A false result does not
    /// clear an earlier mark.
    /// </summary>
    public bool CheckForNetworkModeEnter()
    {
        bool enterNetworkMode = false;

        if (pullLength > 1.25f)
        {
            MarkedForRemoval = true;
            enterNetworkMode = true;
        }
        else
        {
            enterNetworkMode = false;
        }

        return enterNetworkMode;
    }
}
