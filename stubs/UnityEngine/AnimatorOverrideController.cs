// Stand-in for UnityEngine.AnimatorOverrideController: a controller asset that swaps another's clips (none runs here).
namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
	}
}
