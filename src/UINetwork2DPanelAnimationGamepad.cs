/*
 * Drives the omni-menu buttons in gamepad mode. On enable the children slide from an offset to a
 * raised "closed" spot, their authored position plus _endingYOffset. OpenAnimation lowers them
 * into place in order and CloseAnimation raises them in reverse order. Either call sets
 * canOpenClose false until ToggleOmniMenuButton, after an unscaled delay, sets the UINetwork
 * omni-menu button and unlocks again. When a phone call hangs up while the omni menu is open, the
 * open animation plays again.
 */
using UnityEngine;
using System.Collections;

public class UINetwork2DPanelAnimationGamepad : MonoBehaviour
{
    [SerializeField]
    private float _openPromptHorizontalMovtPerButton;
    [SerializeField]
    private float _tweenDuration;
    [SerializeField]
    private float _delayBetweenChildTweens;
    [SerializeField]
    private float _openCloseDelayPerChild;
    [SerializeField]
    private float _openCloseTweenDuration;
    [SerializeField]
    private float _startingYOffset;
    [SerializeField]
    private float _startingXOffset;
    [SerializeField]
    private float _endingYOffset;
    [SerializeField]
    private GameObject[] _childOrder;
    [SerializeField]
    private UITweener.Method _easeOutType;

    /// <summary>
    /// Filled in Awake and read by every tween here as the lowered (open) position.
    /// </summary>
    private Vector3[] _startingPositions;
    [HideInInspector]
    public bool canOpenClose = true;

    public UITweener.Method EaseOutType
    {
        get
        {
            return _easeOutType;
        }
        set
        {
            _easeOutType = value;
        }
    }

    void Awake()
    {
        _startingPositions = new Vector3[_childOrder.Length];
        for (int i = 0; i < _childOrder.Length; ++i)
        {
            _startingPositions[i] = _childOrder[i].transform.localPosition;
        }
    }

    void Start()
    {
        // Subscribed in Start and removed only in OnDestroy, so hang-ups are still received while
        // the component is disabled.
        UIPhoneCall.PhoneHungUp += OnPhoneHungUp;
    }

    void OnDestroy()
    {
        UIPhoneCall.PhoneHungUp -= OnPhoneHungUp;
    }

    void OnEnable()
    {
        if (!InGameOptions.Instance.GamepadMode)
        {
            // Outside gamepad mode the component removes itself entirely.
            GameObject.Destroy(this);
            return;
        }
        canOpenClose = true;

        float cumulativeDelay = 0.0f;
        for (int i = 0; i < _childOrder.Length; ++i)
        {
            TweenPosition tween = UITweener.Begin<TweenPosition>(_childOrder[i], _tweenDuration);
            if (tween != null)
            {
                tween.delay = cumulativeDelay;
                tween.method = _easeOutType;
                // The enable slide ends at the raised, closed position rather than the authored
                // one.
                tween.to = _startingPositions[i] + (Vector3.up * _endingYOffset);
                Vector3 position = _startingPositions[i];
                position.x += _startingXOffset;
                position.y += _startingYOffset;
                tween.from = position;
                tween.ResetToBeginning();
            }
            cumulativeDelay += _delayBetweenChildTweens;
        }
    }

    /// <summary>
    /// When the component is disabled in gamepad mode, the omni-menu button is shown again unless
    /// the omni menu itself is open.
    /// </summary>
    void OnDisable()
    {
        if (InGameOptions.Instance != null)
        {
            if (InGameOptions.Instance.GamepadMode)
            {
                if (NetworkMode.Instance != null && UINetwork.Instance != null)
                {
                    if (!NetworkMode.Instance.IsOmniMenuOpen)
                    {
                        UINetwork.Instance.OmniMenuButton.SetActive(true);
                    }
                    
                }
            }
        }
    }

    private void OnPhoneHungUp(UIPhoneCall uiPhoneCall, PhoneCall phoneCall)
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            if (NetworkMode.Instance.IsOmniMenuOpen)
            {
                OpenAnimation(_startingPositions.Length);
            }
        }
    }

    /// <summary>
    /// Lowers children front to back, each _openCloseDelayPerChild after the previous. The button
    /// is hidden after only one per-child delay. Example with three children and a 0.1 s step:
    /// tweens start at 0, 0.1 and 0.2 s, and the button hides at 0.1 s.
    /// </summary>
    public void OpenAnimation(int buttons)
    {
        if (canOpenClose)
        {

            float cumulativeDelay = 0.0f;
            for (int i = 0; i < _childOrder.Length; ++i)
            {
                TweenPosition tween = UITweener.Begin<TweenPosition>(_childOrder[i], _openCloseTweenDuration);
                if (tween != null)
                {
                    tween.delay = cumulativeDelay;
                    tween.method = _easeOutType;
                    tween.from = _startingPositions[i] + ( Vector3.up * _endingYOffset );
                    tween.to = _startingPositions[i];
                    tween.ResetToBeginning();
                }

                cumulativeDelay += _openCloseDelayPerChild;
            }
            canOpenClose = false;
            StartCoroutine(ToggleOmniMenuButton(_openCloseDelayPerChild, false));
        }
    }

    /// <summary>
    /// Raises children back to front. The button reappears only after the full accumulated delay:
    /// with three children and a 0.1 s step, tweens start at 0, 0.1 and 0.2 s, cumulativeDelay ends
    /// at 0.3, and the button shows at 0.3 s.
    /// </summary>
    public void CloseAnimation(int buttons)
    {
        if (canOpenClose)
        {
            float cumulativeDelay = 0.0f;
            for (int i = (_childOrder.Length - 1); i >= 0; --i)
            {
                TweenPosition tween = UITweener.Begin<TweenPosition>(_childOrder[i], _openCloseTweenDuration);
                if (tween != null)
                {
                    tween.delay = cumulativeDelay;
                    tween.method = _easeOutType;
                    tween.to = _startingPositions[i] + (Vector3.up * _endingYOffset);
                    tween.from = _startingPositions[i];
                    tween.ResetToBeginning();
                }

                cumulativeDelay += _openCloseDelayPerChild;
            }
            canOpenClose = false;
            StartCoroutine(ToggleOmniMenuButton(cumulativeDelay, true));
        }
    }

    /// <summary>
    /// Waits in unscaled time so it still completes while the game is paused. It needs
    /// UINetwork.Instance to exist when the wait ends.
    /// </summary>
    private IEnumerator ToggleOmniMenuButton(float delay, bool active)
    {
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(delay));
        UINetwork.Instance.OmniMenuButton.SetActive(active);
        canOpenClose = true;
        yield return null;
    }
}
