using UnityEngine;

/// <summary>
/// The player's input controller: hands input to Hope unless a request blocks it, and tells her
/// when she has been idle for TimeToPlayHopeIdleVO seconds.
/// </summary>
public class AbcController : MonoBehaviour
{
	public const float WaitTimeForDoubleTap = 0.3f;
	private const float DefaultTimeToPlayHopeIdleVO = 30f;

	private static AbcController instance;

	private readonly RequestCounter disableCameraInput = new RequestCounter();
	private readonly RequestCounter disableHopeInput = new RequestCounter();
	private readonly RequestCounter disableFindHopeButton = new RequestCounter();
	private readonly RequestCounter disableOMNIToggle = new RequestCounter();

	private bool guiTouchAndHoldActive;
	private float idleTime;

	public static AbcController Instance
	{
		get { return instance; }
	}

	public IRequestable DisableCameraInput { get { return disableCameraInput; } }
	public IRequestable DisableHopeInput { get { return disableHopeInput; } }
	public IRequestable DisableFindHopeButton { get { return disableFindHopeButton; } }
	public IRequestable DisableOMNIToggle { get { return disableOMNIToggle; } }

	/// <summary>
	/// Set to drop the click being handled; cleared once it is dropped.
	/// </summary>
	public bool StopClick { get; set; }

	public float TimeToPlayHopeIdleVO { get; set; }

	/// <summary>
	/// The actor the player's input goes to: Hope.
	/// </summary>
	public Actor InputReciever
	{
		get { return Actor.GetPlayer(); }
	}

	private void Awake()
	{
		instance = this;
		TimeToPlayHopeIdleVO = DefaultTimeToPlayHopeIdleVO;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public static bool IsThereActiveInputReceiver()
	{
		return GetActiveInputReceiver() != null;
	}

	/// <summary>
	/// Hope while her input is enabled, else null.
	/// </summary>
	public static Actor GetActiveInputReceiver()
	{
		return (instance != null && instance.IsHopeInputEnabled()) ? instance.InputReciever : null;
	}

	/// <summary>
	/// False while any request blocks Hope's input, or while the interface is touched and held.
	/// </summary>
	public bool IsHopeInputEnabled()
	{
		return InputReciever != null && !disableHopeInput.HasRequests() && !guiTouchAndHoldActive;
	}

	public void SetGUITouchAndHoldActive(bool active)
	{
		guiTouchAndHoldActive = active;
		if (active)
		{
			StopClick = true;
		}
	}

	/// <summary>
	/// The controls changed between gamepad and the others: the checkpoint is reloaded so the
	/// scene is set up for them.
	/// </summary>
	public void HandleGamepadInputSwitch()
	{
		if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
		{
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.ReloadSave();
		}
	}

	private void Update()
	{
		if (StopClick)
		{
			idleTime = 0f;
			StopClick = false;
		}

		Actor hope = InputReciever;
		if (hope == null || !IsHopeInputEnabled())
		{
			idleTime = 0f;
			return;
		}

		idleTime += Time.deltaTime;
		if (idleTime >= TimeToPlayHopeIdleVO)
		{
			idleTime = 0f;
			hope.RespondToPlayerIdle();
		}
	}
}
