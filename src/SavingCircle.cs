/*
 * Shows a spinning circle with a status label, then fades it out once a countdown ends.
 * Instantiate clones the prefab, parents it under the UI and sets the label text before Start
 * runs; Start hides the parts and calls Show. Show turns everything on, requests the camera label
 * fade and the item popup hide, and starts a three-second countdown. Update runs that countdown
 * only while no save is queued, then TurnOff fades the panel out and releases both requests.
 * OnCompleteAlpha finishes the fade-out by hiding the parts and stopping the spin.
 */
using UnityEngine;


[RequireComponent(typeof(UIPanel))]
public class SavingCircle : MonoBehaviour
{
	public enum CircleType
	{
		None,
		Saving,
		Restoring,
		Loading,
	}
	
	[SerializeField] private UISprite circleBody;
	[SerializeField] private UILabel savingText;
	
	/// <summary>
	/// Fade times are for the full 0 to 1 alpha range and are scaled by the distance left, so
	/// fading out from alpha 0.6 takes 1.0 * 0.6 = 0.6 seconds.
	/// </summary>
	private const float FADE_TIME_OUT = 1.0f;
	/// <summary>
	/// Zero makes the fade-in instant, because AlphaControl then takes its no-tween branch.
	/// </summary>
	private const float FADE_TIME_IN = 0.0f;
	private const float TIME_TO_START_FADE_OUT = 3.0f;
	private const float ROTATION_SPEED = 400.0f;
	
	private UIPanel uiPanel;
	private SafeRequester cameraFadeRequester;
	private SafeRequester itemPopupHideRequester;
	
	/// <summary>
	/// Set to TIME_TO_START_FADE_OUT by StartTimer; when its Update reports true, Update calls
	/// TurnOff.
	/// </summary>
	private Util.CountDownTimer timer;
	
	/// <summary>
	/// isSpinning stays true through the fade-out and is cleared only in OnCompleteAlpha, so the
	/// circle keeps turning while it fades.
	/// </summary>
	private bool isSpinning;
	/// <summary>
	/// Cleared at the start of TurnOff, so the countdown stops before the fade-out begins.
	/// </summary>
	private bool isShowing;
	/// <summary>
	/// Set while an iTween alpha tween runs, so Show can stop a fade-out that is still going.
	/// </summary>
	private bool isFading;
	
	#region Instantiate
	/// <summary>
	/// Returns the cloned root object, or null if the clone is not a GameObject; the label text is
	/// set here, before Start calls Show.
	/// </summary>
	public static GameObject Instantiate(CircleType circleType)
	{
		GameObject go = Object.Instantiate(WorldProperties.Instance.UISaveTriggeredToast) as GameObject;
		
		if(go != null)
		{
			UINetworkBar.Instance.ParentToUI(go.transform);
			GetFrom(go).SetCircleType(circleType);
		}
		
		return go;
	}
	
	/// <summary>
	/// The root must carry a SavingRoot component whose SavingCircle field is assigned in the
	/// inspector.
	/// </summary>
	public static SavingCircle GetFrom(GameObject root)
	{
		return root.GetComponent<SavingRoot>().SavingCircle;
	}
	#endregion
	
	#region Unity Callbacks
	void Awake()
	{
		uiPanel = GetComponent<UIPanel>();
		// Starts fully transparent, so the first AlphaControl(true) measures its distance from
		// alpha 0.
		SetAlpha(0.0f);
	}
	
	void Start()
	{
		circleBody.gameObject.SetActive(false);
		savingText.gameObject.SetActive(false);
		
		if(UINetworkBar.Instance != null)
		{
			cameraFadeRequester = new SafeRequester(UINetworkBar.Instance.CameraNameLabel.RequestFade);
		}
		if(ItemPickUpToast.Instance != null)
		{
			itemPopupHideRequester = new SafeRequester(ItemPickUpToast.Instance.RequestHide);
		}
		Show();
	}
	
	void OnDestroy()
	{
		if(cameraFadeRequester != null)
		{
			cameraFadeRequester.Release();
		}
		if(itemPopupHideRequester != null)
		{
			itemPopupHideRequester.Release();
		}
	}
	
	void Update()
	{
		if(isShowing)
		{
			// The countdown is paused while a save is queued; with no SaveLoadMgr instance it runs
			// anyway.
			if(GlobalSingletonWrapper<SaveLoadMgr>.Instance == null || GlobalSingletonWrapper<SaveLoadMgr>.Instance.SaveQueued == false)
			{
				if(timer.Update(TimeManager.CappedRealtimeDeltaTime))
				{
					TurnOff();
				}
			}
		}
		
		if(isSpinning)
		{
			// Uses real time, so the spin keeps going at 400 degrees per second even when the time
			// scale is changed.
			circleBody.transform.Rotate(0.0f, 0.0f, TimeManager.RealtimeDeltaTime * ROTATION_SPEED);
			circleBody.MarkAsChanged();
		}
	}
	#endregion
	
