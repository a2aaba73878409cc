/*
 * Fades a see-through effect in and out on the materials of a set of renderers. Two request
 * counters decide whether the effect is wanted: it is on while the enable counter has requests and
 * the disable counter has none. With fading on, Update moves a timer toward the fade time or back
 * toward zero and writes a smoothed amount to each material. With fading off, the shader keyword
 * is switched directly. The instance on the player layer is exposed statically.
 */
using System.Collections.Generic;
using UnityEngine;

public class XRayToggle : MonoBehaviour, ICostumeSwapListener
{
    private const string SEETHRU_ON_KEYWORD = "SEETHRU_ON";

    private const string XRAY_VARIABLE = "_Xray";

    /// <summary>
    /// Seconds needed to reach the full effect. Awake picks the shorter gamepad value when gamepad
    /// mode is on.
    /// </summary>
    private const float FADE_TIME = 4f;

    private const float FADE_TIME_GAMEPAD = 1.5f;

    /// <summary>
    /// These scale the fade-out rate. With the fast value, a full 4-second fade drains in 0.8
    /// seconds; with the slow value it takes about 6.7 seconds.
    /// </summary>
    private const float FAST_DECAY_MODIFIER = 5f;

    private const float SLOW_DECAY_MODIFIER = 0.6f;

    private float selectedFadeTime;

    private RequestCounter disableCounter;

    private RequestCounter enableCounter;

    private static XRayToggle _playerXRay;

    [SerializeField]
    private Renderer[] _renderers;

    private Material[] _materials;

    private float _fadeTime;

    private bool _xrayEnabled;

    private bool _shadersEnabled;

    private float _decayModifier = FAST_DECAY_MODIFIER;

    /// <summary>
    /// Negative infinity marks that no amount has been written yet.
    /// </summary>
    private float _lastSetAmt = float.NegativeInfinity;

    private static bool _enableFade = true;

    public static XRayToggle PlayerXRay
    {
        get
        {
            return XRayToggle._playerXRay;
        }
    }

    public static bool EnableFade
    {
        get
        {
            return XRayToggle._enableFade;
        }
        set
        {
            XRayToggle._enableFade = value;
        }
    }

    public RequestCounter DisableCounter
    {
        get
        {
            return this.disableCounter;
        }
    }

    public RequestCounter EnableCounter
    {
        get
        {
            return this.enableCounter;
        }
    }

    private void Awake()
    {
        this.disableCounter = new RequestCounter();
        this.enableCounter = new RequestCounter();
        // All four events call Refresh, so the on/off decision is recomputed only when a counter
        // gains its first request or loses its last.
        this.disableCounter.OnReceiveFirstRequest += this.Refresh;
        this.disableCounter.OnReleaseLastRequest += this.Refresh;
        this.enableCounter.OnReceiveFirstRequest += this.Refresh;
        this.enableCounter.OnReleaseLastRequest += this.Refresh;
        if (RepubliqueCollision.IsGameObjectOnLayer(base.gameObject, RepubliqueCollision.PlayerLayer))
        {
            XRayToggle._playerXRay = this;
        }
        this.CacheMaterials();
        // Read once here, so a later change of gamepad mode does not change this instance's fade
        // time.
        this.selectedFadeTime = ((!InGameOptions.Instance.GamepadMode) ? FADE_TIME : FADE_TIME_GAMEPAD);
    }

    private void Refresh()
    {
        // Disable requests win: a single disable request keeps the effect off no matter how many
        // enable requests exist.
        if (this.enableCounter.HasRequests() && !this.disableCounter.HasRequests())
        {
            this.TurnOn();
        }
        else
        {
            this.TurnOff();
        }
    }

    public void OnCostumeSwapped()
    {
        // Saved before CacheMaterials, because InitialDisable resets _lastSetAmt to 0. The old
        // amount is then written onto the new materials.
        float lastAmt = this._lastSetAmt;
        this.CacheMaterials();
        this.Refresh();
        this.ForceRefreshXRayAmount(lastAmt);
    }

    private void CacheMaterials()
    {
        if (this._renderers != null)
        {
            List<Material> uniqueMaterialsFromRenderers = RendererUtil.GetUniqueMaterialsFromRenderers(this._renderers);
            this.SetMaterials(uniqueMaterialsFromRenderers.ToArray());
        }
    }

