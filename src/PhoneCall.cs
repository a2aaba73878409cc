using System;
using UnityEngine;

/// <summary>
/// A call to the player. Once requested it rings on the phone-call screen until answered, ignored
/// or the ring time runs out; answered, it steps through its lines until hung up.
/// </summary>
public class PhoneCall : MonoBehaviour
{
	[Serializable]
	public class CallData
	{
		public string text;
		public string emoticonSprite;
		public float emoticonScale = 1f;
		public string audioCue;
	}

	private enum State
	{
		Off,
		Requested,
		Ringing,
		Connected
	}

	[SerializeField] private string callerSpriteName;
	[SerializeField] private string callerName;
	[SerializeField] private string audioCueSheet;
	[SerializeField] private string ringAudioCue;
	[SerializeField] private CallData[] callData;
	[Tooltip("Seconds the call rings before it is missed. Zero rings until answered or ignored.")]
	[SerializeField] private float ringDuration = 15f;
	[SerializeField] private bool canBeIgnored = true;
	[Tooltip("Once this progression event has triggered, the caller can no longer call.")]
	[SerializeField] private string callerGoneEventID;

	public static event Action<PhoneCall> PhoneStartRinging;

	public event Action<PhoneCall> Answered;
	public event Action<PhoneCall> HungUp;
	public event Action OnHangUpEvent;

	private State state = State.Off;
	private float ringTimeLeft;
	private int dataIndex;
	private AudioCuePlayer ringPlayer;
	private AudioCuePlayer linePlayer;
	private readonly RequestCounter suspend = new RequestCounter();

	public bool DestroyWhenFinished { get; set; }

	/// <summary>
	/// While held, a requested call waits and a ringing call's ring time stands still.
	/// </summary>
	public IRequestable RequestSuspend { get { return suspend; } }

	public bool IsOff { get { return state == State.Off; } }

	public bool IsRinging { get { return state == State.Ringing; } }

	public bool IsCallConnected()
	{
		return state == State.Connected;
	}

	public bool CallerIsGone()
	{
		return !string.IsNullOrEmpty(callerGoneEventID) && ProgressionMgr.Instance != null && ProgressionMgr.Instance.HasEventIDTriggered(callerGoneEventID);
	}

	/// <summary>
	/// The call starts ringing on the first frame that no other call is on and it is not suspended.
	/// </summary>
	public void RequestActivate()
	{
		if (state == State.Off)
		{
			state = State.Requested;
		}
	}

	private void Update()
	{
		if (state == State.Requested)
		{
			if (!suspend.HasRequests() && NetworkMode.Instance != null && NetworkMode.Instance.UiPhoneCall != null)
			{
				PhoneCall current = NetworkMode.Instance.GetCurrentPhoneCall();
				if (current == null || current.IsOff)
				{
					StartRinging();
				}
			}
		}
		else if (state == State.Ringing && ringDuration > 0f && !suspend.HasRequests())
		{
			ringTimeLeft -= Time.deltaTime;
			if (ringTimeLeft <= 0f)
			{
				HangUp();
			}
		}
	}

	private void StartRinging()
	{
		state = State.Ringing;
		ringTimeLeft = ringDuration;
		NetworkMode.Instance.SetCurrentPhoneCall(this);
		UIPhoneCall ui = NetworkMode.Instance.UiPhoneCall;
		ui.gameObject.SetActive(true);
		ui.OpenCallPlayer(callerSpriteName, callerName);
		ui.UseBrightAnswerButton();
		ringPlayer = AudioCuePlayer.PlayAudioCue(audioCueSheet, ringAudioCue, transform.position);
		if (PhoneStartRinging != null)
		{
			PhoneStartRinging(this);
		}
	}

