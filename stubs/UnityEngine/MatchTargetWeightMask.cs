// Stand-in for UnityEngine.MatchTargetWeightMask: how much position and rotation a MatchTarget call aligns.
namespace UnityEngine
{
	public struct MatchTargetWeightMask
	{
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
		}
	}
}
