/*
 * Keeps the actor incapacitated while its perception holds a primary combat effect, and ends once
 * the actor reports it is no longer incapacitated. Per-actor IncapacitatedActionData remembers the
 * effect type recorded in Activate. Execute compares it with the current effect each time it runs,
 * and calls OnCombatEffectChanged when the effect switches, before calling UpdateIncapacitation.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
	[Preserve]
	public class IncapacitatedAction : Action 
	{
		public IncapacitatedAction() : base()
		{
			id = ActionID.KnockedOut;
			priority = 1.0f;
			canInterrupt = false;
            // Names the data class that GetData returns, which Activate and Execute cast to
            // IncapacitatedActionData.
            dataType = typeof(IncapacitatedActionData);
        }

        public override bool IsValid(Actor context)
        {
            return context.GetCurrentPerception().primaryCombatEffect != null;
        }

        public override void Initialize()
		{
			base.Initialize (); 
			effects.SetProperty(PROPERTY_KEY.Incapacitated, PROPERTY_TYPE.Boolean, true);
		}

		public override bool IsComplete (Actor context, WorldState goal)
		{
			bool result;
			if(!context.IsIncapacitated())
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override void Activate(Actor context, WorldState goal)
		{
            IncapacitatedActionData info = GetData(context) as IncapacitatedActionData;
            info.EffectType = context.GetCurrentPerception().primaryCombatEffect.Effect;
			context.BeginIncapacitation();
		}

		public override void Execute(Actor context, WorldState goal)
		{
            IncapacitatedActionData info = GetData(context) as IncapacitatedActionData;

            CombatEffect.EffectType effect = context.GetCurrentPerception().primaryCombatEffect.Effect;
            // When the stored effect differs from the current one, the new type is saved and the
            // actor is notified once; later runs see equal types and do not repeat the call.
            if (effect != info.EffectType)
            {
                info.EffectType = effect;
                context.OnCombatEffectChanged();
            }

			context.UpdateIncapacitation();
		}
		
		public override void Deactivate(Actor context, WorldState goal)
		{
			base.Deactivate(context, goal);
			context.EndIncapacitation();
		}
	}
}
