/*
 * Pause background that hides itself in Start and registers with the menu manager while enabled.
 * _initialized skips the enable before Start, and a click or Close tries to leave equipment
 * selection mode.
 */
using UnityEngine;
using PlatformVersioningSystem;

public class UIPauseBackground : MonoBehaviour, IAbstractMenu
{
	bool				_initialized = false;

	void Start()
	{
		gameObject.SetActive(false);
		_initialized = true;
	}

	void OnEnable()
	{
		if(_initialized)
		{
			MenuManager.Instance.RegisterAsActive(this);
		}
	}

	void OnDisable()
	{
		if(_initialized)
		{
			MenuManager.Instance.UnregisterAsActive(this);
		}
	}

	public void Close()
	{
		EquipmentSelectionMode.TryExit();
	}

	//------------------------------------------------------------------------------------------------------------
	private void OnClick()
	{
		Close();
	}
}
