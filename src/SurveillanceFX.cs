using UnityEngine;

/// <summary>
/// The security-camera look of the main camera: scan lines, white lines, pan jitter, a vignette
/// with border, a colour-balance ramp and vibrance. The renderer draws it from these settings, which
/// SurveillanceFXController changes with the view.
/// </summary>
[RequireComponent(typeof(Camera))]
public class SurveillanceFX : MonoBehaviour
{
    [SerializeField] private float scanLinesStrength = 1f;
    [SerializeField] private float scanLinesRatio = 0.5f;
    [SerializeField] private float scanLinesSpeed = 0.02f;
    [SerializeField] private float scanLinesDistortion;
    [SerializeField] private float whiteLinesStrength = 0.1f;
    [SerializeField] private float whiteLinesRatio = 0.7f;
    [SerializeField] private float panOffsetStrength;
    [SerializeField] private float vibrance = 1f;
    [SerializeField] private Texture2D vignetteAndBorder;
    [SerializeField] private Texture2D colorBalance;

    public float ScanLinesStrength { get { return scanLinesStrength; } set { scanLinesStrength = value; } }
    public float ScanLinesRatio { get { return scanLinesRatio; } set { scanLinesRatio = value; } }
    public float ScanLinesSpeed { get { return scanLinesSpeed; } set { scanLinesSpeed = value; } }
    public float ScanLinesDistortion { get { return scanLinesDistortion; } set { scanLinesDistortion = value; } }
    public float WhiteLinesStrength { get { return whiteLinesStrength; } set { whiteLinesStrength = value; } }
    public float WhiteLinesRatio { get { return whiteLinesRatio; } set { whiteLinesRatio = value; } }
    public float PanOffsetStrength { get { return panOffsetStrength; } set { panOffsetStrength = value; } }
    public float Vibrance { get { return vibrance; } set { vibrance = value; } }
    public Texture2D VignetteAndBorder { get { return vignetteAndBorder; } set { vignetteAndBorder = value; } }
    public Texture2D ColorBalance { get { return colorBalance; } set { colorBalance = value; } }
}
