using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trigger volume that auto-switches the BioCam when the player enters. On exit, it hands the
/// choice to the remaining triggers that still contain the player.
/// </summary>
public class BioCamAutoSwitch : MonoBehaviour
{
	[SerializeField] private BioCam[] biocams;
    [SerializeField] private Transform m_target;
    [SerializeField] private bool m_frameOnlyOutOfView = true;
    [SerializeField] private bool m_frameHope;
    [SerializeField] private bool m_requireSnapshot = true;
    [SerializeField] private EnableFlags m_enableFlags = new EnableFlags(true, true);
    [SerializeField] private bool m_initialCameraException = false;
    [SerializeField] private bool m_bypassPathCheck = false;

    [SerializeField] ProgressionRestrictions progressionRestrictions;

    private Actor playerInTrigger;
	private float lastExitTime;
	private bool switchedToSinceLastEnter;

	#region Shared state related to all instancers of this class

	/// <summary>
	/// Kept in entry order, and GetFirstTriggerWithAcceptableBioCam takes the earliest usable one.
	/// </summary>
	private static List<BioCamAutoSwitch> _triggersContainingPlayer = new List<BioCamAutoSwitch>();

    // usually controlled via queues over in BioCamManager
    //  by a caller passing in a val to DisableAutoSwitch.RequestDisabled
	private static readonly RequestCounter disableAutoSwitchRequests = new RequestCounter();
	public static RequestCounter DisableAutoSwitch
	{
		get { return disableAutoSwitchRequests; }
	}

	// should be fully independent of class instances, per original code
	private static BioCamAutoSwitch lastAutoSwitchTrigger = null;

	public static bool OnManual { get; set; }
	#endregion

	/// <summary>
	/// Walks this object and its parents. A name containing "gamepad" in any case makes the switch
	/// gamepad-only.
	/// </summary>
	private void Reset()
    {
        var trans = transform;
        do
        {
            if (trans.gameObject.name.ToLower().Contains("gamepad"))
            {
                m_enableFlags.GamepadMode = true;
                m_enableFlags.PointAndClickMode = false;
                break;
            }

            trans = trans.parent;
        } while (trans);
    }

    private void Start()
	{
		playerInTrigger = null;
		switchedToSinceLastEnter = false;
		// Negative infinity keeps the first entry from counting as a quick reentry.
		lastExitTime = float.NegativeInfinity;

        if (biocams == null)
		{
			// Disabling here also runs OnDisable, keeping this trigger out of the shared list.
			enabled = false;
		}
	}

	void OnDisable()
	{
		// Without this, a disabled trigger could still be picked when the player leaves another
		// volume.
		_triggersContainingPlayer.Remove(this);
		// If the player is currently inside the trigger volume pending an exit, clean up.
		playerInTrigger = null;
		switchedToSinceLastEnter = false;
	}

