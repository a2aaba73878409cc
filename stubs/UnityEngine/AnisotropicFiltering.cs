// Stand-in for UnityEngine.AnisotropicFiltering: the anisotropic texture filtering mode.
namespace UnityEngine
{
	public enum AnisotropicFiltering
	{
		Disable,
		Enable,
		ForceEnable
	}
}
