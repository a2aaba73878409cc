/*
 * Creates the cinematic skip UI at most once. If UICinematicSkipRoot.Instance is already set, it
 * is returned as it is; otherwise the given prefab, or the WorldProperties default, is cloned and
 * parented under the UI.
 */
using UnityEngine;

public static class UICinematicSkipButtonInstantiator
{
	public static UICinematicSkipRoot Instantiate()
	{
		return Instantiate(null);
	}
	
	public static UICinematicSkipRoot Instantiate(GameObject prefab)
	{
		if(UICinematicSkipRoot.Instance == null)
		{
			if (prefab == null)
			{
				prefab = WorldProperties.Instance.UICinematicSkip;
			}
			GameObject go = Object.Instantiate(prefab) as GameObject;
			if(UINetworkBar.Instance != null)
			{
				UINetworkBar.Instance.ParentToUI(go.transform);
			}
		}
		// Returns whatever UICinematicSkipRoot.Instance holds after the cloning.
		return UICinematicSkipRoot.Instance;
	}
}
