using System.Collections.Generic;
using UnityEngine;

namespace RegionVersioningSystem
{
  /**
   * Place a RegionDependentDestructor onto a GameObject to destroy or disable that GameObject and/or its components 
   * based on the given Target Platform.
   * When a GameObject is no longer being used, this component will automatically destroy the GameObject if there are no 
   * descendents and only two enabled components (Transform and RegionDependentDestructor). In this case, the GameObject 
   * will be destroyed and not just the RegionDependentDestructor.
   * 
   * Example object:
   *  - RegionSpecificParentA
   *    - DestroyOnPlatformB <-- Destroyed in PlatformX builds!
   *    - DestroyOnPlatformA
   *    
   * Example usage:
   *  RegionDependentDestructor A will only be enabled when on Region A; all other Regions will destroy this GameObject.
   *  RegionDependentDestructor B will only be enabled when on Region B; all other Regions will destroy this GameObject.
   *  RegionDependentDestructor A and B will be enabled when targeting Regions A and B; however it will be destroyed
   *  when building for any other Platform.
   * */
  public class RegionDependentDestructor : MonoBehaviour
  {
    /**
     * One Object is the RegionDependentDestructor itself. The second object is the specific Object's transform.
     * (Bare minimum full GameObject will have two components - a RegionDependentDestructor and its transform.)
     * */
    private const int MINIMUM_COMPONENTS_REQUIRED = 2;

    /// <summary>
    /// One entry per target: the target is kept and set to its initial enable state, or destroyed,
    /// depending on the region.
    /// </summary>
    [System.Serializable]
    public class ObjectRegionSettings 
    {
			[SerializeField]
			private Object _target = null;
			
			[SerializeField]
			[EnumFlags]
			private BuildRegionFlags _regionsToRemainOn;

			[SerializeField]
			private bool _initialEnableState = true;

			public ObjectRegionSettings()
			{

			}

			/**
			* Used to determine the region flags that a target object must be on to remain extant or active.
			* */
			public BuildRegionFlags RegionsToRemainOn
			{
				get { return _regionsToRemainOn; }
				set { _regionsToRemainOn = value; }
			}
			
			/**
			* The object that should be destroyed or set enabled/disabled depending on targeted region.
			* */
			public Object Target
			{
				get { return _target; }
			}
			
			/**
			* The default value of this GameObject or Component's enabled state. If it should not exist, this will be ignored in favor of destruction.
			* */
			public bool InitialEnableState
			{
				get { return _initialEnableState; }
			}
			
      /**
       * Given the build Region whether to destroy or modify the enabled state of a given object target.
       * */
      public DeleteResults SetInitialStateOfRegionDependentObject( BuildRegion region, string destructorGameObjectName )
      {
        // NotFound is returned for an empty target and is counted as neither preserved nor
        // destroyed.
        DeleteResults result = DeleteResults.NotFound;
				if( Target != null )
				{
					if( ShouldExistInRegion( region ) )
					{
            SetEnableStateOfObjectToInitial();
            result = DeleteResults.NotDeleted;
					}
					else
					{
						// Destroyed at once rather than at end of frame, so code running later in
						// the same frame does not see it.
						Object.DestroyImmediate( Target );
            result = DeleteResults.Deleted;
					}
				}

        return result;
      }
			
			/**
			* Applies the initial enable state to a GameObject or Behaviour target; other targets are left unchanged.
			* */
			private void SetEnableStateOfObjectToInitial()
			{
				GameObject gameObject = Target as GameObject;
				if( gameObject != null )
				{
					if( gameObject.activeSelf != InitialEnableState )
					{
						gameObject.SetActive( InitialEnableState );
					}
				}
				else
				{
					// Renderers and Colliders are not Behaviours, so they fall into the unchanged
					// case.
					Behaviour behaviour = Target as Behaviour;
					if( behaviour != null && behaviour.enabled != InitialEnableState )
					{
						behaviour.enabled = InitialEnableState;
					}
				}
			}
			