	void OnTriggerEnter(Collider other)
	{
		// Only process if the player is not already in an auto switching trigger volume.
		if (playerInTrigger == null)
		{
			Actor actor = Actor.GetActorFromCollider(other, true);
			if (actor != null)
			{
				// The Contains check stops a duplicate entry in the shared list if enter fires
				// twice.
				if (actor.IsPlayer() && !_triggersContainingPlayer.Contains(this))
				{
					_triggersContainingPlayer.Add(this);
					playerInTrigger = actor;
					SelectCamAndAttemptSwitch(true, actor);
				}
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (playerInTrigger != null)
		{
			Actor actor = Actor.GetActorFromCollider(other, true);
			if (actor != null)
			{
				if (playerInTrigger == actor) // If our player is in a volume and exits this volume
				{
					playerInTrigger = null;
					switchedToSinceLastEnter = false; //resets "one switch per enter" counter
					if(_triggersContainingPlayer.Remove(this)) // cam could have been killed by cleanup routine in the time actor spent in trigger, so check cam list for self 
						SelectCamAndAttemptSwitchAll(actor); //intended for out-of-bounds leniency, not modification of switch behavior
					lastExitTime = Time.time; //record a time of exit, to briefly re-enable switching for a short window of time
				}
			}
		}
	}

	#region Assertable states

	private bool IsSatisfied()
    {
        // No restrictions counts as satisfied.
        bool isSatisfied = progressionRestrictions == null || progressionRestrictions.IsSatisfied();
        return isSatisfied;
    }

    private void MarkSatisfied()
    {
        if (progressionRestrictions != null && progressionRestrictions.IsSatisfied())
        {
            progressionRestrictions.OnSatisfied();
        }
    }

    private static bool IsAutoSwitchingEnabled()
	{
		return !disableAutoSwitchRequests.HasRequests() && InGameOptions.Instance.AutoswitchEnabled;
	}

	private bool CouldAttemptSwitch(bool enter)
	{
		// Exit and fallback passes use false, so the initial-camera and quick-reentry checks apply
		// only on enter.
		return (!enter || CanAttemptEnterSwitch()) && IsAvailableForSelection();
	}

	private bool CanAttemptEnterSwitch()
	{
		return !IsInitialCameraException() && !IsQuickReentry();
	}

	private bool IsInitialCameraException()
	{
		// Applies only when flagged and the manager reports nothing but the initial camera
		// request.
		return (m_initialCameraException && BioCamManager.Instance != null && BioCamManager.Instance.OnlyHadInitialCameraRequest());
	}

	private bool IsQuickReentry()
	{
		// Holds only for the trigger that made the last switch, within 0.1 seconds of leaving it.
		return this == lastAutoSwitchTrigger && Time.time - lastExitTime <= 0.1f && Time.time - (Time.time - 0.1f) < 0.4f;
	}

	private bool IsAvailableForSelection()
	{
		// Both the current input mode and the progression restrictions must pass.
		return m_enableFlags.IsEnabledUnderInput(InGameOptions.Instance.GamepadMode) && IsSatisfied();
	}
    #endregion

    private static bool BioCamIsAcceptable(BioCam bioCam)
    {
        // Null entries and disabled cameras are skipped.
        return bioCam != null && bioCam.enabled;
    }

    // Go through the trigger volume list (sorted in the order they were entered), finding nearest volume that has cameras to activate
    private static BioCamAutoSwitch GetFirstTriggerWithAcceptableBioCam()
    {
        BioCamAutoSwitch result = null;
        for (int i = 0; i < _triggersContainingPlayer.Count; ++i)
        {
            BioCamAutoSwitch bioCamSwitch = _triggersContainingPlayer[i];
            if (bioCamSwitch.CouldAttemptSwitch(false))
            {
                if(bioCamSwitch.GetFirstAcceptableBiocam() != null)
                {
                    result = bioCamSwitch;
                    break;
                }
            }
        }
        return result;
    }

    // loop through the camera list until one that is usable is found
    // something that is usable needs to be enabled and swapping to it shouldn't error or something
    private BioCam GetFirstAcceptableBiocam()
    {
        BioCam result = null;
        for (int i = 0; i < biocams.Length; ++i)
        {
            BioCam bioCam = biocams[i];
            if (BioCamIsAcceptable(bioCam))
            {
                result = bioCam;
                break;
            }
        }
        return result;
    }

    // Go through the list of bio cams
    private static void SelectCamAndAttemptSwitchAll(Actor actor)
    {
        BioCamAutoSwitch bioCamSwitch = GetFirstTriggerWithAcceptableBioCam();
        if (bioCamSwitch != null)
        {
            bioCamSwitch.SelectCamAndAttemptSwitch(false, actor);
        }
    }

    private void SelectCamAndAttemptSwitch(bool enter, Actor actor)
    {
        // The trigger that made the last switch may switch only once per entry. Other triggers are
        // not held back.
        if(this != lastAutoSwitchTrigger || !switchedToSinceLastEnter)
        {
            if (CouldAttemptSwitch(enter)) //if this trigger can handle switching ...
            {
                //gather the active cam and the requested cam filtered to focus on the closest switch triggers to the player ...
                BioCam bioCam = GetFirstAcceptableBiocam();
                if (bioCam != null) // if there's a reasonable camera to switch to ...
                {
                    // Recorded before the enabled check, so the last trigger and camera update
                    // even when no switch happens.
                    BioCam.LastAutoSwitchCam = bioCam; // LastTrigger code
                    lastAutoSwitchTrigger = this;
                    if (IsAutoSwitchingEnabled())
                    {
                        // Restrictions are marked satisfied only when auto switching is on.
                        MarkSatisfied();
                        // Under manual control, gamepad always switches. Point-and-click switches
                        // only with the bypass set or when the player is not heading toward the
                        // active camera.
                        if (!OnManual)
                        {
                            AttemptSwitch(bioCam);
                        }
                        else if (InGameOptions.Instance.GamepadMode)
                        {
                            AttemptSwitch(bioCam);
                        }
                        else if (m_bypassPathCheck || !IsActorHeadingTowardsCamera(actor))
                        {
                            AttemptSwitch(bioCam);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when the goal path point, or else the smoothed velocity, is within 60 degrees of the
    /// flat direction to the active camera. For example, 45 degrees counts and 90 does not. False
    /// with no active camera, or unless traversing and not possibly out of bounds.
    /// </summary>
    private static bool IsActorHeadingTowardsCamera(Actor actor)
	{
		bool headingTowardsCam = false;
		BioCam activeBioCam = BioCamManager.Instance.ActiveBioCam;
		if (activeBioCam != null)
		{
			if (actor.GetTraversalStatus() == TraversalStatus.TRAVERSING && !actor.CouldBeOutOfBounds())
			{
				Vector3 wantToSeeBiocam = MathAux.DirectionIgnoreY(activeBioCam.Position, actor.Transform.position);
				PathPoint goal = actor.GetGoalPathpoint();
				if (goal != null)
				{
					Vector3 playerDestPoint = MathAux.DirectionIgnoreY(goal.position, actor.Transform.position);
					headingTowardsCam = Vector3.Angle(wantToSeeBiocam, playerDestPoint) < 60.0f;
				}

				if (!headingTowardsCam)
				{
					Vector3 playerVel = MathAux.RemoveYNormalized(actor.ColliderData.VelocityCalculator.SmoothVelocity);
					headingTowardsCam = Vector3.Angle(wantToSeeBiocam, playerVel) < 60.0f;
				}
			}
		}
		return headingTowardsCam;
	}

	private static void CheckOnAcceptableCameraAll(out bool activeIsAcceptable, out bool requestedIsAcceptable)
    {
        requestedIsAcceptable = false;
        activeIsAcceptable = false;
        for (int i = 0; i < _triggersContainingPlayer.Count; ++i) // iterate over all in list instead of just the sender
        {
            BioCamAutoSwitch bioCamSwitch = _triggersContainingPlayer[i];
            if (bioCamSwitch.IsAvailableForSelection())
            {
                bioCamSwitch.CheckOnAcceptableCamera(ref activeIsAcceptable, ref requestedIsAcceptable);
            }
        }
    }

    private void CheckOnAcceptableCamera(ref bool activeIsAcceptable, ref bool requestedIsAcceptable)
    {
        if (biocams != null)
        {
            for (int i = 0; i < biocams.Length; ++i)
            {
                BioCam bioCam = biocams[i];
                if (BioCamIsAcceptable(bioCam))
                {
                    activeIsAcceptable |= BioCamManager.Instance.ActiveBioCam == bioCam;
                    // The object cast compares references directly instead of using Unity's
                    // overloaded ==.
                    requestedIsAcceptable |= (object)BioCamManager.Instance.RequestedBioCam == (object)bioCam;
                }
            }
        }
    }

    private void AttemptSwitch(BioCam switchTarget)
	{
		bool activeIsAcceptable;
		bool requestedIsAcceptable;
		CheckOnAcceptableCameraAll(out activeIsAcceptable, out requestedIsAcceptable);

		// If any containing trigger lists the requested camera, the code only reframes. If one
		// lists the active camera, nothing changes.
		if (requestedIsAcceptable) //case where biophone got pulled back into phone before trigger got touched
		{
			QueueAutoFrameTarget();
		}
		else if (!activeIsAcceptable)
		{
			QueueAutoFrameTarget();
			BioCamManager.Instance.AutoSwitchToBioCam(switchTarget, m_requireSnapshot); // change active camera
		}

		{
			activeIsAcceptable = false;
			requestedIsAcceptable = false;
			CheckOnAcceptableCamera(ref activeIsAcceptable, ref requestedIsAcceptable);
		}
		switchedToSinceLastEnter |= activeIsAcceptable || requestedIsAcceptable;
	}

	private void QueueAutoFrameTarget()
    {
        // With m_frameHope set, the code frames the bio phone or else the player. Otherwise it
        // frames m_target, and a null target queues nothing.
        QueueAutoFrameTarget(m_frameHope ? GetHopeFrameTarget() : m_target);
	}

	private void QueueAutoFrameTarget(Transform frameTarget)
    {
        if (frameTarget != null)
        {
            BioCamManager.Instance.QueueAutoFrameTarget(frameTarget, m_frameOnlyOutOfView);
        }
    }

    private Transform GetHopeFrameTarget()
    {
        // fall back to the player when there is no bio phone
        GameObject holder = BioCamManager.Instance.bioPhone;
        if (holder == null)
        {
            Actor player = Actor.GetPlayer();
            if (player != null)
            {
                holder = player.gameObject;
            }
        }
        return holder != null ? holder.transform : null;
    }

    [System.Serializable]
	public struct EnableFlags
	{
		[Tooltip("Check this if the BioCamAutoSwitch should be enabled under gamepad input.")]
		public bool GamepadMode;
		[Tooltip("Check this is the BioCamAutoSwitch should be enabled under original (point-and-click) input.")]
		public bool PointAndClickMode;

		public EnableFlags(bool pointAndClickMode, bool gamepadMode)
		{
			GamepadMode = gamepadMode;
			PointAndClickMode = pointAndClickMode;
		}

		public bool IsEnabledUnderInput(bool gamepadMode)
		{
			// Only the flag matching the current input mode counts.
			return (gamepadMode && GamepadMode) || (!gamepadMode && PointAndClickMode);
		}
	}
}
