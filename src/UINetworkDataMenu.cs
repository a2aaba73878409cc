/*
 * Registers itself with MenuManager as an active menu while enabled, and closes by delegating to
 * its UINetworkCloseButton.
 */
using UnityEngine;

public class UINetworkDataMenu : MonoBehaviour, IAbstractMenu
{
	[SerializeField]
	UINetworkCloseButton _closeButton;

	void OnEnable()
	{
		MenuManager.Instance.RegisterAsActive( this );
	}
	
	void OnDisable()
	{
		MenuManager.Instance.UnregisterAsActive( this );
	}
	
	public void Close()
	{
		// With no close button assigned, Close does nothing.
		if( _closeButton != null )
		{
			_closeButton.Close();
		}
	}
}