    private void Start()
    {
        // With fading off, materials start at the full amount, and the keyword alone shows or
        // hides the effect.
        this.SetXRayAmount((!XRayToggle.EnableFade) ? 1f : 0f);
    }

    public void SetMaterials(Material[] mats)
    {
        // Runs before and after the swap, so the old materials lose their keyword and amount and
        // the new ones start the same way. InitialDisable sets both flags true first so that
        // TurnOff and DisableEffect actually run.
        this.InitialDisable();
        this._materials = mats;
        this.InitialDisable();
    }

    private void InitialDisable()
    {
        if (this._materials != null)
        {
            this._xrayEnabled = true;
            this._shadersEnabled = true;
            this.TurnOff();
            this.DisableEffect();
        }
    }

    private void Update()
    {
        if (XRayToggle.EnableFade)
        {
            if (this._xrayEnabled)
            {
                this._fadeTime += TimeManager.CappedRealtimeDeltaTime;
            }
            else
            {
                this._fadeTime -= TimeManager.CappedRealtimeDeltaTime * this._decayModifier;
            }
            // Example with the 4-second fade: after 1 second of being on, t is 0.25.
            this._fadeTime = Mathf.Clamp(this._fadeTime, 0f, this.selectedFadeTime);
            float t = this._fadeTime * (1f / this.selectedFadeTime);
            // The keyword turns on as soon as any fade remains and turns off only when the timer
            // reaches zero.
            if (t > 0f)
            {
                this.EnableEffect();
            }
            else
            {
                this.DisableEffect();
            }
            // The amount passes through SmoothStep here and again in ForceRefreshXRayAmount. For t
            // = 0.25 this gives about 0.156 here and about 0.066 on the material.
            this.SetXRayAmount(Mathf.SmoothStep(0f, 1f, t));
        }
    }

    private void OnDisable()
    {
        // Disabling the component drops the effect at once, with no fade.
        this._xrayEnabled = false;
        this._fadeTime = 0f;
        this.DisableEffect();
    }

    private void OnDestroy()
    {
        if (XRayToggle._playerXRay == this)
        {
            XRayToggle._playerXRay = null;
        }
    }

    private void TurnOn()
    {
        // Requests that arrive while the component is disabled do not switch the effect on.
        if (base.enabled)
        {
            this._xrayEnabled = true;
            if (!XRayToggle.EnableFade)
            {
                this.EnableEffect();
            }
        }
    }

    private void TurnOff()
    {
        this._xrayEnabled = false;
        if (!XRayToggle.EnableFade)
        {
            this.DisableEffect();
        }
    }

    public void EnableFastDecay(bool fastDecay)
    {
        this._decayModifier = ((!fastDecay) ? SLOW_DECAY_MODIFIER : FAST_DECAY_MODIFIER);
    }

    private void EnableEffect()
    {
        // _shadersEnabled stops the keyword from being set again on every frame of a fade.
        if (!this._shadersEnabled)
        {
            for (int i = 0; i < this._materials.Length; i++)
            {
                this._materials[i].EnableKeyword(SEETHRU_ON_KEYWORD);
            }
            this._shadersEnabled = true;
        }
    }

    private void DisableEffect()
    {
        if (this._shadersEnabled)
        {
            for (int i = 0; i < this._materials.Length; i++)
            {
                // The amount is zeroed along with the keyword, and _lastSetAmt is set to match, so
                // the next SetXRayAmount compares against 0.
                this._materials[i].SetFloat(XRAY_VARIABLE, 0f);
                this._materials[i].DisableKeyword(SEETHRU_ON_KEYWORD);
            }
            this._lastSetAmt = 0f;
            this._shadersEnabled = false;
        }
    }

    private void SetXRayAmount(float value)
    {
        // Skips the material writes when the new amount is within 1e-6 of the last amount written.
        if (!MathAux.Approx(this._lastSetAmt, value, 1E-06f))
        {
            this.ForceRefreshXRayAmount(value);
        }
    }

    private void ForceRefreshXRayAmount(float value)
    {
        for (int i = 0; i < this._materials.Length; i++)
        {
            this._materials[i].SetFloat(XRAY_VARIABLE, Mathf.SmoothStep(0f, 1f, value));
        }
        this._lastSetAmt = value;
    }
}
