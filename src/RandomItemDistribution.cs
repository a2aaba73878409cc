using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Distributes an arbitrary number of items across a set of metadata sets.
/// </summary>
public class RandomItemDistribution : MonoBehaviour
{
    [Serializable]
    public class SerializableDistributionSet : IDistributionSet
    {
        [SerializeField] string name;
        public string Name
        {
            get { return name; }
        }

        [SerializeField] SerializableGUID[] guids;
        IList<int[]> items;
        public IList<int[]> Items
        {
            get
            {
                // Built once on first read and cached; stays null while guids is null, and later
                // changes to guids are not picked up.
                if (items == null && guids != null)
                {
                    items = new int[guids.Length][];
                    for (int i = 0; i < guids.Length; i++)
                    {
                        items[i] = guids[i].GuidAsIntArray;
                    }
                }
                return items;
            }
        }

        [SerializeField] int quota;
        public int Quota
        {
            get { return quota; }
        }
    }

    [SerializeField] string identifier;
    [SerializeField] SerializableDistributionSet[] sets;

    [Header("Total amount of items to allocate.")]
    [SerializeField] int allocateCount;

    private IList<int[]> items = null;

    /// <summary>
    /// Retrieve whether the provided item is a member of the selected set
    /// </summary>
    /// <param name="item">An item</param>
    /// <returns>True if member of set, otherwise false</returns>
    public bool GetIsSelected(int[] item)
    {
        // The selection is chosen once and then reused: later calls, and anything reading this
        // identifier from the tracker, see the same items.
        IList<int[]> set = GetSelectedItems(identifier);
        if (set == null)
        {
            // Made only when nothing is stored for this identifier yet.
            set = RandomDistribution.SelectItems(sets, allocateCount);
            SaveSelectedItems(set);
        }
        return set != null && SerializableGUID.Exists(set, item);
    }

    /// <summary>
    /// Acquire the item set associated with the provided identifier.
    /// </summary>
    /// <param name="identifier">Data marker</param>
    /// <returns>Item set</returns>
    private IList<int[]> GetSelectedItems(string identifier)
    {
        // With no ProgressionMgr the field keeps the last saved set, so the selection then lasts
        // only as long as this component.
        if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
        {
            items = GlobalSingletonWrapper<ProgressionMgr>.Instance.ItemDistributionTracker[identifier];
        }
        return items;
    }

    /// <summary>
    /// Persist the item set under the assigned identifier
    /// </summary>
    /// <param name="set">Item set</param>
    private void SaveSelectedItems(IList<int[]> set)
    {
        items = set;
        if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
        {
            GlobalSingletonWrapper<ProgressionMgr>.Instance.ItemDistributionTracker[identifier] = items;
        }
    }
}
