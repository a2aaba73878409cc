/*
 * Pushes platform-specific data into the components of target objects, then removes the rerouting
 * components. For each entry, the data set's matching records are offered to the target's
 * IDataRerouterReceiver components until one accepts. The rerouter counts the accepted and
 * unaccepted entries. It then destroys its whole GameObject if nothing else is on it; otherwise it
 * destroys only itself and its awaker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlatformVersioningSystem
{
    #region Object Platform Settings
    [Serializable]
    public abstract class ObjectSettings<T> where T: BaseRerouterData
    {
        [SerializeField]
        private GameObject _target;
        public GameObject Target
        {
            get { return _target; }
        }

        /// <summary>
        /// Supplied by the concrete subclass. A null value is logged as an error, and the entry
        /// counts as ignored.
        /// </summary>
        public abstract BaseRerouterDataSet<T> TargetDataRerouterSettings
        {
            get;
        }
        

        public bool SetInitialStateOfPlatformDependentObject(BuildPlatform platform)
        {
            // True only when some receiver accepted data. Every failure path leaves it false.
            bool rerouted = false;

            if (Target != null)
            {
                if (TargetDataRerouterSettings != null)
                {
                    bool matchingPlatformFound = false;
                    List<BaseRerouterDataPair<T>> platformRerouterData = TargetDataRerouterSettings.GetPlatformRerouterData();
                    // The !rerouted test ends the scan once data is accepted. When no receiver
                    // takes a matching record, the next matching record is tried.
                    for (int i = 0; !rerouted && i < platformRerouterData.Count; ++i)
                    {
                        if (BuildPlatformUtil.ShouldExistOnPlatform(platformRerouterData[i].BuildPlatforms, platform))
                        {
                            matchingPlatformFound = true;

                            bool rerouterReceiverFound = false;
                            // Every component on the target is checked, since any of them may
                            // implement the receiver interface for T.
                            Component[] targetComponents = Target.GetComponents(typeof(Component));
                            // Receivers are tried in component order. The first one that returns
                            // true wins, and later receivers never see that data.
                            for (int j = 0; !rerouted && j < targetComponents.Length; ++j)
                            {
                                IDataRerouterReceiver<T> rerouterReceiver = (targetComponents[j] as IDataRerouterReceiver<T>);
                                if (rerouterReceiver != null)
                                {
                                    rerouterReceiverFound = true;

                                    bool rerouteSuccessful = rerouterReceiver.ReceiveRerouterData(platformRerouterData[i].RerouterContextData);
                                    if (rerouteSuccessful)
                                    {
                                        rerouted = true;
                                    }
                                    else
                                    {
                                        // A refusal is logged, and the loop moves on to the next
                                        // receiver.
                                        Debug.LogError(string.Format(
                                            "Target '{0}' has a Component Rerouter Receiver '{1}' but was unable to successfully reroute the context data given.",
                                            Target.name,
                                            targetComponents[j].ToString()));
                                    }
                                }
                            }

                            // This is logged once for each matching record, so a target without a
                            // receiver can report several times.
                            if (!rerouterReceiverFound)
                            {
                                Debug.LogError(string.Format(
                                    "Target '{0}' couldn't find a Component Rerouter Receiver to take its Platform Object Rerouter Data.",
                                    Target.name));
                            }
                        }
                    }

                    // Having no match is only an informational message, but the entry still counts
                    // as ignored.
                    if (!matchingPlatformFound)
                    {
                        Debug.Log(string.Format(
                            "Target '{0}' has no matching Platform Data Rerouter Settings for '{1}'.",
                            Target.name,
                            platform.ToString()));
                    }
                }
                else
                {
                    Debug.LogError(string.Format(
                        "Target '{0}' has no Platform Data Rerouter Settings to reroute.",
                        Target.name));
                }
            }
            else
            {
                Debug.LogError("[ObjectPlatformSettings] Target is null, unable to take action.");
            }
            
            return rerouted;
        }
    }
    #endregion

    public abstract class PlatformDependentObjectDataRerouter<T> : BasePlatformDependentDataRerouter where T: BaseRerouterData
    {
        #region Constants
        private const int MINIMUM_COMPONENTS_ATTACHED = 3; // NOTE: Transform, DataRerouterAwaker & PlatformDependentObjectDataRerouter
        #endregion

        public override void SetInitialStateOfPlatformDependentObjects(BuildPlatform buildPlatform, out int objectsRerouted, out int objectsIgnored)
        {
            objectsRerouted = 0;
            objectsIgnored = 0;

            // A null list gives zero counts and goes straight to the cleanup below.
            List<ObjectSettings<T>> platformDependentObjects = GetPlatformDependentObjects();
            if (platformDependentObjects != null)
            {
                for (int i = 0; i < platformDependentObjects.Count; ++i)
                {
                    if (platformDependentObjects[i] != null)
                    {
                        bool rerouteSuccessful = (platformDependentObjects[i].SetInitialStateOfPlatformDependentObject(buildPlatform));
                        if (rerouteSuccessful)
                        {
                            objectsRerouted++;
                        }
                        else
                        {
                            // Ignored covers every entry that didn't reroute, whatever the cause:
                            // a null target, a missing data set, no match or a refusal.
                            objectsIgnored++;
                        }
                    }
                }
            }

            if (CanDestroyEntireGameObject())
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                // The awaker is fetched before this component is destroyed and removed after it,
                // because RequireComponent stops the awaker from being removed while this
                // component exists.
                DataRerouterAwaker awaker = GetComponent<DataRerouterAwaker>();
                DestroyImmediate(this);

                if (awaker != null)
                {
                    DestroyImmediate(awaker);
                }
            }
        }


        public abstract List<ObjectSettings<T>> GetPlatformDependentObjects();

        #region Helper methods

        bool CanDestroyEntireGameObject()
        {
            // Example: with a Transform, the awaker and this rerouter, and no children, the counts
            // are 3 and 0, so the whole object is destroyed. One more component keeps the object.
            return (GameObjectUtil.GetDescendentGameObjectCount(gameObject) == 0
                 && GameObjectUtil.GetComponentCount(gameObject) == MINIMUM_COMPONENTS_ATTACHED);
        }

        #endregion
    }
}
