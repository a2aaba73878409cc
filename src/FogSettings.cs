using UnityEngine;

/// <summary>
/// The fog a camera view is seen with, handed to the shaders when the view becomes active.
/// </summary>
public class FogSettings : MonoBehaviour
{
	[SerializeField]
	private bool fogEnabled = true;
	[SerializeField]
	private Color fogColor = Color.gray;
	[SerializeField]
	private float startDistance = 0f;
	[SerializeField]
	private float endDistance = 300f;
	[SerializeField]
	private float density = 0.01f;

	public void ApplyToMainCamera()
	{
		Shader.SetGlobalFloat("_FogEnabled", fogEnabled ? 1f : 0f);
		Shader.SetGlobalVector("_FogColor", fogColor);
		Shader.SetGlobalVector("_FogParams", new Vector4(startDistance, endDistance, density, 0f));
	}
}
