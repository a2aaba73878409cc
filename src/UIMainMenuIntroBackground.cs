/*
 * Plays the attached EMTransition and fades the background object to fully transparent over one
 * second.
 */
using UnityEngine;

[RequireComponent(typeof(EMTransition))]
public class UIMainMenuIntroBackground : MonoBehaviour {

	//EditorVisible
	[UnityEngine.SerializeField]	private 	Transform 		background = null;
	
	//Methods
	public void Play() {
		GetComponent<EMTransition>().Play();
		iTween.FadeTo(background.gameObject, iTween.Hash("alpha",0f,"time",1f,"delay",0f,"easetype",iTween.EaseType.easeOutQuad));
	}
}
