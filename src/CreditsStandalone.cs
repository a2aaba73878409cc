/*
 * Runs a standalone credits scene for the serialized episode. Awake sets up input, subtitles,
 * desktop mouse fading and any missing global managers, and blocks system sleep. Start
 * instantiates the credit root, parents the subtitles and skip button under it, requests the
 * episode's cue sheets and starts its music or dialog. Completion of the credit camera's fade-out,
 * or a skip that forces that fade, calls LoadNextInSequence, which unlocks the chapter achievement
 * and moves on to the main menu, the speedrun results or the fake episode five scene. OnDestroy
 * releases the requested sheets and allows sleep again.
 */
using UnityEngine;
using System.Collections;

public class CreditsStandalone : MonoBehaviour 
{
	/// <summary>
	/// All and FakeFive have no case in Start, so they start no audio, and GetEChapterFromEpisode
	/// maps both to Global; FakeFive also bypasses achievements and loads its own next scene.
	/// </summary>
	private enum Episode
	{
		All,
		One, 
		Two, 
		Three,
		Four,
		Five,
		FakeFive
	}

	private const string CueSheet_Ep1_Music = "MUS_CH1";
	private const string AudioCue_Ep1_EndRollCredits = "MUS_CH1_EndRollCredits";

	private const string CueSheet_Ep2_Music = "MUS_CH2";
	private const string AudioCue_Ep2_EndRollCredits = "MUS_CH2_EndRollCredits";

	private const string CueSheet_Ep2_PA = "CH2/CH2_HeadmasterPA";
	private const string AudioCue_Ep2_OverSeerPA = "VO_CH2_Overseer_PA_Announcement01";

	private const string DialogCueSheet_Ep3_Credits = "CH3/CH3_CIN_EndCredits";
	private const string DialogCue_Ep3_HopeArrest = "CIN_CH3_EndCredits_HopeArrest";
	private const string DialogCue_Ep3_MireilleZager = "CIN_CH3_EndCredits_MireilleZager";
	/// <summary>
	/// Seconds of real time PlayEpisode3Audio waits after the first episode three dialog cue before
	/// playing the second.
	/// </summary>
	private const float Delay_Ep3_MireilleZager = 175f;

	private const string AudioCueSheet_Ep3_EndCredits = "CIN_CH3_EndCredits";
	private const string AudioCue_Ep3_Ambience = "CIN_CH3_EndCredits_Ambience";

	private const string DialogCueSheet_Ep4_Credits = "CH4/CH4_CIN_EndCredits";
	private const string DialogCue_Ep4_Credits = "CIN_CH4_EndCredits";

	private const string AudioCueSheet_Ep4_EndCredits = "CIN_CH4_EndCredits";
	private const string AudioCue_Ep4_EndCredits = "CIN_CH4_EndCredits";
	
	private const string CueSheet_Ep5_Credits = "MUS_CH5";
	private const string AudioCue_Ep5_EndRollCredits = "MUS_CH5_CIN_ShipTop_IFoundARiver";

	[SerializeField] private Episode episode;
	[SerializeField] private CreditRoot creditRootPrefab;
	[SerializeField] private GameObject skipRootPrefab;
	[SerializeField] private GameObject subtitlesPrefab;

	private GameObject subtitlesInstance;

	private CreditRoot creditRoot;
	private UICinematicSkipRoot skipRoot;
	private UISubtitles subtitlesRoot;

	private ISkipButtonClient skipButtonClient;
	/// <summary>
	/// Kept so OnDestroy releases exactly the sheets RequestSheets asked for; null means nothing of
	/// that kind was requested.
	/// </summary>
	private string requestedAudioSheet;
	private string requestedDialogSheet;
	private SleepBlocker sleepBlocker;
	/// <summary>
	/// True from a successful Start until a skip or the fade-out completes; CanShowSkipButton
	/// returns it, so the skip button hides once either happens.
	/// </summary>
	private bool creditsArePlaying = false;

