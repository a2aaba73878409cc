using UnityEngine;
/// <summary>
/// Pair the transition from on button to the other (collect <-> equip, not dpad) 
/// </summary>
public class UICollectToEquipButton : MonoBehaviour {

	[SerializeField]
	private Transform equip;
	
	[SerializeField]
	private Transform collect;	

	/// <summary>
	/// Only goes from collect to equip; it does not toggle.
	/// </summary>
	private void OnClick() 
	{	
		equip.gameObject.SetActive(true);
		collect.gameObject.SetActive(false);
	}
}
