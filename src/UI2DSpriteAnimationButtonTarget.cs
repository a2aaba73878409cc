/*
 * Serializable pairing of a button style with the sprite-animation component it applies to; the
 * style can be reassigned, the component only read.
 */
using UnityEngine;

[System.Serializable]
public class UI2DSpriteAnimationButtonTarget
{

	[SerializeField] UI2DSpriteAnimationButtonStyle _targetButtonStyle;
	[SerializeField] UI2DSpriteAnimation _targetButtonComponent;

	public UI2DSpriteAnimationButtonTarget () { }

	public UI2DSpriteAnimationButtonStyle TargetButtonStyle { get { return _targetButtonStyle; } set { _targetButtonStyle = value;}}

	public UI2DSpriteAnimation TargetAnimationComponent { get { return _targetButtonComponent; } }
}
