/*
 * Switches from the home panel to the next panel and plays the select sound when a UINetwork
 * instance exists.
 */
using UnityEngine;

public class UINetworkDataButton : MonoBehaviour {
	[SerializeField] private Transform home;
	[SerializeField] private Transform next;

	void OnClick()
	{
		if (home != null)
			home.gameObject.SetActive(false);
		if (next != null)
			next.gameObject.SetActive(true);
		if( UINetwork.Instance != null )
		{
			UINetwork.Instance.PlaySoundEffect("UI_Network_Select");
		}
	}
}
