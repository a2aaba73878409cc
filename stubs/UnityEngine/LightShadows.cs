// Stand-in for UnityEngine.LightShadows: the kind of shadows a light casts.
namespace UnityEngine
{
	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}
}
