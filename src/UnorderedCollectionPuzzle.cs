/*
 * Counts progression restrictions met in any order and fires configured events as that count
 * reaches their thresholds. Each check latches newly satisfied steps, then marks done every
 * pending event whose threshold is met. The puzzle reports complete once all events are done.
 * Checks start from inventory additions and satisfied progression events through
 * BeginCompletionCheck, and from network mode changes through CheckNow.
 */
using System;
using UnityEngine;

public class UnorderedCollectionPuzzle : BaseCollectionPuzzle
{
	[Serializable]
	private class CompletionEvent
	{
		[SerializeField]
		private DynamicEventFunctionSpecifier _dynamicEvent;

		[SerializeField]
		[Tooltip("Event will fire when this number of steps have been completed in any order.")]
		private int _numberStepsCompleted;

		[SerializeField]
		[Tooltip("Should this event be able to fire again on initialization when the scene is reloaded after the event has fired once? It is recommended to use this if the event is critical for progression. Otherwise there is a potential to miss firing the event. Alternatively one can have something else responsible for firing the event on reloads.")]
		private bool _refireOnSceneLoad;

		public DynamicEventFunctionSpecifier DynamicEvent
		{
			get
			{
				return this._dynamicEvent;
			}
		}

		public int NumberStepsCompleted
		{
			get
			{
				return this._numberStepsCompleted;
			}
		}

		public bool RefireOnSceneLoad
		{
			get
			{
				return this._refireOnSceneLoad;
			}
		}

		/// <summary>
		/// This is a property, not a serialized field, so it starts false on each load and Init
		/// rebuilds it from the current state.
		/// </summary>
		public bool Completed
		{
			get;
			set;
		}
	}

	[Serializable]
	private class RequirementStep
	{
		[SerializeField]
		private ProgressionRestrictions _restriction;

		public ProgressionRestrictions Restriction
		{
			get
			{
				return this._restriction;
			}
		}

		public bool Completed
		{
			get;
			set;
		}
	}

	[SerializeField]
	[Tooltip("Each progression restriction is considered a step for the completion events to count up. Order does not matter.")]
	private UnorderedCollectionPuzzle.RequirementStep[] _requirementSteps;

	[SerializeField]
	[Tooltip("Events that fire off based on how many requirements have been finished. Order only matters if multiple will fire at once (ex: have same step count or are set to refire on load).")]
	private UnorderedCollectionPuzzle.CompletionEvent[] _completionEvents;

	protected override void Init()
	{
		base.Init();
		// Missing arrays become empty. With no events, the check reports complete because 0 equals
		// 0.
		if (this._completionEvents == null)
		{
			this._completionEvents = new UnorderedCollectionPuzzle.CompletionEvent[0];
		}
		if (this._requirementSteps == null)
		{
			this._requirementSteps = new UnorderedCollectionPuzzle.RequirementStep[0];
		}
		// This check runs with duringGame false, so events already reached are marked done without
		// firing unless RefireOnSceneLoad is set.
		this.CheckPuzzleComplete(false);
	}

	protected override void Subscribe()
	{
		MasterInventory playerInventory = GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory;
		playerInventory.OnItemAdded += new MasterInventory.EventDelegateItemAdded(this.BeginCompletionCheck);
		GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied += new ProgressionMgr.EventSatistifiedHandler(this.BeginCompletionCheck);
		NetworkMode.OnNetworkModeStateChange += this.HandleOnNetworkModeStateChange;
	}

	private void HandleOnNetworkModeStateChange(NetworkMode.State netstate)
	{
		this.CheckNow();
	}

	/// <summary>
	/// These adapters drop the event arguments, so every trigger runs the same check.
	/// </summary>
	private void BeginCompletionCheck(string dgaf)
	{
		this.BeginCompletionCheck();
	}

	private void BeginCompletionCheck(MasterInventory dontCareInv, BaseItemInstance dontCareItem, bool dontCareBool)
	{
		this.BeginCompletionCheck();
	}

	/// <summary>
	/// Suppose there are three steps and events with thresholds 1 and 3. If two steps are
	/// satisfied, completedSteps is 2: the first event fires and latches, the second waits, and the
	/// result is false.
	/// </summary>
	protected override bool CheckPuzzleComplete(bool duringGame)
	{
		int completedSteps = 0;
		for (int i = 0; i < this._requirementSteps.Length; i++)
		{
			if (this._requirementSteps[i].Completed)
			{
				completedSteps++;
			}
			else if (this._requirementSteps[i].Restriction.IsSatisfied())
			{
				// OnSatisfied runs once per step, when the step is first seen satisfied. After
				// that the step counts from its flag, even if the restriction is no longer
				// satisfied.
				this._requirementSteps[i].Restriction.OnSatisfied();
				this._requirementSteps[i].Completed = true;
				completedSteps++;
			}
		}
		int completedEvents = 0;
		for (int j = 0; j < this._completionEvents.Length; j++)
		{
			if (this._completionEvents[j].Completed)
			{
				completedEvents++;
			}
			else if (completedSteps >= this._completionEvents[j].NumberStepsCompleted)
			{
				// Once marked done, an event never fires again on this instance, whether or not it
				// fired here.
				if (duringGame || this._completionEvents[j].RefireOnSceneLoad)
				{
					this._completionEvents[j].DynamicEvent.CallSpecifiedFunction();
				}
				this._completionEvents[j].Completed = true;
				completedEvents++;
			}
		}
		return completedEvents == this._completionEvents.Length;
	}

	protected override void Unsubscribe()
	{
		// Either the manager or its inventory may already be gone; the network handler is removed
		// in every case.
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
		{
			MasterInventory playerInventory = GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory;
			if (playerInventory != null)
			{
				playerInventory.OnItemAdded -= new MasterInventory.EventDelegateItemAdded(this.BeginCompletionCheck);
			}
			GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied -= new ProgressionMgr.EventSatistifiedHandler(this.BeginCompletionCheck);
		}
		NetworkMode.OnNetworkModeStateChange -= this.HandleOnNetworkModeStateChange;
	}
}
