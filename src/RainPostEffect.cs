/*
 * Camera post effect that drives a rain material each frame from the angles between the camera and
 * the rain and gravity directions. LateUpdate turns those angles into a drops fade, a streams fade
 * and a streams rotation angle. It writes them to this component's own copy of _postEffectMat,
 * which OnRenderImage then blits the frame through. Each fade runs along a smooth ramp from 1 to 0
 * between its begin and end angles.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RainPostEffect : MonoBehaviour
{
    [SerializeField]
    private Material _postEffectMat;

    [SerializeField, Tooltip("Forward is rain direction.")]
    private Transform _rainOrientation;

    /// <summary>
    /// Without an orientation transform, the rain falls straight down in world space.
    /// </summary>
    public Vector3 RainDirection { get { return _rainOrientation != null ? _rainOrientation.forward : Vector3.down; } }

    [Header("Angle from camera forward to -rain direction."), Range(0, 180)]
    [SerializeField]
    private float _dropsFadeOutBegin = 50;

    [Range(0, 180)]
    [SerializeField]
    private float _dropsFadeOutEnd = 85;

    [Range(0, 180)]
    [SerializeField]
    private float _streamsFadeOutBegin = 130;

    [Range(0, 180)]
    [SerializeField]
    private float _streamsFadeOutEnd = 150;

    [Header("Angle from camera forward to +/-gravity direction (whichever is closer)."), Range(0, 90)]
    [SerializeField]
    private float _streamsGravityFadeOutBegin = 15;

    /// <summary>
    /// End is smaller than begin here, so the fade drops as the view nears the gravity axis. With
    /// 15 and 3, an angle of 15 degrees or more gives 1, and 3 or less gives 0.
    /// </summary>
    [Range(0, 90)]
    [SerializeField]
    private float _streamsGravityFadeOutEnd = 3;

    private Camera _camera;

    private Material _materialInstance;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
        // Working on a copy keeps the SetFloat calls from changing the shared material asset.
        _materialInstance = new Material(_postEffectMat);
    }

    private void OnDestroy()
    {
        Destroy(_materialInstance);
        _materialInstance = null;
    }

    private void LateUpdate()
    {
        Vector3 cameraForward = _camera.transform.forward;
        Vector3 cameraUp = _camera.transform.up;
        Vector3 cameraRight = _camera.transform.right;
        Vector3 gravityNormal = Physics.gravity.normalized;

        // 0 degrees means looking straight toward where the rain comes from, which is up for
        // downward rain; 180 means looking along the rain.
        float toDownRainAngle = Mathf.Rad2Deg * CalculateAngle(-RainDirection, cameraForward);

        // rain sphere fades out quicker when looking down
        float dropsFade = CalculateFadeVal(toDownRainAngle, _dropsFadeOutBegin, _dropsFadeOutEnd);
        
        // Example with the defaults: at 140 degrees the streams fade is 0.5, while the drops are
        // already at 0 past 85 degrees.
        float streamsFade = CalculateFadeVal(toDownRainAngle, _streamsFadeOutBegin, _streamsFadeOutEnd);
        
        // calculate projection of cameraForward onto plane perpendicular to the gravityVector
        Vector3 gravityPerpCamForward = -gravityNormal - Vector3.Dot(-gravityNormal, cameraForward) * cameraForward;
        float lenForwardOnGravityPlane = (gravityPerpCamForward).magnitude;

        float rotAngle;         // angle (rad) representing rotation of camera up vector onto the camera forward axis.
        if (lenForwardOnGravityPlane > 0.0001f) // this depends on character orientation, for extreme cases this code won't work, so we add a condition
        {
            gravityPerpCamForward /= lenForwardOnGravityPlane;                      // normalize
            rotAngle = CalculateAngle(gravityPerpCamForward, cameraUp);
            rotAngle *= -Mathf.Sign(Vector3.Dot(gravityPerpCamForward, cameraRight));   // URP-12110: fixing sign...

            // Both terms have the same size, so this is the absolute cosine between the view and
            // the gravity axis. gravityAngle is 0 when looking straight up or down and 90 when
            // level.
            float gravityDotCamForward = Mathf.Max(Mathf.Abs(Vector3.Dot(cameraForward, gravityNormal)), Mathf.Abs(Vector3.Dot(cameraForward, -gravityNormal)));
            float gravityAngle = Mathf.Rad2Deg * Mathf.Acos(Mathf.Clamp01(gravityDotCamForward));
            
            float gravityFadeOut = CalculateFadeVal(gravityAngle, _streamsGravityFadeOutBegin, _streamsGravityFadeOutEnd);
            streamsFade *= gravityFadeOut;
        }
        else
        {
            // looking straight up or down, streams vanish
            streamsFade = 0;
            rotAngle = 0;
        }

        _materialInstance.SetFloat("_DropsFade", dropsFade);
        _materialInstance.SetFloat("_StreamsFade", streamsFade);
        _materialInstance.SetFloat("_StreamsAngle", rotAngle);
    }

    /// <summary>
    /// Returns 1 at or before fadeBegin, 0 at or past fadeEnd, and eases in between. It works
    /// whichever of the two bounds is larger.
    /// </summary>
    private float CalculateFadeVal(float angle, float fadeBegin, float fadeEnd)
    {
        return Mathf.SmoothStep(1, 0, Mathf.Clamp01(Mathf.InverseLerp(fadeBegin, fadeEnd, angle)));
    }

    private float CalculateAngle(Vector3 v, Vector3 w)
    {
        // Clamping keeps Acos from returning NaN when rounding pushes the dot product of unit
        // vectors just outside -1 to 1.
        float dotProduct = Mathf.Clamp(Vector3.Dot(v, w), -1f, 1f);
        return Mathf.Acos(dotProduct);
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // Without a material instance, the frame is copied through unchanged.
        if (_materialInstance != null)
        {            
            Graphics.Blit(src, dst, _materialInstance);
        }
        else
        {
            Graphics.Blit(src, dst);
        }
    }
}
