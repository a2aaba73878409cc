using UnityEngine;

/// <summary>
/// A scene component with one instance: Instance is the live one in the scene, or null. The
/// instance is forgotten when it is destroyed; subclasses clean up in OnDestroyCustom.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(T)) as T;
			}
			return instance;
		}
	}

	private void OnDestroy()
	{
		OnDestroyCustom();
		if (instance == this)
		{
			instance = null;
		}
	}

	protected virtual void OnDestroyCustom()
	{
	}
}
