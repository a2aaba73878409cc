/*
 * Plays a looping sprite-sheet animation on a four-vertex quad placed at a camera's position, and
 * after a short delay turns the quad from facing opposite the camera's view to facing along it.
 * Start checks the inputs and captures the camera's position and forward once, so later camera
 * movement is not followed. Update does nothing unless Start succeeded; otherwise it handles the
 * turn and then advances the texture frame.
 */
using UnityEngine;

public class FaceTime : MonoBehaviour {

    public MeshFilter animatedSurface;
    public int animatedTextureFrameCount;
    public int framesPerSecond = 30;
    public int framesPerRow = 8;
    private float rotationSpeed = 5f;
    private float wait = 1f;
    private float frameTime;
    private float time;
    private int totalFrames;
    private int currentFrame;
    private float frameUVSize;

    Vector3 targetCameraView;
    Vector3 currentCameraView;
    float waited;
    public Transform cameraLocation;

    Vector2[] uvs;

    bool initialized;

	// Use this for initialization
	void Start () {
        initialized = false;
        if (cameraLocation != null)
        {
            if (animatedSurface != null)
            {
                // The UV cycling writes exactly four coordinates, so any other vertex count is
                // rejected and the component stays idle.
                var surfaceVerticeCount = animatedSurface.mesh.uv.Length;
                if (surfaceVerticeCount == 4)
                {
                    uvs = new Vector2[4];
                    time = 0;
                    currentFrame = 0;
                    frameUVSize = 1f / this.framesPerRow;
                    frameTime = 1f / this.framesPerSecond;
                    // Frames come from a square grid, so with 8 per row the loop runs through 64
                    // cells.
                    totalFrames = framesPerRow * framesPerRow;
                    targetCameraView = cameraLocation.forward;
                    currentCameraView = -cameraLocation.forward;
                    transform.position = cameraLocation.position;
                    transform.forward = currentCameraView;
                    initialized = true;
                }
                else
                {
                    Debug.LogError("Expected exactly 4 vertices in for the animated surface mesh!", this);
                }
            }
            else
            {
                Debug.LogError("No animatedSurface meshfilter supplied, cannot execute FaceTime!", this);
            }
        }
        else
        {
            Debug.LogError("No camera transform supplied, cannot execute FaceTime!", this);
        }
        
	}
	
	// Update is called once per frame
	void Update () {
        if (initialized)
        {
            if (waited > wait)
            {
                // The step is in radians: at 5 per second and 60 frames per second, about 0.083
                // radians per frame, so the half-turn takes roughly 0.6 seconds once the
                // one-second wait is over.
                currentCameraView = Vector3.RotateTowards(currentCameraView, targetCameraView, rotationSpeed * Time.deltaTime, rotationSpeed);
                transform.forward = currentCameraView;
            }
            else
            {
                waited += Time.deltaTime;
            }
            UpdateAnimatedTexture();
        }
	}

    void UpdateAnimatedTexture()
    {
        // At most one frame advances per Update, and time resets to zero, dropping any leftover,
        // so each texture frame lasts a little longer than 1 / framesPerSecond.
        if (time > frameTime)
        {
            time = 0;
            if (currentFrame >= totalFrames - 1)
            {
                currentFrame = 0;
            }
            else
            {
                currentFrame++;
            }
            // With 8 per row, frame 10 gives u = 0.25 and v = 0.75, so the quad spans u 0.25 to
            // 0.375 and v 0.75 to 0.875.
            var u = (currentFrame % framesPerRow) * frameUVSize;
            // Rows count down from the top of the texture, so row 0 occupies the highest band.
            var v = 1f - (currentFrame / framesPerRow + 1) * frameUVSize;

            // Corners go 0 (u,v), 1 (u+size,v), 2 (u+size,v+size), 3 (u,v+size); the cell appears
            // upright only if the mesh's vertices are ordered that way.
            uvs[0].x = u;
            uvs[0].y = v;
            uvs[1].x = u + frameUVSize;
            uvs[1].y = v;
            uvs[3].x = u;
            uvs[3].y = v + frameUVSize;
            uvs[2].x = u + frameUVSize;
            uvs[2].y = v + frameUVSize;
            
            animatedSurface.mesh.uv = uvs;
        }
        else
        {
            time += Time.deltaTime;
        }
    }
}
