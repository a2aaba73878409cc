/*
 * Defines an entry that pairs a platform mask with rerouter data of one type, and an asset base
 * class that lists such entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlatformVersioningSystem
{
    #region Rerouter Data Pair
    [Serializable]
    public class BaseRerouterDataPair<T> where T: BaseRerouterData
    {
        [SerializeField]
        private string _name;

        /// <summary>
        /// Bit mask of the platforms this entry applies to; several can be set at once.
        /// </summary>
        [EnumFlags]
        [SerializeField]
        private BuildPlatformFlags _buildPlatforms;
        public BuildPlatformFlags BuildPlatforms
        {
            get { return _buildPlatforms; }
        }

        [SerializeField]
        private T _baseRerouterContextData;
        public T RerouterContextData
        {
            get { return _baseRerouterContextData; }
        }
    }
    #endregion

    public abstract class BaseRerouterDataSet<T> : ScriptableObject where T: BaseRerouterData
    {
        private const string REROUTER_DATA_DIRECTORY_NAME = "DataRerouterDatabase";
        
        // Resource Paths
        public const string DATA_PATH_REL_PROJECT  = PlatformVersioningSystemUtil.DATA_PATH_REL_PROJECT + REROUTER_DATA_DIRECTORY_NAME + "/";

        /// <summary>
        /// Entries are read in list order. In ObjectSettings, the first matching entry that a
        /// receiver accepts ends the search.
        /// </summary>
        public abstract List<BaseRerouterDataPair<T>> GetPlatformRerouterData();
    }
}