	public void Answer()
	{
		if (state != State.Ringing)
		{
			return;
		}
		state = State.Connected;
		dataIndex = 0;
		AudioCuePlayer.StopAndRelease(ref ringPlayer);
		UIPhoneCall ui = GetUI();
		if (ui != null)
		{
			ui.UseDimAnswerButton();
			ui.CloseCallPlayer();
			ui.DisplayConversationScreen(true);
			ui.DisplayConversationPanel(true);
			ui.DisplayHangUpButton(true);
		}
		ShowCurrentLine();
		if (Answered != null)
		{
			Answered(this);
		}
	}

	public bool IsOnLastCallData()
	{
		return callData == null || dataIndex >= callData.Length - 1;
	}

	/// <summary>
	/// Goes on to the next line; on the last line it ends the call.
	/// </summary>
	public void NextButtonPressed()
	{
		if (state != State.Connected)
		{
			return;
		}
		if (IsOnLastCallData())
		{
			HangUp();
		}
		else
		{
			dataIndex++;
			ShowCurrentLine();
		}
	}

	public void GoToPreviousDialog()
	{
		if (state == State.Connected && dataIndex > 0)
		{
			dataIndex--;
			ShowCurrentLine();
		}
	}

	private void ShowCurrentLine()
	{
		UIPhoneCall ui = GetUI();
		AudioCuePlayer.StopAndRelease(ref linePlayer);
		if (callData == null || dataIndex >= callData.Length)
		{
			return;
		}
		CallData line = callData[dataIndex];
		linePlayer = AudioCuePlayer.PlayAudioCue(audioCueSheet, line.audioCue, transform.position);
		if (ui != null)
		{
			ui.DialogTextLabel.text = line.text;
			ui.UpdateSprite(line.emoticonSprite, line.emoticonScale);
			ui.DisplayNextButton(true);
			ui.DisplayPreviousButton(dataIndex > 0);
		}
	}

	/// <summary>
	/// A ringing call that may be ignored is hung up. True when no call is in the way any more.
	/// </summary>
	public bool TryIgnoreCall()
	{
		if (state == State.Ringing && canBeIgnored)
		{
			HangUp();
		}
		return state == State.Off || state == State.Requested;
	}

	/// <summary>
	/// Ends the call and tells its listeners.
	/// </summary>
	public void HangUp()
	{
		if (state == State.Off)
		{
			return;
		}
		bool wasOn = state != State.Requested;
		Finish();
		if (wasOn)
		{
			if (HungUp != null)
			{
				HungUp(this);
			}
			if (OnHangUpEvent != null)
			{
				OnHangUpEvent();
			}
		}
		DestroyIfFinished();
	}

	/// <summary>
	/// Ends the call without telling its listeners, as when another call takes its place.
	/// </summary>
	public void TurnOff()
	{
		if (state == State.Off)
		{
			return;
		}
		Finish();
		DestroyIfFinished();
	}

	private void Finish()
	{
		bool wasConnected = state == State.Connected;
		bool wasOn = state != State.Requested;
		state = State.Off;
		AudioCuePlayer.StopAndRelease(ref ringPlayer);
		AudioCuePlayer.StopAndRelease(ref linePlayer);
		UIPhoneCall ui = GetUI();
		if (ui != null && wasOn)
		{
			ui.CloseCallPlayer();
			if (wasConnected)
			{
				ui.DisplayConversationScreen(false);
			}
		}
	}

	private void DestroyIfFinished()
	{
		if (DestroyWhenFinished)
		{
			if (NetworkMode.Instance != null && NetworkMode.Instance.HasPhoneCallActive(this))
			{
				NetworkMode.Instance.SetCurrentPhoneCall(null);
			}
			Destroy(gameObject);
		}
	}

	private UIPhoneCall GetUI()
	{
		if (NetworkMode.Instance != null && NetworkMode.Instance.HasPhoneCallActive(this))
		{
			return NetworkMode.Instance.UiPhoneCall;
		}
		return null;
	}

	private void OnDestroy()
	{
		AudioCuePlayer.StopAndRelease(ref ringPlayer);
		AudioCuePlayer.StopAndRelease(ref linePlayer);
	}
}
