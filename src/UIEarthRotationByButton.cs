/*
 * Turns the object about its own Y axis each frame at degreesPerSecond, in the direction set by
 * the two buttons' press handlers, which are hooked up only while the component is enabled.
 */
using UnityEngine;

/// <summary>
/// Turns the globe while its left or right button is held.
/// </summary>
public class UIEarthRotationByButton : MonoBehaviour
{
    [SerializeField]
    private GameObject leftButton = null;
    [SerializeField]
    private GameObject rightButton = null;
    [SerializeField]
    private float degreesPerSecond = 45f;

    /// <summary>
    /// +1 while left is pressed, -1 while right is pressed, 0 otherwise; the last press or release
    /// wins, so releasing either button stops the turn.
    /// </summary>
    private int direction;

    void OnEnable()
    {
        UIEventListener.Get(leftButton).onPress += HandleLeftPress;
        UIEventListener.Get(rightButton).onPress += HandleRightPress;
    }

    void OnDisable()
    {
        UIEventListener.Get(leftButton).onPress -= HandleLeftPress;
        UIEventListener.Get(rightButton).onPress -= HandleRightPress;
        // Cleared because the release handlers are gone while disabled, so a button held at
        // disable would otherwise keep turning the globe after re-enable.
        direction = 0;
    }

    void Update()
    {
        transform.Rotate(0f, direction * degreesPerSecond * Time.deltaTime, 0f);
    }

    private void HandleLeftPress(GameObject go, bool pressed)
    {
        direction = pressed ? 1 : 0;
    }

    private void HandleRightPress(GameObject go, bool pressed)
    {
        direction = pressed ? -1 : 0;
    }
}
