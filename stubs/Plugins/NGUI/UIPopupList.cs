// Stand-in for NGUI's UIPopupList: a drop-down list of strings with one selected item; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	bool mOpen;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			EventDelegate.Execute(onChange);
		}
	}

	public int selectedIndex
	{
		get { return mSelectedItem != null ? items.IndexOf(mSelectedItem) : -1; }
	}

	public bool isOpen
	{
		get { return mOpen; }
	}

	// Selects the item at this index, opening the list if asked; false when there is no such item.
	public bool SelectItem(int index, bool open)
	{
		if (index < 0 || index >= items.Count)
			return false;
		if (open)
			mOpen = true;
		value = items[index];
		return true;
	}

	public void Close()
	{
		mOpen = false;
	}
}
