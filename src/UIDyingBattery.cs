/*
 * Singleton overlay that plays battery-low, recovery and loading-circle animations. Create
 * instantiates the prefab only when no instance exists, parents it under the network bar UI if
 * there is one, and hides it. Remove destroys the instance and unloads unused assets. Display
 * shows the panel, resets the elements to hidden at 0%, and then starts the mode's coroutine,
 * which drives fades and blinks through UIDyingBatteryElement and iTween. Hide closes the panel,
 * while the Create and Destroy modes only get the reset. A panel alpha above zero is what keeps
 * the loading circle spinning.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIDyingBattery : Singleton<UIDyingBattery>
{
	public enum Mode
	{
		Create = 99,
		Destroy = 88,
		Recovery = 1,
		BatteryLow = 2,
		LoadingCircle = 4,
		Hide = 3,
	}
	/// <summary>
	/// Bar width in pixels at 100%, scaled by the recovered fraction in OnRecoverUpdate.
	/// </summary>
	private const int BAR_WIDTH = 172;
	private const string STRING_PERCENTS = "%";
	private const float ALPHA_ZERO = 0.0f;
	private const float ALPHA_FULL = 1.0f;

	[SerializeField]
	private UIPanel _panel;
	[SerializeField]
	private UIDyingBatteryElement _background;
	[SerializeField]
	private UIDyingBatteryElement _batteryFull;
	[SerializeField]
	private UIDyingBatteryElement _batteryEmpty;
	[SerializeField]
	private UIDyingBatteryElement _batteryBar;
	[SerializeField]
	private UIDyingBatteryElement _batteryBarMin;
	[SerializeField]
	private UIDyingBatteryElement _percentageLabel;
	[SerializeField]
	private UIDyingBatteryElement _loadingCircle;

	public static void Create()
	{
		UIDyingBattery dyingBattery = InstantiateDyingBatteryUI();
		if (dyingBattery != null)
		{
			dyingBattery.Init();
		}
	}

	public static void Remove()
	{
		if (Singleton<UIDyingBattery>.Instance != null)
		{
			OnCloseDyingBatteryUI(Singleton<UIDyingBattery>.Instance);
		}
	}

	public void Init()
	{
		_background.Enabled = false;
		_panel.alpha = ALPHA_ZERO;
	}

	public void Destroy()
	{
		GameObject.Destroy(gameObject);
	}

	/// <summary>
	/// Each mode reads only some parameters; e.g. loadingCircleDuration matters only for
	/// LoadingCircle, and percents is ignored by it.
	/// </summary>
	public void Display(Mode mode, int percents, float fadeInDuration, float fadeOutDuration, float blinkDuration, int blinksCount, float delayBeforeRestore, float restoreDuration, float loadingCircleDuration, Color backgroundColor)
	{
		_panel.alpha = ALPHA_FULL;

		_background.Color = backgroundColor;
		_batteryEmpty.Enabled = false;
		_batteryFull.Enabled = false;
		_batteryBar.Enabled = false;
		_batteryBarMin.Enabled = false;
		_percentageLabel.Text = "0" + STRING_PERCENTS;
		_loadingCircle.Enabled = false;

		switch (mode)
		{
			case Mode.BatteryLow:
				PlayBatteryLowAnimation(percents, blinkDuration, blinksCount);
				break;
			case Mode.Recovery:
				PlayRecoveryAnimation(percents, fadeInDuration, fadeOutDuration, blinkDuration, blinksCount, delayBeforeRestore, restoreDuration);
				break;
			case Mode.LoadingCircle:
				PlayLoadingCircleAnimation(loadingCircleDuration);
				break;
			case Mode.Hide:
				Close();
				break;
		}
	}

	public void Close()
	{
		_background.Enabled = false;
		_panel.alpha = ALPHA_ZERO;
	}

	private void Update()
	{
		// Spins at 400 degrees per second about negative Z while the panel is visible, even when
		// the circle itself is disabled.
		if (_panel.alpha > ALPHA_ZERO)
		{
			_loadingCircle.transform.Rotate(0, 0, Time.deltaTime * -400f);
		}
	}

	private void PlayRecoveryAnimation(int percents, float fadeInDuration, float fadeOutDuration, float blinkDuration, int blinksCount, float delayBeforeRestore, float restoreDuration)
	{
		_batteryFull.Enabled = true;
		_batteryBarMin.Enabled = false;
		_batteryBar.Enabled = true;
		_batteryBar.Width = 0;
		_percentageLabel.Text = "0" + STRING_PERCENTS;
		_loadingCircle.Enabled = false;
		_background.Enabled = false;

		StartCoroutine(RecoveryAnimationCoroutine(percents, fadeInDuration, fadeOutDuration, blinkDuration, blinksCount, delayBeforeRestore, restoreDuration));
	}

	/// <summary>
	/// Fades in, blinks blinksCount times (half off, half on), fills to percents over
	/// delayBeforeRestore plus restoreDuration, fades out, then closes. E.g. fadeIn 0.5, 3 blinks
	/// of 0.4, delay 0.2, restore 1 and fadeOut 0.5 total 3.4 seconds.
	/// </summary>
	private IEnumerator RecoveryAnimationCoroutine(int percents, float fadeInDuration, float fadeOutDuration, float blinkDuration, int blinksCount, float delayBeforeRestore, float restoreDuration)
	{
		//Fade In
		_batteryFull.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, fadeInDuration);
		_batteryBar.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, fadeInDuration);
		_percentageLabel.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, fadeInDuration);

		yield return new WaitForSeconds(fadeInDuration);

		//Blink
		for (int i = 0; i < blinksCount; ++i)
		{
			_batteryFull.Enabled = false;
			_batteryBar.Enabled = false;
			_percentageLabel.Enabled = false;

			yield return new WaitForSeconds(blinkDuration * 0.5f);

			_batteryFull.Enabled = true;
			_batteryBar.Enabled = true;
			_percentageLabel.Enabled = true;

			yield return new WaitForSeconds(blinkDuration * 0.5f);
		}

		//Recover
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", percents / 100.0f, "time", restoreDuration, "delay", delayBeforeRestore, "onUpdate", "OnRecoverUpdate", "easetype", iTween.EaseType.easeInOutQuad));

		// Waits the tween's delay plus time, so the fade-out starts once the bar reaches
		// percents/100, e.g. 0.75 for 75.
		yield return new WaitForSeconds(delayBeforeRestore + restoreDuration);

		//Fade Out
		_batteryFull.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, fadeOutDuration);
		_batteryBar.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, fadeOutDuration);
		_percentageLabel.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, fadeOutDuration);

		yield return new WaitForSeconds(fadeOutDuration);

		Close();
	}

	/// <summary>
	/// iTween calls this by message name with the tween value. It sets the label to the rounded
	/// percentage and resizes the bar only when that text changes or reads 0%. E.g. 0.5 gives 50%
	/// and width ceil(172 * 0.5) = 86.
	/// </summary>
	void OnRecoverUpdate(float percent)
	{
		_batteryBar.Enabled = true;

		string tempPercentageStr = _percentageLabel.Text;

		_percentageLabel.Text = Mathf.RoundToInt(percent * 100) + STRING_PERCENTS;

		if (!tempPercentageStr.Equals(_percentageLabel.Text) || (_percentageLabel.Text.Equals("0" + STRING_PERCENTS)))
		{
			_batteryBar.Width = Mathf.CeilToInt(BAR_WIDTH * percent);
		}
	}

	private void PlayBatteryLowAnimation(int percents, float blinkDuration, int blinksCount)
	{
		_batteryEmpty.Enabled = true;
		_batteryBarMin.Enabled = true;
		_batteryBar.Enabled = false;
		_percentageLabel.Text = percents + STRING_PERCENTS;
		_loadingCircle.Enabled = false;
		_background.Enabled = false;

		StartCoroutine(BatteryLowAnimationCoroutine(percents, blinkDuration, blinksCount));
	}

	/// <summary>
	/// Each half-blink fades over half the duration and then holds 30% of that longer; e.g.
	/// blinkDuration 1 waits 0.65 s per half, 1.3 s per blink. The elements end faded out, and the
	/// panel stays visible.
	/// </summary>
	private IEnumerator BatteryLowAnimationCoroutine(int percents, float blinkDuration, int blinksCount)
	{
		for (int i = 0; i < blinksCount; ++i)
		{
			_batteryEmpty.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, blinkDuration * 0.5f);
			_batteryBarMin.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, blinkDuration * 0.5f);
			_percentageLabel.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, blinkDuration * 0.5f);

			yield return new WaitForSeconds(blinkDuration * 0.5f + (blinkDuration * 0.5f) * 0.3f);

			_batteryEmpty.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, blinkDuration * 0.5f);
			_batteryBarMin.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, blinkDuration * 0.5f);
			_percentageLabel.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, blinkDuration * 0.5f);

			yield return new WaitForSeconds(blinkDuration * 0.5f + (blinkDuration * 0.5f) * 0.3f);
		}
	}

	private void PlayLoadingCircleAnimation(float duration)
	{
		_batteryFull.Enabled = false;
		_batteryEmpty.Enabled = false;
		_loadingCircle.Enabled = false;
		_background.Enabled = false;

		StartCoroutine(LoadingCirlcleAnimation(duration));
	}

	/// <summary>
	/// Fades the circle in over 0.5 s, waits duration, then fades the circle out and the background
	/// in; it does not close the panel.
	/// </summary>
	private IEnumerator LoadingCirlcleAnimation(float duration)
	{
		float time = 0.5f;
		_loadingCircle.Enabled = true;
		_loadingCircle.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, time);

		yield return new WaitForSeconds(duration);

		_background.Enabled = true;
		_loadingCircle.ChangeAlpha(ALPHA_FULL, ALPHA_ZERO, time);
		_background.ChangeAlpha(ALPHA_ZERO, ALPHA_FULL, time);
	}

	private static UIDyingBattery InstantiateDyingBatteryUI()
	{
		// Returns null when an instance already exists, so Create leaves an existing overlay
		// untouched.
		if (Singleton<UIDyingBattery>.Instance == null)
		{
			GameObject dyingBatteryPrefab = WorldProperties.Instance.LoadUIDyingBatter();
			GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(dyingBatteryPrefab);

			UIDyingBattery uiDyingBattery = gameObject.GetComponent<UIDyingBattery>();

			if (UINetworkBar.Instance != null)
			{
				UINetworkBar.Instance.ParentToUI(gameObject.transform);
			}

			return uiDyingBattery;
		}

		return null;
	}

	private static void OnCloseDyingBatteryUI(UIDyingBattery uiDyingBattery)
	{
		uiDyingBattery.Destroy();
		uiDyingBattery = null;

		Resources.UnloadUnusedAssets();
	}
}
