// Stand-in for UnityEngine.AvatarIKGoal: the limb an IK call sets.
namespace UnityEngine
{
	public enum AvatarIKGoal
	{
		RightHand = 3
	}
}
