/*
 * Holds the actor in the radio idle animation until the radio is no longer hacked. Activate sets
 * the radioIdle animator flag and Deactivate clears it. Completion is checked with IsRadioHacked,
 * and Execute does nothing, so the action only waits.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
    [Preserve]
    public class FixRadioAction : Action
    {
        public FixRadioAction() : base()
        {
            id = ActionID.FixRadio;
            priority = 1.0f;
            canInterrupt = false;
        }


        public override bool IsValid(Actor context)
        {
            return true;
        }

        public override void Initialize()
        {
            base.Initialize();
            effects.SetProperty(PROPERTY_KEY.FixedRadio, PROPERTY_TYPE.Boolean, true);
        }

        public override bool IsComplete(Actor context, WorldState goal)
        {
            return !context.IsRadioHacked();
        }

        public override void Activate(Actor context, WorldState goal)
        {
            context.GetAnimator().SetBool(AnimHashes.radioIdle, true);
        }

        public override void Execute(Actor context, WorldState goal)
        {

        }

        public override void Deactivate(Actor context, WorldState goal)
        {
            context.GetAnimator().SetBool(AnimHashes.radioIdle, false);
        }
    }
}
