/*
 * Phone view overlay that registers with the menu manager while enabled. It asks the launcher to
 * close on the close button or, in gamepad mode, on Camera.
 */
using UnityEngine;
using Rewired;

public class UIPhoneView : MonoBehaviour, IAbstractMenu
{
	[SerializeField] UISprite _sprite;
	[SerializeField] UIGenericClickButton close;

	private void Awake()
	{
		close.clickedEvent += Close;
	}

	private void OnEnable()
	{
		MenuManager.Instance.RegisterAsActive(this);
	}
	
	private void OnDisable()
	{
		MenuManager.Instance.UnregisterAsActive(this);
	}

	public void Close()
	{
		PhoneViewModeLauncher.AttemptClose();
	}

	void LateUpdate()
	{
		// The close button's parent is hidden while the network mode state is ENHANCE.
		close.transform.parent.gameObject.SetActive(NetworkMode.GetNetworkModeState() != NetworkMode.State.ENHANCE);
	}

    private void Update()
    {
		if (InGameOptions.Instance.GamepadMode && RewiredWrapper.Instance != null && RewiredWrapper.Hope.GetButtonDown("Camera"))
		{
			PhoneViewModeLauncher.AttemptClose();
			RewiredWrapper.DisableMap("Gameplay");
			// Gameplay comes back only after Camera is released, so the closing press does not
			// also reach gameplay.
			RewiredWrapper.EnableMapOnButtonRelease("Gameplay", "Camera");
		}
		
		if (PhoneViewMode.Instance != null && _sprite != null)
		{
			float toAlpha = PhoneViewMode.Instance.LockedOut ? 0.15f : 1f;
			float fromAlpha = _sprite.alpha;
			if (fromAlpha != toAlpha)
			{
				_sprite.alpha = Mathf.MoveTowards(fromAlpha, toAlpha, Time.unscaledDeltaTime); // Arbitrary 1 second fade.
			}
		}
    }
}
