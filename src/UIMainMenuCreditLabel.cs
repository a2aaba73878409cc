/*
 * Shows or hides credit text by toggling the required UILabel's enabled flag, cached in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UIMainMenuCreditLabel : MonoBehaviour
{
	UILabel label;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public void OnShowLabel()
	{
		label.enabled = true;
	}

	public void OnHideLabel()
	{
		label.enabled = false;
	}
}
