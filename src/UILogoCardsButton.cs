/*
 * Clicking skips the linked intro screen to its next logo card.
 */
using UnityEngine;

public class UILogoCardsButton : MonoBehaviour {

	[SerializeField]
	private UIIntroScreens uiIntro;

	private void OnClick() {
		
		uiIntro.SkipToNextTitleCard();
	}
}
