/*
 * Slides the three header panels in and out together, and can dip the header by hiding it,
 * swapping the close button sprite after the tween time, and sliding it back in. It also shakes
 * the money label while tinting it red and back to white, and shakes the hacking level label. The
 * money shake ends early if the header dips or the terminals close, and its position and colour
 * are then restored. Timing uses real time, so these effects ignore the game's time scale.
 */
using UnityEngine;
using System.Collections;

public class TerminalsHeaderController : MonoBehaviour
{
	public enum CloseButtonType { close, arrow }

	public Transform header;
	public UIPanel center;
	public UIPanel left;
	public UIPanel right;

    public UILabel moneyLabel;
    public UILabel hackkingLevelLabel;

    [SerializeField]
    Transform closeButton;

    [SerializeField]
    private UISprite closeButtonSprite;

	/// <summary>
	/// Stays true for tweenDuration (0.3 s) after the last ShowHeader or HideHeader call, measured
	/// in unscaled time.
	/// </summary>
	public bool inTransition { get { return Time.realtimeSinceStartup < endTransitionTime; } }	

	float endTransitionTime;
	/// <summary>
	/// Only read while isDipping is true, and DipHeader sets a fresh value whenever it sets
	/// isDipping.
	/// </summary>
	float dipCompletionTime = -10;
	bool isHeaderDisplaying;
	bool isDipping;
	float tweenDuration = .3f;
	CloseButtonType nextCloseButtonType;

    void Start()
    {
        header.gameObject.SetActive(false);
        DisplayCloseButton(true);
        // Subscribing here requires TerminalsStateController.Instance to exist by Start.
        TerminalsStateController.Instance.Closed += OnTerminalsClosed;
        wasTerminalClosed = false;
    }

    void OnEnable()
    {
        isShaking = false;
    }

	public void ShowHeader()
	{
		if (!isHeaderDisplaying) {
			header.gameObject.SetActive (true);
			// Showing slides each panel in local y from 75 to 0, and hiding reverses it from 0 to
			// 75.
			Motion (center.gameObject, 75, 0);
			Motion (left.gameObject, 75, 0);
			Motion (right.gameObject, 75, 0);
			isHeaderDisplaying = true;
			endTransitionTime = Time.realtimeSinceStartup + tweenDuration;
		}
	}

	public void HideHeader()
	{
		if(isHeaderDisplaying)
		{
			// The header stays active when hidden; it is only moved out of view.
			header.gameObject.SetActive(true);
			Motion (center.gameObject, 0, 75);
			Motion (left.gameObject, 0, 75);
			Motion (right.gameObject, 0, 75);
			isHeaderDisplaying = false;
			endTransitionTime = Time.realtimeSinceStartup + tweenDuration;
		}
	}

	void Update()
	{
		// Runs once the hide slide has had tweenDuration to finish. ShowHeader then succeeds
		// because HideHeader already cleared isHeaderDisplaying.
		if (isDipping && Time.realtimeSinceStartup >= dipCompletionTime) {
			if(nextCloseButtonType == CloseButtonType.arrow)
            {
                closeButtonSprite.spriteName = "header_backBtn";
            }
			else if(nextCloseButtonType == CloseButtonType.close)
            {
                closeButtonSprite.spriteName = "header_closeBtn";
            }
			ShowHeader();
			isDipping = false;
		}
	}

	public void DipHeader(CloseButtonType newCloseButtonType)
	{
		if(isHeaderDisplaying)
		{		
			isDipping = true;

            // While a shake runs, originalPosition already holds the resting spot saved by
            // BeginLessMoney, so the jittered position is not captured.
            if (!isShaking && moneyLabel)
            {
                originalPosition = new Vector2(moneyLabel.transform.position.x, moneyLabel.transform.position.y);
            }

            // Setting isDipping above also ends a running shake loop on its next check.
            EndLessMoney();

			nextCloseButtonType = newCloseButtonType;
			HideHeader ();
			dipCompletionTime = Time.realtimeSinceStartup + tweenDuration;
		}
	}

