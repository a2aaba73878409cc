/*
 * Slides a level-text sprite up 30 units into its resting position, which is recorded in Awake.
 */
using UnityEngine;

[RequireComponent( typeof( UISprite ) )]
public class UINetworkHackerLevelText : MonoBehaviour {

	private float targetY;

	void Awake()
	{
		// TurnOn uses this recorded position as its target, so it must be set before the first
		// TurnOn.
		targetY = transform.localPosition.y;
	}

	public void TurnOn()
	{
		// Jumping back 30 units below the target first makes each TurnOn replay the same slide,
		// even if an earlier one had finished.
		transform.localPosition = 
			new Vector3(transform.localPosition.x, targetY - 30f, transform.localPosition.z);
		iTween.MoveTo(gameObject, iTween.Hash(
			"islocal", true,
			"y", targetY,
			"time", 0.8f,
			"delay", 0,
			"easetype", iTween.EaseType.easeOutExpo
			));
	}
}
