/*
 * Runs a store upsell screen that offers a season pass and a chapter purchase. Start fills the
 * description labels with localized strings, chosen by how many paid chapters are owned and by the
 * free-app style flag. It also hooks up the buttons, puts NetworkMode into menu control, hides the
 * network bar and plays a voice line. The close button, a completed season pass purchase or a full
 * game purchase all lead to CloseNoSoundEffect, which restores the network bar and control and
 * then destroys the object. OnDestroy unhooks everything and releases the cue sheet. While
 * enabled, the screen is registered with MenuManager as an active menu.
 */
using UnityEngine;

public class UIInGameUpsellScreen : MonoBehaviour, IAbstractMenu
{
	/// <summary>
	/// Optional third level of the analytics string sent with a purchase; when it is null or empty,
	/// only the two-level hierarchy is used.
	/// </summary>
	public string ThirdTierAnalyticsIdentifier
	{
		get
		{
			return _thirdTierAnalyticsIdentifier;
		}
		set
		{
			_thirdTierAnalyticsIdentifier = value;
		}
	}

	[SerializeField] private string _audioCueSheetName = "CH1_COOPER_POI";
	[SerializeField] private string _audioCueName = "VO_COOPER_CH1POI_DevCommentary";

	[SerializeField] private UIGenericClickButton _closeButton;
	[SerializeField] private UILabel[] _descriptionLabels;
	[SerializeField] private UILabel _asteriskLabel;
	[SerializeField] private UIGenericClickButton _seasonPassBuyButton;
	[SerializeField] private UIGenericClickButton _episodeBuyButton;
	[SerializeField] private string _secondTierAnalyticsIdentifier;
	/// <summary>
	/// When set, labels 2 to 6 get the free-app texts, overwriting what the chapter switch put in
	/// label 2; the array then needs seven entries, otherwise five.
	/// </summary>
	[SerializeField] private bool isFreeAppOfTheWeekStyleUpsellScreen = false;

	private AudioCuePlayer cuePlayer;

	string _thirdTierAnalyticsIdentifier = string.Empty;

	private const string BEAST_SFX_CUESHEET = "UI_BEAST_TERMINAL";
	
	private void Start()
	{
		PlatformIndependentStoreManager.RequestServerData();
		if (_asteriskLabel != null)
		{
			_asteriskLabel.text = "* " + HardcodedLocalizedTextManager.getLocalizedString("UIDevComUpsell81580208");
		}

		// Only counts 0 to 3 change label 0, and any other count leaves it as authored; label 2 is
		// set here only for counts 0 and 1.
		switch (PlatformIndependentStoreManager.PaidChaptersPurchased)
		{
			case 0:
				_descriptionLabels[0].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBandle77984104");
				_descriptionLabels[2].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore98920800");
				break;
			case 1:
				_descriptionLabels[0].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle32389870");
				_descriptionLabels[2].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle45317380");
				break;
			case 2:
				_descriptionLabels[0].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle47405164");
				break;
			case 3:
				_descriptionLabels[0].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBundle1961589");
				break;
		}
		_descriptionLabels[1].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuBandle38509124");

		if (isFreeAppOfTheWeekStyleUpsellScreen)
		{
			_descriptionLabels[2].text = HardcodedLocalizedTextManager.getLocalizedString("UIInGameUpsellScreen20007506");
			_descriptionLabels[3].text = HardcodedLocalizedTextManager.getLocalizedString("UIInGameUpsellScreen89485184");
			_descriptionLabels[4].text = HardcodedLocalizedTextManager.getLocalizedString("UIInGameUpsellScreen35013632");
			_descriptionLabels[5].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEndOfGameMenu76617304");
			_descriptionLabels[6].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuStoreItemDisplay84168544");
		}
		else
		{
			_descriptionLabels[3].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore10285558");
			_descriptionLabels[4].text = HardcodedLocalizedTextManager.getLocalizedString("UIMainMenuEpisodeStore89786760");
		}

		if (_closeButton != null)
		{
			_closeButton.clickedEvent += HandleCloseButtonClicked;
		}
		if (_seasonPassBuyButton != null)
		{
			_seasonPassBuyButton.clickedEvent += HandleSeasonPassBuyButton;
		}
		if (_episodeBuyButton != null)
		{
			_episodeBuyButton.clickedEvent += HandleEpisode2BuyButton;
		}
		
		if (NetworkMode.Instance != null)
		{
			NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Menu);
			NetworkMode.Instance.Transition(NetworkMode.State.MENU);
		}

