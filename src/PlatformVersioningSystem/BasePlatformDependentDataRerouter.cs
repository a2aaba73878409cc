/*
 * Base for components that set up platform-dependent objects for a given platform. Each one needs
 * a DataRerouterAwaker on the same object.
 */
using UnityEngine;

namespace PlatformVersioningSystem
{
    [RequireComponent(typeof(DataRerouterAwaker))]
    public abstract class BasePlatformDependentDataRerouter : MonoBehaviour
    {
        public void SetInitialStateOfPlatformDependentObjects(BuildPlatform buildPlatform)
        {
            // Overload for callers that don't need the rerouted and ignored counts.
            int objectsRerouted, objectsIgnored;
            SetInitialStateOfPlatformDependentObjects(buildPlatform, out objectsRerouted, out objectsIgnored);
        }

        public abstract void SetInitialStateOfPlatformDependentObjects(BuildPlatform buildPlatform, out int objectsRerouted, out int objectsIgnored);
    }
}
