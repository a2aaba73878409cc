using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An NGUI button that calls every callback registered on it, in order, when it is clicked. A
/// callback registered twice with the same argument is called once.
/// </summary>
public class GenericUIClickButtonCallback : MonoBehaviour
{
    private class Entry
    {
        public Delegate callback;
        public object argument;
        public Action invoke;
    }

    private readonly List<Entry> callbacks = new List<Entry>();

    public void RegisterCallback(Action callback)
    {
        Add(callback, null, callback);
    }

    public void RegisterCallback<T>(Action<T> callback, T argument)
    {
        Add(callback, argument, () => callback(argument));
    }

    private void Add(Delegate callback, object argument, Action invoke)
    {
        if (callback == null)
        {
            return;
        }

        foreach (Entry entry in callbacks)
        {
            if (entry.callback.Equals(callback) && Equals(entry.argument, argument))
            {
                return;
            }
        }
        callbacks.Add(new Entry { callback = callback, argument = argument, invoke = invoke });
    }

    private void OnClick()
    {
        foreach (Entry entry in callbacks.ToArray())
        {
            entry.invoke();
        }
    }
}
