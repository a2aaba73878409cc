/*
 * A store page that wires two buttons so that each opens an external book page, and fills five
 * labels with localized episode titles. All of this happens once in Start, and the class overrides
 * no show or hide hooks of its own.
 */
using UnityEngine;

public class UIMainMenuManifestoStore : UIMainMenuContentManager
{
	[SerializeField] private GenericUIClickButtonCallback ep1ManifestoButton;
	[SerializeField] private GenericUIClickButtonCallback ep2ManifestoButton;
	
	[SerializeField] private UILabel ep1Label;
	[SerializeField] private UILabel ep2Label;
	[SerializeField] private UILabel episodeThreeTitle;
	[SerializeField] private UILabel episodeFourTitle;
	[SerializeField] private UILabel episodeFiveTitle;
				
	// Use this for initialization
	void Start ()
	{
		// Callbacks are registered only once, so each button keeps its handler for the component's
		// lifetime. The labels are set only here and are not re-read later.
		ep1ManifestoButton.RegisterCallback(HandleEP1ManifestoButtonClick);
		ep2ManifestoButton.RegisterCallback(HandleEP2ManifestoButtonClick);
		
		ep1Label.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle21258106"); // The Republique Manifesto
		ep2Label.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle51727764"); // M.et.a.mor.phosis.
		episodeThreeTitle.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore92686032");// 2.0_Zeroes
		episodeFourTitle.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore31289878"); // Republique_4.0_God's_Acre
		episodeFiveTitle.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore63022452"); // 5.0_Terminus
	}
	
	
	private void HandleEP1ManifestoButtonClick()
	{
		// Both links are fixed strings, the same on every platform, unlike the soundtrack page,
		// which picks its addresses per platform.
		Application.OpenURL("https://itunes.apple.com/gb/book/republique-manifesto-chapter/id813821209?mt=11");
	}
	
	private void HandleEP2ManifestoButtonClick()
	{
		Application.OpenURL("www.book-site.example");
	}
}
