/*
 * Holds one MB2_MeshCombiner, built in the constructor and set to bake mesh renderers in place,
 * keeping UV2 unchanged and including normals, tangents and UVs but no vertex colors.
 */
using UnityEngine;
using DigitalOpus.MB.Core;

public class MeshBaker : MonoBehaviour
{
	MB2_MeshCombiner meshCombiner;

	public MeshBaker ()
    {
		meshCombiner = new MB2_MeshCombiner ();
		meshCombiner.targetRenderer = null;
		meshCombiner.textureBakeResults = null;
		meshCombiner.renderType = MB_RenderType.meshRenderer;
		meshCombiner.outputOption = MB2_OutputOptions.bakeMeshAssetsInPlace;
		meshCombiner.lightmapOption = MB2_LightmapOptions.copy_UV2_unchanged;
		meshCombiner.doNorm = true;
		meshCombiner.doTan = true;
		meshCombiner.doCol = false;
		meshCombiner.doUV = true;
		meshCombiner.doUV1 = true;
	}

	/// <summary>
	/// Returns that same instance each time.
	/// </summary>
	public MB2_MeshCombiner MeshCombiner {
		get {
			return meshCombiner;
		}
	}
}
