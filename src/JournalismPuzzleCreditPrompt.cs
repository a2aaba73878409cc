/*
 * Shows a credit prompt naming a player, lets them accept or reject, and plays the matching show
 * or hide clip on the attached Animation. LaunchCreditPrompt fills in the name, pairs each button
 * with a private handler and the caller's callback, and starts the show clip. Each handler runs
 * the caller's callback first and then its hide clip. Playback is driven by hand: PlayAnimation
 * rewinds and enables a state, and Update moves that state's time forward each frame.
 */
using System;
using UnityEngine;

public class JournalismPuzzleCreditPrompt : MonoBehaviour
{
	[SerializeField]
	private GenericUIClickButtonCallback _acceptButton;

	[SerializeField]
	private GenericUIClickButtonCallback _rejectButton;

	[SerializeField]
	private UILabel _playerNameLabel;

	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private UILabel _subtitleLabel;

	[SerializeField]
	private UILabel _acceptButtonLabel;

	[SerializeField]
	private UILabel _rejectButtonLabel;

	[SerializeField]
	private UILabel _uploadLabel;

	[SerializeField]
	private UILabel _completeLabel;

	private const string ANIMATION_NAME_SHOW_PROMPT = "CreditPrompt_Show";

	private const string ANIMATION_NAME_HIDE_REJECT_PROMPT = "CreditPrompt_Hide_Rejected";

	private const string ANIMATION_NAME_HIDE_ACCEPT_PROMPT = "CreditPrompt_Hide_Accepted";

	private AnimationState _currentAnimation;

	private Animation _animComponent;

	private void Awake()
	{
		// PlayAnimation looks clips up by name on this component, so all three clips must be on
		// it.
		this._animComponent = base.GetComponent<Animation>();
	}

	private void Start()
	{
		this._titleLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzleCreditPrompt70240184");
		this._subtitleLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzleCreditPrompt75248752");
		this._acceptButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzleCreditPrompt75707112");
		this._rejectButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzleCreditPrompt54963116");
		this._uploadLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzleCreditPrompt27977612");
		// Only the completion label is upper-cased, and its key comes from a different group than
		// the other labels.
		this._completeLabel.text = HardcodedLocalizedTextManager.getLocalizedString("PetriDishUI68625192").ToUpper();
	}

	public void LaunchCreditPrompt(string playerName, Action acceptCreditCallback, Action rejectCreditCallback)
	{
		this._playerNameLabel.text = playerName;
		this._acceptButton.RegisterCallback(new Action<Action>(this.HandleAcceptCredit), acceptCreditCallback);
		this._rejectButton.RegisterCallback(new Action<Action>(this.HandleRejectCredit), rejectCreditCallback);
		this.PlayAnimation(ANIMATION_NAME_SHOW_PROMPT);
	}

	/// <summary>
	/// Closes without calling either callback and reuses the rejected hide clip.
	/// </summary>
	public void CloseCreditPrompt()
	{
		this.PlayAnimation(ANIMATION_NAME_HIDE_REJECT_PROMPT);
	}

	private void HandleRejectCredit(Action callback)
	{
		callback();
		this.PlayAnimation(ANIMATION_NAME_HIDE_REJECT_PROMPT);
	}

	private void HandleAcceptCredit(Action callback)
	{
		callback();
		this.PlayAnimation(ANIMATION_NAME_HIDE_ACCEPT_PROMPT);
	}

	/// <summary>
	/// Rewinds the named state to time zero at full weight and makes it the one Update advances;
	/// the state that was current before is no longer advanced from here.
	/// </summary>
	private void PlayAnimation(string animationName)
	{
		AnimationState animationState = this._animComponent[animationName];
		animationState.time = 0f;
		animationState.enabled = true;
		animationState.weight = 1f;
		this._currentAnimation = animationState;
	}

	private void Update()
	{
		// Time stops advancing once it reaches the clip length, though it can pass the length by
		// up to one frame's delta.
		if (this._currentAnimation != null && this._currentAnimation.time < this._currentAnimation.length)
		{
			this._currentAnimation.time += TimeManager.RealtimeDeltaTime;
		}
	}
}
