/*
 * Shows total and episode play-time labels while the player wears an athlete costume, and destroys
 * itself where the changing room is unsupported. Awake registers this instance as
 * AtheleteCostume.UIInstance and enables it only for that costume. Enabling and disabling set the
 * widget alpha to 1 or 0, so code that flips IRunnerUI.enabled shows or hides the labels. Start
 * fills the chapter title once, and Update refreshes both times every frame while enabled.
 */
using UnityEngine;

public class RunnerCostumeUI : MonoBehaviour, IRunnerUI
{
	[SerializeField]
	private UIWidget widget;

	[SerializeField]
	private UILabel totalTimeLabel;

	[SerializeField]
	private UILabel episodeTitleLabel;

	[SerializeField]
	private UILabel episodeTimeLabel;

	/// <summary>
	/// Explicit interface implementation forwards to the MonoBehaviour enabled flag, so setting it
	/// through IRunnerUI triggers OnEnable or OnDisable and with it the alpha change.
	/// </summary>
	bool IRunnerUI.enabled
	{
		get
		{
			return base.enabled;
		}
		set
		{
			base.enabled = value;
		}
	}

	private void Awake()
	{
		if (!ChangingRoom.Supported())
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			AtheleteCostume.UIInstance = this;
			// Enabled only when a progression manager exists and its wearer's current costume is
			// an AtheleteCostume; otherwise Update does not run and the labels are not refreshed.
			base.enabled = GlobalSingletonWrapper<ProgressionMgr>.Instance != null && GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer.CurrentCostume is AtheleteCostume;
		}
	}

	private void OnDestroy()
	{
		// Clears the static reference only if it still points here, so a newer instance that
		// registered later stays registered.
		if (AtheleteCostume.UIInstance == this)
		{
			AtheleteCostume.UIInstance = null;
		}
	}

	private void OnEnable()
	{
		widget.alpha = 1f;
	}

	private void OnDisable()
	{
		widget.alpha = 0f;
	}

	private void Start()
	{
		// Chapters outside CH1 to CH5 leave hasTitle false, which blanks the title and hides the
		// episode time by zeroing its label's alpha; Update still writes text into that label.
		bool hasTitle = true;
		string titleLocId = string.Empty;
		switch (GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter)
		{
		case ProgressionDatabase.EChapter.CH1:
			titleLocId = "RunnerCostumeUI83149448";
			break;
		case ProgressionDatabase.EChapter.CH2:
			titleLocId = "RunnerCostumeUI29096094";
			break;
		case ProgressionDatabase.EChapter.CH3:
			titleLocId = "RunnerCostumeUI26229360";
			break;
		case ProgressionDatabase.EChapter.CH4:
			titleLocId = "RunnerCostumeUI75493112";
			break;
		case ProgressionDatabase.EChapter.CH5:
			titleLocId = "RunnerCostumeUI9840180";
			break;
		default:
			hasTitle = false;
			break;
		}
		if (hasTitle)
		{
			episodeTitleLabel.text = HardcodedLocalizedTextManager.getLocalizedString(titleLocId);
		}
		else
		{
			episodeTitleLabel.text = string.Empty;
			episodeTimeLabel.alpha = 0f;
		}
	}

	private void Update()
	{
		totalTimeLabel.text = PlayTimeFormatter.GetTotalGameTime();
		episodeTimeLabel.text = PlayTimeFormatter.GetEpisodeGameTime();
	}
}
