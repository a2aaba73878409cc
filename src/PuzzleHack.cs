/*
 * Base for hacks that launch a puzzle prefab and hide themselves once their completion event has
 * been triggered. Subclasses supply the name, type, icons and Resources path, and InitCustom
 * copies them in. Activation spawns the prefab and hands its PuzzleManager the XML name and
 * OnPuzzleEnd. OnPuzzleEnd records the event, hides the hack, grants the item and fires the
 * dynamic events. A one-shot OnPlayerLoaded subscription, tracked by registeredForLoad, repeats
 * the completion check after a save loads.
 */
using System;
using UnityEngine;

public abstract class PuzzleHack : BioHack
{
	[SerializeField]
	private string xmlFileName = string.Empty;

	[SerializeField]
	private string completionEventID;

	[SerializeField]
	private string grantedItemID = string.Empty;

	[SerializeField]
	private DynamicEvents completionDynamicEvents;

	/// <summary>
	/// True while HandlePlayerLoaded is subscribed; every path that unsubscribes clears it.
	/// </summary>
	private bool registeredForLoad;

	protected abstract UIHackWidget.HackIcon usedUnlockedIcon { get; }

	protected abstract UIHackWidget.HackIcon usedLockedIcon { get; }

	protected abstract string usedHackName { get; }

	protected abstract BioHack.hackTypes usedHackType { get; }

	protected abstract string prefabDirectory { get; }

	protected override void Awake()
	{
		base.Awake();
		if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
		{
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.OnPlayerLoaded += this.HandlePlayerLoaded;
			this.registeredForLoad = true;
		}
	}

	protected override void InitCustom()
	{
		this.hackType = this.usedHackType;
		this.hackName = this.usedHackName;
		// Subclass icons apply only when overrideIcons is not set.
		if (!this.overrideIcons)
		{
			this.unlockedIcon = this.usedUnlockedIcon;
			this.lockedIcon = this.usedLockedIcon;
		}
		// The same check runs again in HandlePlayerLoaded, so the hack is hidden whether
		// progression is known at init or only after a save loads.
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(this.completionEventID))
		{
			base.gameObject.SetActive(false);
		}
	}

	private void HandlePlayerLoaded()
	{
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(this.completionEventID))
		{
			base.gameObject.SetActive(false);
		}
		// Unsubscribes after the first load, so later loads do not repeat the check.
		if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
		{
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.OnPlayerLoaded -= this.HandlePlayerLoaded;
			this.registeredForLoad = false;
		}
	}

	protected override void HandleActivateHack()
	{
		this.PlaySuccessSound();
		this.ActivatePuzzle();
	}

	public void ActivatePuzzle()
	{
		// If the loaded prefab has no PuzzleManager, the instance stays in the scene but nothing
		// ever calls OnPuzzleEnd.
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(this.prefabDirectory)) as GameObject;
		PuzzleManager component = gameObject.GetComponent<PuzzleManager>();
		if (component != null)
		{
			component.Initialize(this.xmlFileName, new Action(this.OnPuzzleEnd));
		}
	}

	private void OnPuzzleEnd()
	{
		if (!string.IsNullOrEmpty(this.completionEventID))
		{
			GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(this.completionEventID);
		}
		// Deactivating comes before the grant and the events, but the rest of this method still
		// runs because it is an ordinary call.
		base.gameObject.SetActive(false);
		ItemGranter.GrantPlayerItemWithPopup(this.grantedItemID);
		if (this.completionDynamicEvents != null)
		{
			this.completionDynamicEvents.Activate();
		}
		if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null && this.registeredForLoad)
		{
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.OnPlayerLoaded -= this.HandlePlayerLoaded;
			this.registeredForLoad = false;
		}
	}

	protected override void CleanupCustom()
	{
		if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
		{
			GlobalSingletonWrapper<SaveLoadMgr>.Instance.OnPlayerLoaded -= this.HandlePlayerLoaded;
			if (this.registeredForLoad)
			{
				GlobalSingletonWrapper<SaveLoadMgr>.Instance.OnPlayerLoaded -= this.HandlePlayerLoaded;
				this.registeredForLoad = false;
			}
		}
	}
}
