// Stand-in for Mesh Baker's mesh combiner: holds the combine settings the code sets; no mesh is built (render only).
using UnityEngine;

namespace DigitalOpus.MB.Core
{
	public enum MB_RenderType
	{
		meshRenderer
	}

	public enum MB2_OutputOptions
	{
		bakeMeshAssetsInPlace
	}

	public enum MB2_LightmapOptions
	{
		copy_UV2_unchanged
	}

	public class MB2_MeshCombiner
	{
		public Renderer targetRenderer { get; set; }
		public MB2_TextureBakeResults textureBakeResults { get; set; }
		public MB_RenderType renderType { get; set; }
		public MB2_OutputOptions outputOption { get; set; }
		public MB2_LightmapOptions lightmapOption { get; set; }
		public bool doNorm { get; set; }
		public bool doTan { get; set; }
		public bool doCol { get; set; }
		public bool doUV { get; set; }
		public bool doUV1 { get; set; }
	}
}
