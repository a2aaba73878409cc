/*
 * Toggles a radio's visual effects. Turning it on shows the flashing light and makes Update spin
 * both reels; turning it off hides the light and stops the spin.
 */
using UnityEngine;

public class RadioDistraction : MonoBehaviour
{
    public GameObject flashingLight;
    public Transform leftReel;
    public Transform rightReel;

    private bool radioOn;
    private float rotationSpeed = 80f;

    void Start()
    {
        radioOn = false;
    }

    void Update()
    {
        if (radioOn)
        {
            // Each reel turns about its own right axis at 80 degrees per second, scaled by
            // deltaTime so the rate does not depend on frame rate.
            if (leftReel != null) { leftReel.RotateAround(leftReel.position, leftReel.right, rotationSpeed * Time.deltaTime); }
            if (rightReel != null) { rightReel.RotateAround(rightReel.position, rightReel.right, rotationSpeed * Time.deltaTime); }
        }
    }

    public void TurnOnRadioDistractionEffects()
    {
        radioOn = true;

        if (flashingLight != null)
        {
            flashingLight.SetActive(true);
        }
    }

    public void TurnOffRadioDistractionEffects()
    {
        radioOn = false;

        if (flashingLight != null)
        {
            flashingLight.SetActive(false);
        }
    }
}
