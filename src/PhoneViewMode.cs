using UnityEngine;

/// <summary>
/// The player looking through her own phone: Begin switches the view to the actor's phone and the
/// control state to PhoneView, End returns to the last camera and the previous control state.
/// </summary>
public class PhoneViewMode : MonoBehaviour
{
	private static PhoneViewMode instance;

	public static PhoneViewMode Instance { get { return instance; } }

	/// <summary>
	/// While set, the phone turns to face this target.
	/// </summary>
	public Transform lookAtTarget;

	[SerializeField]
	private float lookAtSpeed = 5f;

	private BioPhone phone;
	private bool active;

	/// <summary>
	/// Set by scripted events to keep the player from entering or leaving the phone view.
	/// </summary>
	public bool LockOutOverride { get; set; }

	public bool LockedOut { get { return LockOutOverride; } }

	public static void EnsureInstance()
	{
		if (instance == null)
		{
			new GameObject("PhoneViewMode", typeof(PhoneViewMode));
		}
	}

	public static bool IsActive()
	{
		return instance != null && instance.active;
	}

	/// <summary>
	/// True while the camera is still switching to or from the phone.
	/// </summary>
	public static bool IsInTranstition()
	{
		return instance != null && instance.phone != null && BioCamManager.Instance != null
			&& BioCamManager.Instance.IsSwitching
			&& (BioCamManager.Instance.RequestedBioCam == (IBioCam)instance.phone || BioCamManager.Instance.UsingCameraPhone);
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public bool Begin(Actor actor)
	{
		if (active || actor == null || BioCamManager.Instance == null)
		{
			return false;
		}
		BioPhone ownPhone = actor.GetOwnPhone();
		if (ownPhone == null)
		{
			return false;
		}
		phone = ownPhone;
		active = true;
		BioCamManager.Instance.SwitchToPhone(phone);
		if (NetworkMode.Instance != null)
		{
			NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.PhoneView);
		}
		return true;
	}

	public void End()
	{
		if (!active)
		{
			return;
		}
		active = false;
		if (BioCamManager.Instance != null && BioCamManager.Instance.UsingCameraPhone)
		{
			BioCamManager.Instance.SwitchToLastActiveBioCam();
		}
		if (NetworkMode.Instance != null && NetworkMode.GetUserControlState() == NetworkMode.UserControlState.PhoneView)
		{
			NetworkMode.Instance.SwitchToPreviousMode();
		}
	}

	private void Update()
	{
		if (active && phone != null && lookAtTarget != null)
		{
			Vector3 toTarget = lookAtTarget.position - phone.transform.position;
			if (toTarget.sqrMagnitude > 0f)
			{
				Quaternion wanted = Quaternion.LookRotation(toTarget);
				phone.transform.rotation = Quaternion.Slerp(phone.transform.rotation, wanted, Mathf.Clamp01(lookAtSpeed * Time.deltaTime));
			}
		}
	}
}
