using UnityEngine;

namespace RegionVersioningSystem
{
  public class RegionEmulationMode : ScriptableObject
  {
    /**
     * This variable only used in Editor Playmode. 
     * If the Region Emulation Mode settings are not loaded, the Target Platform defaults to platform-based lookup or the Target Platform value defined below.
     * */
    [SerializeField]
    private BuildRegion _region = BuildRegion.OTHER;

	/// <summary>
	/// Private so code cannot call new; instances come from assets or
	/// ScriptableObject.CreateInstance.
	/// </summary>
	RegionEmulationMode() { }

    /**
     * Used exclusively in Unity Editor Playmode to determine which targeted Region to emulate.
     * In non-playmode Unity Editor, this value is ignored.
     * In a release build this value is not available and is always OTHER.
     * */
    public BuildRegion Region
    {
      // Read only; the value comes from the asset's serialized field.
      get { return _region; }
    }
  }
}
