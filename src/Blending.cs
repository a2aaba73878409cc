/*
 * Moves this object smoothly toward a transform given to BlendTo. Once it is close in both
 * position and angle, it snaps to that transform and becomes its child, facing half a turn around
 * the target's up axis. The component also stores selectable target and offset values for other
 * code to read.
 */
using UnityEngine;

public class Blending : MonoBehaviour
{
    public Transform socket;

    public Transform target;

    public float rotationSmoothing;

    public float translateSmoothing;

    public float shakeIntensity = 0.001f;

    public Vector3[] offsets;

    public bool alignTargetForward;

    public Transform[] targets;

    private Vector3 offset;

    private Vector3 shake;

    private Transform targetTransform;

    private float blendTime;

    private bool blending;

    private void Start()
    {
    }

    private void LateUpdate()
    {
        if (this.blending)
        {
            // The lerp factor deltaTime times blendTime closes that fraction of the remaining gap
            // each frame, so the motion eases out. blendTime is a rate, not a duration, and a
            // factor of 1 or more jumps straight to the target.
            base.transform.position = Vector3.Lerp(base.transform.position, this.targetTransform.position, Time.deltaTime * this.blendTime);
            Quaternion targetRotation = Quaternion.LookRotation(this.targetTransform.forward) * Quaternion.Euler(Vector3.up * 180f);
            base.transform.rotation = Quaternion.Lerp(base.transform.rotation, targetRotation, Time.deltaTime * this.blendTime);
            // The blend ends only when both checks pass: within 0.01 units and within 0.01
            // degrees. Parenting then keeps the object moving with the target.
            if (Vector3.Distance(base.transform.position, this.targetTransform.position) <= 0.01f)
            {
                if (Mathf.Abs(Quaternion.Angle(base.transform.rotation, targetRotation)) <= 0.01f)
                {
                    this.blending = false;
                    base.transform.position = this.targetTransform.position;
                    base.transform.rotation = this.targetTransform.rotation;
                    base.transform.parent = this.targetTransform;
                    base.transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
                }
            }
        }
    }

    /// <summary>
    /// Starts or restarts a blend. f is the per-second rate fed into the lerps in LateUpdate, not a
    /// time in seconds.
    /// </summary>
    public void BlendTo(Transform t, float f)
    {
        this.targetTransform = t;
        this.blendTime = f;
        this.blending = true;
    }

    public void SetTarget(int t)
    {
        if (this.target != null)
        {
            this.target = this.targets[t];
        }
    }

    public void SetOffset(int o)
    {
        this.offset = this.offsets[o];
    }

    public Vector3 GetOffset()
    {
        return this.offset;
    }
}