	private void Awake()
	{
		RewiredWrapper.Init();

		if (subtitlesPrefab != null)
		{
			subtitlesInstance = UnityEngine.Object.Instantiate(subtitlesPrefab) as GameObject;
			subtitlesRoot = subtitlesInstance.GetComponent<UISubtitles>();
		}

		if (PlatformVersioningSystem.BuildPlatformUtil.IsDesktopPlatform())
		{
			MouseFadeTimer.CreateInstance();
		}

		if (GlobalSingletonWrapper<ImageCorrectionManager>.Instance == null)
		{
			GlobalSingletonWrapper<ImageCorrectionManager>.CreateInstance();
		}

		if (GlobalSingletonWrapper<SaveLoadMgr>.Instance == null)
		{
			GlobalSingletonWrapper<SaveLoadMgr>.CreateInstance();
		}
		
		// Paired with AllowSleep in OnDestroy so sleep stays blocked for the scene's lifetime.
		sleepBlocker = new SleepBlocker();
		sleepBlocker.BlockSleep();
    }

    private void Start () 
	{
		CameraUtils.Viewport.InitializeSafeArea();

		// If instantiation gives no CreditRoot, the else branch goes straight to
		// LoadNextInSequence without playing anything.
		creditRoot = Instantiate(creditRootPrefab) as CreditRoot;
		if (creditRoot != null)
		{
			creditsArePlaying = true;
			// Scene progression hangs on this event: the camera motion raises it when its panel
			// fade finishes.
			creditRoot.SubscribeForFadeOut(LoadNextInSequence);

			DialogEngine dialogEngine = creditRoot.GetComponent<DialogEngine>();
			if (dialogEngine != null)
			{
				dialogEngine.UISubtitles = subtitlesRoot;
			}

			if (subtitlesInstance != null)
			{
				UINetworkBar.ParentUIToAnother(creditRoot.transform, null, subtitlesInstance.transform);
			}

			skipRoot = UICinematicSkipButtonInstantiator.Instantiate(skipRootPrefab);
			if (skipRoot != null)
			{
				UINetworkBar.ParentUIToAnother(creditRoot.transform, null, skipRoot.transform);
				// The client shows the button while CanShowSkipButton is true and on press calls
				// SkipToNextInSequence.
				skipButtonClient = SkipButtonClientFactory.Create(CanShowSkipButton, SkipToNextInSequence);
				skipRoot.Subscribe(skipButtonClient);
			}

			switch (episode)
			{
				case Episode.One:
					RequestSheets(CueSheet_Ep1_Music, null);
					AudioCuePlayer.PlayAudioCue(CueSheet_Ep1_Music, AudioCue_Ep1_EndRollCredits, Vector3.zero);
					break;

				case Episode.Two:
					RequestSheets(CueSheet_Ep2_Music, CueSheet_Ep2_PA);
					AudioCuePlayer.PlayAudioCue(CueSheet_Ep2_Music, AudioCue_Ep2_EndRollCredits, Vector3.zero);
					DialogManager.PlayDialog(CueSheet_Ep2_PA, AudioCue_Ep2_OverSeerPA, Vector3.zero);
					break;

				case Episode.Three:
					RequestSheets(AudioCueSheet_Ep3_EndCredits, DialogCueSheet_Ep3_Credits);
					// Episode three plays two dialog cues separated by a delay, so it runs as a
					// coroutine.
					StartCoroutine(PlayEpisode3Audio());
					break;

				case Episode.Four:
					// Episode four has only a dialog cue, so no audio sheet is requested and
					// OnDestroy releases only the dialog sheet.
					RequestSheets(null, DialogCueSheet_Ep4_Credits);
					DialogManager.PlayDialog(DialogCueSheet_Ep4_Credits, DialogCue_Ep4_Credits, Vector3.zero);
					break;
				case Episode.Five:
					RequestSheets(CueSheet_Ep5_Credits, null);
					AudioCuePlayer.PlayAudioCue(CueSheet_Ep5_Credits, AudioCue_Ep5_EndRollCredits, Vector3.zero);
					break;
			}
		}
		else
		{
			skipRoot = null;
			LoadNextInSequence();
		}
    }

	/// <summary>
	/// A null or empty name skips both the request and the bookkeeping for that kind of sheet.
	/// </summary>
	private void RequestSheets(string audio, string dialog)
	{
		if (!string.IsNullOrEmpty(audio))
		{
			CueSheetManager.RequestCueSheet(audio);
			requestedAudioSheet = audio;
		}

		if (!string.IsNullOrEmpty(dialog))
		{
			DialogManager.RequestCueSheet(dialog);
			requestedDialogSheet = dialog;
		}
	}

