// Stand-in for UnityEngine.NavMeshPathStatus: whether a calculated path reaches its target.
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}
}
