/*
 * Satisfied when the inspector-set settings map minRequirements reports itself satisfied.
 */
using UnityEngine;

public class QualityBasedSatisfiable : MonoBehaviour, ISatisfiable
{
	[SerializeField]
	private Quality.SettingsMap minRequirements;

	public bool IsSatisfied()
	{
		return this.minRequirements.Satisfied();
	}
}
