/*
 * On Awake, sets the initial platform-dependent state for the current build platform through a
 * rerouter on the same GameObject.
 */
namespace PlatformVersioningSystem
{
	public class DataRerouterAwaker : UnityEngine.MonoBehaviour
	{

		private void Awake()
		{
			BasePlatformDependentDataRerouter rerouter = GetComponent<BasePlatformDependentDataRerouter>();
			// Without a rerouter on this GameObject nothing changes and only an error is logged.
			if (rerouter != null)
			{
				rerouter.SetInitialStateOfPlatformDependentObjects(BuildPlatformUtil.GetPlatform());
				UnityEngine.Debug.LogError("[DataRerouterAwaker] Rerouting data at runtime in build while USE_EMULATION_MODE is not defined. This means that the build process failed to evaulate this at build time.");
			}
			else
			{
				UnityEngine.Debug.LogError("[DataRerouterAwaker] No rerouter on this object.  Cannot take action.");
			}
		}

	}

}
