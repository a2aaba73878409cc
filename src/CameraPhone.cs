using UnityEngine;

public class CameraPhone : MonoBehaviour
{

    #region Jitter Values
    /// <summary>
    /// The order matters. LateUpdate completes a transition by adding one to the value, so
    /// intoShake becomes shaking and outOfShake becomes steady.
    /// </summary>
    public enum easeStates { intoShake, shaking, outOfShake, steady };

    /// <summary>
    /// The shaking timer
    /// </summary>
    private float shakeTimerCount = 0f;

    /// <summary>
    /// The total shake time
    /// </summary>
    private float shakeTimerLength;

    /// <summary>
    /// The shake timer min
    /// </summary>
    [SerializeField]
    private float shakeMinTime = 0.2f;

    /// <summary>
    /// The shake timer max time
    /// </summary>
    [SerializeField]
    private float shakeMaxTime = 1f;

    /// <summary>
    /// The return timer count
    /// </summary>
    [SerializeField]
    private float returnTimerCount;
    /// <summary>
    /// The return timer length in seconds
    /// </summary>
    [SerializeField]
    private float returnTimerLength = 0.2f;

    /// <summary>
    /// The shaking distance multiplier
    /// </summary>
    [SerializeField]
    private float shakeDistance = 3f;

    /// <summary>
    /// The maximum shaking distance
    /// </summary>
    [SerializeField]
    private float shakeMax = 2f;

    /// <summary>
    /// The minimum shaking distance
    /// </summary>
    [SerializeField]
    private float shakeMin = -2f;

    /// <summary>
    /// The state of easing
    /// </summary>
    public easeStates easeState = easeStates.steady;

    /// <summary>
    /// The shake target rotation
    /// </summary>
    private Quaternion shakeTargetRotation;

    /// <summary>
    /// The tweening rotation for shake transitions
    /// </summary>
    private Quaternion shakeTweeningRotation;

    /// <summary>
    /// The tweening rotation for returning from shake transitions
    /// </summary>
    private Quaternion returnTweeningRotation;

    /// <summary>
    /// The starting rotation of the camera pre shake
    /// </summary>
    private Quaternion preShakeRotation;

    #endregion

    /// <summary>
    /// The player
    /// </summary>
    public Transform targetTransform;

    /// <summary>
    /// The lookat transform
    /// </summary>
    public Transform lookAtTransform;

    /// <summary>
    /// The current cam
    /// </summary>
    public Camera cam;

    [SerializeField]
    private float yOffset;

    [SerializeField]
    private float zOffset;

    [SerializeField]
    private float xOffset;

    /// <summary>
    /// The target camera position
    /// </summary>
    private Vector3 targetOffset;

    /// <summary>
    /// Disables the shake.
    /// </summary>
    public void disableShake()
    {
        // Only a running shake can be eased out. In any other state the call is ignored.
        if (easeState == easeStates.shaking)
        {
            easeState = easeStates.outOfShake;
        }
    }

    /// <summary>
    /// Enables the shake.
    /// </summary>
    public void enableShake()
    {
        // A shake starts only from rest. Calling this while easing in or out has no effect.
        if (easeState == easeStates.steady)
        {
            easeState = easeStates.intoShake;
        }
    }

    /// <summary>
    /// Determines whether all components of the specified quaternion are zero.
    /// </summary>
    /// <param name="toCheck">To check.</param>
    private bool QuaternionEqualsZero(Quaternion toCheck)
    {
        // A default Quaternion is all zeros, so this flags rotations that have not been assigned
        // yet. A real rotation never has all four components at zero.
        return toCheck.x == 0 && toCheck.y == 0 && toCheck.z == 0 && toCheck.w == 0;
    }

    /// <summary>
    /// Gets the random vector around the pre shake rotation.
    /// </summary>
    /// <returns>Returns a random vector around the pre shake rotation.</returns>
    private Vector3 GetRandomVectorAroundPreShake()
    {
        // Each value lies in [-1, 1]. It is scaled by shakeDistance and clamped to [shakeMin,
        // shakeMax], so with the defaults the offsets stay within ±2 degrees. For example, 0.8 * 3
        // = 2.4 clamps to 2.
        var xrand = (Random.value - 0.5f) * 2f;
        var yrand = (Random.value - 0.5f) * 2f;
        var zrand = (Random.value - 0.5f) * 2f;
        var xProposal = preShakeRotation.eulerAngles.x + Mathf.Clamp((xrand * shakeDistance), shakeMin, shakeMax); ;
        var yProposal = preShakeRotation.eulerAngles.y + Mathf.Clamp((yrand * shakeDistance), shakeMin, shakeMax); ;
        var zProposal = preShakeRotation.eulerAngles.z + Mathf.Clamp((zrand * shakeDistance), shakeMin, shakeMax); ;

        return new Vector3(xProposal, yProposal, zProposal);
    }

