/*
 * Asset holding the per-platform BaseItemsList rerouter entries. It hands them out as a list of
 * the generic base pair type, so generic rerouting code can read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlatformVersioningSystem
{
    public class BaseItemsListDataSet : BaseRerouterDataSet<BaseItemsListRerouterData>
    {
        private const string REROUTER_TYPE_NAME = "BaseItemsList";

        /// <summary>
        /// The empty subclass gives the serialized list a non-generic element type.
        /// </summary>
        [Serializable]
        public class BaseItemsListDataPair : BaseRerouterDataPair<BaseItemsListRerouterData>
        {

        }

        [SerializeField]
        private List<BaseItemsListDataPair> _rerouterData;

        public override List<BaseRerouterDataPair<BaseItemsListRerouterData>> GetPlatformRerouterData()
        {
            List<BaseRerouterDataPair<BaseItemsListRerouterData>> platformRerouterData = new List<BaseRerouterDataPair<BaseItemsListRerouterData>>();
            // A new list is built on each call, so changing it leaves the stored list alone,
            // though the pair objects themselves are shared.
            for (int i = 0; i < _rerouterData.Count; ++i)
            {
                platformRerouterData.Add(_rerouterData[i] as BaseRerouterDataPair<BaseItemsListRerouterData>);
            }
            return platformRerouterData;
        }
    }
}
