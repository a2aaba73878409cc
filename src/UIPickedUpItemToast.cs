/*
 * Shows stacked "item picked up" toasts that slide up, stay, and slide down. Every instance joins
 * a shared static list in Awake order. The toast at index 0 leads the animation, and each later
 * toast copies its predecessor's progress, so the stack moves together. ActivatePopUp starts a
 * toast. Update then moves it through Off, MovingUp, OnDisplay, MovingDown and back to Off, and
 * each state change requests or releases a fade on the network bar's camera label.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIPickedUpItemToast : MonoBehaviour
{
    /// <summary>
    /// Each toast's _toastIndex is its position in this list; position 0 is the stack leader.
    /// </summary>
    static List<UIPickedUpItemToast> _allUiPickedUpItemToasts;
    public static Action<UIPickedUpItemToast> OnToastEnd;
    public static Action<UIPickedUpItemToast> OnToastButtonClick;
		
    /// <summary>
    /// Progress gained per second of TimeManager.RealtimeDeltaTime: 2.5 rises in 0.4 s, and 1.5
    /// falls in about 0.67 s.
    /// </summary>
    [SerializeField] float _speedIn = 2.5f;
    [SerializeField] float _speedOut = 1.5f;
    [SerializeField] float _timeOnDisplay = 2.5f;
    [SerializeField] private UITexture _uiItemTexture;
    [SerializeField] private UILabel _uiQuantityLabel;

    [SerializeField] private UISprite _uiPlaySprite;
    [SerializeField] private UIWidget _uiGamepadSprite;
    [SerializeField] private UILabel _uiGamepadLabel;

    /// <summary>
    /// Stays null when the network bar or its label is missing, and fade requests are then skipped.
    /// </summary>
    SafeRequester _fadeRequester;
		
    UIWidget widget;
    float _yBottomTarget;
    float _yTopTarget;
    float _thumbnailHeight;
		
    float _timeBeingOnDisplay;
    float _progress;
    PopUpState _popUpState;
    int _currentQuantity;

	int _toastIndex;
    bool _canPlay;
		
    enum PopUpState
    {
        Off,
        MovingUp,
        OnDisplay,
        MovingDown
    }

    void Awake()
    {
		// The list is static, so the first toast to wake creates it and later toasts reuse it.
		if (_allUiPickedUpItemToasts == null)
		    _allUiPickedUpItemToasts = new List<UIPickedUpItemToast>();

        widget = GetComponent<UIWidget>();

        AddToList();

        _popUpState = PopUpState.Off;
        _timeBeingOnDisplay = 0f;
        _currentQuantity = 0;

        _progress = 0f;
    }

    void Start()
    {
        if (UINetworkBar.Instance != null && UINetworkBar.Instance.CameraNameLabel != null)
        {
            _fadeRequester = new SafeRequester(UINetworkBar.Instance.CameraNameLabel.RequestFade);
        }

        if (InGameOptions.Instance.GamepadMode)
        {
            // hide the X/Play button
            if (_uiPlaySprite)
            {
                _uiPlaySprite.enabled = false;
            }
            // show the button prompt for the current controller
            if(_uiGamepadLabel)
            {
                _uiGamepadLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIPickedUpItemToast1782608");
            }
        }
        else
        {
            if(_uiGamepadSprite)
            {
                _uiGamepadSprite.gameObject.SetActive(false);
            }
        }
        
    }

    bool ShouldUseWidget()
    {
        // With a top anchor, position is driven through the anchor's absolute offset; otherwise it
        // is driven through localPosition.
        return widget != null && widget.topAnchor != null;
    }

	void SetupPosition()
	{
        if (ShouldUseWidget())
        {
            _yBottomTarget = widget.topAnchor.absolute;
        }
        else
        {
            _yBottomTarget = transform.localPosition.y;
            UIRect uiRect = GetComponent<UIRect>();
            // The anchors are detached so position comes only from the localPosition writes in
            // UpdatePosition.
            uiRect.leftAnchor.target = null;
            uiRect.topAnchor.target = null;
            uiRect.rightAnchor.target = null;
            uiRect.bottomAnchor.target = null;
        }
        if (widget != null)
        {
            _thumbnailHeight = widget.height;
            // add more height for the gamepad buttons prompt
            if (InGameOptions.Instance.GamepadMode)
            {
                _thumbnailHeight += _uiGamepadSprite.height;
            }
        }
        // Example with height 100 and no anchor: the first toast rises from 0 to 100. A second
        // toast gets a top of 100 + 100 = 200, pushes the first toast's bottom down to -100, and
        // restarts its rise. With an anchored widget, each top then gets a further 100.
        if (IsTheFirstOnTheStack())
        {				
            _yTopTarget = _yBottomTarget + _thumbnailHeight;
        }
        else
        {
            _yTopTarget = _allUiPickedUpItemToasts[(_toastIndex-1)]._yTopTarget + _thumbnailHeight;
            UIPickedUpItemToast first = GetFirstToast();

			first._yBottomTarget -= _thumbnailHeight;
			first.Restart();
        }

        // add extra height for the messages which use the NGUI widget
        if (ShouldUseWidget())
            _yTopTarget += _thumbnailHeight;
	}

    /// <summary>
    /// _canPlay gates both clicks and the gamepad button; which visual is toggled depends on the
    /// input mode.
    /// </summary>
    public void EnablePlayButton(bool enable)
    {
        _canPlay = enable;
        if (!InGameOptions.Instance.GamepadMode)
        {
            if (_uiPlaySprite)
            {
                _uiPlaySprite.enabled = enable;
            }
            
        }
        else
        {
            if (_uiGamepadSprite)
            {
                _uiGamepadSprite.gameObject.SetActive(enable);
            }
        }
    }

    /// <summary>
    /// Keeps the current _progress, so the leader rises again from where it is and its display time
    /// starts over.
    /// </summary>
    void Restart()
    {
        _timeBeingOnDisplay = 0f;
        ChangeState(PopUpState.MovingUp);
    }

    public void ActivatePopUp(string imageName, int quantity)
    {
        // Runs on every call, even while the toast is showing, so the targets and the leader's
        // bottom are recomputed each time.
        SetupPosition();

        // Texture and quantity are set only when starting from Off; IncrementQuantity updates a
        // toast that is already visible.
        if (_popUpState == PopUpState.Off)
        {
            ChangeState(PopUpState.MovingUp);
            _uiItemTexture.mainTexture = (Texture)(Resources.Load("UI/" + imageName, typeof(Texture)));
            SetQuantity(quantity);
        }
    }

    public void ForceHide(bool immediate)
    {
        if (_popUpState != PopUpState.Off)
        {
            if (immediate)
            {
                // An immediate hide snaps to the bottom and goes Off, which fires OnToastEnd.
                SetProgress(0f);
                ChangeState(PopUpState.Off);
            }
            else if (_popUpState != PopUpState.MovingDown)
            {
                ChangeState(PopUpState.MovingDown);
            }
        }
    }

    public void SetQuantity(int quantity)
    {
        // The label shows only for more than one item; for example, 3 gives "x3". A quantity of 0
        // or 1 hides the label, but the value is still stored.
        if (quantity > 1)
        {
            _uiQuantityLabel.gameObject.SetActive(true);
            _uiQuantityLabel.text = "x" + quantity;
        }
        else
        {
            _uiQuantityLabel.gameObject.SetActive(false);
        }

        _currentQuantity = quantity;
    }

    public void IncrementQuantity()
    {
        SetQuantity(_currentQuantity + 1);
    }

    void OnClick()
    {
        if (OnToastButtonClick != null && _canPlay)
        {
            OnToastButtonClick(this);
        }
    }

    void OnDestroy()
    {
        _uiItemTexture = null;

        // Releases any held fade so a destroyed toast does not keep the label faded.
        if (_fadeRequester != null)
        {
            _fadeRequester.Release();
            _fadeRequester = null;
        }

        RemoveFromList();
    }

    void AddToList()
    {
        _allUiPickedUpItemToasts.Add(this);
        _toastIndex = _allUiPickedUpItemToasts.Count - 1;
    }

    void RemoveFromList()
    {
        _allUiPickedUpItemToasts.Remove(this);
        if (_allUiPickedUpItemToasts.Count > 0)
        {
            // Renumbers the remaining toasts so indices stay contiguous from 0. It then resets the
            // new leader's top using the removed toast's own _thumbnailHeight.
            for (int i = 0; i < _allUiPickedUpItemToasts.Count; ++i)
                _allUiPickedUpItemToasts[i]._toastIndex = i;
            _allUiPickedUpItemToasts[0]._yTopTarget = _allUiPickedUpItemToasts[0]._yBottomTarget + _thumbnailHeight;
        }
    }

    void Update()
    {
        if(_popUpState!=PopUpState.Off)
        {
            // use X/Play button to press the toast's button
            if (InGameOptions.Instance.GamepadMode && RewiredWrapper.Hope != null && _canPlay && RewiredWrapper.Hope.GetButtonDown("OMNIMenu"))
            {
                OnClick();
            }
			
			if (_popUpState == PopUpState.MovingUp)
            {
				// Only the leader advances with time; followers mirror the toast before them.
				if (IsTheFirstOnTheStack())
				    MoveProgress(TimeManager.RealtimeDeltaTime * _speedIn);
				else
					MatchPreviousToastProgress();

                if (MathAux.Approx(_progress, 1f))
                {
                    SetProgress(1f);
                    ChangeState(PopUpState.OnDisplay);
                }
            }
            else if (_popUpState == PopUpState.OnDisplay)
            {
                _timeBeingOnDisplay += TimeManager.RealtimeDeltaTime;

				// Followers keep mirroring while on display, so they descend with their
				// predecessor even before their own timer runs out.
				if (!IsTheFirstOnTheStack())
				    MatchPreviousToastProgress();
				
                if (_timeBeingOnDisplay > _timeOnDisplay)
                {
                    ChangeState(PopUpState.MovingDown);
                }
            }
            else if (_popUpState == PopUpState.MovingDown)
            {
				if (IsTheFirstOnTheStack())
				    MoveProgress(-(TimeManager.RealtimeDeltaTime * _speedOut));
				else
					MatchPreviousToastProgress();

                if (MathAux.Approx(_progress, 0f))
                {
                    SetProgress(0f);
					// Only the leader goes Off and fires OnToastEnd; followers stay in MovingDown
					// at progress 0 and keep mirroring.
					if (IsTheFirstOnTheStack())
                    	ChangeState(PopUpState.Off);
                }
            }
        }
    }

	void MatchPreviousToastProgress()
	{
		SetProgress(_allUiPickedUpItemToasts[(_toastIndex-1)]._progress);
	}

    void SetProgress (float normalized) {
        _progress = normalized;
        UpdatePosition();
    }

    void MoveProgress (float delta) {
        // Clamped to 0..1 here, while SetProgress stores its value unclamped.
        _progress = Mathf.Clamp01(_progress + delta);
        UpdatePosition();
    }

    void UpdatePosition()
    {
        // For example, with bottom 0, top 100 and progress 0.25, SmoothStep gives 15.625, which is
        // written to an anchor as 16.
        float newY = Mathf.SmoothStep(_yBottomTarget, _yTopTarget, _progress);
        if (ShouldUseWidget())
        {
            widget.topAnchor.absolute = Mathf.RoundToInt(newY);
        }
        else
        {
            Vector3 tempV3 = transform.localPosition;
            transform.localPosition = new Vector3(tempV3.x, newY, tempV3.z);
        }
    }

	bool IsTheFirstOnTheStack()
	{
		return (_toastIndex == 0);
	}

	UIPickedUpItemToast GetFirstToast()
	{
		return (_allUiPickedUpItemToasts.Count > 0) ? _allUiPickedUpItemToasts[0] : null;
	}

    void ChangeState(PopUpState newState) {
        _popUpState = newState;
        // Every transition refreshes the fade request before the Off callback runs.
        UpdateCameraLabelFadeRequest();
        if (newState == PopUpState.Off)
        {
            if (OnToastEnd != null)
            {
                OnToastEnd(this);
            }
            _timeBeingOnDisplay = 0f;
        }
    }
		
    void UpdateCameraLabelFadeRequest()
    {
        if (_fadeRequester == null)
            return;

        switch (_popUpState)
        {
            case PopUpState.MovingUp:
            case PopUpState.OnDisplay:
            case PopUpState.MovingDown:
                _fadeRequester.Request();
                break;

            case PopUpState.Off:
            default:
                _fadeRequester.Release();
                break;
        }
    }
}
