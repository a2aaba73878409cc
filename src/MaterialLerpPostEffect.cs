/*
 * Camera image effect that renders through a private copy of _fromMat blended toward _toMat by
 * LerpValue. When either material is missing, it copies the frame unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MaterialLerpPostEffect
    : MonoBehaviour
{
    [SerializeField]
    private Material _fromMat = null;
    [SerializeField]
    private Material _toMat = null;

    [Range(0f, 1f)]
    [SerializeField]
    private float _lerpValue = 0f;

    private Material _lerpedMat = null;

    public Material FromMat
    {
        get { return _fromMat; }
        set { _fromMat = value; }
    }

    public Material ToMat
    {
        get { return _toMat; }
        set { _toMat = value; }
    }

    public float LerpValue
    {
        get { return _lerpValue; }
        set { _lerpValue = Mathf.Clamp01(value); }
    }

    private void OnDestroy()
    {
        if (_lerpedMat != null)
        {
            // The blended material is created at runtime in OnRenderImage, so it is destroyed
            // along with the component.
            Destroy(_lerpedMat);
        }

        _lerpedMat = null;
    }

    private void OnRenderImage(
        RenderTexture src,
        RenderTexture dst)
    {
        if (_fromMat != null
            && _toMat != null)
        {
            if (_lerpedMat == null)
            {
                _lerpedMat = new Material(_fromMat);
            }

            // Lerp only blends colours and floats, so other properties such as textures come from
            // whichever end is nearer. At exactly 0.5 the target wins.
            if (_lerpValue >= 0.5f)
            {
                _lerpedMat.CopyPropertiesFromMaterial(_toMat);
            }
            else
            {
                _lerpedMat.CopyPropertiesFromMaterial(_fromMat);
            }

            _lerpedMat.Lerp(_fromMat, _toMat, _lerpValue);

            Graphics.Blit(src, dst, _lerpedMat);
        }
        else
        {
            Graphics.Blit(src, dst);
        }
    }
}
