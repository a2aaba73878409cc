using System.Collections.Generic;
using UnityEngine;

//It is recommended you use this version of the class when you need quick access from static contexts 
//and you can only have one item based interactable alive at any particular moment.
public abstract class ItemBasedInteractableGeneric<T>: ItemBasedInteractable where T : ItemBasedInteractableGeneric<T>
{
    /// <summary>
    /// Each instance registers in a list shared by all instances of the same T. OnDestroy removes
    /// it again.
    /// </summary>
    protected virtual void Awake()
    {
        if (_allInteractables == null)
        {
            _allInteractables = new List<T>();
        }

        _allInteractables.Add((T)this);
    }

    protected virtual void OnDestroy()
    {
        if (_allInteractables != null)
        {
            _allInteractables.Remove((T)this);
        }
    }

    /// <summary>
    /// Returns the first registered instance whose triggers contain the player, or null if there is
    /// none.
    /// </summary>
    public static T GetAvailableInteractable()
    {
        T retInteractable;

        if (_allInteractables != null)
        {
            retInteractable = null;
            for (int i = 0; i < _allInteractables.Count; i++)
            {
                // Destroyed Unity objects compare equal to null and are skipped.
                if (_allInteractables[i] != null)
                {
                    if (_allInteractables[i].IsHopeInsideTriggers())
                    {
                        retInteractable = _allInteractables[i];
                        break;
                    }
                }
            }
        }
        else
        {
            retInteractable = null;
        }

        return retInteractable;
    }
	
	#region Vars
	
    /// <summary>
    /// Static fields in a generic type exist once per closed type, so every T has its own list.
    /// </summary>
    private static List<T> _allInteractables;
	
	#endregion
}
