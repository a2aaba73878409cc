using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ordered list of distinct GameObjects. Changed is a dirty flag that callers must reset
/// themselves; only Clear resets it here.
/// </summary>
public class WorkScheduler
{
	private bool changed = false;

	/// <summary>
	/// True if work done has changed (addition or removal flags the state as dirty.)
	/// </summary>
	public bool Changed
	{
		get { return changed; }
		set { changed = value; }
	}

	private List<GameObject> workObjects = new List<GameObject>();

	/// <summary>
	/// Adds a work item to the scheduler.
	/// </summary>
	/// <param name="workObject">The object to complete work in.</param>
	public void AddWork(GameObject workObject)
    {
        this.AddWork(workObject, false);
    }

	/// <summary>
	/// Adds a work item to the scheduler.
	/// </summary>
	/// <param name="workObject">The object to complete work in.</param>
	/// <param name="insert">Whether to insert the work item at the beginning of the list, or leave it at the end.</param>
	public void AddWork(GameObject workObject, bool insert)
	{
		// A duplicate is ignored entirely: it is not moved to the front and the flag is not set,
		// even when insert is true.
		if (!workObjects.Contains(workObject))
		{  
			if (insert)
			{
				workObjects.Insert(0, workObject);
				// Only front insertion marks the scheduler changed; appending to the end does not.
				changed = true;
			}
			else
			{
				workObjects.Add(workObject);
			}
		}
	}

	/// <summary>
	/// Removes a work item (GameObject which we wish to perform a work action on) from the scheduler.
	/// </summary>
	/// <param name="workObject">The object to remove.</param>
	/// <param name="canMarkAsChanged">True if scheduler's Changed property should be set if the workObject being removed exists in the list of work items.</param>
	public void RemoveWork(GameObject workObject, bool canMarkAsChanged = false)
	{
		// if we can mark as changed, set changed to be true if removal changes the data. (ethier removing or not removing the item wont alter data)
		// otherwise, just remove the workObject
		this.changed |= this.workObjects.Remove(workObject) && canMarkAsChanged;
	}

	/// <summary>
	/// Returns the first item on the work list.
	/// </summary>
	/// <returns>Null or work object reference.</returns>
	public GameObject GetNextWork()
	{
		// Peeks without removing, so the caller must call RemoveWork once the item is done.
		return workObjects.Count > 0 ? workObjects[0] : null;
	}

	/// <summary>
	/// Clears all WorkObjects and resets the changed flag to false.
	/// </summary>
	public void Clear()
	{
		workObjects.Clear();
		this.changed = false;
	}
}