	public void SetCircleType(CircleType circleType)
	{
		switch(circleType)
		{
			case CircleType.Saving:
			{
				savingText.text = HardcodedLocalizedTextManager.getLocalizedString("SavingCircle59494728");
				break;
			}
			case CircleType.Restoring:
			{
				savingText.text = HardcodedLocalizedTextManager.getLocalizedString("SavingCircle34824256");
				break;
			}
			case CircleType.Loading:
			{
				savingText.text = HardcodedLocalizedTextManager.getLocalizedString("SavingCircle52159960");
				break;
			}
			default:
			{
				// CircleType.None and any other value leave the label empty.
				savingText.text = string.Empty;
				break;
			}
		}
	}
	
	public void Show()
	{
		if(isFading)
		{
			// Stops a fade-out that is still running so its OnCompleteAlpha cannot hide the circle
			// after it has been shown again; calling Show again also resets the countdown to three
			// seconds.
			iTween.Stop(gameObject);
		}
		
		TurnOn();
		StartTimer();
	}
	
	private void TurnOn()
	{
		circleBody.gameObject.SetActive(true);
		savingText.gameObject.SetActive(true);
		
		AlphaControl(true);
		
		if(cameraFadeRequester != null)
		{
			// Each Request here is paired with a Release in TurnOff, and OnDestroy releases as
			// well.
			cameraFadeRequester.Request();
		}
		if(itemPopupHideRequester != null)
		{
			itemPopupHideRequester.Request();
		}
		
		if(UINetwork.Instance != null)
		{
			UINetwork.Instance.ShowHackerLevel(false);
		}
		
		isSpinning = true;
		isShowing = true;
	}
	
	private void StartTimer()
	{
		timer.TimeLeft = TIME_TO_START_FADE_OUT;
		timer.Running = true;
	}
	
	private void TurnOff()
	{
		isShowing = false;
		AlphaControl(false);
		if(cameraFadeRequester != null)
		{
			cameraFadeRequester.Release();
		}
		if(itemPopupHideRequester != null)
		{
			itemPopupHideRequester.Release();
		}
	}
	
	
	#region Alpha Control
	void AlphaControl(bool isShow)
	{
		float startAlpha = uiPanel.alpha;
		float endAlpha = isShow ? 1.0f : 0.0f;
		
		float deltaAlpha = Mathf.Abs(endAlpha - startAlpha);
		
		//Please check out ITween FadeTo for where these numbers come from.
		//I'm putting my time into UIPanel, not into this :(
		float fadeTime = (isShow ? FADE_TIME_IN : FADE_TIME_OUT) * deltaAlpha;
		
		// Fade-in always lands in the else branch because FADE_TIME_IN is zero, and so does a
		// fade-out that starts at alpha 0.
		if(fadeTime > 0.0f)
		{
			isFading = true;
			// iTween calls OnUpdateAlpha and OnCompleteAlpha by name on this object and passes
			// isShow to the completion handler; ignoretimescale keeps the fade running when the
			// game's time scale is changed.
			iTween.ValueTo(gameObject,
								iTween.Hash(
								            "from", startAlpha,
								            "to", endAlpha,
								            "time", fadeTime,
								            "delay", 0,
								            "onupdate", "OnUpdateAlpha",
								            "onupdatetarget", gameObject,
								            "oncomplete", "OnCompleteAlpha",
								            "oncompletetarget", gameObject,
								            "oncompleteparams", isShow,
								            "ignoretimescale", true,
								            "easetype", iTween.EaseType.linear));
		}
		else
		{
			SetAlpha(endAlpha);
			// Calling the completion handler directly makes the instant case end the same way a
			// tween would.
			OnCompleteAlpha(isShow);
		}
	}
	
	void OnUpdateAlpha(float val)
	{
		SetAlpha(val);
	}
	
	void SetAlpha(float val)
	{
		uiPanel.alpha = val;
	}
	
	void OnCompleteAlpha(bool isShow)
	{
		// Only a fade-out hides the parts, brings the hacker level back and stops the spin.
		if(isShow == false)
		{
			circleBody.gameObject.SetActive(false);
			savingText.gameObject.SetActive(false);
			if(UINetwork.Instance != null)
			{
				UINetwork.Instance.ShowHackerLevel(true);
			}
			isSpinning = false;
		}
		isFading = false;
	}
	#endregion
}
