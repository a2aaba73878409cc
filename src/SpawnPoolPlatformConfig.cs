/*
 * On Awake, sets the sibling SpawnPool's global limit to the mobile value (5 by default) or the
 * desktop value (8); without a SpawnPool it does nothing.
 */
using UnityEngine;
using PlatformVersioningSystem;

public class SpawnPoolPlatformConfig : MonoBehaviour
{
    [SerializeField]
    private int mobileLimit = 5;

    [SerializeField]
    private int desktopLimit = 8;

    void Awake () 
    {       
	    SpawnPool spawnPool = GetComponent<SpawnPool>();
        if (spawnPool != null)
        {
        	spawnPool.globalLimit = BuildPlatformUtil.IsMobilePlatform() ? mobileLimit : desktopLimit;
        }
    }
}
