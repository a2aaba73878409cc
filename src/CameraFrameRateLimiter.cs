/*
 * Caps how often the attached camera renders by enabling it only on frames where the loop timer
 * reports an elapsed period, and leaves it enabled when the limiter is disabled. Enabling the
 * component forces one render before throttling resumes, and OnPostRender clears that flag once
 * the camera has drawn.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFrameRateLimiter : MonoBehaviour
{
    
    private Camera _camera;
    private Util.LoopTimer _loopTimer;
    [Range(1.0f, 60.0f)]
    [SerializeField]
    private float _maxFrameRate = 30.0f;
    private float _activefps;
    private bool _waitTillFirstRender = false;

    private void Awake()
    {
        _camera = GetComponent<Camera>();

        _activefps = _maxFrameRate;
        _loopTimer.Variation = 0.0f;
        _loopTimer.LoopDuration = GetActiveSecondsPerFrame();
        _loopTimer.Running = true;
    }

    private void OnEnable()
    {
        _loopTimer.CurrentTime = 0.0f;
        _waitTillFirstRender = true;
    }

    private void OnDisable()
    {
        _camera.enabled = true;
    }

    private float GetActiveSecondsPerFrame()
    {
        return 1.0f / _activefps;
    }

    private void Update()
    {
        // Picks up inspector changes to _maxFrameRate at runtime; e.g. 30 gives a loop duration of
        // 1/30, about 0.033 s.
        if (!MathAux.Approx(_maxFrameRate, _activefps, 0.1f))
        {
            _activefps = _maxFrameRate;
            _loopTimer.LoopDuration = GetActiveSecondsPerFrame();
        }

        // Unscaled time keeps the cap independent of Time.timeScale.
        bool doRender = _waitTillFirstRender || _loopTimer.Update(Time.unscaledDeltaTime) > 0;
        if (_camera.enabled != doRender)
        {
            _camera.enabled = doRender;
        }
    }

    private void OnPostRender()
    {
        _waitTillFirstRender = false;
    }
}
