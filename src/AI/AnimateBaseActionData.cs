/*
 * Holds one actor's playback settings and progress for an animation action, kept as ActionData so
 * it can be reset between uses.
 */
using UnityEngine;

namespace AI
{
	public class AnimateBaseActionData : ActionData, IAnimationPlaybackData
	{
		public AnimateBaseActionData() { }

		public AnimationState State { get; set; }
		public bool StartedMatchTarget { get; set; }
		public AnimParameterType PlayType { get; set; }
		public AnimConfirmationType ConfirmationType { get; set; }
		public float CrossfadeTime { get; set; }
		public int ParameterHash { get; set; }
		public int ParamIntValue { get; set; }
		public int TagHash { get; set; }
		public int NameHash { get; set; }
		public bool Loops { get; set; }

		/// <summary>
		/// ParamIntValue resets to 1, unlike the other numeric fields, which reset to 0.
		/// </summary>
		public override void ResetToDefaults()
		{
			State = AnimationState.Inactive;
			StartedMatchTarget = false;
			PlayType = AnimParameterType.Bool;
			ConfirmationType = AnimConfirmationType.Tag;
			CrossfadeTime = 0f;
			ParameterHash = 0;
			ParamIntValue = 1;
			TagHash = 0;
			NameHash = 0;
			Loops = false;
		}

		/// <summary>
		/// Only configuration is copied: State and StartedMatchTarget, which track playback
		/// progress, keep their current values.
		/// </summary>
		public void CopyFrom(IAnimationPlaybackData other)
		{
			PlayType = other.PlayType;
			ConfirmationType = other.ConfirmationType;
			CrossfadeTime = other.CrossfadeTime;
			ParameterHash = other.ParameterHash;
			ParamIntValue = other.ParamIntValue;
			TagHash = other.TagHash;
			NameHash = other.NameHash;
			Loops = other.Loops;
		}
	}
}
