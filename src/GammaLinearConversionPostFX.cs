/*
 * Camera post effect that blits each rendered frame through a material built from _shader. It uses
 * shader pass 0 or 1, as selected by _mode, to convert between gamma and linear space.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class GammaLinearConversionPostFX : MonoBehaviour
{
	[SerializeField]
	private Shader _shader;

	public enum Mode
	{
		GAMMA_2_LINEAR = 0,
		LINEAR_2_GAMMA = 1
	}

	[SerializeField]
	private Mode _mode;

	private Material _mat;

	private void Start()
	{
		_mat = new Material(_shader);
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Destroy(_mat);
		}
		else
		{
			DestroyImmediate(_mat);
		}

		_mat = null;
	}

	private void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		Graphics.Blit(src, dst, _mat, (int)_mode);
	}
}
