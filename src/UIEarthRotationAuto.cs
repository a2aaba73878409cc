using UnityEngine;

/// <summary>
/// Spins the globe slowly on its own, and turns it to bring a place to the front.
/// </summary>
public class UIEarthRotationAuto : MonoBehaviour
{
    [SerializeField]
    private float degreesPerSecond = 5f;
    [SerializeField]
    private float frontAngle = -90f;
    [SerializeField]
    private float turnTime = 1f;

    void Update()
    {
        if (GetComponent<iTween>() == null)
        {
            transform.Rotate(0f, degreesPerSecond * Time.deltaTime, 0f);
        }
    }

    /// <summary>
    /// Turns the globe so the place at this angle on it faces the camera; the slow spin goes on
    /// afterwards only when asked.
    /// </summary>
    public void OnGotoTargetPosition(float angleOnGlobe, bool resumeSpin)
    {
        enabled = resumeSpin;
        iTween.RotateTo(gameObject, iTween.Hash(
            "y", angleOnGlobe + frontAngle,
            "islocal", true,
            "time", turnTime,
            "easetype", iTween.EaseType.easeInOutCubic));
    }
}
