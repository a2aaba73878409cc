namespace PlatformVersioningSystem
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Exposes the inspector-configured per-platform entries for item-list data sets through the
    /// generic rerouter base type.
    /// </summary>
    public class BaseItemsListRerouterObject : PlatformDependentObjectDataRerouter<BaseItemsListRerouterData>
    {
        [SerializeField]
        private List<RerouterDataObjectSettings> _platformDependentObjects;

        /// <summary>Provides the platform dependent settings of type 'BaseItemsListDataSet' as generic object settings</summary>
        public override List<ObjectSettings<BaseItemsListRerouterData>> GetPlatformDependentObjects()
        {
            // A List<RerouterDataObjectSettings> cannot be returned as List<ObjectSettings<...>>
            // because generic lists are invariant, so the entries are copied one by one. Callers
            // get a new list, and adding to or removing from it leaves the serialized field
            // unchanged.
            List<ObjectSettings<BaseItemsListRerouterData>> retVal = new List<ObjectSettings<BaseItemsListRerouterData>>();

            for (int i = 0; i < _platformDependentObjects.Count; i++)
            {
                retVal.Add(_platformDependentObjects[i]);
            }

            return retVal;
        }

        /// <summary>Shows type of ObjectSettings to use for inspector display and what platform to target</summary>
        [System.Serializable]
        public class RerouterDataObjectSettings : ObjectSettings<BaseItemsListRerouterData>
        {
            [SerializeField]
            private BaseItemsListDataSet _targetDataRerouterSettings;

            /// <summary>
            /// Hands out the concrete BaseItemsListDataSet field through its base type, so the base
            /// class can read it without knowing the concrete type.
            /// </summary>
            public override BaseRerouterDataSet<BaseItemsListRerouterData> TargetDataRerouterSettings
            {
                get { return _targetDataRerouterSettings; }
            }
        }
    }
}
