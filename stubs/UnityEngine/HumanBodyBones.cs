// Stand-in for UnityEngine.HumanBodyBones: the bones of a humanoid rig.
namespace UnityEngine
{
	public enum HumanBodyBones
	{
		Hips = 0,
		LeftLowerLeg = 3,
		RightLowerLeg = 4,
		Chest = 8,
		Head = 10,
		RightHand = 18
	}
}
