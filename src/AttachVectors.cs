using UnityEngine;
using Vectrosity;

public class AttachVectors : MonoBehaviour
{
	public Material lineMaterial;
	public TextAsset vectorCube;
	public Mesh mesh;
	public float lineWeight = 2f;
	public bool hide;

	void Start()
	{
		// hide turns off the mesh renderer and its shadows so only the wireframe shows.
		if(GetComponent<Renderer>() != null && hide)
        {
			Renderer rend = GetComponent<Renderer>();
			rend.enabled = false; 
			rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
		// Without vectorCube the line starts from two zero points. MakeWireframe rebuilds the
		// points from the mesh when one is set.
		var points = vectorCube != null
			? VectorLine.BytesToVector3Array(vectorCube.bytes)
			: new Vector3[2];
		
		var line = new VectorLine("vect", points, Color.white, lineMaterial, lineWeight);

		if(mesh != null)
		{
			line.MakeWireframe(mesh);
		}

		// Place this new line on the "VisibleNet" layer to 
		// avoid the line from showing in other cameras. 
		// Ensure the camera only renders objects on this layer next..
		line.layer = LayerMask.NameToLayer("VisibleNet");

		// Tell Vectrosity to use this camera.
		VectorLine.SetCamera3D(BioCamManager.Instance.MainCamera);

		// Draw3DAuto redraws every frame using this transform, so the line follows the object.
		line.Draw3DAuto(transform);
	}
}
