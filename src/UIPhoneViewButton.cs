/*
 * Button that launches phone view mode. It is shown only while the player's inventory holds the
 * phone item and shakes when an omni-mode scan fails. Start reads the player's inventory and
 * follows its changes, hiding the button's parent when there is no player, inventory or item.
 * While the button is disabled it holds a request that disables phone view mode, released when it
 * is enabled again.
 */
using UnityEngine;
using Rewired;

public class UIPhoneViewButton : UIButtonMessageHandler
{
	[SerializeField] UISprite _sprite;
	[SerializeField] bool _shakePosition        = false;
	[SerializeField] Vector3 _shakePositionAmount = new Vector3(0.0f, 0.0f, 0.0f);
	[SerializeField] bool _shakeRotation        = false;
	[SerializeField] Vector3 _shakeRotationAmount = new Vector3(0.0f, 0.0f, 0.0f);
	[SerializeField] float _shakeDuration         = 2.0f;
	[SerializeField] iTween.EaseType _shakeEasing = iTween.EaseType.easeOutExpo;

	private MasterInventory _activeInventory;
	private SafeRequester disablePhoneViewMode;

	private void Awake()
	{
		// HandleOnClickDisabled requests through this requester; HandleOnClickEnabled and
		// OnDestroy release it.
		disablePhoneViewMode = new SafeRequester(PhoneViewModeLauncher.Disable);
	}

	private void OnEnable()
	{
		EnvironmentDataPoint.OnOmniModeScanFailure += Shake;
	}

	private void OnDisable()
	{
		EnvironmentDataPoint.OnOmniModeScanFailure -= Shake;
	}

	void Start ()
	{
		Actor player = Actor.GetPlayer();
		if (player != null)
		{
			_activeInventory = player.GetInventory();
			if (_activeInventory != null)
			{
				// The current state is applied before subscribing, so the button is correct before
				// the first change event.
				OnInventoryUpdated(_activeInventory);
				_activeInventory.OnStateChanged += OnInventoryUpdated;
			}
			else // No player inventory.
			{
				SetEnabledState(false);
			}
		}
		else // No player.
		{
			_activeInventory = null;
			SetEnabledState(false);
		}
	}

	void OnDestroy()
	{
		// Releasing here keeps a held disable request from outliving the button.
		disablePhoneViewMode.Release();
		
		if (_activeInventory != null)
		{
			_activeInventory.OnStateChanged -= OnInventoryUpdated;
		}
		_activeInventory = null;
	}

	protected override void HandleOnClick()
	{
		PhoneViewModeLauncher.AttemptLaunch();
	}

	protected override void HandleOnClickDisabled()
	{
		if (PhoneViewMode.Instance != null) // We used disabled before while we were in phone view mode, so lets just quit phone view mode.
		{
			PhoneViewMode.Instance.End();
		}
		disablePhoneViewMode.Request(); // Disable phone view mode while can't click button.
	}

	protected override void HandleOnClickEnabled()
	{
		disablePhoneViewMode.Release(); // Enable phone view mode lockout when allowed to click button again.
	}

	private void OnInventoryUpdated(MasterInventory inventory)
	{
		// Visibility follows HasItem, so losing the item hides the button again.
		SetEnabledState(inventory.HasItem("EP4Phone"));
	}

	private void SetEnabledState(bool enabled)
	{
		Transform parent = transform.parent;
		if (parent != null)
		{
			// Toggling the parent hides the whole button group, not only this component.
			parent.gameObject.SetActive(enabled); // Used to be able to click, but potentially saved eyes mouse dragging off.
		}
	}

    private void Update()
    {
		// Gameplay comes back only after Camera is released, so the launching press does not also
		// reach gameplay.
		if (InGameOptions.Instance.GamepadMode && RewiredWrapper.Instance != null && RewiredWrapper.Hope.GetButtonDown("Camera"))
		{
			PhoneViewModeLauncher.AttemptLaunch();
			RewiredWrapper.DisableMap("Gameplay");
			RewiredWrapper.EnableMapOnButtonRelease("Gameplay", "Camera");
		}

		if (PhoneViewMode.Instance != null)
		{
			// MoveTowards with unscaled time moves alpha at most 1 per real second, e.g. 1 to 0.15
			// takes 0.85 s, even while paused.
			float toAlpha = PhoneViewMode.Instance.LockedOut ? 0.15f : 1f;
			float fromAlpha = _sprite.alpha;
			if (fromAlpha != toAlpha)
			{
				_sprite.alpha = Mathf.MoveTowards(fromAlpha, toAlpha, Time.unscaledDeltaTime); // Arbitrary 1 second fade.
			}
		}
    }

	//------------------------------------------------------------------------------------------------------------
	public void Shake()
	{
		// Don't shake if already shaking.
		if (!_sprite.gameObject.GetComponent<iTween>())
		{
			// An iTween on the sprite means a shake is running, so failures during it are ignored;
			// ignoretimescale lets shakes play while paused.
			if (_shakePosition)
			{
	        	iTween.ShakePosition(_sprite.gameObject, iTween.Hash(
				                                      "amount", _shakePositionAmount,
				                                      "islocal", true,
				                                      "easetype", _shakeEasing,
				                                      "time", _shakeDuration,
				                                      "ignoretimescale",true));
			}
	        if (_shakeRotation)
			{
	        	iTween.ShakeRotation(_sprite.gameObject, iTween.Hash(
				                                      "amount", _shakeRotationAmount,
				                                      "easetype", _shakeEasing,
				                                      "time", _shakeDuration,
				                                      "ignoretimescale",true));
			}
        }
	}
}
