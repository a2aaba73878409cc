/*
 * Hack that moves charge from a BatteryChargeSource into the player's battery while that battery
 * is not full. The hack becomes unusable once the source has no charge left.
 */
using UnityEngine;


[RequireComponent(typeof(BioObject))]
[RequireComponent(typeof(VisibleState))]
public class BatterySiphonHack : BioHack
{
	[SerializeField]
	BatteryChargeSource _chargeSource;
	
	protected override void InitCustom()
	{
		hackType	= hackTypes.BatterySiphonHack;
		hackName	= "BatterySiphon";

		if(overrideIcons == false)
		{
			unlockedIcon = UIHackWidget.HackIcon.batterySiphon;
			lockedIcon = UIHackWidget.HackIcon.batterySiphon;
		}
	}
	
	protected override string GetDefaultSuccessCue()
	{
		// The cue is empty because HandleActivateHack plays its own success cue, and only after a
		// transfer.
		return string.Empty;
	}
	
	protected override void HandleActivateHack()
	{
		// When the player's battery is already full, nothing is transferred and only the negative
		// audio and the not-enough-battery effect play.
		if (NetworkMode.Instance.IsBatteryFullyCharged() == false)
		{
			_chargeSource.TransferToPlayer();
			// When the source reaches zero, visibility and widgets are recalculated at once,
			// because CanUseHack now returns false.
			if (_chargeSource.Charge <= 0)
			{
				ForceUpdateVisibilty();
			}
			AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, "UI_Hack_Computer_Success", transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
		}
		else
		{
			NetworkMode.Instance.PlayNegativeBatteryAudio();
			NetworkMode.Instance.PlayNotEnoughBatteryEffect();
		}
	}
	
	public override bool CanUseHack()
	{
		return base.CanUseHack() && _chargeSource.Charge > 0;
	}
	#region Ability
	protected override bool HasAbilityToUse()
	{
		return AbilityManager.IsAbilityUnlocked(AbilityType.BatterySiphon);
	}
	#endregion

	private void ForceUpdateVisibilty()
	{
		VisibleState parentState = GetComponent<VisibleState>();	
		parentState.CalculateVisibility();	
		hackWidget.RefreshWidgets();	
	}
	
	/// <summary>
	/// Uses the battery-siphon widget color whether or not the hack is accessible.
	/// </summary>
	protected override Color GetHackColorBasedOnAccessibleState(bool state)
	{
		return WorldProperties.Instance.colorBatterySiphonWidget;
	}
}
