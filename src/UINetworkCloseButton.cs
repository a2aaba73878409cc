/*
 * Closes a network menu panel by reactivating the home transform, deactivating the current one and
 * playing a close or cancel sound. It also raises OnNetworkMenuChange with true when enabled and
 * false when disabled. Its public Close is reused by UINetworkDataMenu.
 */
using UnityEngine;

public class UINetworkCloseButton : MonoBehaviour {
	[SerializeField] private Transform home;
	[SerializeField] private Transform current;
	[SerializeField] private bool isACancelButton;
	public delegate void OnNetworkMenuChangeHandler(bool enteredMenu);
	public event OnNetworkMenuChangeHandler OnNetworkMenuChange;

	/// <summary>
	/// Gamepad mode is read only once here, so a later mode change does not re-show or re-hide the
	/// sprite.
	/// </summary>
	void Awake()
	{
		if( InGameOptions.Instance.GamepadMode == true )
		{
			UISprite sprite = GetComponent<UISprite>();
			if( sprite != null )
			{
				sprite.enabled = false;
			}
		}
	}

	/// <summary>
	/// Only handlers subscribed before this object is enabled see the true notification.
	/// </summary>
	void OnEnable()
	{
		if( OnNetworkMenuChange != null )
		{
			OnNetworkMenuChange(true);
		}
	}
	
	void OnDisable()
	{
		if( OnNetworkMenuChange != null )
		{
			OnNetworkMenuChange(false);
		}
	}

	void OnClick()
	{
		Close();
	}

	public void Close()
	{
		// If this button sits under current, deactivating current fires OnDisable and so raises
		// the event with false.
		if (home != null)
			home.gameObject.SetActive(true);
		if (current != null)
			current.gameObject.SetActive(false);
		if ( UINetwork.Instance != null )
		{
			if( !isACancelButton )
			{
				UINetwork.Instance.PlaySoundEffect("UI_Network_MenuClose");
			}
			else
			{
				UINetwork.Instance.PlaySoundEffect("UI_Network_Cancel");
			}
		}
	}
}