	private void OnDestroy()
	{
		if (!string.IsNullOrEmpty(requestedAudioSheet))
		{
			CueSheetManager.ReleaseCueSheet(requestedAudioSheet);
		}

		if (!string.IsNullOrEmpty(requestedDialogSheet))
		{
			DialogManager.ReleaseCueSheet(requestedDialogSheet);
		}

		requestedAudioSheet = null;
		requestedDialogSheet = null;

		sleepBlocker.AllowSleep();
		
		if (skipRoot != null)
		{
			skipRoot.Unsubscribe(skipButtonClient);
		}

		if (creditRoot != null)
		{
			// Removing a handler that is no longer on the delegate is a no-op, so this is harmless
			// after LoadNextInSequence already removed it.
			creditRoot.UnsubscribeForFadeOut(LoadNextInSequence);
		}
	}

	/// <summary>
	/// Skipping does not load the next scene itself: it hides the skip button, forces the camera
	/// fade and silences the buses; the fade's completion then reaches LoadNextInSequence.
	/// </summary>
	private void SkipToNextInSequence()
	{
		creditsArePlaying = false;
		creditRoot.ForceFadeOut();
		BusSnapshotLogic.SetSilent(true);
	} 

	private void LoadNextInSequence()
	{
		// Unhooking from the skip root and the fade event first keeps later fade completions from
		// calling this again.
		creditsArePlaying = false;

		if (skipRoot != null)
		{
			skipRoot.Unsubscribe(skipButtonClient);
		}

		if (creditRoot != null)
		{
			creditRoot.UnsubscribeForFadeOut(LoadNextInSequence);
		}

		if (episode != Episode.FakeFive) 
		{
			// If a level is already loading, no achievement is unlocked and no further scene is
			// started.
			if(!Application.isLoadingLevel)
			{
				ProgressionDatabase.EChapter chapter = GetEChapterFromEpisode(episode);
				StatTracker.AchievementNames achievementName;
				// The out name is used only when the chapter is reported completed.
				bool chapterCompleted = StatTracker.GetChapterAchievement_ChapterCompleted(chapter, out achievementName);
				if (chapterCompleted)
				{
					StatTracker.UnlockAchievement(achievementName,100);
				}
				// For episode five while an AtheleteCostume is worn, the credit root is destroyed
				// and the speedrun results prefab is spawned in this scene instead of loading
				// MainMenu.
				if(episode == Episode.Five && GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer.CurrentCostume is AtheleteCostume)
				{
					Destroy(creditRoot.gameObject);
					GameObject resultsPrefab = Resources.Load<GameObject>("UI/Costume/SpeedrunResults");
					Object.Instantiate(resultsPrefab);
				}
				else
				{
					Application.LoadLevel("MainMenu");
				}
			}
		}
		else
		{
			LoadNextSceneForFakeEP5Credits();
		}
	}

	private ProgressionDatabase.EChapter GetEChapterFromEpisode(Episode episode)
	{
		switch(episode)
		{
		case Episode.One:
			return ProgressionDatabase.EChapter.CH1;
		case Episode.Two:
			return ProgressionDatabase.EChapter.CH2;
		case Episode.Three:
			return ProgressionDatabase.EChapter.CH3;
		case Episode.Four:
			return ProgressionDatabase.EChapter.CH4;
		case Episode.Five:
			return ProgressionDatabase.EChapter.CH5;
		default:
			// All and FakeFive both land here.
			return ProgressionDatabase.EChapter.Global;
		}
	}

	private bool CanShowSkipButton()
	{
		return creditsArePlaying;
	}
	
	IEnumerator PlayEpisode3Audio()
	{
		AudioCuePlayer.PlayAudioCue(AudioCueSheet_Ep3_EndCredits, AudioCue_Ep3_Ambience, Vector3.zero);
		DialogManager.PlayDialog(DialogCueSheet_Ep3_Credits, DialogCue_Ep3_HopeArrest, Vector3.zero);

		// The waiter counts real time, and the loop yields one frame per Iterate call until it
		// returns false.
		RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
		timer.StartTimer(Delay_Ep3_MireilleZager);
		while (timer.Iterate())
		{
			yield return null;
		}

		DialogManager.PlayDialog(DialogCueSheet_Ep3_Credits, DialogCue_Ep3_MireilleZager, Vector3.zero);
	}

	private void LoadNextSceneForFakeEP5Credits()
	{
		LevelLoadMgr.LoadLevel("CreditsStandalone_Episode5_Fake_PhoneCall", false);
	}
}
