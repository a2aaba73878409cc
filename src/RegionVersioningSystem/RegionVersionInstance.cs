using UnityEngine;

namespace RegionVersioningSystem
{
  public static class RegionVersionInstance
  {
    private const string RVS_DIRECTORY_NAME = "RegionVersioningSystemData";
    public const string DATA_PATH_REL_PROJECT = "Assets/" + RVS_DIRECTORY_NAME + "/";
    /// <summary>
    /// Resources.Load paths are relative to a Resources folder, so this one omits the
    /// Assets/Resources prefix.
    /// </summary>
    public const string RESOURCE_DATA_PATH_REL_RESOURCES = RVS_DIRECTORY_NAME + "/";
    public const string RESOURCE_DATA_PATH_REL_PROJECT = "Assets/Resources/" + RVS_DIRECTORY_NAME + "/";
    private const string EMULATION_MODE_NAME = "EmulationMode";
    private static RegionEmulationMode _regionEmulationMode = null;
    
    /**
     * Loads the current Region Emulation Mode settings.
     * These settings are not present in a release build and default to Target Region OTHER.
     * This asset is only intended to be used in the editor.
     * 
     * @return The current Region Emulation Mode settings if loaded, otherwise null.
     * */
    public static RegionEmulationMode GetRegionEmulationMode()
    {
      if( _regionEmulationMode == null )
      {
        // A null result is not cached, so each call retries the load while the asset is absent.
        _regionEmulationMode = Resources.Load<RegionEmulationMode>( RESOURCE_DATA_PATH_REL_RESOURCES + EMULATION_MODE_NAME );
      }
      return _regionEmulationMode;
    }
    
    /**
     * Returns the active BuildRegion.
     * If a region is not yet determined then BuildRegion.OTHER will be returned.
     * */
    public static BuildRegion GetRegion()
    {
	    BuildRegion region = GetBuildRegion();
	    return region;
    }

    /**
     * Returns the BuildRegion of this build.
     * If a region is not yet determined then BuildRegion.OTHER will be returned.
     * */
    public static BuildRegion GetBuildRegion()
    {
	    // Always OTHER here, so GetRegion returns OTHER regardless of the emulation settings.
	    BuildRegion region = BuildRegion.OTHER;
	    return region;
    }
  }
}