	public void DisplayCloseButton(bool display)
	{
        closeButton.gameObject.SetActive(display);
	}

	void Motion(GameObject target, float initY, float targetY )
	{
		// Snapping to initY first makes every slide start from the same place, even after an
		// interrupted one.
		target.transform.localPosition = new Vector3(target.transform.localPosition.x, initY, target.transform.localPosition.z);
		iTween.MoveTo(target
		              , iTween.Hash("islocal",true
		              , "y",targetY
		              , "time",tweenDuration
		              , "ignoretimescale",true
		              , "delay",0
		              , "easetype", iTween.EaseType.easeOutQuad
		              ));
	}

    bool wasTerminalClosed;
    bool isShaking;
    Vector2 originalPosition;

    void OnTerminalsClosed()
    {
        wasTerminalClosed = true;
        moneyLabel.color = Color.white;
        isShaking = false;
    }

    void BeginLessMoney()
    {
        originalPosition = new Vector2(moneyLabel.transform.position.x, moneyLabel.transform.position.y);
        isShaking = true;
    }

    void EndLessMoney()
    {
        moneyLabel.color = Color.white;
        moneyLabel.transform.position = new Vector3(originalPosition.x, originalPosition.y, moneyLabel.transform.position.z); ;
        isShaking = false;
        wasTerminalClosed = false;
    }

    public void LessMoney()
    {
        // Only one money shake runs at a time, and calls during a shake are ignored.
        if (moneyLabel != null && !isShaking)
        {
            StartCoroutine(LessMoneyCoroutine());
        }
    }

    IEnumerator LessMoneyCoroutine()
    {
        BeginLessMoney();

        // For 0.6 s the label is tinted toward red during the first 0.3 s and back toward white
        // during the last 0.3 s. At 60 fps the lerp factor is about 1/60 × 5.5 ≈ 0.09 per frame.
        float timer = .6f;

        while (timer > 0f && !wasTerminalClosed && !isDipping)
        {
            yield return new WaitForEndOfFrame();

            // Each frame the label moves to a random offset within ±0.0125 world units of its
            // resting spot.
            float randomX = Random.Range(-0.0125f, 0.0125f);
            float randomY = Random.Range(-0.0125f, 0.0125f);
            moneyLabel.transform.position = new Vector3(
                originalPosition.x + randomX
                , originalPosition.y + randomY
                , moneyLabel.transform.position.z);

            if (timer > .3f)
            {
                moneyLabel.color = Color.Lerp(moneyLabel.color, Color.red, TimeManager.RealtimeDeltaTime * 5.5f);
            }
            else
            {
                moneyLabel.color = Color.Lerp(moneyLabel.color, Color.white, TimeManager.RealtimeDeltaTime * 5.5f);
            }

            timer -= TerminalsStateController.RealTimeDeltaTime;
        }

        // Colour and position are restored whether the loop timed out or was cut short.
        EndLessMoney();

    }

    public void LessHackkingLevel()
    {
        if (hackkingLevelLabel)
        {
            StartCoroutine(LessHackingLevelCoroutine());
        }
    }

    IEnumerator LessHackingLevelCoroutine()
    {
        // The jitter range is 0.05 × time, so it shrinks from ±0.015 at the start to about ±0.005
        // when 0.1 s remain.
        float time = 0.3f;
        Vector2 labelPosition = new Vector2(hackkingLevelLabel.transform.position.x, hackkingLevelLabel.transform.position.y);

        while (time > 0f )
        {
            yield return new WaitForEndOfFrame();

            float randomX = Random.Range(-0.05f*time, 0.05f*time);
            float randomY = Random.Range(-0.05f*time, 0.05f*time);
            hackkingLevelLabel.transform.position = new Vector3(
                labelPosition.x + randomX
                , labelPosition.y + randomY
                , moneyLabel.transform.position.z);

            time -= TerminalsStateController.RealTimeDeltaTime;
        }
    }

}
