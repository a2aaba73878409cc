/*
 * Tests assorted engine systems on a reset engine loop: time-scale requests, screen fades that
 * chain events, random dialog order, story-gated events, saved quality and audio options, removal
 * of dev commentary, PC resolution defaults, lightmap slot lookup, global threat decay, subtitle
 * timing and pooled audio-cue listeners. CountingEvent is a DynamicEvent that only counts
 * StartEvent calls, so tests can check whether and how often a chained or gated event fires.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SystemsTests
{
	public SystemsTests()
	{
		EngineLoop.Reset();
	}

	class CountingEvent : DynamicEvent
	{
		/// <summary>
		/// Incremented once per StartEvent and never reset, so it counts every call over the test.
		/// </summary>
		public int Starts;

		public override void StartEvent()
		{
			Starts++;
		}
	}

	[Fact]
	public void PauseAndSlowRequestsSetTheTimeScalePauseFirst()
	{
		// Each SafeRequester wraps one request method. While both are held, pause wins; releasing
		// pause falls back to slow, and releasing slow restores the default scale.
		SafeRequester slow = new SafeRequester(TimeManager.RequestSlow);
		SafeRequester pause = new SafeRequester(TimeManager.RequestPause);

		slow.Request();
		Assert.Equal(TimeScales.SlowMotionTimeScale, Time.timeScale);
		pause.Request();
		Assert.Equal(TimeScales.PauseTimeScale, Time.timeScale);
		Assert.True(TimeManager.IsGamePaused());

		pause.Release();
		Assert.Equal(TimeScales.SlowMotionTimeScale, Time.timeScale);
		slow.Release();
		Assert.Equal(TimeScales.DefaultTimeScale, Time.timeScale);
	}

	[Fact]
	public void ScreenFadeEventCallsItsChainedEventOnceWhenTheFadeEnds()
	{
		ScreenColorFade.CreateInstance();
		CountingEvent chained = new GameObject("Chained").AddComponent<CountingEvent>();
		GameObject go = new GameObject("Fade");
		ScreenFade fade = go.AddComponent<ScreenFade>();
		ScreenFadeEvent fadeEvent = go.AddComponent<ScreenFadeEvent>();
		DynamicEventFunctionSpecifier onComplete = new DynamicEventFunctionSpecifier();
		// The fade's completion specifier points at the counting event and is set by reflection,
		// like the fade reference.
		TestScene.SetField(onComplete, "dynamicEvent", chained);
		TestScene.SetField(fadeEvent, "screenFade", fade);
		TestScene.SetField(fadeEvent, "toCallOnFadeComplete", onComplete);

		fadeEvent.StartEvent();
		// At 0.5 s the fade is still running and nothing has been chained. By 1.25 s it has ended,
		// called the chain exactly once and cleared the colour.
		TestScene.Run(0.5f);
		Assert.True(ScreenColorFade.Instance.FadeActive);
		Assert.Equal(0, chained.Starts);

		TestScene.Run(0.75f);
		Assert.Equal(1, chained.Starts);
		Assert.False(ScreenColorFade.Instance.FadeActive);
		Assert.Equal(Color.clear, ScreenColorFade.Instance.GetCurrentFadeColor());
	}

	[Fact]
	public void RandomOrderDialogNeverRepeatsATakeAndSkipsDisabledOnes()
	{
		// Four takes with the fourth disabled. Sixty draws must never repeat the previous take and
		// must cover exactly the three enabled ones.
		DialogCueData data = new DialogCueData { Name = "Idle", Order = DialogCueData.DialogsOrder.RandomOrder };
		foreach (string take in new[] { "VO_Idle01", "VO_Idle02", "VO_Idle03", "VO_Idle04" })
			data.Varients.Add(new DialogVarientData { AudioCueName = take, Enabled = take != "VO_Idle04" });
		DialogCue cue = new DialogCue(data);

		HashSet<string> played = new HashSet<string>();
		string last = null;
		for (int i = 0; i < 60; i++)
		{
			string take = cue.GetNextVarientData().AudioCueName;
			Assert.NotEqual(last, take);
			played.Add(take);
			last = take;
		}
		Assert.Equal(new HashSet<string> { "VO_Idle01", "VO_Idle02", "VO_Idle03" }, played);
	}

	[Fact]
	public void AStoryGatedEventRunsOnlyOnceItsEventIsSetAndThenLocksItselfOut()
	{
		CountingEvent door = new GameObject("GardenDoor").AddComponent<CountingEvent>();
		GameObject gateObject = new GameObject("Gate");
		gateObject.SetActive(false);
		ProgressionRestrictedEvent gate = gateObject.AddComponent<ProgressionRestrictedEvent>();
		// ProgressionRestrictions is already on the object after the restricted event is added.
		// The object stays inactive until both are configured.
		ProgressionRestrictions restrictions = gateObject.GetComponent<ProgressionRestrictions>();
		TestScene.SetField(restrictions, "_eventIDsRequiredToBeSet", new List<string> { "Hope_Tased" });
		TestScene.SetField(restrictions, "_eventIDsRequiredToBeNotSet", new List<string> { "CH4_GARDEN_DOOR_UNLOCKED" });
		TestScene.SetField(restrictions, "_onSatisfiedSetTheseEventIDs", new List<string> { "CH4_GARDEN_DOOR_UNLOCKED" });
		TestScene.SetField(gate, "_dynamicEvent", door);
		gateObject.SetActive(true);
		ProgressionModifierEvent tased = new GameObject("Taser").AddComponent<ProgressionModifierEvent>();
		TestScene.SetField(tased, "_EventIDs", new List<string> { "Hope_Tased" });
		ProgressionMgr.CreateInstance();

		// Before Hope_Tased is set, the gate does nothing. After it, the first call starts the
		// door and sets CH4_GARDEN_DOOR_UNLOCKED, and the not-set rule then blocks the second
		// call.
		gate.StartEvent();
		Assert.Equal(0, door.Starts);
		tased.StartEvent();
		gate.StartEvent();
		gate.StartEvent();

		Assert.Equal(1, door.Starts);
		Assert.True(ProgressionMgr.Instance.HasEventIDTriggered("CH4_GARDEN_DOOR_UNLOCKED"));
	}

	[Fact]
	public void QualityChosenInTheOptionsIsSavedAndAppliedAgainOnTheNextStart()
	{
		TestScene.FreshDataPath();
		GlobalAppController.CreateInstance();
		Quality.Shadows.EValue = Quality.EShadows.Low;
		Quality.FPSCap.Effective.Value = 30;
		GlobalAppController.Instance.SaveGameOptions(true);

		// A new run of the program, where the categories start elsewhere.
		EngineLoop.Reset();
		// High shadows and a 60 cap, including the target frame rate, are set before the
		// controller starts. Finding Low and 30 afterwards proves the saved values were reapplied.
		Quality.Shadows.EValue = Quality.EShadows.High;
		Quality.FPSCap.Effective.Value = 60;
		Application.targetFrameRate = 60;
		GlobalAppController.CreateInstance();

		Assert.Equal(Quality.EShadows.Low, Quality.Shadows.EValue);
		Assert.Equal(30, Application.targetFrameRate);
	}

	[Fact]
	public void WithCommentaryIconsTurnedOffTheRoomsDevCommentaryIsRemovedAtStart()
	{
		TestScene.FreshDataPath();
		GlobalAppController.CreateInstance();
		GlobalAppController.Instance.LoadGameOptions().IsDevCommentaryIconsOn = false;
		GameObject commentary = new GameObject("DevCommentary");
		// Only the object flagged as dev commentary is removed. A destroyed Unity object compares
		// equal to null, hence the == checks.
		TestScene.SetField(commentary.AddComponent<OptionsExecutor>(), "_isDevCommentary", true);
		GameObject poster = new GameObject("Poster");
		poster.AddComponent<OptionsExecutor>();

		TestScene.Run(0.05f);

		Assert.True(commentary == null);
		Assert.False(poster == null);
	}

	[Fact]
	public void TheSavedVolumesReachTheAudioCategoriesAndAnOptionsChangeFollowsClamped()
	{
		TestScene.FreshDataPath();
		new GameObject("CriWare").AddComponent<CriWareInitializer>();
		GlobalAppController.CreateInstance();
		GameOptionsSaveData options = GlobalAppController.Instance.LoadGameOptions();
		options.SfxVolume = 0.3f;
		options.MusicVolume = 0.5f;

		// SyncAll pushes the saved volumes to the library's categories. The later 1.5 music volume
		// reaches User_Music as 1, so changes after the sync are followed and clamped.
		UserVolumeControl.SyncAll();
		options.MusicVolume = 1.5f;

		// What the audio library was told, per category.
		Dictionary<string, float> volumes = (Dictionary<string, float>)typeof(CriAtom)
			.GetField("s_CategoryVolumes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.Equal(0.3f, volumes["User_SFX"]);
		Assert.Equal(options.VoiceVolume, volumes["User_VO"]);
		Assert.Equal(1f, volumes["User_Music"]);
	}

	[Fact]
	public void PCDefaultsWithoutSavedQualityPickTheSupportedResolutionClosestTo720p()
	{
		TestScene.FreshDataPath();
		// Starting from 1920x1080, LoadPCDefaults with no saved quality should pick 1280x720 and a
		// 60 FPS cap.
		Screen.SetResolution(1920, 1080, true);

		Quality.AutoDetection.LoadPCDefaults();

		Assert.Equal(1280, Screen.width);
		Assert.Equal(720, Screen.height);
		Assert.Equal(60, Quality.FPSCap.Effective.Value);
	}

	[Fact]
	public void ASceneLightmapFindsItsSlotAgainAfterAnEarlierSlotIsRemoved()
	{
		LightmapData[] slots = new LightmapData[3];
		for (int i = 0; i < slots.Length; i++)
			slots[i] = new LightmapData { lightmapFar = new Texture2D(4, 4), lightmapNear = new Texture2D(4, 4) };
		LightmapSettings.lightmaps = slots;
		// The scene lightmap matches a slot by its far and near textures, here those of slot 2.
		SceneLightmap lightmap = new SceneLightmap { LightmapFar = slots[2].lightmapFar, LightmapNear = slots[2].lightmapNear };
		Assert.Equal(2, lightmap.FindLightmapIndex());

		Assert.True(LightmapSettingsUtil.RemoveAt(0));

		// Removing slot 0 shifts the match down to index 1 and leaves only two slots, so index 2
		// becomes invalid.
		Assert.Equal(1, lightmap.FindLightmapIndex());
		Assert.False(LightmapSettingsUtil.IsIndexValid(2));
	}

	[Fact]
	public void AStimulusRaisesTheGlobalThreatWhichFallsBackAStepAMinuteUnlessReconfirmed()
	{
		GlobalThreatLevelManager threat = new GameObject("Threat").AddComponent<GlobalThreatLevelManager>();
		SuspicionStimuliEvent stimulus = new GameObject("Stimulus").AddComponent<SuspicionStimuliEvent>();
		// A raise of 2 steps lands on HIGH, two steps above GUARDED, where the decay ends.
		TestScene.SetField(stimulus, "threatLevelRaiseAmount", 2);

		stimulus.StartEvent();
		Assert.Equal(GlobalThreatLevel.HIGH, threat.CurrentThreatLevel);

		// With 0.25 s steps, reconfirming at 45 s restarts the minute, so the level is still HIGH
		// at 90 s. At 110 s, 65 s after the reconfirm, it has dropped to ELEVATED, and 60 s later
		// to GUARDED, the minimum.
		TestScene.Run(45f, 0.25f);
		threat.ReconfirmThreat();
		TestScene.Run(45f, 0.25f);
		Assert.Equal(GlobalThreatLevel.HIGH, threat.CurrentThreatLevel);

		TestScene.Run(20f, 0.25f);
		Assert.Equal(GlobalThreatLevel.ELEVATED, threat.CurrentThreatLevel);
		TestScene.Run(60f, 0.25f);
		Assert.Equal(GlobalThreatLevel.GUARDED, threat.CurrentThreatLevel);
		Assert.False(threat.CurrentThreatLevelIsAboveMinimum());
	}

	[Fact]
	public void AVoiceLineShowsItsSubtitleForTheSubtitlesTimeWhileItsSheetIsRequested()
	{
		// The dialog cue sheet a scene's requester would load, as the game ships it.
		string folder = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Dialog");
		// The sheet is written under Resources/Dialog beside the test binary and deleted in
		// finally.
		Directory.CreateDirectory(folder);
		string sheetFile = Path.Combine(folder, "TestVoice.xml");
		File.WriteAllText(sheetFile,
			"<DialogCueSheet><DialogCueData Name=\"Greeting\" Order=\"SequentialLoop\"><Varients>" +
			"<DialogVarientData AudioCueName=\"VO_Greeting01\"><Subtitle><Text>Hello.</Text><TimeDisplayed>2</TimeDisplayed></Subtitle></DialogVarientData>" +
			"</Varients></DialogCueData></DialogCueSheet>");
		try
		{
			new GameObject("CriWare").AddComponent<CriWareInitializer>();
			AudioCuePlayer.InitializePool(true);
			DialogEngine engine = new GameObject("Dialog").AddComponent<DialogEngine>();
			Voice voice = new GameObject("Hope").AddComponent<Voice>();
			// While the requester holds the sheet, the cue plays and its subtitle shows for
			// TimeDisplayed, 2 s: it is present at 1.5 s and gone at 2.5 s.
			DialogCueSheetRequester requester = new DialogCueSheetRequester("TestVoice", true);

			Assert.NotNull(voice.PlayDialog("TestVoice", "Greeting", true));
			Assert.Equal("Hello.", Assert.Single(engine.ActiveScenes).Subtitle.Text);
			TestScene.Run(1.5f);
			Assert.Single(engine.ActiveScenes);
			TestScene.Run(1f);
			Assert.Empty(engine.ActiveScenes);

			// Disposing the requester unloads the sheet, so the cue no longer exists and
			// PlayDialog returns null.
			requester.Dispose();
			Assert.False(DialogManager.DoesCueExist("TestVoice", "Greeting"));
			Assert.Null(voice.PlayDialog("TestVoice", "Greeting", true));
		}
		finally
		{
			File.Delete(sheetFile);
		}
	}

	[Fact]
	public void ACuesFinishListenerIsNotCalledAgainForTheNextCueItsPooledPlayerPlays()
	{
		new GameObject("CriWare").AddComponent<CriWareInitializer>();
		AudioCuePlayer.InitializePool(true);
		int finishes = 0;
		AudioCuePlayer first = AudioCuePlayer.PlayAudioCue("SFX", "Beep", Vector3.zero);
		first.OnCueFinished += () => finishes++;
		TestScene.Run(0.1f);
		// The Beep finishes within 0.1 s and calls its listener once.
		Assert.Equal(1, finishes);

		// The pool hands its 32 players out in turn, so the 32nd cue gets the first player back.
		AudioCuePlayer reused = null;
		for (int i = 0; i < 32; i++)
		{
			reused = AudioCuePlayer.PlayAudioCue("SFX", "Boop", Vector3.zero);
		}
		Assert.Same(first, reused);
		TestScene.Run(0.1f);

		// The player was reused for Boop, and the Beep's listener must not fire again.
		Assert.Equal(1, finishes);
	}
}
