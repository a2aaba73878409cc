
/*
 * Action data that carries a combat effect type, which ResetToDefaults sets back to NoEffect.
 */
namespace AI
{
	public class IncapacitatedActionData : ActionData
	{
		public IncapacitatedActionData() : base()
		{
	
		}

		public CombatEffect.EffectType EffectType { get; set; }

		public override void ResetToDefaults()
		{
			EffectType = CombatEffect.EffectType.NoEffect;
		}
	}
}