      /**
       * QOL function for converting a BuildRegion into an equivalent BuildRegionFlags enumeration value.
       * */
      public static BuildRegionFlags GetAsFlags( BuildRegion platform )
      {
        // A plain cast, so each BuildRegion value must equal its bit in BuildRegionFlags.
        BuildRegionFlags flags = (BuildRegionFlags)platform;
        return flags;
      }
      
			/**
			* Determines whether a given region can be found within a BuildRegionFlags value.
			* */
			private bool ShouldExistInRegion( BuildRegion region, BuildRegionFlags regionsToExistOn )
			{
        BuildRegionFlags filteredFlags = regionsToExistOn & GetAsFlags( region );
        // A region whose value is 0 never matches any flags, so its targets are always destroyed.
        bool exists = filteredFlags != 0;
				return exists;
			}
			
			/**
			* Determines whether a given region can be found within BuildRegionsToRemainOnFlags value.
			* */
			private bool ShouldExistInRegion( BuildRegion region )
			{
				return ShouldExistInRegion( region, _regionsToRemainOn );
			}
    }

    [SerializeField]
    private List<ObjectRegionSettings> _regionDependentObjects = null;

    public List<ObjectRegionSettings> RegionDependentObjects
    {
			get { return _regionDependentObjects; }
    }
		
		/**
		 * Run active or destroy self very early in the lifetime of the game object.
		 * This gives the game object a chance to initialize to inactive state prior to MonoBehaviour.OnEnabled() calls.
		 * */
    private void Awake()
    {
      int preservedObjects;
      int destroyedObjects;
      // Afterwards the component removes itself or its whole GameObject, so this runs once per
      // instance.
      SetInitialStateOfRegionDependentObjects(RegionVersionInstance.GetRegion(), out preservedObjects, out destroyedObjects);
      Debug.Log("[RegionDependentDestructor] Preserved " + preservedObjects + " objects. Destroyed " + destroyedObjects + " objects.");
      Debug.LogError("[RegionDependentDestructor] Destructing objects at runtime in build while USE_EMULATION_MODE is not defined. This means that the build process failed to evaulate this at build time.");
    }

    public void SetInitialStateOfRegionDependentObjects(BuildRegion buildRegion, out int objectsPreserved, out int objectsDestroyed)
    {
      objectsPreserved = 0;
      objectsDestroyed = 0;
      if (_regionDependentObjects != null)
      {
        for (int i = 0; i < _regionDependentObjects.Count; i++)
        {
          // Empty list slots are skipped and counted in neither total.
          if (_regionDependentObjects[i] != null)
          {
            DeleteResults result = _regionDependentObjects[i].SetInitialStateOfRegionDependentObject(buildRegion, name);
            switch (result)
            {
              case DeleteResults.Deleted:
                ++objectsDestroyed;
                break;
              case DeleteResults.NotDeleted:
                ++objectsPreserved;
                break;
            }
          }
        }
      }

      // Checked after the targets are handled, so destroying all other components here lets the
      // whole GameObject go.
      if (CanDestroyEntireGameObject())
      {
        GameObject.DestroyImmediate(gameObject);
      }
      else
      {
        Object.DestroyImmediate(this);
      }
    }

    /**
     * Determines whether RegionDependentDestructor is able to delete its gameobject, assuming its gameObject context.
     * This determines whether its target GameObject is able to be destroyed, and if so will delete self. Otherwise it will only delete self.
     * */
    private bool CanDestroyEntireGameObject()
    {
      // The two components are the Transform and this one; with no children, nothing else is lost
      // by destroying the object.
      return GameObjectUtil.GetDescendentGameObjectCount(gameObject) == 0 &&
        GameObjectUtil.GetComponentCount(gameObject) == MINIMUM_COMPONENTS_REQUIRED;
    }
  }
}
