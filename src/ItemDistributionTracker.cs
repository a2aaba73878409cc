/*
 * Stores lists of int arrays keyed by string id. An unknown id reads as null, and a copy
 * constructor takes another tracker's entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ItemDistributionTracker
{
    Dictionary<string, IList<int[]>> distributions;

    public IList<int[]> this[string id]
    {
        get
        {
            // TryGetValue leaves distribution null when id is absent, so a missing id reads as
            // null instead of throwing.
            IList<int[]> distribution = null;
            distributions.TryGetValue(id, out distribution);
            return distribution;
        }

        set
        {
            distributions[id] = value;
        }
    }

    public ItemDistributionTracker()
    {
        distributions = new Dictionary<string, IList<int[]>>();
    }

    public ItemDistributionTracker(ItemDistributionTracker other)
    {
        if (other != null)
        {
            // Only the entries are copied; the lists and arrays stay shared with other.
            distributions = new Dictionary<string, IList<int[]>>(other.distributions);
        }
        else
        {
            distributions = new Dictionary<string, IList<int[]>>();
        }
    }

    public void Clear()
    {
        distributions.Clear();
    }
}
