// Stand-in for UnityEngine.BlendWeights: how many bones may affect a skinned vertex.
namespace UnityEngine
{
	public enum BlendWeights
	{
		OneBone = 1,
		TwoBones = 2,
		FourBones = 4
	}
}
