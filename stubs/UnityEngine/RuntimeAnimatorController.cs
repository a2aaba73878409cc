// Stand-in for UnityEngine.RuntimeAnimatorController: an Animator's state machine asset (none runs here).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
