/*
 * Checks a SettingsMap once at Start and removes content when the effective quality falls short.
 * If the list holds any non-null objects, those are destroyed; if the list is null or empty, the
 * whole GameObject is destroyed instead.
 */
using UnityEngine;

public class QualityDestructor : MonoBehaviour
{
	[SerializeField]
	[Header("If empty, destroys entire GameObject.")]
	[Header("Otherwise, ONLY destroys targets in array.")]
	private Object[]					objectsToDestroy				= default (Object[]);

	[SerializeField]
	[Tooltip("Lowest setting is always iPhone4. Low is usually minspec PC. Normal is target." + 
		"If nothing shows up or the lowest is set, objects appear on all settings.")]
	private Quality.SettingsMap			minimumRequirements				= default (Quality.SettingsMap);
	public Quality.SettingsMap MinimumRequirements { get { return minimumRequirements; } }

	void Start()
	{
		if (!minimumRequirements.Satisfied())
		{
			DestroyTargets ();
		}
	}


	private void DestroyTargets()
	{
		// There are three outcomes: destroy the listed targets and this component, destroy the
		// GameObject when the list is null or empty, or destroy only this component when the list
		// holds nothing but nulls.
		if (ArrayHasAtLeastOneNonNullElement ())
		{
			DestroyTargetsInArray ();

			Destroy (this);
		}
		else if (objectsToDestroy == null || objectsToDestroy.Length == 0)
		{
			Destroy (gameObject);
		} 
		else
		{
			Destroy (this);
		}
	}


	private bool ArrayHasAtLeastOneNonNullElement()
	{
		bool foundNonNullElement = false;

		if (objectsToDestroy != null)
		{
			// The increment step tests the current element before advancing, so the loop stops
			// right after the first non-null entry.
			for (int nextArrayIndex = 0; 
				nextArrayIndex < objectsToDestroy.Length && !foundNonNullElement;
				foundNonNullElement = (objectsToDestroy [nextArrayIndex] != null), ++nextArrayIndex);
		}

		return foundNonNullElement;
	}


	private int DestroyTargetsInArray()
	{
		int numOfDestroyedObjects = 0;

		for (int nextObjectIndex = 0; nextObjectIndex < objectsToDestroy.Length; ++nextObjectIndex)
		{
			Object nextObject = objectsToDestroy [nextObjectIndex];

			if (nextObject != null)
			{
				Destroy (nextObject);
				++numOfDestroyedObjects;
			}
		}

		return numOfDestroyedObjects;
	}
}
