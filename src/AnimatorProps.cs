using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The props an animated character holds during some states: each is loaded from Resources by
/// name the first time it is shown, parented to the character and then shown and hidden.
/// </summary>
public class AnimatorProps : MonoBehaviour
{
	private readonly Dictionary<string, GameObject> _props = new Dictionary<string, GameObject>();

	public void ActivateProp(string propName)
	{
		GameObject prop;
		if (!_props.TryGetValue(propName, out prop) || prop == null)
		{
			GameObject prefab = Resources.Load<GameObject>(propName);
			if (prefab == null)
			{
				Debug.LogWarning("[AnimatorProps] No prop in Resources named " + propName, this);
				return;
			}
			prop = Instantiate(prefab) as GameObject;
			prop.transform.SetParent(transform, false);
			_props[propName] = prop;
		}
		prop.SetActive(true);
	}

	public void DeactivateProp(string propName)
	{
		GameObject prop;
		if (_props.TryGetValue(propName, out prop) && prop != null)
		{
			prop.SetActive(false);
		}
	}
}