    // Use this for initialization

    void Start()
    {
        if (cam == null)
        {
            Debug.LogError("Camera not set!", this);
        }
        if (targetTransform == null)
        {
            Debug.LogError("targetTransform not set!", this);
        }

        // Each shake segment lasts a random time between shakeMinTime and shakeMaxTime, which is
        // 0.2 to 1 second by default.
        shakeTimerLength = UnityEngine.Random.Range(shakeMinTime, shakeMaxTime);
        shakeTimerCount = 0;

        cam.transform.rotation.SetLookRotation(lookAtTransform.position - transform.position);
        Debug.DrawLine(transform.position, lookAtTransform.position, Color.green, 10f);
    }

    // Update is called once per frame
    void Update()
    {
        // The rest rotation points from the camera's position toward lookAtTransform. It is
        // recomputed every frame so it follows both.
        preShakeRotation = Quaternion.LookRotation(lookAtTransform.position - cam.transform.position);
        // This is a world position: the target's position plus the serialized offsets. LateUpdate
        // moves the camera to it.
        targetOffset = new Vector3(
            targetTransform.position.x + xOffset,
            targetTransform.position.y + yOffset,
            targetTransform.position.z + zOffset);
    }
    
    void LateUpdate()
    {
        // For the first half second of play time, the rotation is held at the rest rotation and no
        // state transitions happen.
        if (Time.time >= 0.5f)
        {
            if (easeState == easeStates.shaking && !QuaternionEqualsZero(preShakeRotation))
            {
                // When a segment ends, the next one starts from the current rotation and heads
                // toward a new random point around the rest rotation.
                if (shakeTimerCount >= shakeTimerLength)
                {
                    shakeTimerLength = UnityEngine.Random.Range(shakeMinTime, shakeMaxTime);
                    shakeTimerCount = 0;
                    shakeTweeningRotation = transform.rotation;
                    shakeTargetRotation = Quaternion.Euler(GetRandomVectorAroundPreShake());
                }
                else
                {
                    shakeTimerCount += Time.deltaTime;
                    if (!QuaternionEqualsZero(shakeTargetRotation) && !QuaternionEqualsZero(shakeTweeningRotation))
                    {
                        // t runs from 0 to 1 over the segment. Quaternion.Lerp clamps it, so any
                        // overshoot past the length holds the target.
                        transform.rotation = Quaternion.Lerp(shakeTweeningRotation, shakeTargetRotation, shakeTimerCount / shakeTimerLength);
                    }
                }
            }
            else if (easeState == easeStates.steady)
            {
                transform.rotation = preShakeRotation;
            }

            if (easeState == easeStates.outOfShake)
            {
                // A zero rotation means the start of the return has not been captured yet. It is
                // set back to zero when the transition completes.
                if (QuaternionEqualsZero(returnTweeningRotation))
                {
                    returnTweeningRotation = transform.rotation;
                }
                transform.rotation = Quaternion.Lerp(returnTweeningRotation, preShakeRotation, returnTimerCount / returnTimerLength);
                returnTimerCount += Time.deltaTime;
            }
            else if (easeState == easeStates.intoShake)
            {
                // Both timers are forced to their ends so the check below moves straight to
                // shaking, and the first shaking frame picks a new target immediately.
                returnTimerCount = returnTimerLength;
                shakeTimerCount = shakeTimerLength;
            }

            // In shaking and steady the return timer stays at zero, so with the default length
            // only the two easing states pass this check.
            if (returnTimerCount >= returnTimerLength)
            {
                easeState = (CameraPhone.easeStates)(((int)easeState) + 1);
                returnTimerCount = 0;
                returnTweeningRotation = new Quaternion(0, 0, 0, 0);
            }
        }else
        {
            transform.rotation = preShakeRotation;
        }

        if (cam != null && targetTransform != null)
        {
            cam.transform.position = targetOffset;
        }
    }
}
