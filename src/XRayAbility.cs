using UnityEngine;

public class XRayAbility : Ability
{
	/// <summary>
	/// Overrides the getter so the type is always XRay.
	/// </summary>
	public override AbilityType AbilityType
	{
		get { return AbilityType.XRay; }
	}
}
