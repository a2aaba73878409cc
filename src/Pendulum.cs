/*
 * Swings the object about its local axes with one sine per axis, using amplitude in degrees,
 * frequency in hertz and phase in radians.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour
{
    [Tooltip("Degrees")]
    [SerializeField]
    private Vector3 _amplitude = new Vector3(0, 0, 30);

    [Tooltip("Hertz")]
    [SerializeField]
    private Vector3 _frequency = new Vector3(1, 1, 1);

    [Tooltip("Radians")]
    [SerializeField]
    private Vector3 _phaseAngle = Vector3.zero;

    private float _elapsedTime = 0.0f;

    public Vector3 Amplitude
    {
        get { return _amplitude; }
        set { _amplitude = value; }
    }

    public Vector3 Frequency
    {
        get { return _frequency; }
        set { _frequency = value; }
    }

    public Vector3 PhaseAngle
    {
        get { return _phaseAngle; }
        set { _phaseAngle = value; }
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;

        Vector3 euler;
        // Example: amplitude 30, frequency 1 and phase 0 give 30 degrees at 0.25 s, 0 at 0.5 s and
        // -30 at 0.75 s.
        euler.x = _amplitude.x * Mathf.Sin(2.0f * Mathf.PI * _frequency.x * _elapsedTime + _phaseAngle.x);
        euler.y = _amplitude.y * Mathf.Sin(2.0f * Mathf.PI * _frequency.y * _elapsedTime + _phaseAngle.y);
        euler.z = _amplitude.z * Mathf.Sin(2.0f * Mathf.PI * _frequency.z * _elapsedTime + _phaseAngle.z);

        // This replaces localRotation outright rather than adding to it, so the object's starting
        // pose is not kept.
        transform.localRotation = Quaternion.Euler(euler);
    }
}
