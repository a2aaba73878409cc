/// <summary>
/// Cue names of Hope's lines that depend on what she uses. Each getter returns false when the
/// kind has no line of its own.
/// </summary>
public static class HopeDialogIds
{
	public static bool GetCueForWalkingToHidingSpot(PointOfInterest.HidingSpot hidingSpot, out string cue)
	{
		cue = hidingSpot != PointOfInterest.HidingSpot.None ? "HidingSpot_WalkTo_" + hidingSpot : null;
		return cue != null;
	}

	public static bool GetCueForEnteringHidingSpot(PointOfInterest.HidingSpot hidingSpot, out string cue)
	{
		cue = hidingSpot != PointOfInterest.HidingSpot.None ? "HidingSpot_Enter_" + hidingSpot : null;
		return cue != null;
	}

	public static bool GetCueForEquippingWeapon(CombatEffect.EffectType effectType, out string cue)
	{
		cue = effectType != CombatEffect.EffectType.NoEffect ? "Equip_" + effectType : null;
		return cue != null;
	}
}
