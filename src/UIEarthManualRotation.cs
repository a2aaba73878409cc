using UnityEngine;

/// <summary>
/// Turns the globe by the swipes given to it: the movement added is spent over the next frames,
/// so the globe eases to a stop.
/// </summary>
public class UIEarthManualRotation : MonoBehaviour
{
    [SerializeField]
    private float degreesPerUnit = 0.01f;
    [SerializeField]
    private float damping = 5f;

    public float DeltaMovement;

    void Update()
    {
        float spent = DeltaMovement * Mathf.Clamp01(damping * Time.deltaTime);
        transform.Rotate(0f, spent * degreesPerUnit, 0f);
        DeltaMovement -= spent;
    }
}
