// Stand-in for UnityEngine.Avatar: a rig description an Animator is given (an asset; nothing is read from it).
namespace UnityEngine
{
	public class Avatar : Object
	{
	}
}
