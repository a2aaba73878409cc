/*
 * A confirmation prompt. On Start it shows a localized question through ZappingText. It is
 * registered with MenuManager as active for as long as it is enabled, and Close forwards to its
 * close button.
 */
using UnityEngine;

public class UINetworkAreYouSure : MonoBehaviour, IAbstractMenu
{
	[SerializeField]
	private ZappingText areYouSureText;

	[SerializeField]
	private UINetworkCloseButton _closeButton;

	private void Start()
	{
		areYouSureText.MainText = HardcodedLocalizedTextManager.getLocalizedString("UINetworkAreYouSure35626056");
		areYouSureText.Show();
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
        // With no close button assigned, Close does nothing.
        if (_closeButton != null)
        {
            _closeButton.Close();
        }
	}
}
