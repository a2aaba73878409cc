/*
 * Gives each subclass T one shared component instance: CreateInstance stores whatever Instantiate
 * resolves, and OnDestroy clears that slot when the same object is destroyed. Instantiate reuses
 * an existing scene object of type T, logging an error. Otherwise it builds a new GameObject that
 * persists across scene loads, named and initialized by the subclass.
 */
using System;
using UnityEngine;

public abstract class GlobalSingletonWrapper<T> : MonoBehaviour where T : GlobalSingletonWrapper<T>
{
	private static T _instance;
	public static T Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public static T CreateInstance()
	{
		_instance = Instantiate();
		return _instance;
	}

	static T Instantiate()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(T)) as T;
			if (_instance == null)
			{
				GameObject gameObject = new GameObject();
				DontDestroyOnLoad(gameObject);
				T returnVal = gameObject.AddComponent<T>();
				
				gameObject.name = returnVal.GetInstantiatedObjectName();
				// Init runs only on newly created components; a component found in the scene is
				// returned without it.
				returnVal.Init();
				return returnVal;
			}
			else 
			{
				Debug.LogError("[GlobalSingletonWrapper] Attempting to instantiate duplicate " + _instance.GetType() + ", but there is already one!");
				return _instance;
			}
		}
		else 
		{
			Debug.LogError("[GlobalSingletonWrapper] Attempting to instantiate duplicate " + _instance.GetType() + ", but there is already one!");
			return _instance;
		}
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
		else
			Debug.LogError("[GlobalSingletonWrapper] OnDestroy - Potential Memory leak, static instance variable references "
			               + _instance.name + " which is ANOTHER GlobalSingletonWrapper instance!", this);
	}


	protected abstract string GetInstantiatedObjectName();

	protected abstract void Init();
}
