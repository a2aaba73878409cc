/*
 * Slides a button with a TweenPosition whenever the NetworkMode control state changes. The
 * constructor subscribes to state changes and sets the tween to run from the button's local
 * position, shifted by the offset on x, back to that position. Dispose must be called to
 * unsubscribe.
 */
using System;
using UnityEngine;

public class UIItemSelectionModeTweener : IDisposable
{
	private TweenPosition _buttonWeaponTween;

	public UIItemSelectionModeTweener( GameObject tweenObject, float tweenOffset )
	{
		NetworkMode.OnChangeControlStateFromTo += WeaponButtonTransition;
		_buttonWeaponTween = tweenObject.GetComponent<TweenPosition>();

		if ( _buttonWeaponTween != null )
		{
			SetupButtonTween( _buttonWeaponTween, tweenObject, tweenOffset );
		}
	}

	public void Dispose()
	{
		NetworkMode.OnChangeControlStateFromTo -= WeaponButtonTransition;
	}

	private static void SetupButtonTween(TweenPosition tween, GameObject buttonObject, float offset)
	{
		if (tween != null)
		{
			tween.enabled = true;

			Vector3 buttonPosition = buttonObject.transform.localPosition;
			tween.to = buttonPosition;
			buttonPosition.x += offset;
			tween.from = buttonPosition;
		}
	}

	private void WeaponButtonTransition( NetworkMode.UserControlState fromState, NetworkMode.UserControlState toState )
	{
		if ( _buttonWeaponTween != null )
		{
			switch ( toState )
			{
				case NetworkMode.UserControlState.ItemSelection:
				case NetworkMode.UserControlState.Gameplay:
					// Entering ItemSelection or Gameplay plays forward to the resting position
					// unless MathAux.Approx finds the tween already at "to" within 0.01. Any other
					// state plays back toward the offset position and plays a close sound when
					// leaving ItemSelection.
					if ( !MathAux.Approx( _buttonWeaponTween.value, _buttonWeaponTween.to, 0.01f ) )
					{
						_buttonWeaponTween.PlayForward();
					}
					break;
				default:
					if ( !MathAux.Approx( _buttonWeaponTween.value, _buttonWeaponTween.from, 0.01f ) )
					{
						_buttonWeaponTween.PlayReverse();
						if (fromState == NetworkMode.UserControlState.ItemSelection)
						UINetwork.Instance.PlaySoundEffect( "UI_Weapon_OmniClose" );
					}
					break;
			}
		}
	}
}
