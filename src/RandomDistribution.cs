/*
 * Picks random subsets of items using Unity's random number generator. TransferToRandomSet does
 * the picking by moving randomly chosen items from one list into another. GetRandomSet and
 * SelectItems call it only on copies, so the lists they receive are left unchanged. SelectItems
 * shares a total among several sets of int arrays that have quotas: it fills each quota when the
 * total allows and otherwise splits the total evenly.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IDistributionSet {
  System.Collections.Generic.IList<int[]> Items { get; }
  int Quota { get; }
}

public class DistributionSet : IDistributionSet {
  public DistributionSet() : this(new List<int[]>(), 0) {}

  public DistributionSet(IDistributionSet set) : this(set.Items, set.Quota) {}

  /// <summary>
  /// Copies the given list, so later removals from Items leave the caller's list intact; the int
  /// arrays themselves are shared.
  /// </summary>
  public DistributionSet(System.Collections.Generic.IList<int[]> items, int quota) {
    Items = new List<int[]>(items);
    Quota = quota;
  }

  public System.Collections.Generic.IList<int[]> Items { get; set; }
  public int Quota { get; set; }
}

/// A class with methods to construct random distribution. If the original set has less number of items required, all items
/// are reallocated.  In all other scenerios items are selected from the original set.
public class RandomDistribution {
  /// Selects random items from the provided original set.
	public static System.Collections.Generic.IList<T> GetRandomSet<T>(System.Collections.Generic.IList<T> originalSet, int requiredCount) {
    // Works on a copy because TransferToRandomSet removes what it picks from its source.
    System.Collections.Generic.IList<T> distributionList = new System.Collections.Generic.List<T>(originalSet);
    System.Collections.Generic.IList<T> selectedSet = new System.Collections.Generic.List<T>(requiredCount);

    TransferToRandomSet(distributionList, selectedSet, requiredCount);

    return selectedSet;
	}

  /// <summary>
  /// Appends up to requiredCount items to destinationSet, removes them from sourceSet and returns
  /// how many were added. With 3 source items and requiredCount 5, all 3 move and 3 is returned.
  /// </summary>
  public static int TransferToRandomSet<T>(IList<T> sourceSet, IList<T> destinationSet, int requiredCount) {
    if (sourceSet == null || destinationSet == null) {
      throw new System.ArgumentNullException("Souce and destination sets must be non-null.");
    }
    if (destinationSet.IsReadOnly) {
      throw new System.ArgumentException("Destination set must be writeable.");
    }

    int beginningCount = destinationSet.Count;

    // A random choice is made only when there are more items than needed; otherwise the whole
    // source moves in its current order.
    if (sourceSet.Count > requiredCount) {
      for (int i = requiredCount; i > 0 && sourceSet.Count > 0; --i) {
        var index = Random.Range(0, sourceSet.Count);
        destinationSet.Add(sourceSet[index]);
        sourceSet.RemoveAt(index);
      }
    } else {
      foreach (var item in sourceSet) {
        destinationSet.Add(item);
      }
      sourceSet.Clear();
    }

    return destinationSet.Count - beginningCount;
  }

  // Returns indices of items in sourceSets to be added to a new set.
	public static IList<int[]> SelectItems(IList<IDistributionSet> sourceSets, int totalToAllocate) {
    var indicesToBeReturned = new List<int[]>();
    int totalQuota = 0;

    for (int i = 0; i < sourceSets.Count; ++i) {
      totalQuota += sourceSets[i].Quota;
    }

    // When the total covers every quota, each set first gives its quota and the rest is drawn from
    // the pooled leftovers of all sets. The result can still be short if the leftovers run out.
    if (totalToAllocate >= totalQuota) {
      var allIndices = new List<int[]>();
      // Select each set's quota to the destination set, then fill up from the remaining items.
      for (int i = 0; i < sourceSets.Count; ++i) {
        // Copy the original indices to avoid messing with the source set.
        IList<int[]> copyOfOriginal = new List<int[]>(sourceSets[i].Items);
        totalToAllocate -= TransferToRandomSet(
          copyOfOriginal,
          indicesToBeReturned,
          sourceSets[i].Quota
        );
        allIndices.AddRange(copyOfOriginal);
      }
      TransferToRandomSet(allIndices, indicesToBeReturned, totalToAllocate);
    } else {
      // Ignore empty sets and make a copy.
      var priorityRanges = new List<DistributionSet>(sourceSets.Count);
      for(int i = 0; i < sourceSets.Count; ++i) {
        if (GetPracticalQuota(sourceSets[i]) > 0) {
          priorityRanges.Add(new DistributionSet(sourceSets[i]));
        }
      }

      // Each round gives every set the same count: the smallest practical quota, capped at an even
      // share of the total. With quotas 5, 2 and 4 and a total of 9, each set gives 2 (total 3)
      // and the middle set drops out. Then each gives 1 (total 1), and the loop stops because 1 is
      // less than 2 sets.
      while (priorityRanges.Count > 0 && totalToAllocate > 0 && totalToAllocate >= priorityRanges.Count) {
        // Minimum among the sets.
        int minimumValue = int.MaxValue;
        for (int i = 0; i < priorityRanges.Count; ++i) {
          if (GetPracticalQuota(priorityRanges[i]) < minimumValue) {
            minimumValue = GetPracticalQuota(priorityRanges[i]);
          }
        }

        minimumValue = Mathf.Min(minimumValue, totalToAllocate / priorityRanges.Count);
        for (int i = priorityRanges.Count - 1; i >= 0; --i) {
          int transferired = TransferToRandomSet(
            priorityRanges[i].Items,
            indicesToBeReturned,
            minimumValue
          );

          totalToAllocate -= transferired;
          priorityRanges[i].Quota -= transferired;
          
          if (GetPracticalQuota(priorityRanges[i]) < 1) {
            priorityRanges.RemoveAt(i);
          }
        }
      }

      // Fewer items are left than sets, so single items go to randomly chosen sets, each set at
      // most once.
      if (priorityRanges.Count > 1) {
        while (priorityRanges.Count > 0 && totalToAllocate > 0) {
          var index = Random.Range(0, priorityRanges.Count);
          totalToAllocate -= TransferToRandomSet(
            priorityRanges[index].Items,
            indicesToBeReturned,
            1
          );
          priorityRanges.RemoveAt(index);
        }
      } else if (priorityRanges.Count == 1) {
        // A lone remaining set supplies everything still owed, limited by its item count rather
        // than its quota.
        totalToAllocate -= TransferToRandomSet(
          priorityRanges[0].Items,
          indicesToBeReturned,
          totalToAllocate
        );
      }
    }

    return indicesToBeReturned;
  }

  public static int GetPracticalQuota(IDistributionSet set) {
    // A quota above the item count cannot be met, so quota 5 with 3 items gives 3.
    return Mathf.Min(set.Quota, set.Items.Count);
  }
}
