using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads the updates of many objects over several frames: each frame it updates the next share
/// of its registered objects, so each is updated once every framesPerCycle frames.
/// </summary>
public class UpdateDistributer : MonoBehaviour
{
	[SerializeField]
	private int framesPerCycle = 4;

	private readonly List<IDistributedUpdateable> updateables = new List<IDistributedUpdateable>();
	private int next;
	private Ref<UpdateDistributer> holder;

	/// <summary>
	/// Makes a distributer on its own object and stores it in the shared holder.
	/// </summary>
	public static void Create(Ref<UpdateDistributer> holder, string name)
	{
		GameObject go = new GameObject(name + "UpdateDistributer");
		UpdateDistributer distributer = go.AddComponent<UpdateDistributer>();
		distributer.holder = holder;
		holder.Value = distributer;
	}

	/// <summary>
	/// With updateNow the object is also updated at once instead of waiting for its turn.
	/// </summary>
	public void Register(IDistributedUpdateable updateable, bool updateNow)
	{
		if (!updateables.Contains(updateable))
		{
			updateables.Add(updateable);
		}
		if (updateNow)
		{
			updateable.DistributedUpdate();
		}
	}

	public void Unregister(IDistributedUpdateable updateable)
	{
		int index = updateables.IndexOf(updateable);
		if (index >= 0)
		{
			updateables.RemoveAt(index);
			if (index < next)
			{
				next--;
			}
		}
	}

	private void Update()
	{
		int count = Mathf.CeilToInt(updateables.Count / (float)Mathf.Max(1, framesPerCycle));
		for (int i = 0; i < count && updateables.Count > 0; i++)
		{
			if (next >= updateables.Count)
			{
				next = 0;
			}
			updateables[next++].DistributedUpdate();
		}
	}

	private void OnDestroy()
	{
		if (holder != null && holder.Value == this)
		{
			holder.Value = null;
		}
	}
}
