using UnityEngine;

/// <summary>
/// The hacker level label of the network menu; it shakes when a hack needs a higher level.
/// </summary>
public class UIHackerLevelLabel : MonoBehaviour
{
    [SerializeField]
    private float shakeAmount = 0.02f;
    [SerializeField]
    private float shakeDuration = 0.5f;

    public void Shake()
    {
        iTween.ShakePosition(gameObject, iTween.Hash("x", shakeAmount, "y", 0.0f, "z", 0.0f, "time", shakeDuration, "ignoretimescale", true));
    }
}
