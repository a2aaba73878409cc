/*
 * Sets up the SurveillanceFX component on the same object for the current user control state and
 * the active BioCam. Awake records the component's starting values as defaults, and OnEnable
 * applies settings for the current state. After that, control-state changes and camera switches
 * apply them again. In Map state the serialized map values are used and the effect is turned off.
 * Other states choose settings by whether a BioCam is active and treat no camera as the phone
 * view. While an override request is held, vibrance updates are only stored so they can be
 * restored later.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SurveillanceFX))]
public class SurveillanceFXController : MonoBehaviour
{
    /// <summary>
    /// These fields are applied only in Map state, by SetParametersForMap.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private float whiteLinesRatio_Map = 0.7f;
    [SerializeField]
    [Header("Map Overrides")]
    [Range(0f, 2f)]
    private float scanLinesRatio_Map;
    [SerializeField]
    [Range(0f, 2f)]
    private float whiteLinesStrength_Map = 0.1f;
    [SerializeField]
    [Range(0f, 2f)]
    private float scanLinesStrength_Map;
    [SerializeField]
    [Range(0f, 1f)]
    private float scanLinesSpeed_Map = 0.02f;
    [SerializeField]
    [Range(-5f, 5f)]
    private float scanLinesDistortion_Map;
    [SerializeField]
    [Range(-5f, 5f)]
    private float vibrance_Map = 1f;
    [SerializeField]
    private Texture2D colorBalance_Map;
    [SerializeField]
    private Texture2D vignetteAndBorder_Map;
    /// <summary>
    /// The phone textures are used for color balance and vignette whenever no BioCam is active.
    /// </summary>
    [SerializeField]
    private Texture2D colorBalance_CameraPhone;
    [SerializeField]
    private Texture2D vignetteAndBorder_CameraPhone;
    [SerializeField]
    [Header("Phone Overrides")]
    [Range(-5f, 5f)]
    private float vibrance_Phone = 1.3f;
    /// <summary>
    /// This color balance is used in Network state whatever camera is active.
    /// </summary>
    [SerializeField]
    [Header("OMNI Overrides")]
    private Texture2D colorBalance_OMNI;
    /// <summary>
    /// These are cached from the component in Awake. The inspector's starting values are written
    /// back whenever a non-map state is applied.
    /// </summary>
    private float scanLinesRatio_NonMap;
    private float whiteLinesRatio_NonMap;
    private float scanLinesSpeed_NonMap;
    private float scanLinesDistortion_NonMap;
    private float scanLinesStrength_BioCam;
    private float whiteLinesStrength_BioCam;
    private float panOffsetStrength_BioCam;
    private Texture2D vignetteAndBorder_BioCam;
    private float vibrance_Default;
    private Texture2D colorBalance_Default;
    /// <summary>
    /// While this counter has requests, camera and state updates do not write Vibrance, and
    /// SetOverrideVibrance does. Releasing the last request restores vibrance_NonOverride.
    /// </summary>
    private RequestCounter useOverrideVibrance = new RequestCounter();
    /// <summary>
    /// Holds the latest vibrance chosen by camera or state. It is kept even while an override is
    /// active so it can be restored.
    /// </summary>
    private float vibrance_NonOverride;
    private SurveillanceFX surveillanceFX;
    public RequestCounter UseOverrideVibrance
    {
        get
        {
            return this.useOverrideVibrance;
        }
    }
    private void Awake()
    {
        // RequireComponent on the class makes sure the component exists, so the reads below take
        // its inspector values as defaults.
        this.surveillanceFX = base.GetComponent<SurveillanceFX>();
        this.scanLinesStrength_BioCam = this.surveillanceFX.ScanLinesStrength;
        this.whiteLinesStrength_BioCam = this.surveillanceFX.WhiteLinesStrength;
        this.panOffsetStrength_BioCam = this.surveillanceFX.PanOffsetStrength;
        this.vignetteAndBorder_BioCam = this.surveillanceFX.VignetteAndBorder;
        this.colorBalance_Default = this.surveillanceFX.ColorBalance;
        this.vibrance_Default = this.surveillanceFX.Vibrance;
        this.vibrance_NonOverride = this.surveillanceFX.Vibrance;
        this.scanLinesRatio_NonMap = this.surveillanceFX.ScanLinesRatio;
        this.whiteLinesRatio_NonMap = this.surveillanceFX.WhiteLinesRatio;
        this.scanLinesSpeed_NonMap = this.surveillanceFX.ScanLinesSpeed;
        this.scanLinesDistortion_NonMap = this.surveillanceFX.ScanLinesDistortion;
        // The handler is added here and removed in OnDestroy, so it stays subscribed while the
        // component is disabled.
        this.useOverrideVibrance.OnReleaseLastRequest += this.HandleReleaseLastOverrideRequest;
    }
    private void Start()
    {
        // On low post-effect or texture quality, both this controller and the effect are
        // destroyed. Destroying this enabled component also runs OnDisable, which removes the
        // handlers added in OnEnable.
        if (Quality.PostEffects.EValue <= Quality.EPostEffects.Medium || Quality.TextureSize.EValue <= Quality.ETextureSize.Low)
        {
            UnityEngine.Object.Destroy(this);
            UnityEngine.Object.Destroy(this.surveillanceFX);
        }
    }
    private void OnDestroy()
    {
        this.useOverrideVibrance.OnReleaseLastRequest -= this.HandleReleaseLastOverrideRequest;
    }
    private void OnEnable()
    {
        // The current state is applied at once, because the events subscribed below fire only on
        // later changes.
        NetworkMode.UserControlState userControlState = NetworkMode.GetUserControlState();
        // BioCamManager.Instance can be null. Then no camera is passed and the phone settings are
        // used.
        BioCam activeBioCam = (!(BioCamManager.Instance != null)) ? null : BioCamManager.Instance.ActiveBioCam;
        this.UpdateSurveillanceFXForCurrentGameState(userControlState, activeBioCam);
        NetworkMode.OnChangeControlState += this.HandleNetworkModeOnChangeControlState;
        BioCamManager.OnCameraSwitch += this.HandleBioCamManagerOnCameraSwitch;
    }
    private void OnDisable()
    {
        NetworkMode.OnChangeControlState -= this.HandleNetworkModeOnChangeControlState;
        BioCamManager.OnCameraSwitch -= this.HandleBioCamManagerOnCameraSwitch;
    }
    private void HandleNetworkModeOnChangeControlState(NetworkMode.UserControlState state)
    {
        BioCam activeBioCam = (!(BioCamManager.Instance != null)) ? null : BioCamManager.Instance.ActiveBioCam;
        this.UpdateSurveillanceFXForCurrentGameState(state, activeBioCam);
    }
    /// <summary>
    /// Uses the camera passed by the event instead of reading the manager again.
    /// </summary>
    private void HandleBioCamManagerOnCameraSwitch(BioCam previous, BioCam active)
    {
        NetworkMode.UserControlState userControlState = NetworkMode.GetUserControlState();
        this.UpdateSurveillanceFXForCurrentGameState(userControlState, active);
    }
    private void UpdateSurveillanceFXForCurrentGameState(NetworkMode.UserControlState networkState, BioCam active)
    {
        // States that are not listed leave the effect unchanged.
        switch (networkState)
        {
            case NetworkMode.UserControlState.Gameplay:
            case NetworkMode.UserControlState.Menu:
            case NetworkMode.UserControlState.ItemSelection:
            case NetworkMode.UserControlState.PhoneView:
                this.surveillanceFX.enabled = true;
                this.surveillanceFX.ColorBalance = this.GetColorBalanceFromBioCam(active);
                this.SetParametersForNonMapStates(active);
                break;
            case NetworkMode.UserControlState.Network:
                this.surveillanceFX.enabled = true;
                this.surveillanceFX.ColorBalance = this.colorBalance_OMNI;
                this.SetParametersForNonMapStates(active);
                break;
            case NetworkMode.UserControlState.Map:
                // The effect is disabled in Map, but the map values are still written to the
                // component.
                this.surveillanceFX.enabled = false;
                this.SetParametersForMap();
                break;
        }
    }
    /// <summary>
    /// Runs when the last override request is released. It puts back the vibrance most recently
    /// chosen by camera or state.
    /// </summary>
    private void HandleReleaseLastOverrideRequest()
    {
        this.surveillanceFX.Vibrance = this.vibrance_NonOverride;
    }
    private void SetVibranceFromCamera(float newVibrance)
    {
        // A negative camera vibrance means "use the default captured in Awake". For example, -1
        // becomes vibrance_Default, while 0 stays 0.
        newVibrance = ((newVibrance >= 0f) ? newVibrance : this.vibrance_Default);
        this.SetVibranceRespectingOverride(newVibrance);
    }
    private void SetVibranceRespectingOverride(float newVibrance)
    {
        // The value is stored before the override check, so it is the one restored when the
        // override ends.
        this.vibrance_NonOverride = newVibrance;
        if (!this.UseOverrideVibrance.HasRequests())
        {
            this.surveillanceFX.Vibrance = newVibrance;
        }
    }
    /// <summary>
    /// Camera or phone settings are applied first, then the shared line settings. These replace any
    /// map values left over from Map state.
    /// </summary>
    private void SetParametersForNonMapStates(BioCam currentBioCam)
    {
        if (currentBioCam != null)
        {
            this.SetParametersForCamera(currentBioCam);
        }
        else
        {
            this.SetParametersForPhone();
        }
        this.surveillanceFX.ScanLinesRatio = this.scanLinesRatio_NonMap;
        this.surveillanceFX.WhiteLinesRatio = this.whiteLinesRatio_NonMap;
        this.surveillanceFX.ScanLinesSpeed = this.scanLinesSpeed_NonMap;
        this.surveillanceFX.ScanLinesDistortion = this.scanLinesDistortion_NonMap;
    }
    private void SetParametersForCamera(BioCam active)
    {
        // Vignette, line strengths and pan offset come from the Awake cache and are the same for
        // every BioCam. Only vibrance and color balance change per camera.
        this.SetVibranceFromCamera(active.ActiveColorVibrance);
        this.surveillanceFX.VignetteAndBorder = this.vignetteAndBorder_BioCam;
        this.surveillanceFX.ScanLinesStrength = this.scanLinesStrength_BioCam;
        this.surveillanceFX.WhiteLinesStrength = this.whiteLinesStrength_BioCam;
        this.surveillanceFX.PanOffsetStrength = this.panOffsetStrength_BioCam;
    }
    private void SetParametersForPhone()
    {
        // The phone view sets scan line, white line and pan offset strengths to zero and uses its
        // own vibrance and vignette.
        this.SetVibranceRespectingOverride(this.vibrance_Phone);
        this.surveillanceFX.VignetteAndBorder = this.vignetteAndBorder_CameraPhone;
        this.surveillanceFX.ScanLinesStrength = PHONE_SCAN_LINES_STRENGTH;
        this.surveillanceFX.WhiteLinesStrength = PHONE_WHITE_LINES_STRENGTH;
        this.surveillanceFX.PanOffsetStrength = PHONE_PAN_OFFSET_STRENGTH;
    }
    private void SetParametersForMap()
    {
        this.surveillanceFX.ColorBalance = this.colorBalance_Map;
        this.surveillanceFX.ScanLinesRatio = this.scanLinesRatio_Map;
        this.surveillanceFX.ScanLinesStrength = this.scanLinesStrength_Map;
        this.surveillanceFX.WhiteLinesRatio = this.whiteLinesRatio_Map;
        this.surveillanceFX.WhiteLinesStrength = this.whiteLinesStrength_Map;
        this.surveillanceFX.ScanLinesSpeed = this.scanLinesSpeed_Map;
        this.surveillanceFX.ScanLinesDistortion = this.scanLinesDistortion_Map;
        // Map vibrance also goes through the override check, so a held override value stays on
        // screen.
        this.SetVibranceRespectingOverride(this.vibrance_Map);
        this.surveillanceFX.ColorBalance = this.colorBalance_Map;
        this.surveillanceFX.VignetteAndBorder = this.vignetteAndBorder_Map;
    }
    private const float DEFAULT_VALUE_THRESHOLD = 0f;
    private const float PHONE_SCAN_LINES_STRENGTH = 0f;
    private const float PHONE_WHITE_LINES_STRENGTH = 0f;
    private const float PHONE_PAN_OFFSET_STRENGTH = 0f;
    /// <summary>
    /// An active camera with a null ColorCorrectionRamp gets colorBalance_Default, the texture the
    /// component had at Awake. No camera at all gets the phone texture.
    /// </summary>
    private Texture2D GetColorBalanceFromBioCam(BioCam active)
    {
        Texture2D result;
        if (active != null)
        {
            result = ((!(active.ColorCorrectionRamp != null)) ? this.colorBalance_Default : active.ColorCorrectionRamp);
        }
        else
        {
            result = this.colorBalance_CameraPhone;
        }
        return result;
    }
    /// <summary>
    /// Has an effect only while UseOverrideVibrance holds at least one request; otherwise the call
    /// does nothing. The value is not stored for restoring later.
    /// </summary>
    public void SetOverrideVibrance(float newVibrance)
    {
        if (this.useOverrideVibrance.HasRequests())
        {
            this.surveillanceFX.Vibrance = newVibrance;
        }
    }
}
