using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UITests
{
	public UITests()
	{
		EngineLoop.Reset();
	}

	static GenericUIClickButtonCallback AddButton(GameObject parent, string name)
	{
		GameObject button = new GameObject(name);
		button.transform.parent = parent.transform;
		return button.AddComponent<GenericUIClickButtonCallback>();
	}

	[Fact]
	public void DifficultySelectWindowReportsTheModeClickedOnceAndCloses()
	{
		GameObject go = new GameObject("DifficultySelect");
		go.SetActive(false);
		UIMainMenuDifficultySelectWindow window = go.AddComponent<UIMainMenuDifficultySelectWindow>();
		GenericUIClickButtonCallback close = AddButton(go, "Close");
		GenericUIClickButtonCallback story = AddButton(go, "Story");
		TestScene.SetField(window, "closeButton", close);
		TestScene.SetField(window, "storyModeButton", story);
		List<UIMainMenuDifficultySelectWindow.ButtonType> clicked = new List<UIMainMenuDifficultySelectWindow.ButtonType>();

		window.Show(clicked.Add);
		Assert.True(go.activeSelf);
		story.SendMessage("OnClick");

		Assert.Equal(new[] { UIMainMenuDifficultySelectWindow.ButtonType.StoryMode }, clicked);
		Assert.False(go.activeSelf);

		window.Show(clicked.Add);
		close.SendMessage("OnClick");
		Assert.Equal(UIMainMenuDifficultySelectWindow.ButtonType.Close, clicked[1]);
		Assert.Equal(2, clicked.Count);
	}

	[Fact]
	public void ClickButtonCallsEachCallbackOnceWithItsArgument()
	{
		GenericUIClickButtonCallback button = new GameObject("Button").AddComponent<GenericUIClickButtonCallback>();
		List<string> calls = new List<string>();
		System.Action<string> record = calls.Add;

		button.RegisterCallback(record, "a");
		button.RegisterCallback(record, "b");
		button.RegisterCallback(record, "a");
		button.SendMessage("OnClick");

		Assert.Equal(new[] { "a", "b" }, calls);
	}

	[Fact]
	public void ZappingTextSpellsOutItsTextOnUnscaledTimeThenReportsDone()
	{
		GameObject go = new GameObject("Label");
		UILabel label = go.AddComponent<UILabel>();
		ZappingText zapping = go.AddComponent<ZappingText>();
		zapping.MainText = "ARE YOU SURE";
		bool done = false;
		Time.timeScale = 0f;

		zapping.Show(() => done = true);
		TestScene.Run(0.1f);
		Assert.True(zapping.IsZapping);
		Assert.StartsWith("ARE", label.text);
		Assert.NotEqual("ARE YOU SURE", label.text);
		Assert.False(done);

		TestScene.Run(0.2f);
		Assert.False(zapping.IsZapping);
		Assert.Equal("ARE YOU SURE", label.text);
		Assert.True(done);
	}

	[Fact]
	public void GroupToggleFadesOnlyTheNamedGroup()
	{
		GameObject buttons = new GameObject("Buttons");
		UIPanel buttonsPanel = buttons.AddComponent<UIPanel>();
		GameObject other = new GameObject("Other");
		UIPanel otherPanel = other.AddComponent<UIPanel>();
		UIGroupToggle toggle = new GameObject("Toggle").AddComponent<UIGroupToggle>();
		TestScene.SetField(toggle, "groups", new[]
		{
			new UIGroupToggle.Group { name = "NetworkModeButtonGroup", members = new[] { buttons } },
			new UIGroupToggle.Group { name = "Other", members = new[] { other } },
		});

		toggle.FadeOutGroup("NetworkModeButtonGroup", 0.5f);
		TestScene.Run(0.25f);
		Assert.InRange(buttonsPanel.alpha, 0.1f, 0.9f);
		TestScene.Run(0.5f);

		Assert.Equal(0f, buttonsPanel.alpha, 3);
		Assert.Equal(1f, otherPanel.alpha, 3);
	}

	[Fact]
	public void SubwindowCloseButtonTellsTheOpenerAndRemovesTheWindow()
	{
		GameObject go = new GameObject("Subwindow");
		go.SetActive(false);
		UINetworkSubwindowRoot window = go.AddComponent<UINetworkSubwindowRoot>();
		GenericUIClickButtonCallback close = AddButton(go, "Close");
		TestScene.SetField(window, "closeButton", close);
		int closed = 0;
		window.OnSubwindowCloseDelegate += () => closed++;
		go.SetActive(true);
		TestScene.Run(1f / 64f);

		close.SendMessage("OnClick");
		TestScene.Run(1f / 64f);

		Assert.Equal(1, closed);
		Assert.True(window == null);
	}

	[Fact]
	public void OptionsSliderSavesOnlyWhenTheMenuSavesAndReportsRestartChanges()
	{
		GameObject go = new GameObject("MusicVolume");
		UISlider slider = go.AddComponent<UISlider>();
		UIMainMenuOptionsSliderElement element = go.AddComponent<UIMainMenuOptionsSliderElement>();
		TestScene.SetField(element, "requiresRestart", true);
		List<float> saved = new List<float>();

		element.InitializeValue(0.5f, saved.Add);
		Assert.Equal(0.5f, slider.value, 3);
		Assert.False(element.HasChangesRequiringRestart());

		slider.value = 0.75f;
		Assert.Empty(saved);
		Assert.True(element.HasChangesRequiringRestart());

		element.SaveOutOptions();
		Assert.Equal(new[] { 0.75f }, saved);
		Assert.False(element.HasChangesRequiringRestart());
	}

	[Fact]
	public void SkipButtonSkipsOnlyDuringACinematicThatAllowsIt()
	{
		UINetworkSkipButton skip = new GameObject("Skip").AddComponent<UINetworkSkipButton>();
		bool canSkip = true;
		int skips = 0;
		skip.CanSkip += () => canSkip;
		skip.SkipToNextCineBlock += () => skips++;

		skip.SendMessage("OnClick");
		Assert.Equal(0, skips);

		skip.OnCinematicModeChange(true);
		skip.SendMessage("OnClick");
		Assert.Equal(1, skips);

		canSkip = false;
		skip.SendMessage("OnClick");
		Assert.Equal(1, skips);
	}

	[Fact]
	public void ToastsShowOneAfterAnotherForTheirOwnTime()
	{
		GameObject go = new GameObject("Menus");
		go.SetActive(false);
		UIMenuManager menus = go.AddComponent<UIMenuManager>();
		UILabel label = new GameObject("Toast").AddComponent<UILabel>();
		TestScene.SetField(menus, "toastLabel", label);
		go.SetActive(true);

		menus.LaunchToastMessage(new UIToastMessage("first", 0.5f));
		menus.LaunchToastMessage(new UIToastMessage("second", 1f));
		Assert.Equal("first", label.text);
		TestScene.Run(0.75f);
		Assert.Equal("second", label.text);
		TestScene.Run(1f);

		Assert.Null(menus.CurrentToast);
		Assert.False(label.gameObject.activeSelf);
	}

	[Fact]
	public void TimeStampEventStartsTheRecordingClockAtItsTimeAndStopsIt()
	{
		GameObject recordingObject = new GameObject("Recording");
		recordingObject.SetActive(false);
		UIRecording recording = recordingObject.AddComponent<UIRecording>();
		GameObject stamp = new GameObject("TimeStamp");
		UILabel label = stamp.AddComponent<UILabel>();
		UITimeStampUpdater updater = stamp.AddComponent<UITimeStampUpdater>();
		TestScene.SetField(recording, "timeStampUpdater", updater);
		recordingObject.SetActive(true);
		UITimeStampEvent timeStampEvent = new GameObject("Event").AddComponent<UITimeStampEvent>();
		UITimeStampEvent.SerializableTime startTime = new UITimeStampEvent.SerializableTime();
		TestScene.SetField(startTime, "hour", 8);
		TestScene.SetField(startTime, "min", 30);
		TestScene.SetField(timeStampEvent, "startTime", startTime);

		timeStampEvent.StartEvent();
		Assert.Equal("08:30:00", label.text);
		TestScene.Run(2f);
		Assert.Equal("08:30:02", label.text);

		timeStampEvent.StopEvent();
		TestScene.Run(2f);
		Assert.Equal("08:30:02", label.text);
	}

	[Fact]
	public void CinematicSkipButtonShowsForAWhileAndSkipsWhenAllowed()
	{
		GameObject root = new GameObject("SkipRoot");
		root.SetActive(false);
		UICinematicSkipRoot skipRoot = root.AddComponent<UICinematicSkipRoot>();
		GameObject buttonObject = new GameObject("Skip");
		buttonObject.transform.parent = root.transform;
		UICinematicSkipButton button = buttonObject.AddComponent<UICinematicSkipButton>();
		TestScene.SetField(skipRoot, "skipButton", button);
		root.SetActive(true);
		bool canSkip = false;
		int skips = 0;

		skipRoot.Subscribe(SkipButtonClientFactory.Create(() => canSkip, () => skips++));
		TestScene.Run(0.5f);
		Assert.True(buttonObject.activeSelf);
		button.SendMessage("OnClick");
		Assert.Equal(0, skips);
		canSkip = true;
		button.SendMessage("OnClick");
		Assert.Equal(1, skips);

		TestScene.Run(3f);
		Assert.False(buttonObject.activeSelf);
	}

	[Fact]
	public void LanguageListOffersTheShownLanguagesAndKeepsTheOneSaved()
	{
		TestScene.FreshDataPath();
		GameObject go = new GameObject("Languages");
		UIPopupList popupList = go.AddComponent<UIPopupList>();
		UIMainMenuOptionsDropDownElement element = go.AddComponent<UIMainMenuOptionsDropDownElement>();

		LanguageDropDownInitializer.Initialize(element);
		Assert.Contains("French", popupList.items);
		Assert.DoesNotContain("Japanese", popupList.items);
		Assert.Equal(LocalizationManager.GetCurrentLanguage().ToString(), popupList.value);

		popupList.SelectItem(popupList.items.IndexOf("German"), false);
		element.SaveOutOptions();

		Assert.True(LocalizationManager.IsOverridingLanguage);
		Assert.Equal(LocalizationManager.Languages.German, LocalizationManager.OverridingLanguage);
	}
}
