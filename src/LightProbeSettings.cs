/*
 * Pushes the serialized scale, offset and saturation values to global shader properties each frame
 * from a single active instance. The first instance to receive Awake becomes Instance. In play
 * mode later instances destroy themselves; in the editor they stay but only log a warning and
 * never update the globals.
 */
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class LightProbeSettings : MonoBehaviour
{
    static LightProbeSettings _instance;

    public static LightProbeSettings Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    float _offset;

    [FormerlySerializedAs("_intensity")]
    [SerializeField]
    float _scale = 1f;

    [SerializeField, Range(0f, 2f)]
    float _saturation = 1f;

    int _scaleID;
    int _offsetID;
    int _saturationID;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;

            // Property IDs are looked up only by the instance that claims the singleton, which is
            // the only one whose Update uses them.
            _scaleID = Shader.PropertyToID("_GlobalSHScale");
            _offsetID = Shader.PropertyToID("_GlobalSHOffset");
            _saturationID = Shader.PropertyToID("_GlobalSHSaturation");
        }
        else if (Application.isPlaying)
        {
            Destroy(this);
        }
        else
        {
            Debug.LogWarning("[LightProbeSettings] You have more than one LightProbeSettings in your scene simultaneously.  Only the first one to receive its Awake will affect the game.", gameObject);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Update()
    {
        if (_instance == this)
        {
            Shader.SetGlobalFloat(_scaleID, _scale);
            Shader.SetGlobalFloat(_offsetID, _offset);
            Shader.SetGlobalFloat(_saturationID, _saturation);
        }
    }
}
