/*
 * Plays a mine-placing crossfade animation, then spawns a mine and takes one from the actor's
 * inventory. The action is valid only while the inventory holds a SleepMine item. When the
 * animation completes or signals early, the mine is placed at the right hand's horizontal position
 * at the actor's root height, taken from the pool or else loaded from resources. Its Explosive
 * gets the actor as owner. Only a successful spawn decrements the stack, and the item is discarded
 * when the stack reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Scripting;
using Weapons;

namespace AI
{
	[Preserve]
	public class PlaceMineAction : AnimateBaseAction
	{
		private const int BASE_ANIMATION_LAYER = 0;

		public const string MINE_PREFAB_NAME = "SleepGasMine";

		public PlaceMineAction() : base()
		{
			id = ActionID.PlaceMine;
			priority = 1;
			canInterrupt = false;
			// Makes the base class use PlaceMineActionData as this action's per-actor data.
			dataType = typeof(PlaceMineActionData);
		}
		
		public override bool IsValid( Actor context )
		{
			return base.IsValid( context ) && context.GetInventory().HasItem("SleepMine");
		}

		public override void Initialize()
		{
			base.Initialize();

			effects.SetProperty( PROPERTY_KEY.PlacedMine, PROPERTY_TYPE.Boolean, true);
		}

		public override void Activate( Actor context, WorldState goal )
		{
			var data = GetAnimateData( context );

			data.PlayType = AnimParameterType.Crossfade;
			data.NameHash = AnimHashes.placeMine;
			data.CrossfadeTime = 0.2f;
			data.ConfirmationType = AnimConfirmationType.Name;
			data.NameHash = AnimHashes.placeMine;

			// Holstered before base.Activate starts the animation.
			context.HolsterActiveWeapon( false );

			base.Activate( context, goal );
		}

		protected override bool IsAnimationComplete( Actor context, AnimateBaseActionData data )
		{
			// Finishes early once the animation is active and the animator's fire float exceeds
			// 0.1, so the mine appears at that point rather than at the end of the clip.
			return base.IsAnimationComplete(context, data) || (data.State == AnimationState.AnimationActive && context.GetAnimator().GetFloat(AnimHashes.fire) > 0.1f);
		}

		protected override void OnAnimationComplete( Actor context, AnimateBaseActionData data )
		{
			TryToPlaceMine(context);
		}

		private static void TryToPlaceMine(Actor context)
		{
			var inventory = context.GetInventory();
			var mineItem = ItemDatabase.Instance.GetBaseItem("SleepMine");
			// A missing item definition or inventory instance means nothing is spawned or
			// consumed.
			var instance = mineItem != null ? inventory.GetItemInstanceIfExists(mineItem) : null;
            if (instance != null && instance.Quantity > 0 && SpawnMine(context))
            {
                instance.AdjustQuantity(-1);
                // With Quantity 1, a successful spawn drops the stack to 0 and the item is
                // discarded.
                if (instance.Quantity < 1)
                {
                    inventory.DiscardItem(mineItem);
                }
            }
		}

		private static bool SpawnMine(Actor context)
		{
			Vector3 position;
			if (context.CanAccessBoneTransforms())
			{
				position = context.GetBoneTransform(HumanBodyBones.RightHand).position;
				// Keeps the hand's horizontal position but uses the actor's root height, so the
				// mine sits level with the actor's feet position.
				position.y = context.Transform.position.y;
			}
			else
			{
				position = context.Transform.position;
			}

			var rotation = context.Transform.rotation;
			// The pool is tried first, and resources are used only when the pool returns null.
			var mine = SpawnMineFromPool(position, rotation) ?? SpawnMineFromResources(position, rotation);
			if (mine != null)
			{
				var explosive = mine.GetComponent<Explosive>();
				if (explosive != null)
				{
					explosive.Owner = context;
				}
				return true;
			}
			return false;
		}


		private static GameObject SpawnMineFromPool(Vector3 position, Quaternion rotation)
		{
			return Poolable.SpawnFromPool("Weapons", MINE_PREFAB_NAME, position, rotation, true);
		}
		

		private static GameObject SpawnMineFromResources(Vector3 position, Quaternion rotation)
		{
			// Loads the prefab of the same name under a Weapons folder and casts the instantiated
			// result to GameObject.
			UnityEngine.Object origMineObject = Resources.Load("Weapons/" + MINE_PREFAB_NAME);
			var mineObject = GameObject.Instantiate(origMineObject, position, rotation);

			return ((GameObject)(mineObject));
		}

	}
}
