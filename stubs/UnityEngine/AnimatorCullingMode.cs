// Stand-in for UnityEngine.AnimatorCullingMode: what an Animator does while unseen.
namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1
	}
}
