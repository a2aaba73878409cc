// Stand-in for UnityEngine.AvatarTarget: the body part a MatchTarget call aligns.
namespace UnityEngine
{
	public enum AvatarTarget
	{
		Root = 0,
		Body = 1
	}
}