		if (UINetworkBar.Instance != null)
		{
			UINetworkBar.Instance.SetNetworkBarPanelActive(false);
		}
		// The player is cleared, the cue sheet requested and then the line played; the sheet is
		// released again in OnDestroy.
		cuePlayer = null;
		DialogManager.RequestCueSheet(_audioCueSheetName);
		PlayCooperUpsellLine();
		// Purchase callbacks are removed in both CloseNoSoundEffect and OnDestroy, so a purchase
		// that completes later does not call back into this screen.
		PlatformIndependentStoreManager.RegisterSeasonPassPurchasedCallback(HandleSeasonPassPurchased);
		PlatformIndependentStoreManager.RegisterProductPurchasedCallback(HandleProductPurchasedAndroid);
	}

	private void OnEnable()
	{
		MenuManager.Instance.RegisterAsActive( this );
	}

	private void OnDisable()
	{
		MenuManager.Instance.UnregisterAsActive( this );
	}

	private void HandleProductPurchasedAndroid(Products productPurchased)
	{
		// Only a full game purchase closes the screen; other products leave it open.
		if (productPurchased == Products.FullGame)
		{
			CloseNoSoundEffect();
		}
	}

	private void HandleSeasonPassPurchased()
	{
		CloseNoSoundEffect();
	}

	private void HandleCloseButtonClicked()
	{
		Close();
	}

	private void HandleSeasonPassBuyButton()
	{
		AudioCuePlayer.PlayAudioCue(BEAST_SFX_CUESHEET, "UI_BEAST_ZOOMIN", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

		string analyticsString;
		// With no third tier the string is built from "Upsell" and the second-tier identifier
		// only; otherwise all three levels are passed.
		if (string.IsNullOrEmpty(ThirdTierAnalyticsIdentifier))
		{
			analyticsString = AnalyticsManager.GetAnalyticsStringFromHierarchy("Upsell", _secondTierAnalyticsIdentifier);
		}
		else
		{
			analyticsString = AnalyticsManager.GetAnalyticsStringFromHierarchy("Upsell", _secondTierAnalyticsIdentifier, ThirdTierAnalyticsIdentifier);
		}

		PlatformIndependentStoreManager.BuyProduct(Products.SeasonPass, analyticsString);
	}

	/// <summary>
	/// Same steps as the season pass handler, but buys Chapter2.
	/// </summary>
	private void HandleEpisode2BuyButton()
	{
		AudioCuePlayer.PlayAudioCue(BEAST_SFX_CUESHEET, "UI_BEAST_ZOOMIN", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

		string analyticsString;
		if (string.IsNullOrEmpty(ThirdTierAnalyticsIdentifier))
		{
			analyticsString = AnalyticsManager.GetAnalyticsStringFromHierarchy("Upsell", _secondTierAnalyticsIdentifier);
		}
		else
		{
			analyticsString = AnalyticsManager.GetAnalyticsStringFromHierarchy("Upsell", _secondTierAnalyticsIdentifier, ThirdTierAnalyticsIdentifier);
		}

		PlatformIndependentStoreManager.BuyProduct(Products.Chapter2, analyticsString);
	}

	public void Close()
	{
		AudioCuePlayer.PlayAudioCue(BEAST_SFX_CUESHEET, "UI_BEAST_EXIT", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

		CloseNoSoundEffect();
	}

	/// <summary>
	/// Shared close path for the button and for completed purchases; the exit sound plays only on
	/// the button route through Close.
	/// </summary>
	private void CloseNoSoundEffect()
	{
		PlatformIndependentStoreManager.UnregisterSeasonPassPurchasedCallback(HandleSeasonPassPurchased);
		PlatformIndependentStoreManager.UnregisterProductPurchasedCallback(HandleProductPurchasedAndroid);
		if (UINetworkBar.Instance != null)
		{
			UINetworkBar.Instance.SetNetworkBarPanelActive(true);
		}

		// Control goes back to Network only if it is still Menu, so a state changed elsewhere
		// while the screen was open is left alone.
		if (NetworkMode.Instance != null && NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Menu)
		{
			NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Runs on any destruction, including one that does not go through CloseNoSoundEffect, so
	/// callbacks are unregistered here too; the network bar and control state are not restored on
	/// this path.
	/// </summary>
	private void OnDestroy()
	{
		PlatformIndependentStoreManager.UnregisterSeasonPassPurchasedCallback(HandleSeasonPassPurchased);
		PlatformIndependentStoreManager.UnregisterProductPurchasedCallback(HandleProductPurchasedAndroid);

		if (_closeButton != null)
		{
			_closeButton.clickedEvent -= HandleCloseButtonClicked;
		}
		if (_seasonPassBuyButton != null)
		{
			_seasonPassBuyButton.clickedEvent -= HandleSeasonPassBuyButton;
		}
		if (_episodeBuyButton != null)
		{
			_episodeBuyButton.clickedEvent -= HandleEpisode2BuyButton;
		}

		StopCooperLine();
		DialogManager.ReleaseCueSheet(_audioCueSheetName);

		Resources.UnloadUnusedAssets();
	}

	private void PlayCooperUpsellLine()
	{
		StopCooperLine();
		
		// The line plays only until the Cooper_AFK event has triggered; after that the screen
		// opens silently.
		if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("Cooper_AFK"))
		{
			// The camera voice is used when it exists; otherwise the dialog plays at this screen's
			// position with standard subtitles.
			Voice voice = BioCamManager.Instance.CameraVoice;
			if (voice != null)
			{
				cuePlayer = voice.PlayDialog(_audioCueSheetName, _audioCueName, true);
			}
			else
			{
				cuePlayer = DialogManager.PlayDialog(_audioCueSheetName, _audioCueName, this.transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue, DialogEngine.SubtitleDisplayOption.Standard);
			}

			if (cuePlayer != null)
			{
				// The held player is later stopped and released through StopCooperLine, both
				// before a replay and on destroy.
				cuePlayer.Hold();
			}
		}
	}

	private void StopCooperLine()
	{
		AudioCuePlayer.StopAndRelease(ref cuePlayer);
	}
}
