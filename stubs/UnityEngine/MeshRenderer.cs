// Stand-in for UnityEngine.MeshRenderer: draws the MeshFilter's mesh (nothing is drawn here).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
