/*
 * A soundtrack store page in which five buttons each open the album page for one episode, in the
 * store that matches the build platform. Start registers the button callbacks, fills the five
 * title labels with localized text and then picks all five addresses once. The addresses are kept
 * in private fields that the click handlers read. Amazon and Android builds get pages in their own
 * stores, while iOS and every other platform use the iOS store pages.
 */
using UnityEngine;

public class UIMainMenuSoundtrackStore : UIMainMenuContentManager
{
	[SerializeField] private GenericUIClickButtonCallback ep1SoundtrackButton;
	[SerializeField] private GenericUIClickButtonCallback ep2SoundtrackButton;
	[SerializeField] private GenericUIClickButtonCallback ep3SoundtrackButton;
	[SerializeField] private GenericUIClickButtonCallback ep4SoundtrackButton;
	[SerializeField] private GenericUIClickButtonCallback ep5SoundtrackButton;
	
	/// <summary>
	/// These fields stay null until DetermineSoundtrackURLs runs at the end of Start. Each click
	/// handler reads its own field at click time.
	/// </summary>
	private string ep1SoundtrackURL;
	private string ep2SoundtrackURL;
	private string ep3SoundtrackURL;
	private string ep4SoundtrackURL;
	private string ep5SoundtrackURL;
	
	[SerializeField] private UILabel ep1Label;
	[SerializeField] private UILabel ep2Label;
	[SerializeField] private UILabel episodeThreeTitle;
	[SerializeField] private UILabel episodeFourTitle;
	[SerializeField] private UILabel episodeFiveTitle;
	
	// Use this for initialization
	void Start ()
	{
		// Each button gets its own handler, so button N always opens the address stored for
		// episode N.
		ep1SoundtrackButton.RegisterCallback(HandleEp1SoundtrackButton);
		ep2SoundtrackButton.RegisterCallback(HandleEp2SoundtrackButton);
		ep3SoundtrackButton.RegisterCallback(HandleEp3SoundtrackButton);
		ep4SoundtrackButton.RegisterCallback(HandleEp4SoundtrackButton);
		ep5SoundtrackButton.RegisterCallback(HandleEp5SoundtrackButton);
		
		ep1Label.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle85634128"); // Exordium
		ep2Label.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle59732456"); // Metamorphosis
		episodeThreeTitle.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle56370456"); // Ones & Zeroes
		episodeFourTitle.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle72339776"); // God's Acre
		episodeFiveTitle.text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle67724392"); // Terminus
		
		// The addresses are picked once per component, because the build platform does not change
		// while the game runs.
		DetermineSoundtrackURLs();
	}
	
	private void DetermineSoundtrackURLs()
	{
		// Only the build platform decides which addresses are used.
		PlatformVersioningSystem.BuildPlatform platform = PlatformVersioningSystem.BuildPlatformUtil.GetPlatform ();

		switch(platform)
		{
			// Each store branch sets all five fields, so no episode is left without an address on
			// any platform.
			case PlatformVersioningSystem.BuildPlatform.AMAZON:
				ep1SoundtrackURL = "http://www.amazon.com/République-Ep1-Exordium-Sample-Composer/dp/B00L24LXDG/";
				ep2SoundtrackURL = "http://www.amazon.com/République-Ep2-Metamorphosis-Sample-Composer/dp/B00JMQ5EJ0/";
				ep3SoundtrackURL = "http://www.amazon.com/R%C3%A9publique-Ep3-Zeroes-Sample-Composer/dp/B00OKTCW3A/";
				ep4SoundtrackURL = "http://www.amazon.com/R%C3%A9publique-Ep4-Gods-Sample-Composer/dp/B019Q3MRXE/";
				ep5SoundtrackURL = "http://www.amazon.com/R%C3%A9publique-Ep5-Terminus-Sample-Composer/dp/B01BB1CEI2/";
				break;
			// The Android branch points to album pages in the Google Play music store, one per
			// episode.
			case PlatformVersioningSystem.BuildPlatform.ANDROID:
				ep1SoundtrackURL = "https://play.google.com/store/music/album/Sample_Composer_R%C3%A9publique_Ep1_Exordium?id=Baysvg5okhzl5bnsr35377offku";
				ep2SoundtrackURL = "https://play.google.com/store/music/album/Sample_Composer_R%C3%A9publique_Ep2_Metamorphosis?id=Bbmwk5rtpixstduwl7crcgfk4vi";
				ep3SoundtrackURL = "https://play.google.com/store/music/album/Sample_Composer_R%C3%A9publique_Ep3_Ones_Zeroes?id=B35kdfduykvgjmizjyyqdofxpny";
				ep4SoundtrackURL = "https://play.google.com/store/music/album/Sample_Composer_R%C3%A9publique_Ep4_God_s_Acre?id=Br5qx2papqczfhrmgoitzjxv2cu";
				ep5SoundtrackURL = "https://play.google.com/store/music/album/Sample_Composer_R%C3%A9publique_Ep5_Terminus?id=B66ld5ttu46mhfi3ypnh7rvgkey";
				break;
			case PlatformVersioningSystem.BuildPlatform.IOS:
			// IOS shares this branch with default, so any platform not named above, desktop
			// included, gets the same pages as iOS.
			default:
				ep1SoundtrackURL = "https://itunes.apple.com/us/album/republique-ep1-exordium/id773263307";
				ep2SoundtrackURL = "https://itunes.apple.com/us/album/republique-2-metamorphosis/id860293171";
				ep3SoundtrackURL = "https://itunes.apple.com/us/album/republique-ep3-ones-zeroes/id930102927";
				ep4SoundtrackURL = "https://itunes.apple.com/us/album/republique-ep4-gods-acre/id1070753461";
				ep5SoundtrackURL = "https://itunes.apple.com/us/album/republique-ep5-terminus/id1077731591";
				break;
		}
	}
	
	/// <summary>
	/// The five handlers differ only in which field they pass to Application.OpenURL, so adding an
	/// episode needs a field, a branch entry in every case and a handler like these.
	/// </summary>
	private void HandleEp1SoundtrackButton()
	{
		Application.OpenURL(ep1SoundtrackURL);
	}
	
	private void HandleEp2SoundtrackButton()
	{
		Application.OpenURL(ep2SoundtrackURL);
	}
	
	private void HandleEp3SoundtrackButton()
	{
		Application.OpenURL(ep3SoundtrackURL);
	}
	
	private void HandleEp4SoundtrackButton()
	{
		Application.OpenURL(ep4SoundtrackURL);
	}
	
	private void HandleEp5SoundtrackButton()
	{
		Application.OpenURL(ep5SoundtrackURL);
	}
}
