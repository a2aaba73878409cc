/*
 * Forwards a click on this object to the credits page's CreditClose.
 */
using UnityEngine;

public class UIMainMenuCreditClose : MonoBehaviour
{
	[SerializeField] private UIMainMenuCredit uiMainMenuCredit;

	private void OnClick()
	{
		uiMainMenuCredit.CreditClose();
	}
}
