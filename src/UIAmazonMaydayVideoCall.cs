/*
 * A menu screen that plays a "connecting" text animation with sound and then launches a video call
 * through VideoCallManager. While it exists it hides the top bar and player indicator, disables
 * camera and player input, and registers with MenuManager; OnDestroy releases each of these. The
 * screen destroys itself when VideoCallManager raises OnEnd, when the control state leaves Network
 * before the connection finishes, or when the launch fails. It closes via the on-screen button
 * with a mouse, or the Cancel button on a gamepad.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIAmazonMaydayVideoCall : MonoBehaviour, IAbstractMenu
{
    private const string AUDIOCUE_CONNECTING = "UI_Mayday_TextScroll";
    private const string AUDIOCUE_CONNECT_SUCCESS = "UI_Mayday_ConnectSuccess";

    [SerializeField] private UIMainMenuZappingText _connectingLabel;
    [SerializeField] private GameObject _connectingAnimation;

    [SerializeField] private GenericUIClickButtonCallback _closeButton;
    [SerializeField] private UILabel _closeButtonLabel;

    [SerializeField] private bool _testingConnectingAnimation;
    [SerializeField] private GameObject _gamepadGroup;
    private bool destroyingSelf;
    /// <summary>
    /// This is requested only in gamepad mode and released in HandleEndCallButtonClicked.
    /// </summary>
    private SafeRequester cameraNameFade;

	private void Awake()
	{
        if (VideoCallManager.Instance != null)
        {
            // OnDestroy unsubscribes, so the manager's event does not keep a reference to a
            // destroyed screen.
            VideoCallManager.Instance.OnEnd += DestroyMyself;
        }

        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.RequestHideTopBarAndHopeIndicator(true);
            if (InGameOptions.Instance.GamepadMode)
            {
                cameraNameFade = new SafeRequester(UINetworkBar.Instance.CameraNameLabel.RequestFade);
                cameraNameFade.Request();
            }
        }

        if (AbcController.Instance != null)
        {
            AbcController.Instance.DisableCameraInput.Request();
            AbcController.Instance.DisableHopeInput.Request();
        }

        destroyingSelf = false;
	}

    // Use this for initialization
    void Start ()
    {
        _gamepadGroup.SetActive(false);
        StartCoroutine(StartConnectingAnimation());

        // In gamepad mode the close button is hidden, and Update closes on Cancel instead.
        if(InGameOptions.Instance.GamepadMode)
        {
            _closeButton.gameObject.SetActive(false);
        }
        else
        {
            _closeButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("UIAmazonMaydayVideoCall58260184");

            _closeButton.RegisterCallback(HandleEndCallButtonClicked);
        }

        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.RegisterAsActive(this);
        }

        NetworkMode.OnChangeControlState += HandleOnChangeControlState;
	}

    private void HandleOnChangeControlState(NetworkMode.UserControlState state)
    {
        if (state != NetworkMode.UserControlState.Network)
            DestroyMyself();    
    }
	
	/// <summary>
	/// destroyingSelf limits the asset unload to destruction through DestroyMyself.
	/// </summary>
	private void OnDestroy()
	{
        if (VideoCallManager.Instance != null)
        {
            VideoCallManager.Instance.OnEnd -= DestroyMyself;
        }

        if (AbcController.Instance != null)
        {
            AbcController.Instance.DisableCameraInput.Release();
            AbcController.Instance.DisableHopeInput.Release();
        }

        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.RequestHideTopBarAndHopeIndicator(false);
        }

        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.UnregisterAsActive(this);
        }

        NetworkMode.OnChangeControlState -= HandleOnChangeControlState;
        if (destroyingSelf)
        {
            Resources.UnloadUnusedAssets();
        }
	}

    public void Close()
    {
        HandleEndCallButtonClicked();
    }

    private void HandleEndCallButtonClicked()
    {
        if(cameraNameFade != null)
        {
            cameraNameFade.Release();
        }
        VideoCallManager.Instance.EndCall();
    }

    private void DestroyMyself()
    {
        destroyingSelf = true;
        Destroy(gameObject);
    }

	void Update()
	{
		if (InGameOptions.Instance.GamepadMode && RewiredWrapper.Hope != null && RewiredWrapper.Hope.GetButtonDown("Cancel"))
		{
			Close();
		}
	}

    /// <summary>
    /// The call counts as launched only if NetworkMode exists, its transition to IDLE succeeds and
    /// VideoCallManager launches. Any other outcome destroys the screen. Destroy takes effect at
    /// the end of the frame, so activating the gamepad group afterwards still runs.
    /// </summary>
    private void LaunchIntoVideoCall()
    {
        bool aintNoThrowback = false;
        if (NetworkMode.Instance != null)
        {
            if (NetworkMode.Instance.Transition(NetworkMode.State.IDLE))
            {
                if (VideoCallManager.Instance != null)
                    aintNoThrowback = VideoCallManager.Instance.TryLaunchVideoCall();
                else
                    aintNoThrowback = false;
            }
            else
            {
                aintNoThrowback = false;
            }
        }
        else
        {
            aintNoThrowback = false;
        }
        
        if (!aintNoThrowback)
            DestroyMyself();

        _gamepadGroup.SetActive(true);
    }

    private IEnumerator StartConnectingAnimation()
    {
        AudioCuePlayer.PlayAudioCue("UI_MAYDAY", AUDIOCUE_CONNECTING, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        // Dots are trimmed from both ends of the localized text so the loop can add its own. Each
        // pass shows the bare text for 1.5 seconds, then adds one dot every 0.5 seconds, for 3
        // seconds in total.
        string cachedConnectingText = HardcodedLocalizedTextManager.getLocalizedString("UIIntroPhoneCall9521903").Trim("...".ToCharArray());
        RealTimeCoroutineWaiter timer = default(RealTimeCoroutineWaiter);
        do
        {
            string animatedString = cachedConnectingText;
            _connectingLabel.SetMainText(animatedString, true);
            timer.StartTimer(1.5f);
            while (timer.Iterate())
            {
                yield return null;
            }

            for (int i = 0; i < 3; ++i)
            {
                animatedString += ".";
                _connectingLabel.SetMainText(animatedString);
                timer.StartTimer(0.5f);
                while (timer.Iterate())
                {
                    yield return null;
                }
            }
        }
        while (_testingConnectingAnimation);

        AudioCuePlayer.PlayAudioCue("UI_MAYDAY", AUDIOCUE_CONNECT_SUCCESS, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        // Unsubscribing before the launch keeps the control-state change caused by starting the
        // call from destroying this screen.
        NetworkMode.OnChangeControlState -= HandleOnChangeControlState;
        LaunchIntoVideoCall();
        _connectingAnimation.SetActive(false);
    }
}
