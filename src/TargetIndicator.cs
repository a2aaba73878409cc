/*
 * Spins this object around the world up axis and bobs it up and down around a point set just above
 * a given position. Both motions are timed with TimeManager.RealtimeDeltaTime. SetTargetPoint
 * moves the centre point and keeps the current bob offset.
 */
using UnityEngine;

public class TargetIndicator : MonoBehaviour
{
    [SerializeField]
    private float rpm = 10f;

    [SerializeField]
    private float oscillationPointYOffset = 0.5f;

    [SerializeField]
    private float maxBobDistance = 0.1f;

    [SerializeField]
    private float bobPeriod = 2f;

    private float bobTimer;

    private Vector3 oscillationPoint;

    private float currentOscillationDistance;

    private void OnEnable()
    {
        this.currentOscillationDistance = 0f;
        this.bobTimer = 0f;
        base.transform.localPosition = Vector3.zero;
        // Local position is reset first, so the bob point starts above the parent's origin.
        this.SetTargetPoint(base.transform.position);
    }

    public void SetTargetPoint(Vector3 position)
    {
        this.oscillationPoint = position;
        this.oscillationPoint.y = this.oscillationPoint.y + this.oscillationPointYOffset;
        base.transform.position = new Vector3(this.oscillationPoint.x, this.oscillationPoint.y + this.currentOscillationDistance, this.oscillationPoint.z);
    }

    private void Update()
    {
        if (this.bobPeriod > 0f)
        {
            // One full sine cycle per bobPeriod. With maxBobDistance 0.1 and bobPeriod 2, the
            // object is 0.1 above the point at 0.5 seconds and 0.1 below at 1.5 seconds. A period
            // of zero or less freezes the last offset.
            this.currentOscillationDistance = this.maxBobDistance * Mathf.Sin(6.28318548f * (this.bobTimer / this.bobPeriod));
        }
        base.transform.position = new Vector3(this.oscillationPoint.x, this.oscillationPoint.y + this.currentOscillationDistance, this.oscillationPoint.z);
        // rpm times 6 converts revolutions per minute to degrees per second, because 360 / 60 = 6.
        base.transform.Rotate(Vector3.up, TimeManager.RealtimeDeltaTime * this.rpm * 6f);
        this.bobTimer += TimeManager.RealtimeDeltaTime;
        if (this.bobTimer > this.bobPeriod)
        {
            this.bobTimer = 0f;
        }
    }
}
