/*
 * Runs a scripted video call with a spawned character that holds the player's phone. Awake sets
 * Prep, and Start spawns the character at this object's pose, attaches the phone and a light to
 * its hand, adds animator, voice and events components, requests dialog cue sheets, hides AI
 * actors, then moves to Paused. Update holds Paused until network mode and scene loading allow the
 * call, then goes Active and polls the animator until a state tagged main has played through. End,
 * or OnDestroy while still configured, returns the phone and destroys the character, and Cleanup
 * releases the cue sheets, shows AI actors again and marks the call Finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VideoCall : MonoBehaviour
{

	private enum State
	{

		Prep,
		Paused,
		Active,
		Finished

	}



	/// <summary>
	/// Animator layer polled for the end of the call.
	/// </summary>
	private const int CHARACTER_REALTIME_ANIMATOR_INDEX = 0;

	private const string LEFT_EYE_BONE_ID = "L_Eye";

	private const string RIGHT_EYE_BONE_ID = "R_Eye";

	private const string HAIR_RENDER_TRANSFORM_ID = "Hood_Down";

	private const string VOICE_BONE_ID = "Head1_M";

	private const string HAND_PHONE_ATTACH_BONE_ID = "HopeBioPhoneHand";



	/// <summary>
	/// Turns the phone half a revolution about Y once it is parented to the hand bone.
	/// </summary>
	private readonly Vector3 EULER_ANGLE_OFFSET = new Vector3(0, 180f, 0);



	[SerializeField]
	private GameObject _characterPrefab;

	private GameObject _characterInstance;

	[SerializeField]
	private Avatar _avatar;

	[SerializeField]
	private AnimatorOverrideController _overrideController;

    [SerializeField]
    private AnimationClipAudioData[] _audioData;

    /// <summary>
    /// Distinct cue sheet names, each requested once in Start and released once in Cleanup.
    /// </summary>
    private List<string> _dialogCueSheets;

	private BioPhone _bioPhone;

	private Transform _previousPhoneParent;

	private EyeTrackingController _eyeTracking;

	private Animator _characterAnimator;

	private Light _light;



	// State.

	public event Action OnEndCallback;


	private State _state;


    private bool _playerVisible;

	/// <summary>
	/// True only from the end of Start until Cleanup, which gates every teardown step so it runs at
	/// most once.
	/// </summary>
	private bool IsConfigured
	{
		get
		{
			return
				(_state == State.Active) ||
				(_state == State.Paused)
			;
		}
	}


	public bool IsPlaying
	{
		get
		{
			return
				_state == State.Active
			;
		}
	}



	// MonoBehaviour events.

	private void Awake()
	{
		_state = State.Prep;
	}



	private void Start()
	{
		_characterInstance = (GameObject)Instantiate(_characterPrefab, transform.position, transform.rotation);

		SetupCinematicCharacter();

        _dialogCueSheets = new List<string>();

		for(int i = 0; i < _audioData.Length; i++)
        {
            if (!_dialogCueSheets.Contains(_audioData[i].DialogCueSheet))
            {
                _dialogCueSheets.Add(_audioData[i].DialogCueSheet);
                DialogManager.RequestCueSheet(_audioData[i].DialogCueSheet);
            }
        }

		// Undone in Cleanup when the call is configured.
		Actor.HideAllAIActors(true);

		_state = State.Paused;
	}

	/// <summary>
	/// Without a NodeFinder the phone is not attached and no Voice is created, but the animator and
	/// events receiver are still set up.
	/// </summary>
	private void SetupCinematicCharacter()
    {
        var nodeFinder = _characterInstance.GetComponent<NodeFinder>();

        Voice voiceComp;
        if( nodeFinder != null )
        {
            var handBone = nodeFinder.GetNode(HAND_PHONE_ATTACH_BONE_ID);

            AttachPhoneToBone(handBone);

            if( EyeTrackingSupported() )
                SetupEyeTracking(nodeFinder);

            // Hides the character's hood.
            var hairRenderTransform = nodeFinder.GetNode(HAIR_RENDER_TRANSFORM_ID);
            if( hairRenderTransform != null )
                hairRenderTransform.GetComponent<Renderer>().enabled = false;


            var characterVoiceBone = nodeFinder.GetNode(VOICE_BONE_ID);
            // The Voice goes on the head bone, so dialog audio comes from the character's head.
            voiceComp = (characterVoiceBone != null) ? characterVoiceBone.gameObject.AddComponent<Voice>() : null;
        }
        else
        {
            voiceComp = null;
        }

		SetupAnimator();
        SetupEventsReceiver(voiceComp);


		// A zero-length update evaluates the animator once, so the character takes its first pose
		// before it is rendered.
		_characterAnimator.Update(0f);
    }

    /// <summary>
    /// Checks to see if actual eye tracking stuff is supported. If this actually works, then return TRUE.
    /// </summary>
    /// <returns>Whether eye tracking is actually supported .</returns>
    private bool EyeTrackingSupported()
    {
        return false;
    }

    /// <summary>
    /// Checks to see if we manually want to emulate eye tracking through the menu.
    /// </summary>
    /// <returns>Returns TRUE if we want to emulate eye tracking, else just manually make the actor appear on screen.</returns>
    private bool EmulateEyeTrackingThroughMenu()
    {
        return true;
    }

    private bool ShowDebugInfo()
    {
        return false;
    }

    private void SetupEyeTracking(NodeFinder characterBones)
	{
		_eyeTracking = gameObject.GetComponent<EyeTrackingController>();


		if(_eyeTracking == null)
			_eyeTracking = gameObject.AddComponent<EyeTrackingController>();


		_eyeTracking.SetEyes(characterBones.GetNode(LEFT_EYE_BONE_ID), characterBones.GetNode(RIGHT_EYE_BONE_ID));


		_eyeTracking.UseRealTime = false;
        // The eyes look 0.1 units behind the camera child named FinalCamPos, along that child's
        // local forward.
        _eyeTracking.LookAtTarget = MainCamera.Instance.transform.FindChild("FinalCamPos");
        _eyeTracking.LookAtTargetLocalOffset = Vector3.forward * -.1f;
	}



	private void SetupAnimator()
	{
		_characterAnimator = _characterInstance.gameObject.AddComponent<Animator>();
		// Normal mode while Paused; activation switches it to UnscaledTime.
		_characterAnimator.updateMode = AnimatorUpdateMode.Normal;

		_characterAnimator.runtimeAnimatorController = _overrideController;
		_characterAnimator.avatar = _avatar;
		_characterAnimator.applyRootMotion = false;

		// Pushes the current visibility, false unless SetPlayerVisible ran earlier.
		UpdatePlayerVisibleParameter();
	}

	private void SetupEventsReceiver(Voice voice)
    {
		VideoCallEventsReceiver eventsReceiver = _characterAnimator.gameObject.AddComponent<VideoCallEventsReceiver>();
		eventsReceiver.EyeController = _eyeTracking;

        eventsReceiver.Voice = voice;
        if (eventsReceiver.Voice != null)
            eventsReceiver.Voice.SetPlaySpeedMatch(AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

        eventsReceiver.Animator = _characterAnimator;
        eventsReceiver.SetAudioData(_audioData);
    }



	private void OnDestroy()
	{
		if(IsConfigured)
		{
			ReturnPhone();

			if(_characterInstance != null)
				Destroy(_characterInstance);
		}

		Cleanup();

		OnEndCallback = null;
	}



	// Update.

	private void Update()
	{
		switch(_state)
		{
			case State.Active:
				bool done;


				if(_characterAnimator != null)
				{
					// Fresh random value each frame for the animator to branch on.
					_characterAnimator.SetFloat(AnimHashes.random, UnityEngine.Random.value);


					var state = _characterAnimator.GetCurrentAnimatorStateInfo(CHARACTER_REALTIME_ANIMATOR_INDEX);
					// Only a state tagged main ends the call, once its normalized time reaches 1,
					// meaning it has played through once; states with other tags never end it.
					done = (state.tagHash == AnimHashes.main) && (state.normalizedTime >= 1f);
				}
				else
					done = true;


				if(done)
					End();
			break;


			case State.Paused:
		        // WARNING: This seems to be the only thing preventing the call from starting before the rest of the game is loaded.
				if (NetworkMode.Instance.state != NetworkMode.State.CAMERA_JUMP && (SceneMaster.Instance == null || !SceneMaster.Instance.IsLoadingOrHasRequest()))
				{
				    // Animator and eye tracking switch to unscaled time together, so both keep
				    // running when the game's time scale is zero.
				    _state = State.Active;

				    if (_characterAnimator != null)
				        _characterAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;

				    if (_eyeTracking != null)
				        _eyeTracking.UseRealTime = true;

                    if( !EyeTrackingSupported() && !EmulateEyeTrackingThroughMenu() )
                        SetPlayerVisible(true);
                }
			break;
		}
	}


	public bool End()
	{
		bool wasEnded;


		// Fails during Prep or after Finished, so repeated calls do nothing.
		if(CanStop())
		{
			ReturnPhone();


			Destroy(_characterInstance);
			// Destroy takes effect after this frame, and Cleanup below sets Finished first, so the
			// later OnDestroy skips the teardown already done here.
			Destroy(gameObject);


			// Fired while the call is still configured, before cue sheets are released.
			if(OnEndCallback != null)
				OnEndCallback();


			Cleanup();


			wasEnded = true;
		}
		else
			wasEnded = false;



		return wasEnded;
	}


	public bool CanStop()
	{
		return IsConfigured;
	}



	private void Cleanup()
	{
		if(IsConfigured)
		{
            for( int i = 0; i < _dialogCueSheets.Count; i++ )
                DialogManager.ReleaseCueSheet( _dialogCueSheets[i] );


			Actor.HideAllAIActors(false);


			_state = State.Finished;
		}
	}



	private void AttachPhoneToBone(Transform bone)
	{
		_bioPhone = BioCamManager.Instance.BioPhoneComponent;

		// Remembered so ReturnPhone can put the phone back under its earlier parent.
		_previousPhoneParent = _bioPhone.CachedTransform.parent;
		_bioPhone.CachedTransform.parent = bone;
		_bioPhone.CachedTransform.localPosition = Vector3.zero;
		_bioPhone.CachedTransform.localRotation = Quaternion.Euler(EULER_ANGLE_OFFSET);


		// The light is parented to the phone at its origin, so it moves with the character's hand.
		_light = VideoCallManager.Instance.GetOrCreateLight();
		if(_light != null)
		{
			_light.gameObject.SetActive(true);
			_light.transform.parent = _bioPhone.CachedTransform;
			_light.transform.localPosition = Vector3.zero;
			_light.transform.localRotation = Quaternion.identity;
		}
	}

	private void ReturnPhone()
	{
		if(_light != null)
		{
			_light.transform.parent = null;
			_light.gameObject.SetActive(false);
		}

		if(_bioPhone != null)
		{
			// The phone returns to its old parent at zero local position and identity rotation,
			// not at its earlier local pose.
			_bioPhone.CachedTransform.parent = _previousPhoneParent;
			_bioPhone.CachedTransform.localPosition = Vector3.zero;
			_bioPhone.CachedTransform.localRotation = Quaternion.identity;
		}


		_previousPhoneParent = null;
		_bioPhone = null;
	}

	/// <summary>
	/// Can run before Start; the stored value is applied once SetupAnimator creates the animator.
	/// </summary>
	public void SetPlayerVisible(bool playerOnScreen)
    {
        _playerVisible = playerOnScreen;

        UpdatePlayerVisibleParameter();
    }

    private void UpdatePlayerVisibleParameter()
    {
        if (_characterAnimator != null)
        {
            _characterAnimator.SetBool(AnimHashes.isPlayerVisible, _playerVisible);
        }
    }
}
