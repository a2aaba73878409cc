/*
 * Drives the main-menu credits page. On show it zooms the menu camera in and, after showDuration
 * seconds, instantiates the credit body and subscribes CreditClose to its fade-out. On hide it
 * zooms out, unsubscribes, destroys the body and stops the pending coroutine. Both the fade-out
 * and a close click end in CreditClose, which switches the menu back to its index content.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIMainMenuCredit : UIMainMenuContentManager
{
	[SerializeField] private Transform creditBody;
	[SerializeField] private UIMainMenuBackButton closeButton;

	private Transform creditBodyInstance;
	private CreditRoot creditRoot;

	protected override void OnShow()
	{
		UIMainMenuCameraMotion mainMenuCameraMotion = FindObjectOfType(typeof(UIMainMenuCameraMotion)) as UIMainMenuCameraMotion;
		mainMenuCameraMotion.MotionZoomInCredit(showDuration);

		// The body is created only after showDuration, the same time given to the zoom-in.
		StartCoroutine(ShowCreditsBodyCoroutine(showDuration));
	}
	
	protected override void OnHide()
	{
		UIMainMenuCameraMotion mainMenuCameraMotion = FindObjectOfType(typeof(UIMainMenuCameraMotion)) as UIMainMenuCameraMotion;
		mainMenuCameraMotion.MotionZoomOut(hideDuration);

		HideCreditBody();

		this.gameObject.SetActive(false);	

		// Stopping coroutines cancels a pending ShowCreditsBodyCoroutine, so hiding before the
		// delay ends creates no body.
		StopAllCoroutines();
	}

	private IEnumerator ShowCreditsBodyCoroutine(float showTime)
	{
		yield return new WaitForSeconds(showTime);

		ShowCreditBody();
	}

	private void ShowCreditBody()
	{
		creditBodyInstance = Instantiate(creditBody) as Transform;
		if (creditBodyInstance != null)
		{
			// The new body is shifted 10 units along x after instantiation.
			creditBodyInstance.Translate(-10, 0, 0);
			creditRoot = creditBodyInstance.GetComponent<CreditRoot>();
			if (creditRoot != null)
			{
				creditRoot.SubscribeForFadeOut(CreditClose);
			}
		}
	}
	
	private void HideCreditBody()
	{
		if (creditRoot != null)
		{
			creditRoot.UnsubscribeForFadeOut(CreditClose);
		}

		if (creditBodyInstance != null)
		{
			Destroy(creditBodyInstance.gameObject);
		}
	}

	public void CreditClose()
	{
		closeButton.HideMotion();

		UIMainMenu mainMenu = FindObjectOfType(typeof(UIMainMenu)) as UIMainMenu;
		mainMenu.ChangeContent(UIMainMenu.Content.Index);
	}
}
