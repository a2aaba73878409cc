// Stand-in for NGUI's EventDelegate: a callback kept in a listener list (a tween's onFinished, a slider's onChange).
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	// Removed from its list after it runs once.
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public bool Execute()
	{
		if (mCallback == null)
			return false;
		mCallback();
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		EventDelegate[] copy = list.ToArray();
		for (int i = 0; i < copy.Length; ++i)
		{
			if (copy[i] == null)
				continue;
			copy[i].Execute();
			if (copy[i].oneShot)
				list.Remove(copy[i]);
		}
	}

	// Adds the callback unless the list already holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].mCallback == callback)
				return list[i];
		}
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}
}
