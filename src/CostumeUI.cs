/*
 * Keeps a single menu instance built by CreateInstance, which first destroys any previous menu,
 * then instantiates the prefab from Resources, or an empty object when it is missing, and adds the
 * component if absent. The menu holds the changing room, the costume list it was given and an
 * index that the next and previous buttons cycle with wraparound. Each frame Update polls the
 * Rewired player and, on Confirm, passes the shown costume to the room.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The changing room's costume menu: shows one costume at a time and, on Confirm, has the room
/// change into it.
/// </summary>
public class CostumeUI : MonoBehaviour
{
	public const string PrefabPath = "Prefabs/UI/CostumeUI";

	private static CostumeUI instance;

	public static CostumeUI Instance { get { return instance; } }

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel descriptionLabel;

	private ChangingRoom room;
	private List<ICostume> costumes;
	private int shownIndex;

	public static CostumeUI CreateInstance(ChangingRoom room, List<ICostume> costumes)
	{
		DestroyInstance();
		GameObject prefab = Resources.Load(PrefabPath) as GameObject;
		GameObject menu = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("CostumeUI");
		instance = menu.GetComponent<CostumeUI>();
		if (instance == null)
		{
			instance = menu.AddComponent<CostumeUI>();
		}
		instance.room = room;
		instance.costumes = costumes;
		// The menu opens on the costume being worn.
		int worn = room.Wearer != null ? costumes.IndexOf(room.Wearer.CurrentCostume) : -1;
		// IndexOf gives -1 when there is no wearer or the worn costume is not in the list; Max
		// then starts on the first entry.
		instance.shownIndex = Mathf.Max(0, worn);
		instance.Refresh();
		return instance;
	}

	public static void DestroyInstance()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}

	public ICostume ShownCostume
	{
		get { return costumes.Count > 0 ? costumes[shownIndex] : null; }
	}

	public void ShowNext()
	{
		if (costumes.Count > 0)
		{
			shownIndex = (shownIndex + 1) % costumes.Count;
			Refresh();
		}
	}

	public void ShowPrevious()
	{
		if (costumes.Count > 0)
		{
			// Adding Count before subtracting keeps the result non-negative: with 3 costumes at
			// index 0, (0 + 3 - 1) % 3 = 2, the last one.
			shownIndex = (shownIndex + costumes.Count - 1) % costumes.Count;
			Refresh();
		}
	}

	public void ChooseShown()
	{
		if (ShownCostume != null)
		{
			room.BeginCostumeChange(ShownCostume);
		}
	}

	private void Refresh()
	{
		ICostume costume = ShownCostume;
		if (titleLabel != null)
		{
			titleLabel.text = costume != null ? costume.Title : string.Empty;
		}
		if (descriptionLabel != null)
		{
			descriptionLabel.text = costume != null ? costume.Description : string.Empty;
		}
	}

	private void Update()
	{
		if (RewiredWrapper.Hope == null)
		{
			return;
		}
		if (RewiredWrapper.Hope.GetButtonDown("Confirm"))
		{
			ChooseShown();
		}
		else if (RewiredWrapper.Hope.GetButtonDown("OptionNextTab"))
		{
			ShowNext();
		}
		else if (RewiredWrapper.Hope.GetButtonDown("OptionPrevTab"))
		{
			ShowPrevious();
		}
	}
}
