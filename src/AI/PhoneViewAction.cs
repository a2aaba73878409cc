/*
 * Holds the actor in phone view mode while the item checked as "EP4Phone" is equipped. Per-actor
 * PhoneViewActionData records whether PhoneViewMode.Begin has succeeded. Activate stops movement,
 * ensures the mode exists and tries to begin it, and Execute keeps retrying and turns the actor to
 * face the phone. Since IsComplete is always false, the action lasts until IsValid fails, which
 * after a successful start follows PhoneViewMode.IsActive. Deactivate ends the mode, unequips the
 * phone and resets the data for next time.
 */
using UnityEngine;

namespace AI
{
	//============================================
	[UnityEngine.Scripting.Preserve]
	public class PhoneViewAction : Action
	{
		//--------------------------------
		public PhoneViewAction() : base()
		{
			id = ActionID.PhoneView;
			// GetData results for this action are cast to PhoneViewActionData, so the data type
			// must match.
			dataType = typeof(PhoneViewActionData);
		}

		//--------------------------------
		public override bool IsValid(Actor context)
		{
			if (!IsPhoneEquipped(context))
				return false;

			PhoneViewActionData		phoneData = GetData(context) as PhoneViewActionData;
			// Before the view has started, the action stays valid so Activate and Execute can keep
			// trying to begin it.
			if (!phoneData.ActivatedPhoneView)
				return true;

			// Once started, the action lives only as long as the mode does, so ending the mode
			// from elsewhere ends the action.
			return PhoneViewMode.IsActive();
		}

		//-----------------------------------------
		public override bool ValidateContextPreconditions(Actor context, WorldState goal)
		{
			return true;
		}
		
		//--------------------------------
		public override void Initialize()
		{
			base.Initialize();

			effects.SetProperty(PROPERTY_KEY.PhoneView, PROPERTY_TYPE.Boolean, true);
		}

		//--------------------------------
		public override bool IsComplete(Actor context, WorldState goal)
		{
			// Never completes by itself; see IsValid for how it stops.
			return false;
		}
		
		//--------------------------------
		public override void Activate(Actor context, WorldState goal)
		{
			base.Activate(context, goal);

			context.CancelMovement();

			// Made sure of before TryActivate, which uses PhoneViewMode.Instance directly.
			PhoneViewMode.EnsureInstance();

			TryActivate(context);
		}
		
		//--------------------------------
		public override void Execute(Actor context, WorldState goal)
		{
			TryActivate(context);

			// Make sure our hope faces the way she's looking
			if (PhoneViewMode.IsActive() && context.CoverStatus == CoverStatus.NotInCover)
			{
				BioPhone	phone = context.GetOwnPhone();
				if (phone != null)
				{
					Vector3		lookForward = phone.transform.forward;
					// Flattening then normalizing keeps the heading horizontal: a forward of (0.6,
					// 0.8, 0) becomes (0.6, 0, 0) and then (1, 0, 0).
					lookForward.y = 0f;
					lookForward.Normalize();
					context.SetRequestedHeading(lookForward, false);
				}
			}
		}

		//--------------------------------
		private void TryActivate(Actor context)
		{
			PhoneViewActionData		phoneData = GetData(context) as PhoneViewActionData;
			// Begin is attempted only once per activation and only with no weapon active or
			// unholstered; otherwise it is retried on the next Execute.
			if (!phoneData.ActivatedPhoneView && (context.ActiveWeapon == null) && (context.UnholsteredWeapon == null))
			{
				if (PhoneViewMode.Instance.Begin(context))
				{
					phoneData.ActivatedPhoneView = true;
				}
				else
				{
					// A failed Begin unequips the phone, so IsPhoneEquipped and therefore IsValid
					// fail and the action drops out.
					UnequipPhone(context);
				}
			}
		}

		//--------------------------------
		public override void Deactivate(Actor context, WorldState goal)
		{
			// End is called even when Begin never succeeded.
			PhoneViewMode.Instance.End();

			UnequipPhone(context);

			// Clearing ActivatedPhoneView lets the next activation call Begin again.
			GetData(context).ResetToDefaults();
			base.Deactivate(context, goal);
		}

		//--------------------------------
		private bool IsPhoneEquipped(Actor context)
		{
			BaseItemInstance	instance = context.GetInventory().EquippedItem;

			return ((instance != null) && (instance.CompareBaseItem("EP4Phone")));
		}

		//--------------------------------
		private void UnequipPhone(Actor context)
		{
			if (IsPhoneEquipped(context))
			{
				context.GetInventory().EquipItem(null);
			}
		}
	}

	//============================================
	public class PhoneViewActionData : ActionData
	{
		//--------------------------------
		public PhoneViewActionData() : base()
		{
		}

		#region Properties
		#region ActivatedPhoneView
		public bool ActivatedPhoneView { get; set; }
		#endregion
		#endregion

		//--------------------------------
		public override void ResetToDefaults()
		{
			// False means the view has not been started during the current activation.
			ActivatedPhoneView = false;
		}
	}
}
