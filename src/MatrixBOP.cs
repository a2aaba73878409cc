using UnityEngine;

/// <summary>
/// The view-projection matrix of the main camera, handed to the shaders as _MatrixBOP after each
/// camera switch.
/// </summary>
public class MatrixBOP
{
	public Matrix4x4 Matrix { get; private set; }

	public MatrixBOP()
	{
		Matrix = Matrix4x4.identity;
	}

	public void TransferToShader()
	{
		Camera camera = BioCamManager.Instance != null ? BioCamManager.Instance.MainCamera : null;
		if (camera != null)
		{
			Matrix = camera.projectionMatrix * camera.worldToCameraMatrix;
		}
		Shader.SetGlobalMatrix("_MatrixBOP", Matrix);
	}
}
